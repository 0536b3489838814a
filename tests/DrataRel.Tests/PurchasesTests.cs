/*
 * Checks that the purchases screen's theme follows night mode, and that the two payment buttons
 * dial a code built from the amount and currency entries.
 */
using Android;
using Android.Content.Res;

namespace DrataRel.Tests
{
	public class PurchasesTests : PhoneTest
	{
		[Theory]
		[InlineData(true, Resource.Style.MyDarkTheme)]
		[InlineData(false, Resource.Style.MyLightTheme)]
		public void The_theme_follows_night_mode(bool night, int theme)
		{
			Device.Configuration.UiMode = night ? UiMode.NightYes : UiMode.NightNo;
			Start(Resource.Id.purchasesBtn);

			Assert.Equal(theme, Device.Current.Theme);
		}

		[Fact]
		public void Omm_asks_for_the_call_permission_first_then_dials_the_code_of_currency_1_or_2_only()
		{
			// The first tap only asks for the call permission; currencies 1 and 2 then dial, and 3
			// dials nothing.
			Pay(Resource.Id.payOmm, "50", "1", "1", "2", "3");

			Assert.Equal(new[] { "tel:*144*1*1*070000000050%23", "tel:*144*2*1*070000000050%23" }, Device.Dialled);
		}

		[Fact]
		public void Mtn_dials_the_currency_digit_the_amount_and_the_text()
		{
			Pay(Resource.Id.payMtn, "20", "1", "1", "2");

			// The currency digit comes before the amount 20, and the trailing %23 is an encoded
			// hash.
			Assert.Equal(new[] { "tel:*156*1*1*0500000000120To Support LanveRix%23", "tel:*156*1*1*0500000000220To Support LanveRix%23" }, Device.Dialled);
		}

		static void Pay(int button, string amount, params string[] currencies)
		{
			Start(Resource.Id.purchasesBtn);
			Enter(Resource.Id.amountEntry, amount);
			foreach (var currency in currencies)
			{
				Enter(Resource.Id.currencyEntry, currency);
				Tap(button);
			}
		}
	}
}
