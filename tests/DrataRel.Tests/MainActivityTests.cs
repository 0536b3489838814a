/*
 * Checks that starting loads the signed-in user's end date, end time, flag and liked keys into
 * MainActivity's fields, and that each button opens its screen.
 */
using Android;

namespace DrataRel.Tests
{
	public class MainActivityTests : PhoneTest
	{
		[Fact]
		public void Start_loads_the_signed_in_users_subscription_and_likes_and_opens_each_screen()
		{
			Seed("users/me", """{"EndDate":"2027-01-05","EndTime":"10:30:00","DalvobexPlus":true,"keys":{"-a":{"key":"n1"},"-b":{"key":"n2"}}}""");
			Start();

			Assert.Equal("2027-01-05", MainActivity.EndDate);
			Assert.Equal("10:30:00", MainActivity.EndTime);
			Assert.True(MainActivity.DalvobexPlus);
			Assert.Equal(new[] { "n1", "n2" }, MainActivity.userKeys.Select(k => k.key));
			foreach (var (button, screen) in new[] { (Resource.Id.adminBtn, typeof(AdminActivity)), (Resource.Id.homeBtn, typeof(Home)), (Resource.Id.purchasesBtn, typeof(PurchasesActivity)) })
			{
				Tap(button);
				Assert.IsType(screen, Device.Current);
				// Removing the opened screen makes MainActivity current again for the next tap.
				Device.Screens.Remove(Device.Current);
			}
		}
	}
}
