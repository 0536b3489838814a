/*
 * Reads one user's Token, FirstTime and DisplayName from a snapshot into a User and raises
 * UserDataRetrieved, with UserDataEventArgs carrying that user to subscribers.
 */
using Firebase.Database;
using System;
using DrataRel;

namespace LoginWithGoogle.Helpers
{
    public class UserDataListener : Java.Lang.Object, IValueEventListener
	{
     /// <summary>
     /// The same User instance is refilled on every change, so a subscriber holding an earlier
     /// UserData sees it change.
     /// </summary>
     User user = new User();

        public event EventHandler<UserDataEventArgs> UserDataRetrieved;

        public void OnCancelled(DatabaseError error)
        {

        }

        public void OnDataChange(DataSnapshot snapshot)
        {
            // Nothing is raised while the node does not exist.
            if (snapshot.Exists())
            {
                
                var token = Convert.ToInt32(snapshot.Child("Token").GetValue(true));
                var firstTime = (bool)snapshot.Child("FirstTime").GetValue(true);
                var displayName = snapshot.Child("DisplayName").GetValue(true).ToString();

                user.Token = token;
                user.FirstTime = firstTime;
                user.DisplayName = displayName;
                UserDataRetrieved?.Invoke(this,new UserDataEventArgs(user));
            }
        }
    }

   public class UserDataEventArgs : EventArgs
    {
        public User UserData { get; }

        public UserDataEventArgs(User userData)
        {
            UserData = userData;
        }
    }
}
