/*
 * Drives the admin screen, opened from MainActivity's admin button. It checks the database,
 * toasts, clipboard and stored uploads after searching users, granting weekly or monthly access,
 * publishing a version, and picking, capturing, retrying or deleting a photo. It also sends a
 * notification that the home feed then lists.
 */
using Android;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Plugin.Media;

namespace DrataRel.Tests
{
	public class AdminTests : PhoneTest
	{
		/// <summary>
		/// Three users: b carries old SubscriptionStatus and PaymentType fields that a grant must
		/// remove, and c has no Email.
		/// </summary>
		const string Users = """
			{"a":{"DisplayName":"Ama Mensah","Email":"ama@x.com"},
			"b":{"DisplayName":"Kofi","Email":"kofi@x.com","SubscriptionStatus":"old","PaymentType":2},
			"c":{"DisplayName":"Ama Two"}}
			""";

		[Fact]
		public void Search_by_uid_name_or_email_in_any_case_shows_the_last_match()
		{
			Seed("users", Users);
			Start(Resource.Id.adminBtn);
			// Typing updates the result at once. MENSAH matches a's name in any case, b matches
			// only b's uid, and two matches only c, for which the buttons must stay hidden. @X.COM
			// matches both a's and b's emails, so the later b is shown.
			foreach (var (search, name) in new[] { ("MENSAH", "Ama Mensah"), ("b", "Kofi"), ("two", null), ("@X.COM", "Kofi") })
			{
				Enter(Resource.Id.searchText, search);
				Assert.Equal(name == null ? ViewStates.Gone : ViewStates.Visible, Find<View>(Resource.Id.buttonsContainer).Visibility);
				if (name != null)
					Assert.Equal(name, Find<TextView>(Resource.Id.username).Text);
			}
			// The email and uid fields still show b from the last search.
			Assert.Equal(("kofi@x.com", "b"), (Find<TextView>(Resource.Id.userEmail).Text, Find<TextView>(Resource.Id.userUid).Text));
		}

		[Theory]
		[InlineData(Resource.Id.weekly, 7, "", "empty")]
		[InlineData(Resource.Id.monthly, 30, "MM-1", "MM-1")]
		public void A_grant_gives_the_selected_user_the_subscription_and_a_payment_record(int button, int days, string momo, string recorded)
		{
			Seed("users", Users);
			Start(Resource.Id.adminBtn);
			Enter(Resource.Id.searchText, "kofi");
			Enter(Resource.Id.momoEntry, momo);
			Tap(button);

			var user = Read("users/b");
			// The end is rebuilt from the stored date and time strings. It must fall in the minute
			// before now plus the days, for example seven days ahead for weekly.
			var end = DateTime.Parse(user.Child("EndDate").Value + " " + user.Child("EndTime").Value);
			Assert.InRange(end, DateTime.Now.AddDays(days).AddMinutes(-1), DateTime.Now.AddDays(days));
			Assert.Equal(true, user.Child("DalvobexPlus").Value);
			Assert.False(user.HasChild("SubscriptionStatus") || user.HasChild("PaymentType"));
			var payment = Assert.Single(user.Child("payment_history").Children);
			Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), payment.Child("Date").Value);
			Assert.True(payment.HasChild("Time") && payment.HasChild("Note"));
			// An empty mobile money entry must be stored as the word empty, while MM-1 is stored
			// as typed.
			Assert.Equal(recorded, payment.Child("MobileMoneyID").Value);
			Assert.Equal("Subscription Update Done!", Assert.Single(Device.Toasts));
		}

		[Fact]
		public void A_grant_with_no_user_selected_shows_the_error_and_writes_nothing()
		{
			Seed("users", Users);
			Start(Resource.Id.adminBtn);
			Tap(Resource.Id.weekly);
			Tap(Resource.Id.monthly);

			// With no search made, both buttons only toast an error, and no user gains the flag.
			Assert.Equal(2, Device.Toasts.Count(t => t.StartsWith("error ")));
			Assert.DoesNotContain(Read("users").Children, u => u.HasChild("DalvobexPlus"));
		}

		[Fact]
		public void Update_publishes_a_version_number_and_ignores_other_text()
		{
			Start(Resource.Id.adminBtn);
			Enter(Resource.Id.update_Entry, "12");
			Tap(Resource.Id.updateBtn);
			Enter(Resource.Id.update_Entry, "twelve");
			Tap(Resource.Id.updateBtn);

			// The text twelve is not numeric, so the stored value stays the integer 12 from the
			// first tap.
			Assert.Equal(12, Read("settings/Version/NewVersion").Value);
		}

		[Theory]
		[InlineData(Resource.Id.fromPhone)]
		[InlineData(Resource.Id.capturebtn)]
		public void A_photo_from_the_phone_or_the_camera_is_uploaded_and_previewed(int button)
		{
			Start(Resource.Id.adminBtn);
			CrossMedia.Current.Photo = Photo(1, 2, 3);
			Tap(button);

			Assert.Equal(new byte[] { 1, 2, 3 }, ((Bitmap)Find<ImageView>(Resource.Id.imagePreview).Image).Bytes);
			Assert.Equal(ViewStates.Visible, Find<View>(Resource.Id.delete).Visibility);
			Assert.Equal(ViewStates.Gone, Find<View>(Resource.Id.progressBar1).Visibility);
		}

		[Fact]
		public void Nothing_is_uploaded_when_the_camera_is_cancelled_or_picking_is_not_supported()
		{
			Start(Resource.Id.adminBtn);
			// No photo is set yet, so the capture must act as a cancel and add no toast; only the
			// unsupported pick toasts.
			Tap(Resource.Id.capturebtn);
			CrossMedia.Current.Photo = Photo(1);
			CrossMedia.Current.IsPickPhotoSupported = false;
			Tap(Resource.Id.fromPhone);

			Assert.Equal("Upload not supported on this device", Assert.Single(Device.Toasts));
			Assert.Null(Find<ImageView>(Resource.Id.imagePreview).Image);
		}

		[Fact]
		public void A_failed_upload_reports_the_error_and_retry_uploads_again()
		{
			Start(Resource.Id.adminBtn);
			Tap(Resource.Id.retryUpload);

			// Retrying before any photo fails, and the toast must carry the same text that was
			// copied to the clipboard.
			Assert.Equal("Error: " + Device.Clipboard.PrimaryClip.Text, Assert.Single(Device.Toasts));
			Assert.Equal(ViewStates.Visible, Find<View>(Resource.Id.retryUpload).Visibility);
			Assert.Equal(ViewStates.Gone, Find<View>(Resource.Id.progressBar1).Visibility);

			CrossMedia.Current.Photo = Photo(4);
			Tap(Resource.Id.fromPhone);
			// Uploads land as files under uid me in the bucket's folder below the temp directory;
			// the retry must add exactly one more file.
			var folder = Path.Combine(Path.GetTempPath(), "firebase-storage", "your-storage-bucket.example", "users", "me", "photos");
			var uploads = Directory.GetFiles(folder).Length;
			Tap(Resource.Id.retryUpload);

			Assert.Equal(uploads + 1, Directory.GetFiles(folder).Length);
			Assert.Equal(ViewStates.Gone, Find<View>(Resource.Id.retryUpload).Visibility);
		}

		[Theory]
		[InlineData(false, Resource.Drawable.profile_photo_blue)]
		[InlineData(true, Resource.Drawable.profile_photo_white)]
		public void Deleting_the_preview_restores_the_placeholder_and_forgets_the_image(bool night, int placeholder)
		{
			Start(Resource.Id.adminBtn);
			CrossMedia.Current.Photo = Photo(5);
			Tap(Resource.Id.fromPhone);
			// Night mode is switched after the pick, so the placeholder must follow the mode at
			// the time of deletion.
			Device.Configuration.UiMode = night ? UiMode.NightYes : UiMode.NightNo;
			Tap(Resource.Id.delete);
			Enter(Resource.Id.notifyTitle, "T");
			Enter(Resource.Id.notifyBody, "B");
			// Sending after the delete must write nothing, as the image was forgotten.
			Tap(Resource.Id.sendBtn);

			Assert.Equal(placeholder, Find<ImageView>(Resource.Id.imagePreview).Image);
			Assert.Equal(ViewStates.Gone, Find<View>(Resource.Id.delete).Visibility);
			Assert.False(Read("settings/notifications").Exists());
		}

		[Fact]
		public void Send_publishes_a_complete_notification_that_home_then_shows()
		{
			Start(Resource.Id.adminBtn);
			Enter(Resource.Id.notifyTitle, "Title");
			Enter(Resource.Id.notifyBody, "Body");
			// This first send has no image yet and writes nothing, and the send with an empty body
			// after the pick writes nothing either, so only the third send is stored.
			Tap(Resource.Id.sendBtn);
			CrossMedia.Current.Photo = Photo(6);
			Tap(Resource.Id.fromPhone);
			Enter(Resource.Id.notifyBody, "");
			Tap(Resource.Id.sendBtn);
			Enter(Resource.Id.notifyBody, "Body");
			Tap(Resource.Id.sendBtn);

			var sent = Assert.Single(Read("settings/notifications").Children);
			Assert.Contains("/users/me/photos/", (string)sent.Child("imageUrl").Value);
			Assert.Equal(new object[] { "Title", "Body", 0 }, new[] { "title", "body", "count" }.Select(k => sent.Child(k).Value));
			Assert.Matches(@"^Date: \d\d:\d\d:\d\d \| \d{4}-\d\d-\d\d$", (string)sent.Child("date").Value);
			Assert.Equal("Message Update Successful", Assert.Single(Device.Toasts));
			// Removing the admin screen makes MainActivity current again, so its home button can
			// be tapped.
			Device.Screens.Remove(Device.Current);
			Tap(Resource.Id.homeBtn);
			Assert.Equal(new[] { "Title" }, Texts(Resource.Id.notificationTitle));
		}
	}
}
