/*
 * Builds the application's root page and watches network connectivity for the life of the app.
 * Construction creates a master-detail page whose detail starts on the login page, and stores it
 * in the static MDPage; other pages navigate by replacing that page's detail. Connectivity changes
 * go to ConnectionError, which uses LastConnectionStatus as a latch. The offline dialog therefore
 * appears once per loss of connection, on CurrentPage, the page most recently constructed.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Procure.Controllers;
using Procure.Requests;
using Xamarin.Forms;

namespace Procure
{
    public class App : Application
    {
        public static MasterDetailPage MDPage;
        public static bool LastConnectionStatus = true;
        public static Label MasterLabel;
        public static Action<string> ShowToast { get; set; }
        public static SatelliteMenu.SatelliteMenuButton SatelliteMenuButton { get; set; }
        public static Action InitSatelliteMenu { get; set; }
        public static Action RemoveSatelliteMenu { get; set; }
        public static ProcureContentPage CurrentPage { get; set; }

        public App()
        {
            MainPage = GetMainPage();
            MasterLabel = null;
            Xamarin.Essentials.Connectivity.ConnectivityChanged += (sender, args) =>
            {
                ConnectionError(args.NetworkAccess);
            };
        }
        void ConnectionError(Xamarin.Essentials.NetworkAccess access)
        {
            if (access != Xamarin.Essentials.NetworkAccess.Internet)
            {
                // Only the change from connected to disconnected shows the dialog. Further
                // non-Internet events while already offline are ignored until an Internet event
                // sets the flag back to true.
                if (LastConnectionStatus)
                {
                    LastConnectionStatus = false;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CurrentPage.ShowDialogAsync("You aren't connected to the internet! Check your connection and refresh ", "Info");
                    });
                }
            }
            else if (!LastConnectionStatus)
            {
                LastConnectionStatus = true;
            }
        }

        public static Page GetMainPage()
        {
            MDPage = new ProcureMasterDetailPage { Detail = new NavigationPage(new Views.LoginPage()) };
            return MDPage;
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
