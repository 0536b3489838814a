/*
 * Shows the posts under settings/notifications as a feed with like buttons, and records the latest
 * app version number. OnCreate registers the activity on the whole "settings" node. The first
 * snapshot that contains notifications fills notificationMsg, UpdateUi inflates one row per post,
 * and the loaded flag stops later changes from rebuilding the feed. A like runs a LikeCount
 * transaction on the post's count, records the post key under the current user's keys, and adds it
 * to userKeys so that post can't be liked again. The version is read from every snapshot into the
 * static num.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Extensions;
using Firebase.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using static LoginWithGoogle.Helpers.DataListener;

namespace DrataRel
{
	[Activity(Label = "Home")]
	public class Home : Android.App.Activity, IValueEventListener
	{
		public LinearLayout notificationContainer, notifyMenu;
        public View notifyMain;
		public ImageView notifyImage;

		/// <summary>
		/// Each dictionary is one post, keyed imageUrl, title, body, count, date and key.
		/// </summary>
		List<Dictionary<string, string>> notificationMsg;
		/// <summary>
		/// This is the same list object as MainActivity.userKeys, so likes added here are visible
		/// there too.
		/// </summary>
		public List<Keys> userKeys;
		private bool loaded;
        public static int num;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.home_layout);
			notificationContainer = FindViewById<LinearLayout>(Resource.Id.notification_container);

			var databaseReference = FirebaseDatabase.Instance.GetReference("settings");
			databaseReference.AddValueEventListener(this);
			userKeys = MainActivity.userKeys;
			// The starter entry with empty values is cleared before the first fill, so UpdateUi
			// never renders it.
			notificationMsg = new List<Dictionary<string, string>>
			{
				new Dictionary<string, string>
				{
					{ "imageUrl", "" },
					{ "title", "" },
					{ "body", "" },
					{ "count", "" },
                    { "date", "" },
                    { "key", "" }
				}
			};
		}


		public void OnCancelled(DatabaseError error)
		{

		}

		public void OnDataChange(DataSnapshot snapshot)
		{
			if (snapshot.Exists())
			{

				// Only the first snapshot with notifications builds the feed; posts added
				// afterwards appear only when the activity is created again.
				if (snapshot.HasChild("notifications") && !loaded)
				{
					notificationMsg.Clear();
					// The notifications node exists in the snapshot
					DataSnapshot notificationSnapshot = snapshot.Child("notifications");

					if (notificationSnapshot != null && notificationSnapshot.Exists())
					{
						// Iterate over each notification
						foreach (DataSnapshot itemSnapshot in notificationSnapshot.Children.ToEnumerable())
						{
							// Read the values of each notification
							string imageUrl = itemSnapshot.Child("imageUrl")?.GetValue(true)?.ToString();
							string title = itemSnapshot.Child("title")?.GetValue(true)?.ToString();
							string body = itemSnapshot.Child("body")?.GetValue(true)?.ToString();
							string date = itemSnapshot.Child("date")?.GetValue(true)?.ToString();
							string count = itemSnapshot.Child("count")?.GetValue(true)?.ToString();
                           // The push key identifies the post, both for liking and for the user's
                           // record of likes.
                           string key = itemSnapshot.Key;


                            // If all values are non-null, create the dictionary
                            if (!string.IsNullOrEmpty(imageUrl) && !string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(body) && !string.IsNullOrEmpty(date))
							{
								notificationMsg.Add(new Dictionary<string, string>
						{
							{ "imageUrl", imageUrl },
							{ "title", title },
							{ "body", body },
							{ "count", count },
                            { "key", key },
                            {"date", date}
						});
							}
						}
						// Call a method to update the UI with the notification data
						UpdateUi();
						loaded = true;
					}
				}

				if (snapshot.HasChild("Version"))
				{
					// Runs for every snapshot, not just the first, so num follows each version
					// change.
					num = (int)snapshot.Child("Version").Child("NewVersion").GetValue(true);
				}

			}
		}

		/// <summary>
		/// Clears the container and inflates one notification_row per post with 8 dp margins on
		/// every side; a row that throws while being built is skipped silently.
		/// </summary>
		public void UpdateUi()
		{
			notificationContainer.RemoveAllViews();
			// Iterate over the notificationMsg list and add views to the container
			foreach (var notification in notificationMsg)
			{
				var imageUrl = notification["imageUrl"];
				var title = notification["title"];
				var body = notification["body"];
				var date = notification["date"];
				var count = notification["count"];
				var notificationKey = notification["key"];

                try
				{
                    var view = LayoutInflater.Inflate(Resource.Layout.notification_row, null);

                    // Set the data to the views in your XML layout
                    var notificationImage = view.FindViewById<ImageView>(Resource.Id.notifyImage);
                    var likes = view.FindViewById<ImageView>(Resource.Id.likes);
                    var notificationTitle = view.FindViewById<TextView>(Resource.Id.notificationTitle);
                    var notificationBody = view.FindViewById<TextView>(Resource.Id.notificationBody);
                    var notifyDate = view.FindViewById<TextView>(Resource.Id.notifyDate);
                    var likesCount = view.FindViewById<TextView>(Resource.Id.likesCount);

					// Each handler captures its own post's key and its own row's count label.
					likes.Click += delegate
					{
						if (userKeys.Any(k => k.key == notificationKey))
						{
							// Toast indicating the post was already liked
							Toast.MakeText(this, "You Already Liked This Post", ToastLength.Short).Show();
						}
						else
						{
                            // The transaction increments the count as stored on the server, so
                            // concurrent likes from other users are not lost.
                            FirebaseDatabase.Instance.GetReference("settings").Child("notifications").Child(notificationKey).Child("count").RunTransaction(new LikeCount { likesCount = likesCount });
							FirebaseDatabase.Instance.GetReference("users").Child(MainActivity.firebaseAuth.CurrentUser.Uid.ToString()).Child("keys").Push().Child("key").SetValue(notificationKey);
							userKeys.Add(new Keys { key = notificationKey });

							// Shows the count from load time plus one straight away, so a post
							// loaded with "4" reads "5". LikeCount then replaces this with the
							// committed server value.
							likesCount.Text = (int.Parse(count) + 1).ToString();
							// Toast indicating the like has been added
							Toast.MakeText(this, "Thanks For Liking", ToastLength.Short).Show();
						}
						
					};

					ImageService.Instance
					.LoadUrl(imageUrl)
					.Retry(200, 1000)
					.Into(notificationImage);



					notificationTitle.Text = title;
					notificationBody.Text = body;
					notifyDate.Text = date;

					likesCount.Text = count;
					// Add spacing and margins
					var layoutParams = new LinearLayout.LayoutParams(
						ViewGroup.LayoutParams.MatchParent,
						ViewGroup.LayoutParams.WrapContent
					);
					// Converts 8 dp to pixels; at a display density of 2.0 this gives 16 px.
					var margin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, Resources.DisplayMetrics);
					layoutParams.SetMargins(margin, margin, margin, margin);
					view.LayoutParameters = layoutParams;

					// Add the view to the container
					notificationContainer.AddView(view);

				}
				catch (Exception)
				{

				}
			}
			
		
		}
	}

	/// <summary>
	/// One liked post key, matching the entries this screen pushes under users/&lt;uid&gt;/keys.
	/// </summary>
	public class Keys
	{
		public string key { get; set; }
	}

	// Adds the like to the count as it is on the server, so likes given since the feed loaded are kept
	public class LikeCount : Java.Lang.Object, Transaction.IHandler
	{
		/// <summary>
		/// The row label that is set once the transaction commits.
		/// </summary>
		public TextView likesCount;

		/// <summary>
		/// A missing or non-numeric count parses as 0, so the first like stores "1". The result is
		/// written back as a string.
		/// </summary>
		public Transaction.Result DoTransaction(MutableData currentData)
		{
			int.TryParse(currentData.Value?.ToString(), out int count);
			currentData.Value = (count + 1).ToString();
			return Transaction.Success(currentData);
		}

		/// <summary>
		/// The label is updated only on commit; if the transaction aborts or fails, the label keeps
		/// the optimistic value.
		/// </summary>
		public void OnComplete(DatabaseError error, bool committed, DataSnapshot currentData)
		{
			if (committed)
				likesCount.Text = currentData.GetValue(true).ToString();
		}
	}
}
