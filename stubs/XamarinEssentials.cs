// Stand-in for Xamarin.Essentials' Android Platform class (the served package has no Android
// members): it never asks for a permission itself, so nothing is pending when a result comes.
using Android.Content.PM;

namespace Xamarin.Essentials
{
	public static class Platform
	{
		public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
	}
}
