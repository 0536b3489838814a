// Stand-in for Android's views and widgets (part of the phone, a device): layouts inflated from
// Resources/layout/NAME.xml beside the app's assembly, clicks, text, images and toasts.
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics;
using Android.Text;
using Android.Widget;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public class View
	{
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public event EventHandler Click;

		public bool PerformClick()
		{
			Click?.Invoke(this, EventArgs.Empty);
			return Click != null;
		}

		public T FindViewById<T>(int id) where T : View => (T)Descendants().FirstOrDefault(v => v.Id == id);

		/// <summary>This view and, for a group, every view inside it, depth first.</summary>
		public virtual IEnumerable<View> Descendants() { yield return this; }
	}

	public class ViewGroup : View
	{
		public readonly List<View> Children = new List<View>();

		public void AddView(View child) => Children.Add(child);

		public void RemoveAllViews() => Children.Clear();

		public override IEnumerable<View> Descendants() => Children.SelectMany(c => c.Descendants()).Prepend(this);

		public class LayoutParams
		{
			public const int MatchParent = -1, WrapContent = -2;
			/// <summary>
			/// Width and height are dropped in this stub, unlike Android, whose LayoutParams keeps
			/// them in its Width and Height fields.
			/// </summary>
			public LayoutParams(int width, int height) { }
		}
	}

	/// <summary>Finds a layout by its Resource.Layout field in the app's assembly and builds its views.</summary>
	public class LayoutInflater
	{
		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
		readonly Type resource;
		readonly string folder;

		internal LayoutInflater(Assembly app)
		{
			resource = app.GetTypes().First(t => t.Name == "Resource");
			folder = Path.GetDirectoryName(app.Location);
		}

		/// <summary>
		/// The root is ignored in this stub; Android attaches the inflated views to a non-null
		/// root.
		/// </summary>
		public View Inflate(int resource, ViewGroup root)
		{
			var name = this.resource.GetNestedType("Layout").GetFields().First(f => (int)f.GetValue(null) == resource).Name;
			return Build(XElement.Load(Path.Combine(folder, "Resources", "layout", name + ".xml")));
		}

		View Build(XElement element)
		{
			var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName, true));
			var id = (string)element.Attribute(android + "id");
			if (id != null)
				view.Id = (int)resource.GetNestedType("Id").GetField(id.Substring(id.IndexOf('/') + 1)).GetValue(null);
			var text = (string)element.Attribute(android + "text");
			if (text != null)
				((TextView)view).Text = text;
			var visibility = (string)element.Attribute(android + "visibility");
			if (visibility != null)
				view.Visibility = Enum.Parse<ViewStates>(visibility, true);
			foreach (var child in element.Elements())
				((ViewGroup)view).AddView(Build(child));
			return view;
		}
	}
}

namespace Android.Widget
{
	using Android.Content;
	using Android.Views;

	public class LinearLayout : ViewGroup
	{
		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			/// <summary>
			/// Margins are ignored here, whereas Android stores them on the parameters.
			/// </summary>
			public void SetMargins(int left, int top, int right, int bottom) { }
		}
	}

	public class TextView : View
	{
		public virtual string Text { get; set; } = "";
	}

	public class EditText : TextView
	{
		public event EventHandler<TextChangedEventArgs> TextChanged;

		public override string Text
		{
			get => base.Text;
			set
			{
				base.Text = value;
				TextChanged?.Invoke(this, new TextChangedEventArgs(value));
			}
		}
	}

	public class Button : TextView { }

	public class ImageView : View
	{
		/// <summary>A drawable's resource id or a Bitmap; null until one is set.</summary>
		public object Image { get; private set; }
		public void SetImageResource(int resId) => Image = resId;
		public void SetImageBitmap(Bitmap bm) => Image = bm;
	}

	public class ProgressBar : View
	{
		public bool Indeterminate { get; set; }
	}

	public enum ToastLength { Short, Long }

	/// <summary>Shown toasts land in Device.Toasts, where the host reads them.</summary>
	public class Toast
	{
		readonly string text;
		Toast(string text) { this.text = text; }
		/// <summary>
		/// Context and duration are ignored here; Android shows the toast on screen for the chosen
		/// length.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
		public void Show() => Device.Toasts.Add(text);
	}
}
