/*
 * Collects an amount and a numeric currency choice from two text boxes and, when a pay button is
 * tapped, builds a tel: URI from them and places a call with Intent.ActionCall. The text-change
 * handlers keep the Amount and Currency fields current, and each click handler reads that shared
 * state to choose a dial code. Without the CALL_PHONE permission a click only requests it, so the
 * user has to tap again once it is granted.
 */
using Android.App;
using Android.OS;
using Android.Content;
using Android.Content.Res;
using Android.Widget;
using System.Net.Http;
using System.Text.Json;
using System;
using Firebase.Database;
using Android.Content.PM;
using Android;
using Android.Net;
using Xamarin.Essentials;
using Android.Graphics;
using FFImageLoading;
using static DrataRel.PurchasesActivity;


namespace DrataRel
{
    [Activity(Label = "PurchasesActivity")]
    public class PurchasesActivity : Activity
    {

        private string processType;
        /// <summary>
        /// These values are read from MainActivity once, when this activity object is constructed,
        /// so later changes there do not show up in these fields.
        /// </summary>
        private string endDate = MainActivity.EndDate;
        private string endtime = MainActivity.EndTime;
        private bool DalvobexPlus = MainActivity.DalvobexPlus;
        private TextView dateText;
        /// <summary>
        /// Each holds the last parse of its text box. int.TryParse writes 0 when the text is empty
        /// or is not a whole number, and 0 is also the value before any typing.
        /// </summary>
        private int Currency;
        private int Amount;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The night-mode bits of the configuration pick the theme. SetTheme runs before
            // base.OnCreate and SetContentView so the inflated views use it.
            if ((Resources.Configuration.UiMode & UiMode.NightMask)
                == UiMode.NightYes)
            {
                SetTheme(Resource.Style.MyDarkTheme);
            }
            else
            {
                SetTheme(Resource.Style.MyLightTheme);
            }
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_purchases);
            FindViewById<Button>(Resource.Id.payOmm).Click += PayOmm_Click;
            FindViewById<Button>(Resource.Id.payMtn).Click += PayMtn_Click;
            // Parsing runs on every keystroke, so the fields follow the latest text: typing "12"
            // and then "12a" leaves Amount at 12 and then at 0.
            FindViewById<EditText>(Resource.Id.amountEntry).TextChanged += (s, e) => int.TryParse(e.Text.ToString(), out Amount);
            FindViewById<EditText>(Resource.Id.currencyEntry).TextChanged += (s, e) => int.TryParse(e.Text.ToString(), out Currency);
        }

        /// <summary>
        /// Dials a code built on the *144* prefix, where the segment after it follows Currency (1
        /// or 2) and the target number stays the same.
        /// </summary>
        private void PayOmm_Click(object? sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(Currency.ToString()) || string.IsNullOrEmpty(Amount.ToString()))
                {
                    Toast.MakeText(this, "Please Enter The Amount And Currency", ToastLength.Short).Show();
                }
                else
                {
                    // Values other than 1 and 2, including the 0 left by empty input, end the
                    // handler with no call and no message.
                    if (Currency == 1)
                    {
                        if (CheckSelfPermission(Manifest.Permission.CallPhone) != Permission.Granted)
                        {
                            RequestPermissions(new string[] { Manifest.Permission.CallPhone }, 0);
                            return; // Return here to prevent the call despite not having permission
                        }
                        else
                        {
                            string number = "0700000000";
                            string amount = $"{Amount}";
                            // The '#' is percent-encoded because an unescaped one would be parsed
                            // as the URI fragment and dropped from the dialed string. With Amount
                            // 50 this gives tel:*144*1*1*070000000050%23, with the amount appended
                            // directly after the number.
                            string uriString = "tel:" + "*144*1*1*" + number + amount + Android.Net.Uri.Encode("#");
                            var uri = Android.Net.Uri.Parse(uriString);
                            var intent = new Intent(Intent.ActionCall, uri);
                            StartActivity(intent);
                        }
                    }
                    else if (Currency == 2)
                    {
                        if (CheckSelfPermission(Manifest.Permission.CallPhone) != Permission.Granted)
                        {
                            RequestPermissions(new string[] { Manifest.Permission.CallPhone }, 0);
                            return; // Return here to prevent the call despite not having permission
                        }
                        else
                        {
                            string number = "0700000000";
                            string amount = $"{Amount}";
                            string uriString = "tel:" + "*144*2*1*" + number + amount + Android.Net.Uri.Encode("#");
                            var uri = Android.Net.Uri.Parse(uriString);
                            var intent = new Intent(Intent.ActionCall, uri);
                            StartActivity(intent);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Follows the same flow as PayOmm_Click but uses the *156* prefix. Here Currency leaves
        /// the prefix unchanged and is instead inserted as a digit between the number and the
        /// amount.
        /// </summary>
        private void PayMtn_Click(object? sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(Currency.ToString()) || string.IsNullOrEmpty(Amount.ToString()))
                {
                    Toast.MakeText(this, "Please Enter The Amount And Currency", ToastLength.Short).Show();
                }
                else
                {
                    if (Currency == 1)
                    {
                        if (CheckSelfPermission(Manifest.Permission.CallPhone) != Permission.Granted)
                        {
                            RequestPermissions(new string[] { Manifest.Permission.CallPhone }, 0);
                            return; // Return here to prevent the call despite not having permission
                        }
                        else
                        {
                            string number = "0500000000";
                            string amount = $"{Amount}";
                            // With Amount 50 the pieces are joined as the number, then "1", then
                            // "50", then the fixed text, then %23 for the '#'.
                            string uriString = "tel:" + "*156*1*1*" + number + "1" + amount + "To Support LanveRix" + Android.Net.Uri.Encode("#");
                            var uri = Android.Net.Uri.Parse(uriString);
                            var intent = new Intent(Intent.ActionCall, uri);
                            StartActivity(intent);
                        }
                    }
                    else if (Currency == 2)
                    {
                        if (CheckSelfPermission(Manifest.Permission.CallPhone) != Permission.Granted)
                        {
                            RequestPermissions(new string[] { Manifest.Permission.CallPhone }, 0);
                            return; // Return here to prevent the call despite not having permission
                        }
                        else
                        {
                            string number = "0500000000";
                            string amount = $"{Amount}";
                            string uriString = "tel:" + "*156*1*1*" + number + "2" + amount + "To Support LanveRix" + Android.Net.Uri.Encode("#");
                            var uri = Android.Net.Uri.Parse(uriString);
                            var intent = new Intent(Intent.ActionCall, uri);
                            StartActivity(intent);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Only forwards the result. Granting the permission does not resume the call that was
        /// skipped, so the pay button has to be tapped again.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            // Xamarin.Essentials receives the result first, because its permission API relies on
            // this forwarding, and then the base Activity handles it.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
