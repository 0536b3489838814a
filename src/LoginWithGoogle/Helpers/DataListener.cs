/*
 * Republishes the whole "users" node as a list of User objects through UserDataRetrieved. Create
 * must be called to register the listener. Each non-null snapshot clears and refills the same
 * userList instance that subscribers received, so a list they hold changes on the next update.
 */
using Android.Runtime;
using Firebase.Database;
using System;
using System.Collections.Generic;
using DrataRel;

namespace LoginWithGoogle.Helpers
{
    public class DataListener : Java.Lang.Object, IValueEventListener
	{
		List<User> userList = new List<User>();
		public event EventHandler<UserDataEventArgs> UserDataRetrieved;

		public class UserDataEventArgs : EventArgs
		{
			public List<User> UserList { get; set; }
		}

		public void OnCancelled(DatabaseError error)
		{

		}


		public void OnDataChange(DataSnapshot snapshot)
		{
			if (snapshot.Value is not null)
			{
				userList.Clear();
				foreach (var dataSnapshot in snapshot.Children.ToEnumerable())
				{
					var user = MapToUser(dataSnapshot);
					userList.Add(user);
				}
				UserDataRetrieved?.Invoke(this, new UserDataEventArgs { UserList = userList });
			}
		}

		/// <summary>
		/// A User whose DisplayName or Token is absent keeps that property's default value.
		/// </summary>
		private User MapToUser(DataSnapshot usersData)
		{
			var user = new User();
			if (usersData.Child("DisplayName").Exists())
			{
				user.DisplayName = usersData.Child("DisplayName").Value.ToString();
			}
			if (usersData.Child("Token").Exists())
			{
				user.Token = int.Parse(usersData.Child("Token").Value.ToString());
			}
			
			return user;
		}

		public void Create()
		{
			var usersReference = AppDataHelper.GetDatabase()
					.GetReference("users");
			usersReference.AddValueEventListener(this);
		}

	}
}
