/*
 * Shows the line items of one order in a pull-to-refresh list and lets the user approve, deny or
 * save quantity changes from a satellite menu. The constructor records the order in the shared
 * Cache and builds a stack holding a placeholder, an optional approval header and the list. The
 * first OnAppearing loads the details asynchronously, and UpdateUI then binds the list and drops
 * the placeholder. Approve and Deny push the returned orders into the parent page's list model and
 * navigate back, while Save sends only the edited items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Procure.Controllers;
using Procure.Models;
using Procure.Requests;
using Procure.ViewModels;
using Xamarin.Forms;

namespace Procure.Views
{
    public class OrdersDetailsPage : ProcureContentPage, IHaveSatelliteMenu
    {
        private OrderDetailResult Result { get; set; }

        private ListViewModel<OrderDetail> ViewData { get; set; }

        private Order SelectedOrder { get; set; }

        private StackLayout MainStack { get; set; }
        private ListView MainListView { get; set; }

        private PlaceHolderView PlaceHolder { get; set; }

        private ListViewModel<Order> ParentViewData { get; set; }

        #region Constructors

        /// <summary>
        /// Row height is a base of 330, plus 15 on the approvals page, plus the platform offset.
        /// For example, on the approvals page with the platform that takes the middle argument, the
        /// height is 330 + 15 + 20 = 365.
        /// </summary>
        private int CellHeight
        {
            get
            {
                int additionalHeight = Cache.Instance.CurrentPageName == PageNames.Order_Approvals ? 15 : 0;
                var cellHeight = 330 + additionalHeight;
                return cellHeight + Util.OnPlatform<int>(0, 20, 0);
            }
        }

        /// <summary>
        /// The Cache IDs are set before anything else so other code can read the current order. The
        /// list and placeholder must exist before BuildLayout, which adds them to the stack and
        /// wires the tap handler. No data is loaded here; loading waits for OnAppearing.
        /// </summary>
        public OrdersDetailsPage(Order order, ListViewModel<Order> parentiewData)
        {
            ParentViewData = parentiewData;
            SelectedOrder = order;

            Cache.Instance.SelectedID = order.Id;
            Cache.Instance.SelectedFacilityID = order.FacilityID;

            Padding = 0;

            Title = "Order Details";

            MainListView = new ListView { RowHeight = CellHeight, SeparatorColor = Color.Transparent, HasUnevenRows = true };
            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Order_Detail);

            Content = BuildLayout();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Fetches synchronously and is used as the list model's reload function for
        /// pull-to-refresh. It also overwrites Result, so the approval text reflects the latest
        /// fetch.
        /// </summary>
        private OrderDetailResult GetDataFromServer()
        {
            var controller = new OrderDetailsController();
            Result = controller.GetResult(new OrderRequest(Title) { OrderId = SelectedOrder.Id });
            return Result;
        }

        /// <summary>
        /// The callback may run off the UI thread, so callers must marshal any UI work. Result is
        /// stored before onComplete runs.
        /// </summary>
        private void GetDataFromServerAsync(Action<OrderDetailResult> onComplete)
        {
            var controller = new OrderDetailsController();
            controller.GetResultAsync(new OrderRequest(Title) { OrderId = SelectedOrder.Id }, (result) =>
            {
                Result = result;
                onComplete(result);
            });
        }

        private void UpdateUI(OrderDetailResult orderDetails)
        {
            // A new list model replaces the old one on every call. Its loader ignores its argument
            // and refetches synchronously.
            ViewData = new ListViewModel<OrderDetail>(orderDetails.OrderDetails, (args) => { return GetDataFromServer().OrderDetails; });

            var itemTemplate = new DataTemplate(typeof(OrderDetailCell));
            MainListView.ItemTemplate = itemTemplate;

            MainListView.HasUnevenRows = true;

            MainListView.IsPullToRefreshEnabled = true;

            MainListView.BindingContext = ViewData;
            // These bindings resolve the List, LoadCommand and IsBusy properties by name on
            // ViewData. IsRefreshing is one-way, so the refresh spinner follows IsBusy.
            MainListView.SetBinding(ListView.ItemsSourceProperty, "List");
            MainListView.SetBinding(ListView.RefreshCommandProperty, "LoadCommand");
            MainListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);

            // The Contains check makes repeated calls harmless once the placeholder is gone.
            if (MainStack.Children.Contains(PlaceHolder))
            {
                MainStack.Children.Remove(PlaceHolder);
            }
        }

        /// <summary>
        /// With getFromserver false, the UI is rebuilt from the stored Result without a request, so
        /// Result must already be set. Otherwise the fetch completes and the UI update is posted to
        /// the main thread.
        /// </summary>
        private void LoadData(bool getFromserver = true)
        {
            if (!getFromserver)
            {
                UpdateUI(Result);
                return;
            }

            GetDataFromServerAsync((result) =>
               Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
               {
                   Result = result;
                   UpdateUI(result);
               })
            );

        }

        private void ShowAppovalText()
        {
            // Relies on Result being loaded before the header button is tapped.
            Navigation.PushAsync(new ProcureWebView(Result.ApprovalText, 500) { Title = "Details" });
        }
        #endregion

        #region Private Methods

        private StackLayout BuildLayout()
        {
            // On iOS the selection is cleared after each tap; other platforms keep it.
            MainListView.ItemTapped += (sender, e) =>
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    MainListView.SelectedItem = null;
                }
            };

            var titleButton = new Xamarin.Forms.Button
            {
                HeightRequest = Util.OnPlatform<double>(25, 40, 40),
                Text = $"{SelectedOrder.Code} Requires Approval",
                BackgroundColor = Color.Transparent,
                TextColor = Color.Red,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily
            };

            var button = new CaretButton(titleButton) { HorizontalOptions = LayoutOptions.EndAndExpand, Padding = new Thickness(0, Util.OnPlatform<double>(10, 0, 0), 10, 0) };

            titleButton.Clicked += (sender, e) =>
                        {
                            ShowAppovalText();
                        };
            MainStack = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 1.2 };
            MainStack.Children.Add(PlaceHolder);
            // The stack order is placeholder, then the optional header and divider, then the list.
            // The Info view is later inserted in front of all of these at index 0.
            if (Cache.Instance.CurrentPageName == PageNames.Order_Approvals)
            {
                MainStack.Children.Add(button);
                MainStack.Children.Add(new LineView(LineType.Horizontal, 0, false) { Color = UIStyles.Borders });
            }
            MainStack.Children.Add(MainListView);

            return MainStack;
        }

        private void ApproveOrder()
        {
            ShowLoading("Approving order..", () =>
            {
                var ordersController = new OrdersController();
                ordersController.GetResultAsync(
                                new OrderRequest(Title) { OrderId = SelectedOrder.Id, IsApproval = true },
                                (result) =>
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        ParentViewData.UpdateItems(result.Items);
                                        HideLoading();
                                        App.ShowToast("Order Approved!");
                                    });
                                    // GoBack is called directly in the callback rather than inside
                                    // the posted block, so navigation may start before the parent
                                    // list is updated and the toast is shown.
                                    GoBack();
                                });
            });
        }

        private void DenyOrder()
        {
            ShowLoading("Denying order..", () =>
            {
                var ordersController = new OrdersController();
                ordersController.GetResultAsync(
                                new OrderRequest(Title) { OrderId = SelectedOrder.Id, IsDeny = true },
                                (result) =>
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        ParentViewData.UpdateItems(result.Items);
                                        HideLoading();
                                        App.ShowToast("Order Approval Denied!");
                                    });
                                    GoBack();
                                });
            });
        }

        private void SaveOrder()
        {
            var controller = new OrderUpdateController();
            // ViewData is null until the first load, and there may be no changed items. In both
            // cases Save does nothing and shows no loader.
            var changedItems = ViewData?.GetChangedItems();

            if (changedItems?.Count > 0)
            {
                ShowLoading("Saving Details..", () =>
                {
                    // Ids, Quantities and Gls are parallel arrays, so index i in each describes
                    // the same changed item.
                    var request = new OrderUpdateRequest
                    {
                        AccessToken = Cache.Instance.AccessToken,
                        OrderId = SelectedOrder.Id,
                        Ids = changedItems.Select(o => o.Id.ToString()).ToArray(),
                        Quantities = changedItems.Select(o => o.Quantity.ToString()).ToArray(),
                        Gls = changedItems.Select(o => o.GlId.ToString()).ToArray(),
                    };
                    controller.GetResult(request, (r) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Result = r;
                            ViewData.UpdateItems(Result.OrderDetails);
                            HideLoading();
                        });
                    }, (e) => { HideLoading(); });
                });
            }
        }
        #endregion

        #region Satellite Methods
        public void OnSetelliteMenuSelect(ContextMenuItem selectedItem)
        {
            switch (selectedItem)
            {
                case ContextMenuItem.Approve:
                    ApproveOrder();
                    break;
                case ContextMenuItem.Deny:
                    DenyOrder();
                    break;
                case ContextMenuItem.Save:
                    SaveOrder();
                    break;
                case ContextMenuItem.Info:
                    // The close callback removes whatever is at index 0, which assumes the info
                    // view is still first in the stack.
                    MainStack.Children.Insert(0, new InfoView(() => { MainStack.Children.RemoveAt(0); }));
                    break;
                default:
                    break;
            }
        }

        public void InitSatelliteMenu()
        {
            var menuDetails = new SatelliteMenuDetails()
            {
                OnSelect = OnSetelliteMenuSelect,
                MainButtonImage = "plus",
                Items = new List<SatelliteMenuDetail>()
            };

            // View-only users get only Info. Otherwise the approvals page adds Approve and Deny
            // ahead of Save.
            if (!Cache.Instance.IsViewOnly)
            {
                if (Cache.Instance.CurrentPageName == PageNames.Order_Approvals)
                {
                    menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Approve));
                    menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Deny));
                }
                menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Save));
            }
            menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));

            AddSatelliteMenu(menuDetails);
        }
        #endregion

        #region Events
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // An empty toolbar marks the first appearance, so data loads only once, since the
            // Setting item added here has an empty action. The satellite menu, by contrast, is
            // rebuilt on every appearance.
            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(new ToolbarItem("Setting", "icon_settings.png", () =>
                {
                }));
                LoadData();
            }
            InitSatelliteMenu();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with InitSatelliteMenu in OnAppearing so that each visible page has its own
            // menu.
            RemoveSatelliteMenu();
        }
        #endregion
    }
}
