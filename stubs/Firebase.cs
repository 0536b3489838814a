// Stand-ins for FirebaseApp and FirebaseOptions (with no google-services config on this machine,
// InitializeApp(Context) finds no app until one is made from options), and for Firebase Auth
// (a sign-in service): the host signs the phone's account in as a uid; no checks.
using Android.Content;

namespace Firebase
{
	public class FirebaseApp
	{
		internal static FirebaseApp Default;

		public static FirebaseApp InitializeApp(Context context) => Default;

		public static FirebaseApp InitializeApp(Context context, FirebaseOptions options) => Default = new FirebaseApp();
	}

	public class FirebaseOptions
	{
		public class Builder
		{
			public Builder SetProjectId(string projectId) => this;
			public Builder SetApplicationId(string applicationId) => this;
			public Builder SetApiKey(string apiKey) => this;
			public Builder SetDatabaseUrl(string databaseUrl) => this;
			public Builder SetStorageBucket(string storageBucket) => this;
			public FirebaseOptions Build() => new FirebaseOptions();
		}
	}
}

namespace Firebase.Auth
{
	public class FirebaseAuth
	{
		public static FirebaseAuth Instance { get; } = new FirebaseAuth();
		public FirebaseUser CurrentUser { get; set; }
	}

	public class FirebaseUser
	{
		public string Uid { get; set; }
	}
}
