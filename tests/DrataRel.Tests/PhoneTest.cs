/*
 * Base class for the screen tests. Its helpers seed or read database paths, launch MainActivity,
 * find views on the current screen, tap, type and make photo files. Every action drains the
 * main-thread queue so posted callbacks run before the next step. The shared static device state
 * is why the assembly turns off parallel tests.
 */
using System.Text.Json;
using Android;
using Android.App;
using Android.Views;
using Android.Widget;
using Firebase.Auth;
using Firebase.Database;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrataRel.Tests
{
	/// <summary>Each test starts on a reset phone and database with the uid "me" signed in, and plays the user as the example does.</summary>
	public abstract class PhoneTest
	{
		protected PhoneTest()
		{
			Device.Reset();
			FirebaseAuth.Instance.CurrentUser = new FirebaseUser { Uid = "me" };
		}

		protected static void Seed(string path, string json)
			=> FirebaseDatabase.Instance.GetReference(path).SetValue(JsonDocument.Parse(json).RootElement);

		/// <summary>Launches MainActivity, then taps the given buttons, draining the queue after each.</summary>
		protected static void Start(params int[] buttons)
		{
			Application.Context.StartActivity(typeof(MainActivity));
			Device.Drain();
			foreach (var button in buttons)
				Tap(button);
		}

		/// <summary>
		/// n counts from 1 among matching views in tree order; ElementAt throws when there are
		/// fewer.
		/// </summary>
		protected static T Find<T>(int id, int n = 1) where T : View
			=> (T)Device.Current.Content.Descendants().Where(v => v.Id == id).ElementAt(n - 1);

		protected static IEnumerable<string> Texts(int id)
			=> Device.Current.Content.Descendants().Where(v => v.Id == id).Select(v => ((TextView)v).Text);

		protected static void Tap(int id, int n = 1)
		{
			Find<View>(id, n).PerformClick();
			Device.Drain();
		}

		protected static void Enter(int id, string text)
		{
			Find<EditText>(id).Text = text;
			Device.Drain();
		}

		/// <summary>
		/// Returns the path of a new temporary file holding the bytes, which the tests hand to the
		/// media picker as a photo.
		/// </summary>
		protected static string Photo(params byte[] bytes)
		{
			var path = Path.GetTempFileName();
			File.WriteAllBytes(path, bytes);
			return path;
		}

		/// <summary>
		/// The result is whatever the listener received while draining, or null if it was never
		/// called.
		/// </summary>
		protected static DataSnapshot Read(string path)
		{
			var reader = new Reader();
			FirebaseDatabase.Instance.GetReference(path).AddValueEventListener(reader);
			Device.Drain();
			return reader.Snapshot;
		}

		class Reader : Java.Lang.Object, IValueEventListener
		{
			public DataSnapshot Snapshot;
			public void OnCancelled(DatabaseError error) { }
			public void OnDataChange(DataSnapshot snapshot) => Snapshot = snapshot;
		}
	}
}
