/*
 * Holds a user's uid, display name and email address.
 */
namespace DrataRel
{
	public class Users
	{
		public string Uid { get; set; }
		public string DisplayName { get; set; }
		public string Email { get; set; }
	}
}
