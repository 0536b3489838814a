/*
 * Runs an admin screen that finds a user, grants them a paid period, publishes notification posts
 * with an uploaded image, and sets the app's new version number. OnCreate wires the views and
 * registers the activity as a listener on the "users" node, so OnDataChange refills usersList on
 * every change. Typing in the search box filters that list, and the last match becomes
 * selectedUser, which the weekly and monthly handlers write to. The camera and gallery handlers
 * read a photo into ImageArray and pass it to UploadImage. The URL it returns lands in downloadUrl
 * for Send_Click to publish, and DeletePre_Click clears both.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Widget;
using Android.Text;
using Android.Views;
using Firebase.Database;
using Plugin.Media;
using System;
using Firebase.Storage;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase.Auth;
using FFImageLoading;
using System.Threading.Tasks;
using System.Text.Json.Serialization;
using FFImageLoading.Work;
using Android;
using FFImageLoading.Extensions;
using static System.Net.Mime.MediaTypeNames;
using System.Data;
using static Android.Widget.TextView;
using static LoginWithGoogle.Helpers.DataListener;

namespace DrataRel
{

	[Activity(Label = "AdminActivity")]
	public class AdminActivity : Android.App.Activity, IValueEventListener
	{

		EditText searchText, title, body, momoText, versionEntry;
		EditText urlTextView;
		TextView userName, userEmail, userUid;
		Button send, weekly, monthly, done;
		LinearLayout buttons;
		/// <summary>
		/// Rebuilt by OnDataChange, and it holds only users that have both DisplayName and Email,
		/// so the search never finds the others.
		/// </summary>
		List<Users> usersList = new List<Users>();
		/// <summary>
		/// Read once when the activity is constructed; UploadImage uses it as the storage folder
		/// for every uploaded image.
		/// </summary>
		private string Uid = MainActivity.AuthUserUid;
		/// <summary>
		/// Stays null until a search matches; it then always holds the last match, which is the
		/// user the labels show.
		/// </summary>
		private Users? selectedUser = null;
		private bool isChecked = false;
		/// <summary>
		/// Days added to the current time, so both periods keep the clock time of the moment they
		/// are granted.
		/// </summary>
		private const int weeklyDays = 7;
		private const int monthlyDays = 30;
		private DateTime newExpirationDate;
		private DateTime currentDateTime;
		/// <summary>
		/// Holds the bytes of the last picked or captured photo so a retry can upload the same
		/// image again; DeletePre_Click resets it to null.
		/// </summary>
		private byte[] ImageArray;
		/// <summary>
		/// Set from UploadImage's result, so it becomes null after a failed upload as well as after
		/// a delete; Send_Click will not publish while it is empty.
		/// </summary>
		private string? downloadUrl;
		private ImageView capture, fromPhone, imagePre, deletePre, retryUpload;
		private ProgressBar uploadProgress;
		public static FirebaseAuth firebaseAuth;
		DatabaseReference databaseReference;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.admin_layout);
			searchText = FindViewById<EditText>(Resource.Id.searchText);
			versionEntry = FindViewById<EditText>(Resource.Id.update_Entry);
			momoText = FindViewById<EditText>(Resource.Id.momoEntry);
			title = FindViewById<EditText>(Resource.Id.notifyTitle);
			body = FindViewById<EditText>(Resource.Id.notifyBody);
			buttons = FindViewById<LinearLayout>(Resource.Id.buttonsContainer);
			userName = FindViewById<TextView>(Resource.Id.username);
			userEmail = FindViewById<TextView>(Resource.Id.userEmail);
			userUid = FindViewById<TextView>(Resource.Id.userUid);
			send = FindViewById<Button>(Resource.Id.sendBtn);
			done = FindViewById<Button>(Resource.Id.updateBtn);
			monthly = FindViewById<Button>(Resource.Id.monthly);
			weekly = FindViewById<Button>(Resource.Id.weekly);
			weekly.Click += Weekly_Click;
			done.Click += Done_Click;
			monthly.Click += Monthly_Click;
			searchText.TextChanged += SearchText_TextChanged;
			send.Click += Send_Click;
			capture = FindViewById<ImageView>(Resource.Id.capturebtn);
			capture.Click += Capture_Click;
			fromPhone = FindViewById<ImageView>(Resource.Id.fromPhone);
			fromPhone.Click += FromPhone_Click;
			uploadProgress = FindViewById<ProgressBar>(Resource.Id.progressBar1);
			// Kept hidden until UploadImage starts an upload.
			uploadProgress.Visibility = ViewStates.Invisible;
			imagePre = FindViewById<ImageView>(Resource.Id.imagePreview);
			deletePre = FindViewById<ImageView>(Resource.Id.delete);
			deletePre.Click += DeletePre_Click;
			retryUpload = FindViewById<ImageView>(Resource.Id.retryUpload);
			retryUpload.Click += RetryUpload_Click;
			databaseReference = FirebaseDatabase.Instance.GetReference("users");
			// Registering the activity here makes OnDataChange run once with the current users and
			// again on every change below that node.
			databaseReference.AddValueEventListener(this);
		}

		/// <summary>
		/// Parses the version box as an integer and writes it to settings/Version/NewVersion, which
		/// Home reads into Home.num. Empty or non-numeric text makes int.Parse throw, and the catch
		/// then drops the write without any message.
		/// </summary>
		private void Done_Click(object? sender, EventArgs e)
		{
			try
			{
				int versionNum = int.Parse(versionEntry.Text);
				FirebaseDatabase database = FirebaseDatabase.Instance;
				DatabaseReference databaseReference = database.GetReference("settings");

				databaseReference.Child("Version")
					.Child("NewVersion")
					.SetValue(versionNum);
			}
			catch (System.Exception erro)
			{

			}
		}

		private void Monthly_Click(object? sender, EventArgs e)
		{
			UpdateMonthlySubscription(2);
		}

		private void Weekly_Click(object? sender, EventArgs e)
		{
			UpdateWeeklySubscription(1);
		}

		/// <summary>
		/// AddDays keeps the time of day and rolls over month and year ends. For example, 10:15:00
		/// plus 7 days gives 10:15:00 on the day a week later.
		/// </summary>
		public DateTime CalculateNextBillingDate(DateTime currentBillingDate, int daysToAdd)
		{
			return currentBillingDate.AddDays(daysToAdd);
		}

		/// <summary>
		/// Grants the selected user access ending seven days from now. It clears SubscriptionStatus
		/// and PaymentType, sets DalvobexPlus to true, stores the end as separate EndDate and
		/// EndTime strings, and then appends a payment_history record. Each SetValue is a separate
		/// write. If no user has been selected, reading selectedUser.Uid throws, and the catch
		/// shows the error in a toast without writing anything.
		/// </summary>
		public void UpdateWeeklySubscription(int paymentType)
		{
			try
			{
				currentDateTime = DateTime.Now;
				string mobileMoneyId = momoText.Text.ToString();
				string selectedUserUidString = selectedUser.Uid.ToString();

				// An empty mobile money box is stored as "empty", so every history record has a
				// MobileMoneyID value.
				if (mobileMoneyId == "")
				{
					mobileMoneyId = "empty";
				}
				newExpirationDate = CalculateNextBillingDate(currentDateTime, weeklyDays);
				// Dates use yyyy-MM-dd and times use 24-hour HH:mm:ss, so the stored strings sort
				// in time order as plain text.
				string currentDate = currentDateTime.ToString("yyyy-MM-dd");
				string currentTime = currentDateTime.ToString("HH:mm:ss");
				string noteText = "This Payment Is Or Was Verify By Us (@DalvoBex).";
				string newTime = newExpirationDate.ToString("HH:mm:ss");
				string newDate = newExpirationDate.ToString("yyyy-MM-dd");
				DatabaseReference databaseReference = FirebaseDatabase.Instance
					.GetReference("users")
					.Child(selectedUserUidString);
				databaseReference.Child("SubscriptionStatus").RemoveValue();
				databaseReference.Child("DalvobexPlus").SetValue(true);
				databaseReference.Child("EndDate").SetValue(newDate);
				databaseReference.Child("EndTime").SetValue(newTime);
				databaseReference.Child("PaymentType").RemoveValue();
				// Create a data object to write to the database
				DatabaseReference historyData = FirebaseDatabase.Instance
					.GetReference("users")
					.Child(selectedUserUidString).Child("payment_history")
					.Push();
				// Push created a fresh, time-ordered key under payment_history, so each grant adds
				// a new record instead of overwriting the previous one.
				historyData.Child("Date").SetValue(currentDate);
				historyData.Child("Time").SetValue(currentTime);
				historyData.Child("Note").SetValue(noteText);
				historyData.Child("MobileMoneyID").SetValue(mobileMoneyId);


				Toast.MakeText(this, "Subscription Update Done!", ToastLength.Short).Show();
			}
			catch (System.Exception erro)
			{
				Toast.MakeText(this, "error " +  erro, ToastLength.Short).Show();
			}

		}


		/// <summary>
		/// Performs the same writes as the weekly update but adds 30 days, not one calendar month.
		/// For example, a grant made at 09:00 ends at 09:00 thirty days later, whatever the month
		/// length.
		/// </summary>
		public void UpdateMonthlySubscription(int paymentType)
		{
			try
			{
				currentDateTime = DateTime.Now;
				string mobileMoneyId = momoText.Text.ToString();
				string selectedUserUidString = selectedUser.Uid.ToString();

				if (mobileMoneyId == "")
				{
					mobileMoneyId = "empty";
				}
				newExpirationDate = CalculateNextBillingDate(currentDateTime, monthlyDays);
				string currentDate = currentDateTime.ToString("yyyy-MM-dd");
				string currentTime = currentDateTime.ToString("HH:mm:ss");
				string noteText = "This Payment Is Or Was Verify By Us (@DalvoBex).";
				string newTime = newExpirationDate.ToString("HH:mm:ss");
				string newDate = newExpirationDate.ToString("yyyy-MM-dd");
				DatabaseReference databaseReference = FirebaseDatabase.Instance
					.GetReference("users")
					.Child(selectedUserUidString);
				databaseReference.Child("SubscriptionStatus").RemoveValue();
				databaseReference.Child("DalvobexPlus").SetValue(true);
				databaseReference.Child("EndDate").SetValue(newDate);
				databaseReference.Child("EndTime").SetValue(newTime);
				databaseReference.Child("PaymentType").RemoveValue();
				// Create a data object to write to the database
				DatabaseReference historyData = FirebaseDatabase.Instance
					.GetReference("users")
					.Child(selectedUserUidString).Child("payment_history")
					.Push();
				historyData.Child("Date").SetValue(currentDate);
				historyData.Child("Time").SetValue(currentTime);
				historyData.Child("Note").SetValue(noteText);
				historyData.Child("MobileMoneyID").SetValue(mobileMoneyId);


				Toast.MakeText(this, "Subscription Update Done!", ToastLength.Short).Show();
			}
			catch (System.Exception erro)
			{
				Toast.MakeText(this, "error " + erro, ToastLength.Short).Show();
			}

		}

		/// <summary>
		/// Publishes a post under settings/notifications only when title, body and an uploaded
		/// image URL are all non-empty; otherwise it does nothing and shows no message. Push only
		/// generates the key on the client, so nothing is written when the check fails.
		/// </summary>
		private void Send_Click(object? sender, EventArgs e)
		{
			DateTime now = DateTime.Now;
			string dateString = now.ToString("yyyy-MM-dd");
			string timeString = now.ToString("HH:mm:ss");
			// Puts the time before the date, as "Date: <time> | <date>"; Home shows this string as
			// it is.
			string currentDateTimeString = "Date: " + timeString + " | " + dateString;
			string getSendTitle = title.Text;
			string getSendBody = body.Text;
			string getSendImage = downloadUrl;

			// Firebase Realtime Database reference
			DatabaseReference databaseReference = FirebaseDatabase.Instance
				.GetReference("settings").Child("notifications").Push();

			// Save the download URL to Firebase Realtime Database

			if (!string.IsNullOrEmpty(getSendBody) && !string.IsNullOrEmpty(getSendTitle) && !string.IsNullOrEmpty(getSendImage))
			{
				                                                                                            databaseReference.Child("imageUrl").SetValue(getSendImage);
				databaseReference.Child("title").SetValue(getSendTitle);
				databaseReference.Child("body").SetValue(getSendBody);
				databaseReference.Child("date").SetValue(currentDateTimeString);
				// Likes start at 0. Home's LikeCount transaction later parses whatever value is
				// stored and writes back the incremented count.
				databaseReference.Child("count").SetValue(0);
				Toast.MakeText(this, "Message Update Successful", ToastLength.Short).Show();
			}
		}

		/// <summary>
		/// Lets the user pick a gallery photo at full size with compression quality 40, reads its
		/// file into ImageArray and uploads it. A cancelled pick returns null and changes nothing;
		/// any exception is swallowed without a message.
		/// </summary>
		private async void FromPhone_Click(object? sender, EventArgs e)
		{
			try
			{
				await CrossMedia.Current.Initialize();

				if (!CrossMedia.Current.IsPickPhotoSupported)
				{
					Toast.MakeText(this, "Upload not supported on this device", ToastLength.Short).Show();
					return;
				}

				var photo = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
				{
					PhotoSize = Plugin.Media.Abstractions.PhotoSize.Full,
					CompressionQuality = 40
				});

				if (photo != null)
				{
					ImageArray = File.ReadAllBytes(photo.Path);

					var bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(ImageArray, 0, ImageArray.Length);
					downloadUrl = await UploadImage(ImageArray);
				}
			}
			catch (Exception) { }
		}


		/// <summary>
		/// Takes a camera photo at medium size with compression quality 40, named myimage.jpg in
		/// the "sample" directory, then reads and uploads it like FromPhone_Click does.
		/// </summary>
		private async void Capture_Click(object? sender, EventArgs e)
		{
			try
			{
				await CrossMedia.Current.Initialize();

				var photo = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
				{
					PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
					CompressionQuality = 40,
					Name = "myimage.jpg",
					Directory = "sample"
				});

				if (photo != null)
				{
					ImageArray = File.ReadAllBytes(photo.Path);
					// Convert the byte array to a Bitmap
					var bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(ImageArray, 0, ImageArray.Length);
					downloadUrl = await UploadImage(ImageArray);
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Uploads the same ImageArray again. The retry button is only made visible by UploadImage
		/// after a failed upload.
		/// </summary>
		private async void RetryUpload_Click(object? sender, EventArgs e)
		{
			// Upload byte array to Firebase Storage

				downloadUrl = await UploadImage(ImageArray);
		}


		/// <summary>
		/// Masks UiMode down to its night bits, so the result is true only for NightYes; both
		/// NightNo and an undefined night mode give false.
		/// </summary>
		private bool IsDarkTheme()
		{
			var configuration = Resources.Configuration;
			var uiMode = configuration.UiMode;
			var darkTheme = (uiMode & UiMode.NightMask) == UiMode.NightYes;
			return darkTheme;
		}

		/// <summary>
		/// Acts only when an image is held. It restores the placeholder drawable that matches the
		/// theme and clears both the bytes and the URL, so Send_Click refuses to publish until a
		/// new upload succeeds.
		/// </summary>
		private void DeletePre_Click(object? sender, EventArgs e)
		{

			if (ImageArray != null)
			{

				if (IsDarkTheme())
				{
					imagePre.SetImageResource(Resource.Drawable.profile_photo_white);
				}
				else
				{
					imagePre.SetImageResource(Resource.Drawable.profile_photo_blue);
				}
				ImageArray = null;
				downloadUrl = null;
				deletePre.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Places the text on the clipboard as the primary clip under the label "Your UID".
		/// UploadImage uses it to copy error details.
		/// </summary>
		private void CopyToClipboard(string text)
		{
			Android.Content.ClipboardManager clipboardManager = (Android.Content.ClipboardManager)GetSystemService(Context.ClipboardService);
			ClipData clipData = ClipData.NewPlainText("Your UID", text);
			clipboardManager.PrimaryClip = clipData;
		}

		/// <summary>
		/// Shows an indeterminate progress bar, hides the retry button, and uploads the bytes to
		/// users/&lt;Uid&gt;/photos/&lt;new GUID&gt;.jpg, awaiting the returned URL. On success it
		/// hides the progress bar, previews the uploaded image and shows the delete button. On any
		/// exception it shows a toast, copies the error to the clipboard, hides the progress bar,
		/// shows the retry button and returns null.
		/// </summary>
		private async Task<string?> UploadImage(byte[] imageArray)
		{
			try
			{
				uploadProgress.Visibility = ViewStates.Visible;
				uploadProgress.Indeterminate = true;
				retryUpload.Visibility = ViewStates.Gone;
				// Create a FirebaseStorage instance
				using (var stream = new MemoryStream(imageArray))
				{
					// A fresh GUID names each upload, so earlier uploads are never overwritten.
					var task = new FirebaseStorage("your-storage-bucket.example")
	.Child("users/" + Uid + "/photos")
	.Child($"{Guid.NewGuid()}.jpg")
	.PutAsync(stream);
					var uploadedUrl = await task;
					if (uploadedUrl != null)
					{
						System.Console.WriteLine($"Download URL: {uploadedUrl}");
						uploadProgress.Indeterminate = false;

						uploadProgress.Visibility = ViewStates.Gone;

						// The preview loads from the uploaded URL rather than from the local
						// bytes, so it shows exactly the image a post will link to.
						LoadImage(uploadedUrl, imagePre);
						deletePre.Visibility = ViewStates.Visible;
					}

					return uploadedUrl;
				}

			}
			catch (Firebase.Storage.FirebaseStorageException e)
			{
				System.Console.WriteLine($"Upload Error: {e.ToString()}");
				Toast.MakeText(this, "Error: " + e.ToString(), ToastLength.Short).Show();
				CopyToClipboard(e.ToString());
				uploadProgress.Indeterminate = false;
				uploadProgress.Visibility = ViewStates.Gone;
				retryUpload.Visibility = ViewStates.Visible;
				return null;
			}
			catch (Exception e)
			{
				System.Console.WriteLine($"Upload Error: {e.ToString()}");
				Toast.MakeText(this, "Error: " + e.ToString(), ToastLength.Short).Show();
				CopyToClipboard(e.ToString());
				uploadProgress.Indeterminate = false;
				uploadProgress.Visibility = ViewStates.Gone;
				retryUpload.Visibility = ViewStates.Visible;
				return null;
			}
		}


		/// <summary>
		/// Loads the URL into the view with FFImageLoading, retrying up to 100 times with a 1000 ms
		/// delay between attempts.
		/// </summary>
		private void LoadImage(string url, ImageView view)
		{
			ImageService.Instance
			.LoadUrl(url)
			.Retry(100, 1000)
			.Into(view);
		}



		/// <summary>
		/// Matches the typed text case-insensitively as a substring of each user's Uid, DisplayName
		/// or Email. The loop overwrites the labels on each pass, so they end on the last match,
		/// the same user stored in selectedUser. Empty text matches everyone, because Contains("")
		/// is true. With no match, the action buttons are hidden and the previous selectedUser is
		/// kept.
		/// </summary>
		private void SearchText_TextChanged(object? sender, TextChangedEventArgs e)
		{
			try
			{
				string searchText = e.Text.ToString().ToLowerInvariant();

				var filteredUsers = usersList.Where(user =>

					user.Uid.ToLowerInvariant().Contains(searchText) ||
					user.DisplayName.ToLowerInvariant().Contains(searchText) ||
					user.Email.ToLowerInvariant().Contains(searchText)).ToList();


				// Hide buttons if no results found
				if (filteredUsers.Any())
				{
					buttons.Visibility = ViewStates.Visible;

					foreach (var user in filteredUsers)
					{
						userName.Text = user.DisplayName.ToString();
						userEmail.Text = user.Email.ToString();
						userUid.Text = user.Uid.ToString();
					}
					selectedUser = filteredUsers.Last();
				}
				else
				{
					buttons.Visibility = ViewStates.Gone;
				}
			}
			catch (Exception)
			{

			}
		}

	
		/// <summary>
		/// Listener errors are ignored, so usersList keeps whatever it last held.
		/// </summary>
		public void OnCancelled(DatabaseError error)
		{

		}

		/// <summary>
		/// Rebuilds usersList from scratch, using each child's key as the Uid, but only while the
		/// node exists. If the node is removed, the old list stays in place.
		/// </summary>
		public void OnDataChange(DataSnapshot snapshot)
		{
			if (snapshot.Exists())
			{
				usersList.Clear();
				foreach (var dataSnapshot in snapshot.Children.ToEnumerable())
				{
					var users = new Users();
					users.Uid = dataSnapshot.Key;

					if (dataSnapshot.HasChild("DisplayName") && dataSnapshot.HasChild("Email"))
				{
						users.DisplayName = dataSnapshot.Child("DisplayName").Value.ToString();
						users.Email = dataSnapshot.Child("Email").Value.ToString();
						usersList.Add(users);
				}


				}
			}
		}



	}
}
