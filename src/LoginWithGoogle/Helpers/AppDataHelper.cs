/*
 * Returns a FirebaseDatabase for the default app from InitializeApp with the application context;
 * only when that returns null does it build an app from explicit options first.
 */
using Android.App;
using Android.Content;
using Firebase;
using Firebase.Database;

namespace LoginWithGoogle.Helpers
{
    public static class AppDataHelper
	{
		public static FirebaseDatabase GetDatabase()
		{
			FirebaseApp app = FirebaseApp.InitializeApp(Application.Context);
			FirebaseDatabase database;
			if (app == null)
			{
				FirebaseOptions options = new FirebaseOptions.Builder()
					.SetProjectId("YOUR_PROJECT_ID")
					.SetApplicationId("YOUR_APPLICATION_ID")
					.SetApiKey("YOUR_API_KEY")
					.SetDatabaseUrl("https://your-project.example")
					.SetStorageBucket("your-storage-bucket.example")
					.Build();

				app = FirebaseApp.InitializeApp(Application.Context, options);
				database = FirebaseDatabase.GetInstance(app);
			}
			else
			{
				database = FirebaseDatabase.GetInstance(app);
			}
			return database;
		}

    }
}
