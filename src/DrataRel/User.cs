/*
 * Holds one user's display name, numeric token and first-time flag.
 */
namespace DrataRel
{
	public class User
	{
		public string DisplayName { get; set; }
		public int Token { get; set; }
		public bool FirstTime { get; set; }
	}
}
