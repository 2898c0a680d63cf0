/*
 * Launcher activity that asks for runtime permissions and then sends the user on to either
 * registration or the main screen. The choice rests on the "Username" entry in the private
 * "UserInfo" preferences, which the registration screen writes after a successful submit. The
 * permission request is started but not awaited, so the next activity starts while the system
 * prompt may still be open. NoHistory keeps the splash out of the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content.Res;
using Android.Support.V7.App;
using Android.Util;
using Android.Widget;
using System;
using System.IO;
using Android.Views;
using Android.Text;
using Android.Support.V4.App;
using Android.Graphics.Drawables;
using Newtonsoft.Json.Linq;
using QuariRix.WEBAPIMETHOD;

namespace QuariRix
{
    [Activity(Label = "IxdeTra", MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/Theme.Splash", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class SplashScreen : Activity
    {
        KisanappWebMethod webConnetor;
        /// <summary>
        /// Request code passed with the permission request so a result callback can tell it apart.
        /// </summary>
        const int RequestLocationId = 0;
        string[] PermissionsGroupLocation = { Android.Manifest.Permission.AccessCoarseLocation,
            Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessNetworkState,
            Android.Manifest.Permission.Camera, Android.Manifest.Permission.ReadPhoneState,
            Android.Manifest.Permission.RequestIgnoreBatteryOptimizations , Android.Manifest.Permission.AccessWifiState,
            Android.Manifest.Permission.AccessMockLocation};

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            webConnetor = new KisanappWebMethod();
            TryToGetPermissions();

            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
            String Mobile = prefs.GetString("Username", string.Empty);
            // GetString also returns the empty default when the key is missing, so a first run and
            // a cleared store both lead to registration.
            if (Mobile == string.Empty)
            {
                StartActivity(typeof(User_Registration));
            }
            else
            {
                StartActivity(typeof(MainActivity));
            }
        }

        public void TryToGetPermissions()
        {
            // Runtime permission requests exist only from API 23 (M). Older versions grant
            // manifest permissions at install, so nothing is asked there.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                GetPermissionsAsync();
                return;
            }
        }
        public void GetPermissionsAsync()
        {
            try
            {
                // True when the user has declined the fine location prompt before. An explanation
                // dialog then comes first: only its positive button sends the request, and Cancel
                // just shows a toast.
                if (ShouldShowRequestPermissionRationale(Android.Manifest.Permission.AccessFineLocation))
                {
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                    alert.SetTitle("Permissions Needed");
                    alert.SetMessage("The application need special permissions to continue");
                    alert.SetPositiveButton("Request Permissions", (senderAlert, args) =>
                    {
                        RequestPermissions(PermissionsGroupLocation, RequestLocationId);
                    });

                    alert.SetNegativeButton("Cancel", (senderAlert, args) =>
                    {
                        Toast.MakeText(this, "Cancelled!", ToastLength.Short).Show();
                    });

                    Dialog dialog = alert.Create();
                    dialog.Show();

                    return;
                }

                RequestPermissions(PermissionsGroupLocation, RequestLocationId);
            }
            catch (Exception ex)
            {
            }
        }

    }


}
