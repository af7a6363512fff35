/*
 * Base page for the app's screens. Constructing any instance makes it App.CurrentPage, ensures a
 * Cache paging entry under its current Title, and creates its own dialog service. Dialogs and
 * loading indicators go through that service. Static helpers build "caption : view" rows.
 * OnMenuSelect is the central navigation switch: it replaces App.MDPage's detail according to the
 * menu text and records the matching page name in Cache.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Procure.Controllers;
using Procure.Requests;
using Procure.Controls.CustomDialogs.Services.Imp;
using Procure.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Procure
{
    public class ProcureContentPage : ContentPage
    {
        PlaceHolderView emptyPlaceHolder;
        public PlaceHolderView EmptyPlaceHolder { get => emptyPlaceHolder; set => emptyPlaceHolder = value; }

        IDialogService _dialogService;

        public ProcureContentPage()
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            BackgroundColor = Color.White;
            // The last page constructed becomes CurrentPage even before it is shown, so App's
            // offline dialog goes to the newest page.
            App.CurrentPage = this;
            EmptyPlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Nothing_Found);
            // Only ensures that an entry exists for the value Title holds at this moment; the
            // returned Paging is not kept.
            Cache.Instance.GetOrSetPaging(Title);
            _dialogService = new DialogService();
        }

        /// <summary>
        /// Pops on the main thread so that any thread can call this method. The pop is not awaited,
        /// so GoBack returns before navigation finishes.
        /// </summary>
        public void GoBack()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopAsync();
            });
        }

        /// <summary>
        /// Sets the passed view's vertical options in place, then returns a horizontal row of a
        /// "text :" label followed by the view. The options argument places the row horizontally.
        /// </summary>
        protected static StackLayout GetViewWithLabel<T>(string text, T view, LayoutOptions options = default(LayoutOptions)) where T : View
        {
            view.VerticalOptions = LayoutOptions.CenterAndExpand;
            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = options,
                Spacing = 0,
                Padding = 0
            };
            stackLayout.Children.Add(ProcureContentPage.GetInfoLabel(text));
            stackLayout.Children.Add(view);
            return stackLayout;
        }
        protected static StackLayout GetViewWithBoldLabel<T>(string text, T view, LayoutOptions options) where T : View
        {
            view.VerticalOptions = LayoutOptions.CenterAndExpand;
            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = options,
                Spacing = 0,
                Padding = 0
            };
            stackLayout.Children.Add(ProcureContentPage.GetBoldInfoLabel(text));
            stackLayout.Children.Add(view);
            return stackLayout;
        }

        /// <summary>
        /// Appends " :" to the text, so callers pass the bare caption; for example, "Vendor" shows
        /// as "Vendor :".
        /// </summary>
        protected static Label GetInfoLabel(string text)
        {
            Label label = new Label
            {
                Text = text + " :",
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily,
            };
            return label;
        }

        protected static Label GetBoldInfoLabel(string text)
        {
            Label label = new Label
            {
                Text = text + " :",
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = UIStyles.SmallBoldText.FontSize,
                FontAttributes = UIStyles.SmallBoldText.FontAttributes,
                FontFamily = UIStyles.SmallBoldText.FontFamily,
            };
            return label;
        }

        /// <summary>
        /// Shows an OK dialog and returns false at once, without waiting for dismissal. messageType
        /// does not affect the dialog. A null onDismiss becomes a no-op, so the service always
        /// receives a callback.
        /// </summary>
        public bool ShowDialogAsync(string message = "Hang tight, Procure is trying to connect.", string messageType = "Info", Action onDismiss = null)
        {
            if (onDismiss == null) { onDismiss = () => { }; }

            _dialogService.ShowOkDialogAsync(message, onDismiss);

            return false;
        }

        /// <summary>
        /// ShowLoading and HideLoading use the same dialog service instance, so HideLoading closes
        /// the indicator that this page's ShowLoading opened.
        /// </summary>
        public void ShowLoading(string text, Action action)
        {
            _dialogService.ShowActivity(text, action);
        }
        public void HideLoading()
        {
            _dialogService.HideActivity();
        }

        /// <summary>
        /// Both satellite-menu calls run on the main thread, key the platform menu by this page's
        /// Title, and resolve ISatelliteMenu through DependencyService on each call.
        /// </summary>
        public void RemoveSatelliteMenu()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<ISatelliteMenu>().RemoveMenu(Title);
            });
        }

        public void AddSatelliteMenu(SatelliteMenuDetails details)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<ISatelliteMenu>().Init(Title, details);
            });
        }

        /// <summary>
        /// Matches the exact menu text. Unknown or null text opens no page, but the drawer still
        /// closes through IsPresented. OrdersPage and InvoicesPage each serve several entries, and
        /// the CurrentPageName set just before building them is the only thing that differs between
        /// those entries.
        /// </summary>
        public void OnMenuSelect(string selected)
        {
            switch (selected)
            {
                // Posts the token without waiting for the reply, then queues a cache reset and the
                // switch to the login page on the main thread. CurrentPageName is set at once,
                // before that queued work runs.
                case "Logout":
                    var controller = new LogoutController();
                    var request = new LogoutRequest
                    {
                        AccessToken = Cache.Instance.AccessToken
                    };
                    controller.PostAsync(request, (response) => { });

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Cache.Instance.Reset();
                        App.MDPage.Detail = new NavigationPage(new LoginPage());
                    });
                    Cache.Instance.CurrentPageName = PageNames.Login;
                    break;
                case "Login":
                    Cache.Instance.CurrentPageName = PageNames.Login;
                    App.MDPage.Detail = new NavigationPage(new LoginPage());
                    break;
                // Both entries open the same page and leave CurrentPageName unchanged.
                case "Dashboard":
                case "Announcements":
                    App.MDPage.Detail = new NavigationPage(new DashboardPage());
                    break;
                case "Orders":
                    Cache.Instance.CurrentPageName = PageNames.Orders;
                    App.MDPage.Detail = new NavigationPage(new OrdersPage());
                    break;
                case "Order Approvals":
                    Cache.Instance.CurrentPageName = PageNames.Order_Approvals;
                    App.MDPage.Detail = new NavigationPage(new OrdersPage());
                    break;
                case "Invoice Approvals":
                    Cache.Instance.CurrentPageName = PageNames.Invoice_Approvals;
                    App.MDPage.Detail = new NavigationPage(new InvoicesPage());
                    break;
                case "Invoices":
                    Cache.Instance.CurrentPageName = PageNames.Invoices;
                    App.MDPage.Detail = new NavigationPage(new InvoicesPage());
                    break;
                case "Hold":
                    Cache.Instance.CurrentPageName = PageNames.Invoice_Holds;
                    App.MDPage.Detail = new NavigationPage(new InvoicesPage());
                    break;
                case "Offline Invoice Entry":
                    Cache.Instance.CurrentPageName = PageNames.Invoices_Offline;
                    App.MDPage.Detail = new NavigationPage(new InvoicesOfflineSearchPage());
                    break;
                case "Shopping Carts":
                    Cache.Instance.CurrentPageName = PageNames.Shopping_Carts;
                    App.MDPage.Detail = new NavigationPage(new CartsPage());
                    break;
                case "Recurring Orders":
                    Cache.Instance.CurrentPageName = PageNames.Recurring_Orders;
                    App.MDPage.Detail = new NavigationPage(new RecurringCartsPage());
                    break;
                case "OldVersion":
                    Cache.Instance.Reset();
                    App.MDPage.Detail = new NavigationPage(new OldVersionView());
                    break;
            }
            App.MDPage.IsPresented = false;
        }

    }
}
