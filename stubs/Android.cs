// Stand-in for the Android phone (a device): activities and their screens, resources, the
// permission dialog, the dialler, the clipboard, and the main-thread queue that the host drains.
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Plugin.Media;

namespace Java.Lang
{
	public class Object { }
}

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string CallPhone = "android.permission.CALL_PHONE";
		}
	}

	/// <summary>What the phone holds for the host to read, and its main looper's queue.</summary>
	public static class Device
	{
		static readonly Queue<Action> queue = new Queue<Action>();
		public static readonly List<Activity> Screens = new List<Activity>();
		public static readonly List<string> Toasts = new List<string>(), Dialled = new List<string>();
		public static readonly HashSet<string> Granted = new HashSet<string>();
		public static readonly Configuration Configuration = new Configuration();
		public static ClipboardManager Clipboard = new ClipboardManager();
		public static Activity Current => Screens.LastOrDefault();

		public static void Post(Action action) => queue.Enqueue(action);

		public static void Drain()
		{
			while (queue.Count > 0)
				queue.Dequeue()();
		}

		public static void Reset()
		{
			queue.Clear();
			Screens.Clear();
			Toasts.Clear();
			Dialled.Clear();
			Granted.Clear();
			Clipboard = new ClipboardManager();
			Configuration.UiMode = UiMode.NightNo;
			FirebaseDatabase.Reset();
			FirebaseApp.Default = null;
			FirebaseAuth.Instance.CurrentUser = null;
			CrossMedia.Current = new Media();
		}
	}
}

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
	}

	public class Application : Context
	{
		public static Context Context { get; } = new Application();
	}

	public class Activity : Context
	{
		public View Content { get; private set; }
		public int Theme { get; private set; }
		public LayoutInflater LayoutInflater => new LayoutInflater(GetType().Assembly);

		protected virtual void OnCreate(Bundle savedInstanceState) { }

		internal void Create() => OnCreate(null);

		public void SetTheme(int resId) => Theme = resId;

		public void SetContentView(int layoutResID) => Content = LayoutInflater.Inflate(layoutResID, null);

		public T FindViewById<T>(int id) where T : View => Content.FindViewById<T>(id);

		/// <summary>
		/// Any service other than the clipboard gives null in this stub, whereas Android returns
		/// the named system service.
		/// </summary>
		public object GetSystemService(string name) => name == ClipboardService ? Device.Clipboard : null;

		public Permission CheckSelfPermission(string permission)
			=> Device.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;

		/// <summary>The permission dialog: grants what AndroidManifest.xml declares, denies the rest.</summary>
		public void RequestPermissions(string[] permissions, int requestCode)
		{
			XNamespace android = "http://schemas.android.com/apk/res/android";
			var manifest = XElement.Load(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "AndroidManifest.xml"));
			var declared = manifest.Elements("uses-permission").Select(e => (string)e.Attribute(android + "name")).ToList();
			var results = permissions.Select(p => declared.Contains(p) ? Permission.Granted : Permission.Denied).ToArray();
			Device.Granted.UnionWith(permissions.Where(declared.Contains));
			Device.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
	}
}

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public const string ClipboardService = "clipboard";
		public Resources Resources { get; } = new Resources();

		/// <summary>Creates the activity, makes it the current screen and runs its OnCreate.</summary>
		public void StartActivity(Type type)
		{
			var activity = (Activity)Activator.CreateInstance(type);
			Device.Screens.Add(activity);
			// OnCreate runs at once inside StartActivity in this stub; on Android, starting an
			// activity is asynchronous and OnCreate runs later on the main thread.
			activity.Create();
		}

		public void StartActivity(Intent intent)
		{
			// Intents other than a call are dropped here, unlike Android, which launches a
			// matching activity or throws when none exists.
			if (intent.Action == Intent.ActionCall)
				Device.Dialled.Add(intent.Data.ToString());
		}
	}

	public class Intent
	{
		public const string ActionCall = "android.intent.action.CALL";
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public string Action { get; }
		public Android.Net.Uri Data { get; }
	}

	public class ClipboardManager
	{
		public ClipData PrimaryClip { get; set; }
	}

	public class ClipData
	{
		public string Text { get; private set; }
		public static ClipData NewPlainText(string label, string text) => new ClipData { Text = text };
	}
}

namespace Android.Content.PM
{
	public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
	public enum UiMode { NightNo = 0x10, NightYes = 0x20, NightMask = 0x30 }

	public class Configuration
	{
		public UiMode UiMode { get; set; } = UiMode.NightNo;
	}

	public class Resources
	{
		public Configuration Configuration => Device.Configuration;
		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
	}
}

namespace Android.OS
{
	public class Bundle { }
}

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Net
{
	public class Uri
	{
		readonly string text;
		Uri(string text) { this.text = text; }
		public static Uri Parse(string uriString) => new Uri(uriString);
		public static string Encode(string s) => System.Uri.EscapeDataString(s);
		public override string ToString() => text;
	}
}

namespace Android.Util
{
	public enum ComplexUnitType { Px = 0, Dip = 1 }

	public class DisplayMetrics { }

	public static class TypedValue
	{
		/// <summary>This phone's density is 1, so a dip is a pixel.</summary>
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => value;
	}
}

namespace Android.Graphics
{
	public class Bitmap
	{
		public Bitmap(byte[] bytes) { Bytes = bytes; }
		public byte[] Bytes { get; }
	}

	public static class BitmapFactory
	{
		/// <summary>
		/// The bytes are copied, not decoded, in this stub; Android decodes the image data and
		/// gives null when it cannot.
		/// </summary>
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => new Bitmap(data[offset..(offset + length)]);
	}
}

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string text) { Text = text; }
		public string Text { get; }
	}
}
