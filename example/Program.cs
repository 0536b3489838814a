// The start: plays the phone. Signs the uid given in, loads stubs/database.json into the
// database stand-in, launches MainActivity, then reads one command a line from standard input:
// tap ID [N], type ID TEXT, photo PATH, night on|off, back, quit. After each it drains the
// main-thread queue and prints the toasts, what was dialled or copied, and the current screen.
using System.Text.Json;
using Android;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using DrataRel;
using Firebase.Auth;
using Firebase.Database;
using Plugin.Media;

FirebaseAuth.Instance.CurrentUser = new FirebaseUser { Uid = args[0] };
var seed = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "database.json")));
FirebaseDatabase.Instance.GetReference("").SetValue(seed.RootElement);
Application.Context.StartActivity(typeof(MainActivity));
ClipData shownClip = null;
Show();

for (string line; (line = Console.ReadLine()) != null && line != "quit";)
{
	var words = line.Split(' ', 3);
	try
	{
		switch (words[0])
		{
			case "tap":
				Views(words[1]).ElementAt(words.Length > 2 ? int.Parse(words[2]) - 1 : 0).PerformClick();
				break;
			case "type":
				((EditText)Views(words[1]).First()).Text = words.Length > 2 ? words[2] : "";
				break;
			case "photo":
				CrossMedia.Current.Photo = line.Split(' ', 2)[1];
				break;
			case "night":
				Device.Configuration.UiMode = words[1] == "on" ? UiMode.NightYes : UiMode.NightNo;
				break;
			case "back":
				if (Device.Screens.Count > 1)
					Device.Screens.RemoveAt(Device.Screens.Count - 1);
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
	}
	catch (Exception e)
	{
		Console.WriteLine($"cannot {line}: {e.Message}");
	}
	Show();
}

IEnumerable<View> Views(string id)
	=> Device.Current.Content.Descendants().Where(v => v.Id == (int)typeof(Resource.Id).GetField(id).GetValue(null));

static string Name(Type resources, int value) => resources.GetFields().FirstOrDefault(f => (int)f.GetValue(null) == value)?.Name;

void Show()
{
	Device.Drain();
	Device.Toasts.ForEach(toast => Console.WriteLine("toast: " + toast));
	Device.Dialled.ForEach(number => Console.WriteLine("dialled: " + number));
	Device.Toasts.Clear();
	Device.Dialled.Clear();
	if (Device.Clipboard.PrimaryClip != shownClip)
		Console.WriteLine("copied: " + (shownClip = Device.Clipboard.PrimaryClip).Text);
	var screen = Device.Current;
	Console.WriteLine($"screen: {screen.GetType().Name}, theme {Name(typeof(Resource.Style), screen.Theme) ?? "default"}");
	foreach (var view in screen.Content.Descendants().Where(v => v.Id != 0))
	{
		var text = view is TextView textView ? $" \"{textView.Text}\"" : "";
		var image = (view as ImageView)?.Image switch
		{
			Bitmap bitmap => $" image: bitmap of {bitmap.Bytes.Length} bytes",
			int drawable => " image: " + Name(typeof(Resource.Drawable), drawable),
			_ => ""
		};
		Console.WriteLine($"  {Name(typeof(Resource.Id), view.Id)}{text} {view.Visibility}{image}");
	}
	Console.WriteLine();
}
