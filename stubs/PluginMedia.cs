// Stand-in for Plugin.Media (the phone's gallery and camera, a device): both give the photo that
// the host put on the phone, or null, as when the user cancels, where there is none.
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
	public static class CrossMedia
	{
		public static Media Current { get; internal set; } = new Media();
	}

	public class Media
	{
		/// <summary>The path of the photo on the phone, set by the host.</summary>
		public string Photo { get; set; }
		public bool IsPickPhotoSupported { get; set; } = true;

		public Task Initialize() => Task.CompletedTask;

		public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
			=> Task.FromResult(Photo == null ? null : new MediaFile { Path = Photo });

		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => PickPhotoAsync(null);
	}
}

namespace Plugin.Media.Abstractions
{
	public enum PhotoSize { Medium, Full }

	public class MediaFile
	{
		public string Path { get; set; }
	}

	public class PickMediaOptions
	{
		public PhotoSize PhotoSize { get; set; }
		public int CompressionQuality { get; set; }
	}

	public class StoreCameraMediaOptions
	{
		public PhotoSize PhotoSize { get; set; }
		public int CompressionQuality { get; set; }
		public string Name { get; set; }
		public string Directory { get; set; }
	}
}
