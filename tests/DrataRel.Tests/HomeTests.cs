/*
 * Checks the home feed built from settings/notifications, its like button for the signed-in uid
 * me, and that Home reads the published version number into its static num field.
 */
using Android;
using Android.Graphics;
using Android.Widget;

namespace DrataRel.Tests
{
	public class HomeTests : PhoneTest
	{
		/// <summary>
		/// The count is stored as a string here, and the image path is one the tests never create.
		/// </summary>
		const string Post = """{"imageUrl":"file:///nowhere.jpg","title":"T","body":"B","date":"D","count":"4"}""";

		[Fact]
		public void Feed_shows_each_notification_with_an_image_in_key_order()
		{
			// A file URI for a temporary file, so the feed can load real image bytes.
			var image = new Uri(Photo(7, 8)).AbsoluteUri;
			// Keys are seeded out of order. n0 has no imageUrl and must be left out, and the
			// numeric count 0 must show as the text 0.
			Seed("settings/notifications", $$$"""
				{"n2":{"imageUrl":"{{{image}}}","title":"Second","body":"B2","date":"D2","count":"3"},
				"n1":{"imageUrl":"{{{image}}}","title":"First","body":"B1","date":"D1","count":0},
				"n0":{"title":"No image","body":"B0","date":"D0","count":"1"}}
				""");
			Start(Resource.Id.homeBtn);

			Assert.Equal(new[] { "First", "Second" }, Texts(Resource.Id.notificationTitle));
			Assert.Equal(new[] { "B1", "B2" }, Texts(Resource.Id.notificationBody));
			Assert.Equal(new[] { "D1", "D2" }, Texts(Resource.Id.notifyDate));
			Assert.Equal(new[] { "0", "3" }, Texts(Resource.Id.likesCount));
			Assert.Equal(new byte[] { 7, 8 }, ((Bitmap)Find<ImageView>(Resource.Id.notifyImage, 2).Image).Bytes);
		}

		[Fact]
		public void Liking_raises_the_count_once_and_records_the_key()
		{
			Seed("settings/notifications/n1", Post);
			Start(Resource.Id.homeBtn);
			Tap(Resource.Id.likes);
			// The second tap only toasts; the count stays 5, stored as a string like the seed.
			Tap(Resource.Id.likes);

			Assert.Equal("5", Find<TextView>(Resource.Id.likesCount).Text);
			Assert.Equal("5", Read("settings/notifications/n1/count").Value);
			Assert.Equal(new[] { "n1" }, Read("users/me/keys").Children.Select(k => k.Child("key").Value));
			Assert.Contains(MainActivity.userKeys, k => k.key == "n1");
			Assert.Equal(new[] { "Thanks For Liking", "You Already Liked This Post" }, Device.Toasts);
		}

		[Fact]
		public void A_like_adds_to_the_likes_others_gave_since_the_feed_loaded()
		{
			Seed("settings/notifications/n1", Post);
			Start(Resource.Id.homeBtn);
			// After loading, the count is raised to 6 elsewhere and drained in. The like must then
			// give 7, one above the current database value rather than above the 4 first shown.
			Seed("settings/notifications/n1/count", "\"6\"");
			Device.Drain();
			Tap(Resource.Id.likes);

			Assert.Equal("7", Read("settings/notifications/n1/count").Value);
			Assert.Equal("7", Find<TextView>(Resource.Id.likesCount).Text);
		}

		[Fact]
		public void A_post_liked_before_the_start_is_not_liked_again()
		{
			Seed("settings/notifications/n1", Post);
			// The like is seeded before start, so MainActivity's key list already holds n1 when
			// the button is tapped.
			Seed("users/me/keys/-a/key", "\"n1\"");
			Start(Resource.Id.homeBtn);
			Tap(Resource.Id.likes);

			Assert.Equal("You Already Liked This Post", Assert.Single(Device.Toasts));
			Assert.Equal("4", Read("settings/notifications/n1/count").Value);
		}

		[Fact]
		public void Home_reads_the_newest_version_number()
		{
			Seed("settings/Version/NewVersion", "42");
			Start(Resource.Id.homeBtn);

			Assert.Equal(42, Home.num);
		}
	}
}
