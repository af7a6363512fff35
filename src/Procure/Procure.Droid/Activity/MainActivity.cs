/*
 * Starts the Android app. It initializes the popup plugin and Forms, loads the shared App, and
 * then wires platform services into it. SetUpApp assigns static App delegates for the satellite
 * menu and for toasts, so shared code can drive native UI. It also starts App Center analytics and
 * crash reporting and records screen metrics in StaticInfo. A notification channel is created only
 * when Google Play Services is available. The SatelliteMenuLayout field is the state shared by
 * menu creation and removal.
 */
using AndroidHUD;
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Procure.Droid;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Procure.Droid
{
    [Activity(Label = "Procure", Icon = "@drawable/icon_128", Logo="@drawable/icon_128", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        /// <summary>
        /// Holds the menu overlay currently attached to the window, or null when there is none.
        /// </summary>
        protected Android.Widget.FrameLayout SatelliteMenuLayout;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Rg.Plugins.Popup.Popup.Init(this, bundle);

            Xamarin.Forms.Forms.Init(this, bundle);

            LoadApplication(new App());

            // This runs after LoadApplication, so the App delegates assigned below are not yet set
            // by this activity while the App constructor runs.
            SetUpApp(bundle);
        }

        void SetUpApp(Bundle bundle)
        {
            Xamarin.Essentials.Platform.Init(this, bundle);

            // Both lambdas capture the OnCreate bundle. The menu methods accept it but do not read
            // it.
            App.InitSatelliteMenu = () => InitSatelliteMenu(bundle);
            App.RemoveSatelliteMenu = () => RemoveSatelliteMenu(bundle);

            AppCenter.Start("android=<appcenter-android-secret>;ios=<appcenter-ios-secret>;", typeof(Analytics),
                            typeof(Crashes));
            // Reports any unhandled exception to App Center. Only the ToString text is wrapped in
            // a new Exception, so the original type and stack survive only as that message.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            

            InitMetrics();
            //Notifications 
            App.ShowToast = (string msg) => AndHUD.Shared.ShowToast(Xamarin.Essentials.Platform.CurrentActivity, msg, MaskType.Clear, new TimeSpan(0, 0, 3), true);

            // The early return skips only channel creation. Everything above has already run.
            if (!IsPlayServiceAvailable())
            {
                Android.Util.Log.Debug(Constants.DebugTag, "This device does not have Google Play Services and cannot receive push notifications.");
                return;
            }

            CreateNotificationChannel();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Crashes.TrackError(new Exception(e.ExceptionObject.ToString()));
        }

        private bool IsPlayServiceAvailable()
        {
            int resultCode = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            // Any code other than Success logs either the resolvable error's text or a generic
            // message, then reports unavailable.
            if (resultCode != Android.Gms.Common.ConnectionResult.Success)
            {
                if (Android.Gms.Common.GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    Android.Util.Log.Debug(Constants.DebugTag, Android.Gms.Common.GoogleApiAvailability.Instance.GetErrorString(resultCode));
                }
                else
                {
                    Android.Util.Log.Debug(Constants.DebugTag, "This device is not supported");
                }

                return false;
            }
            else
            {
                return true;
            }
        }

        private void CreateNotificationChannel()
        {
            // Notification channels exist only on Android 8.0 (O) and later, so earlier versions
            // skip this. The channel's id and display name are both
            // Constants.NotificationChannelName.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var name = Constants.NotificationChannelName;
                string description = string.Empty;
                var channel = new NotificationChannel(name, name, NotificationImportance.Default);
                channel.Description = description;

                var notificationManager = (NotificationManager)GetSystemService(NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }


        protected void InitSatelliteMenu(Bundle bundle)
        {
            // Clearing any existing overlay first stops repeated calls from stacking several
            // menus.
            RemoveSatelliteMenu(bundle);
            var inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);

            SatelliteMenuLayout = inflater.Inflate(Resource.Layout.SatelliteMenu, null, true) as FrameLayout;
            App.SatelliteMenuButton = SatelliteMenuLayout.FindViewById<global::SatelliteMenu.SatelliteMenuButton>(Resource.Id.SatelliteMenuButton);
            App.SatelliteMenuButton.Alpha = .9f;
            // The inflated layout has no parent, so it is laid over the whole window as extra
            // content, filling both directions.
            AddContentView(SatelliteMenuLayout, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwards the result so pending Xamarin.Essentials permission requests can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected void RemoveSatelliteMenu(Bundle bundle)
        {
            // With no overlay attached, this does nothing. Otherwise it empties the layout,
            // detaches it from its parent and clears the field.
            if (SatelliteMenuLayout != null)
            {
                SatelliteMenuLayout.RemoveAllViewsInLayout();
                var viewGroup = (ViewGroup)SatelliteMenuLayout.Parent;
                if (viewGroup != null)
                {
                    viewGroup.RemoveView(SatelliteMenuLayout);
                }
                SatelliteMenuLayout = null;
            }
        }

        protected void InitMetrics()
        {
            // Convert.ToInt32 rounds to the nearest integer. For example, a density of 2.75 is
            // stored as 3, and a width of 1080 px gives 1080 / 2.75 ≈ 392.7, stored as 393 dp.
            StaticInfo.Density = Convert.ToInt32(Resources.DisplayMetrics.Density);
            StaticInfo.ScreenWidth = Convert.ToInt32(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
            StaticInfo.ScreenHeight = Convert.ToInt32(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
        }

        /// <summary>
        /// The popup plugin gets the back press first and falls back to base.OnBackPressed when it
        /// does not handle it.
        /// </summary>
        public override void OnBackPressed()
            => Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);

        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            if (intent.Extras != null)
            {
                var t = intent.GetStringExtra("message");
            }
            base.OnNewIntent(intent);
        }
    }
}
