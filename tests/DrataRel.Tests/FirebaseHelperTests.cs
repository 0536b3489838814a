/*
 * Checks that GetDatabase initialises Firebase once and returns the database instance. It also
 * checks that DataListener raises the full user list on load and again after any change, and that
 * UserDataListener turns one user's node into a User.
 */
using Android.App;
using Firebase;
using Firebase.Database;
using LoginWithGoogle.Helpers;

namespace DrataRel.Tests
{
	public class FirebaseHelperTests : PhoneTest
	{
		[Fact]
		public void GetDatabase_initialises_firebase_once_and_gives_the_database()
		{
			// The test expects null before GetDatabase has run, and the same app on every call
			// afterwards.
			Assert.Null(FirebaseApp.InitializeApp(Application.Context));
			Assert.Same(FirebaseDatabase.Instance, AppDataHelper.GetDatabase());
			var app = FirebaseApp.InitializeApp(Application.Context);
			AppDataHelper.GetDatabase();

			Assert.NotNull(app);
			Assert.Same(app, FirebaseApp.InitializeApp(Application.Context));
		}

		[Fact]
		public void DataListener_gives_every_user_once_also_after_a_change()
		{
			Seed("users", """{"a":{"DisplayName":"Ama","Token":5},"b":{"DisplayName":"Kofi","Token":7}}""");
			var listener = new DataListener();
			var seen = new List<string>();
			listener.UserDataRetrieved += (s, e) => seen.Add(string.Join(",", e.UserList.Select(u => u.DisplayName + u.Token)));
			listener.Create();
			Android.Device.Drain();
			// Changing only b's token must raise the whole list again, with both users.
			Seed("users/b/Token", "8");
			Android.Device.Drain();

			Assert.Equal(new[] { "Ama5,Kofi7", "Ama5,Kofi8" }, seen);
		}

		[Fact]
		public void UserDataListener_gives_the_users_token_first_time_and_name()
		{
			Seed("users/a", """{"DisplayName":"Ama","Token":5,"FirstTime":true}""");
			var listener = new UserDataListener();
			User user = null;
			listener.UserDataRetrieved += (s, e) => user = e.UserData;
			FirebaseDatabase.Instance.GetReference("users").Child("a").AddValueEventListener(listener);
			Android.Device.Drain();

			Assert.Equal(("Ama", 5, true), (user.DisplayName, user.Token, user.FirstTime));
		}
	}
}
