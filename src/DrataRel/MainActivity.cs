/*
 * Launcher screen that loads the signed-in user's subscription end date and time, premium flag and
 * liked post keys into static fields that other screens read. It also opens the home, purchases
 * and admin screens from three buttons. The fields keep their defaults until the first database
 * callback arrives.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Firebase.Auth;
using Firebase.Database;
using LoginWithGoogle.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace DrataRel
{
	[Activity(Label = "DrataRel", MainLauncher = true)]
	public class MainActivity : Android.App.Activity, IValueEventListener
	{
		public static FirebaseAuth firebaseAuth;
		public static string AuthUserUid;
		public static string EndDate;
		public static string EndTime;
		public static bool DalvobexPlus;
		public static List<Keys> userKeys = new List<Keys>();

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.activity_main);
			firebaseAuth = FirebaseAuth.Instance;
			// A signed-in user is required here; with no current user this line throws.
			AuthUserUid = firebaseAuth.CurrentUser.Uid;
			AppDataHelper.GetDatabase().GetReference("users").Child(AuthUserUid).AddValueEventListener(this);
			FindViewById<Button>(Resource.Id.homeBtn).Click += delegate { StartActivity(typeof(Home)); };
			FindViewById<Button>(Resource.Id.purchasesBtn).Click += delegate { StartActivity(typeof(PurchasesActivity)); };
			FindViewById<Button>(Resource.Id.adminBtn).Click += delegate { StartActivity(typeof(AdminActivity)); };
		}

		public void OnCancelled(DatabaseError error)
		{

		}

		public void OnDataChange(DataSnapshot snapshot)
		{
			EndDate = snapshot.Child("EndDate").GetValue(true)?.ToString();
			EndTime = snapshot.Child("EndTime").GetValue(true)?.ToString();
			// Only a stored boolean true counts; a missing child or any other value leaves the
			// flag false.
			DalvobexPlus = snapshot.Child("DalvobexPlus").GetValue(true) is true;
			// The list is replaced, not merged, on every change; a child without a key gives an
			// entry with a null key.
			userKeys = snapshot.Child("keys").Children.ToEnumerable()
				.Select(k => new Keys { key = k.Child("key").GetValue(true)?.ToString() }).ToList();
		}
	}
}
