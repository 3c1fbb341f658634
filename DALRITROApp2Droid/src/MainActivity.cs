/*
 * Launcher activity that hosts the Xamarin.Forms app: it sets window flags, loads App, records the
 * app version, initializes the account store and asks for location and storage permissions on
 * Android 6 and later. It also links the page to native code: back presses run the page's
 * NavigateBack script, activity results go to the EcWebChromeClient set on it, and an ExitApp
 * message ends the process. The keep-screen-on setting is read at creation, and the activity is
 * recreated on resume if that setting has changed.
 */
using Android;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.OS;
using System;
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using Java.Interop;
using DALRITRO.App2.Helpers;
using AccountManager = TinyAccountManager.Droid.AccountManager;


namespace DALRITRO.App2.Droid
{
    /// <summary>
    /// Rotation and screen-size changes are handled without restarting the activity, so the WebView
    /// keeps its page.
    /// </summary>
    [Activity(Label = "Körkort nu", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [Preserve(AllMembers = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Value of Settings.KeepScreenOn when the window flags were set; OnResume compares against
        /// it.
        /// </summary>
        private bool _keepScreenOn;

        private const int RequestCodeForLocation = 0;
        private const int RequestCodeForStorage = 0;
        private const int RequestCodeForCamera = 0;
        private const int RequestCodeForWriteExternal = 0;

        readonly string[] Permissions =
        {
            Manifest.Permission.Internet,
            Manifest.Permission.AccessFineLocation,
            Manifest.Permission.Camera,
            Manifest.Permission.WriteExternalStorage,
            Manifest.Permission.ReadExternalStorage
        };

        protected override void OnCreate(Bundle bundle)
        {
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // Session cookies are dropped on every start, before the Forms app is loaded.
            CookieManager.Instance.RemoveSessionCookie();

            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            // EcWebChromeClient reads this current activity in its constructor.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = this;
            LoadApplication(new App());

            Window.SetSoftInputMode(SoftInput.AdjustResize);

            Settings.AppLog = "";
            _keepScreenOn = Settings.KeepScreenOn;
            if (Settings.KeepScreenOn)
            {
                Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            }
            else
            {
                Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
            }

            Window.SetStatusBarColor(Color.Black);

            var context = ApplicationContext;
            // VersionName comes from the installed package's metadata.
            Settings.AppVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            AccountManager.Initialize();

            // Runtime permission requests exist only from API 23 (M).
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M) {
                RequestPermissions();
            }

            // Exit(0) ends the whole process, not only this activity.
            Xamarin.Forms.MessagingCenter.Subscribe<MainPage>(this, "ExitApp", (sender) => 
            {
                // perform any required operation
                Java.Lang.JavaSystem.Exit(0);
            });
            

        }
        /// <summary>
        /// Exposed to Java under this name; it blocks on the account lookup through .Result, shows
        /// a toast and returns its argument unchanged.
        /// </summary>
        [Export("SavedAccount")]
        public string SavedAccount(string nothing)
        {
            var user = TinyAccountManager.Abstraction.AccountManager.Current.Get("Elevcentralen").Result;
            Android.Widget.Toast.MakeText(Android.App.Application.Context, "Coconut", Android.Widget.ToastLength.Long).Show();
            return nothing;
        }

        public WebView WebView { get; set; }

        public override void OnBackPressed()
        {
            // Back never reaches the base activity; after a 300 ms delay the page's NavigateBack
            // script runs if a WebView has been assigned.
            void Run()
            {
                if (WebView != null)
                {
                    WebView.LoadUrl("javascript: NavigateBack()");
                }
                       
            }

            var handler = new Handler();
            handler.PostDelayed(Run, 300);
        }

        protected override void OnResume()
        {
            // Recreate restarts the activity so OnCreate applies the new keep-screen-on flag.
            if (_keepScreenOn != Settings.KeepScreenOn)
            {
                Recreate();
            }

            base.OnResume();
        }

        [Export("HardExitBackdoor")]
        public void HardExitBackdoor()
        {
            // Exposed to Java under this name; logs under the UITest tag and finishes the
            // activity.
            Android.Util.Log.Info("UITest", "Finish");
            Finish();
        }

        public EcWebChromeClient EcWebChromeClient { get; set; }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Results go to the chrome client, which answers the page's file chooser; the base
            // handler is not called.
            EcWebChromeClient?.OnActivityResult(requestCode, resultCode, data);
        }

        private void RequestPermissions()
        {
            // Each permission is requested on its own with a separate request.
            if (CheckSelfPermission(Manifest.Permission.AccessFineLocation) != Permission.Granted)
            {
                // Permission is not granted
                string[] perms = { Manifest.Permission.AccessFineLocation };
                RequestPermissions(perms, RequestCodeForLocation);
            }
            if (CheckSelfPermission(Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                // Permission is not granted
                string[] perms = { Manifest.Permission.WriteExternalStorage };
                RequestPermissions(perms, 1);
            }
        }
    }


}
