// Stand-in for FFImageLoading (an image loader): Into reads the image at a file URL, as the
// storage stand-in gives, and sets it on the view; one it can't read leaves the view as it was.
using Android.Graphics;
using Android.Widget;
using FFImageLoading.Work;

namespace FFImageLoading
{
	public class ImageService
	{
		public static ImageService Instance { get; } = new ImageService();

		public TaskParameter LoadUrl(string url) => new TaskParameter(url);
	}
}

namespace FFImageLoading.Work
{
	public class TaskParameter
	{
		internal readonly string Url;

		internal TaskParameter(string url) { Url = url; }

		public TaskParameter Retry(int retryCount, int millisecondDelay) => this;
	}
}

namespace FFImageLoading.Extensions
{
	public static class TaskParameterExtensions
	{
		public static void Into(this TaskParameter parameters, ImageView imageView)
		{
			if (Uri.TryCreate(parameters.Url, UriKind.Absolute, out var uri) && uri.IsFile && File.Exists(uri.LocalPath))
			{
				var bytes = File.ReadAllBytes(uri.LocalPath);
				imageView.SetImageBitmap(BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length));
			}
		}
	}
}
