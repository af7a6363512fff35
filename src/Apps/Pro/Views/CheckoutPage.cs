/*
 * Builds the checkout screen for one cart: a list of the cart's line items sits under a panel
 * where the user picks an account code, an optional future order date, a delivery date and an
 * alternate ship-to address. The constructor fills a single CartUpdateRequest with defaults from
 * the checkout model. The panel's controls bind to that request or write their choices into it.
 * When the Order menu item is chosen, OrderCart adds the changed line items to the request as JSON
 * and submits it. On first appearance the page fills the list, and the satellite menu is added on
 * each appearance and removed on each disappearance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Procure.Controllers;
using Procure.Models;
using Procure.Requests;
using Procure.ViewModels;
using Xamarin.Forms;
using static Procure.Util;

namespace Procure.Views
{   
    public class CheckoutPage : ProcureContentPage, IHaveSatelliteMenu
    {        
        /// <summary>
        /// Checkout data supplied by the caller; the constructor replaces its AltShip array with a
        /// copy that has a "None" entry in front.
        /// </summary>
        CheckoutViewModel Result { get; set; }
        /// <summary>
        /// List model over the cart's line items; it stays null until UpdateUI runs, and OrderCart
        /// reads changed items from it.
        /// </summary>
        ListViewModel<CartDetailsLiteViewModel> ViewData { get; set; }
        CartsLiteViewModel SelectedCart { get; set; }
        private StackLayout MainStack { get; set; }
        private ListView MainListView { get; set; }
        PlaceHolderView PlaceHolder { get; set; }
        ListViewModel<CartDetailsLiteViewModel> ParentViewData { get; set; }
        /// <summary>
        /// The one request object that collects every checkout choice and is later sent by
        /// OrderCart; several controls bind to it directly.
        /// </summary>
        CartUpdateRequest CartUpdateRequest { get; set; }

        public CheckoutPage(CheckoutViewModel checkoutVm, ListViewModel<CartDetailsLiteViewModel> parentViewData)
        {
            Result = checkoutVm;
            ParentViewData = parentViewData;
            this.SelectedCart = checkoutVm.CartViewModel;
            this.Padding = 0;
            this.Title = "Checkout";
            
            MainListView = new ListView
            {
                RowHeight = 200,
                SeparatorColor = Color.Transparent,
                HasUnevenRows = true
            };

            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Checkout);

            // Only a non-empty address list gets the "None" entry, so an empty list stays empty
            // and the alternate ship-to row is not built later.
            if(Result.AltShip.Count() > 0)
            {
                var inserted = Result.AltShip.ToList();
                // The ID 0 entry lets the user choose no alternate address, and it lines up with
                // the AltShipID default of 0 set below.
                inserted.Insert(0, new AltShipAddressViewModel
                {
                    ID=0,
                    Code="None"
                });

                Result.AltShip = inserted.ToArray();
            }

            // Defaults: today's date for FutureDate; the first schedule entry, or the vendor
            // cutoff time when there are no schedules, for DeliveryDate; the first vendor facility
            // code, or empty, for VendorFacilityCode. Because index 0 of AltShip is now the "None"
            // entry, AltShipID starts at 0 in every case. For example, addresses with IDs 7 and 9
            // become [None(0), 7, 9], which gives 0.
            CartUpdateRequest = new CartUpdateRequest(Title)
            {
                R1 = SelectedCart.Reference1,
                R2 = SelectedCart.Reference2,
                Action = (int)Reponses.Statuses.CartOrder,
                CartId=SelectedCart.ID,
                Details=string.Empty,
                FutureDate = DateTime.Now.Date,
                DeliveryDate = Result.Schedules != null && Result.Schedules.Count() > 0 ? Result.Schedules[0] : Result.VendorDeliveryCutoffTime,
                AltShipID = Result.AllowsAlternateShipping ? Result.AltShip.Count() > 0 ? Result.AltShip[0].ID : 0 : 0,
                VendorFacilityCode = checkoutVm.VendorFacilityCodes.Count() > 0 ? checkoutVm.VendorFacilityCodes[0].Code : string.Empty
            };
            // The layout is built last because its controls bind to CartUpdateRequest and read
            // Result.AltShip, and both must be ready first.
            this.Content = this.BuildLayout();
        }

        void ShowAppovalText()
        {
            // Opens the approval text in a web view pushed onto the page's own navigation stack.
            Navigation.PushAsync(new ProcureWebView(Result.ApprovalText, 500.0)
            {
                Title = "Details"
            });
        }

        private StackLayout GetCheckoutDetails()
        {
            Button approvalSummaryButton;

            // Vendor Facility Code View
            var vendorFacilityCodeStack = new StackLayout()
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Padding = new Thickness(5, 5, 0, 5)
            };

            // This button shows or hides itself by binding to NeedsApproval on Result, and the
            // caret wrapping it binds the same way, so both appear only for carts that need
            // approval.
            approvalSummaryButton = new Button()
            {
                HeightRequest = OnPlatform(ios: 25, android: 40, winphone: 25),
                Text = "Cart Requires Approval",
                BackgroundColor = Color.Transparent,
                TextColor = Color.Red,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                BindingContext = Result
            };

            var caret = new CaretButton(approvalSummaryButton)
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, OnPlatform(ios: 10, android: 0, winphone: 10), 10, 0),
                BindingContext = Result
            };

            approvalSummaryButton.Clicked += (sender, e) => ShowAppovalText();
            caret.SetBinding(IsVisibleProperty, nameof(CheckoutViewModel.NeedsApproval));
            approvalSummaryButton.SetBinding(IsVisibleProperty, nameof(CheckoutViewModel.NeedsApproval));

            // Shows the chosen account code through a binding to
            // CartUpdateRequest.VendorFacilityCode.
            var selectedVendorFacility = new Label()
            {
                BackgroundColor = Color.White,
                TextColor = UIStyles.Blue,
                Margin = new Thickness(5, 0, 0, 0),
                WidthRequest = StaticInfo.ScreenWidth * 3 / 4,
                HeightRequest = 75,
                FontSize = UIStyles.SmallText.FontSize,
                FontFamily = UIStyles.SmallText.FontFamily,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                BindingContext = CartUpdateRequest
            };
            selectedVendorFacility.SetBinding(Label.TextProperty, "VendorFacilityCode");

            // Tapping the account label opens a master data picker over the list of vendor
            // facility codes. Its callback writes the picked code both to the label and to the
            // request, so the display and the submitted value stay the same.
            TapGestureRecognizer iGR = new TapGestureRecognizer();
            iGR.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            iGR.Tapped += delegate {
                // The label is stored on App.MasterLabel before navigating, which gives other code
                // a reference to the control being edited.
                App.MasterLabel = selectedVendorFacility;
                // The push is marshalled to the main thread and goes through the master-detail
                // page's detail navigation, not this page's Navigation.
                Device.BeginInvokeOnMainThread(() => {
                    App.MDPage.Detail.Navigation.PushAsync(new MasterDataSelectView(mastDbModel => {
                        selectedVendorFacility.Text = mastDbModel.Code;
                        CartUpdateRequest.VendorFacilityCode = mastDbModel.Code;
                    }, PlaceHolderView.PlaceHolderType.Accounts, Result.VendorFacilityCodes.Cast<MasterDbModel>().ToList(), 0));
                });
            };
            
            selectedVendorFacility.GestureRecognizers.Add(iGR);

            StackLayout vendorFacilityCodeLine = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HeightRequest = OnPlatform(ios: 55, android: 60, winphone: 80),
                    Children = {
                        GetViewWithBoldLabel<Label>("Account", selectedVendorFacility, LayoutOptions.StartAndExpand),
                        new Image{ Source=ImageSource.FromFile("caret.png"),HorizontalOptions=LayoutOptions.EndAndExpand, IsVisible = !Cache.Instance.IsViewOnly, Aspect=Aspect.AspectFit}
                    }
            };
            vendorFacilityCodeStack.Children.Add(vendorFacilityCodeLine);

            StackLayout labelStk = new StackLayout{ Orientation = StackOrientation.Vertical, Spacing = 0, Padding = 0};
            labelStk.Children.Add (caret);
            labelStk.Children.Add (new LineView(LineType.Horizontal, 0, false));
            labelStk.Children.Add(vendorFacilityCodeStack);

            // The future date row exists only when the checkout model allows future orders.
            // Otherwise FutureDate keeps its default of today.
            if (Result.AllowFutureOrder)
            {
                var selectedDate = new Label
                {
                    TextColor =  UIStyles.Blue,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontSize = UIStyles.SmallText.FontSize,
                    FontAttributes = UIStyles.SmallText.FontAttributes,
                    FontFamily = UIStyles.SmallText.FontFamily,
                    BindingContext = CartUpdateRequest
                };

                selectedDate.SetBinding(Label.TextProperty, "FutureDate");
                // The date picker binds two-way to FutureDate, and its range runs from today up to
                // MaxFutureOrderDate from the checkout model.
                var dPicker = new ExtendedDatePicker
                {
                    Format = "MM/dd/yy",
                    Font = UIStyles.SmallText,
                    HeightRequest = 23,
                    BackgroundColor = Color.Transparent,
                    MinimumDate = DateTime.Now.Date,
                    MaximumDate = Result.MaxFutureOrderDate,
                    WidthRequest = StaticInfo.ScreenWidth / 2,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BindingContext = CartUpdateRequest
                };
                dPicker.SetBinding(DatePicker.DateProperty, "FutureDate");

                StackLayout futureDateLine = new StackLayout
                {
                    Padding = new Thickness(5, 5, 0, 5),
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = OnPlatform(ios: 55, android: 60, winphone: 80),
                    Children = {
                        GetViewWithBoldLabel<DatePicker>("Future Order Date", dPicker, LayoutOptions.StartAndExpand),
                        new Image{ Source=ImageSource.FromFile("caret.png"),HorizontalOptions=LayoutOptions.EndAndExpand, IsVisible = !Cache.Instance.IsViewOnly, Aspect=Aspect.AspectFit}
                    }
                };

                // A tap anywhere on the row focuses the picker, so the user does not have to hit
                // the small date control itself.
                var pickerGR = new TapGestureRecognizer();
                pickerGR.Tapped += (sender, e) => dPicker.Focus();

                futureDateLine.GestureRecognizers.Add(pickerGR);
                labelStk.Children.Add (futureDateLine);
            }

            // Delivery date and cutoff rows are shown only when delivery schedules exist, and they
            // match the DeliveryDate default chosen in the constructor.
            if (Result.Schedules != null && Result.Schedules.Count() > 0)
            {
                var selectedDate = new Label
                {
                    TextColor =  UIStyles.Blue,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontSize = UIStyles.SmallText.FontSize,
                    FontAttributes = UIStyles.SmallText.FontAttributes,
                    FontFamily = UIStyles.SmallText.FontFamily,
                    BindingContext = Result
                };

                // The cutoff label binds to Result, not to the request, so it always shows the
                // vendor's cutoff time and not the chosen delivery date.
                selectedDate.SetBinding(Label.TextProperty, nameof(CheckoutViewModel.VendorDeliveryCutoffTime));
                var deliveryDatePicker = new Picker
                {
                    Title= "Delivery Date",
                    ItemsSource=Result.Schedules,
                    Margin = new Thickness(5, 0, 0, 0),
                    SelectedIndex=0,
                    FontSize = UIStyles.SmallText.FontSize,
                    FontAttributes = UIStyles.SmallText.FontAttributes,
                    FontFamily = UIStyles.SmallText.FontFamily,
                    BindingContext = CartUpdateRequest
                };
                deliveryDatePicker.SetBinding(Picker.ItemsSourceProperty, "DeliveryDate");
                // The selected index is mapped back into Result.Schedules. Index 0, which is also
                // the picker's starting selection, matches the constructor default.
                deliveryDatePicker.SelectedIndexChanged += (sender, args) => CartUpdateRequest.DeliveryDate = Result.Schedules[deliveryDatePicker.SelectedIndex];

                StackLayout cutoffDateLine = new StackLayout
                {
                    Padding = new Thickness(5, 5, 0, 5),
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = OnPlatform(ios: 55, android: 60, winphone: 55),
                    Children = {
                        GetViewWithBoldLabel<Label>("Cutoff Time", selectedDate, LayoutOptions.StartAndExpand)
                    }
                };

                StackLayout deliveryDateLine = new StackLayout
                {
                    Padding = new Thickness(5, 5, 5, 5),
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = OnPlatform(ios: 55, android: 60, winphone: 55),
                    Children = {
                        GetViewWithBoldLabel<Picker>("Delivery Date", deliveryDatePicker, LayoutOptions.StartAndExpand),
                        new Image{ Source=ImageSource.FromFile("caret.png"),HorizontalOptions=LayoutOptions.EndAndExpand, IsVisible = !Cache.Instance.IsViewOnly, Aspect=Aspect.AspectFit}
                    }
                };

                labelStk.Children.Add (deliveryDateLine);
                labelStk.Children.Add (cutoffDateLine);
            }

            // The row needs alternate shipping to be allowed and a non-empty address list. Once
            // the constructor has run, that list holds the "None" entry plus at least one real
            // address.
            if (Result.AllowsAlternateShipping && Result.AltShip != null && Result.AltShip.Count() > 0)
            {
                var selectedDate = new Label
                {
                    TextColor =  UIStyles.Blue,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontSize = UIStyles.SmallText.FontSize,
                    FontAttributes = UIStyles.SmallText.FontAttributes,
                    FontFamily = UIStyles.SmallText.FontFamily,
                    BindingContext = CartUpdateRequest
                };

                selectedDate.SetBinding(Label.TextProperty, "AltShipID");
                var altShipPicker = new Picker
                {
                    Title = "Alternate Ship To",
                    ItemsSource = Result.AltShip,
                    Margin = new Thickness(5, 0, 0, 0),
                    SelectedIndex = 0,
                    FontSize = UIStyles.SmallText.FontSize,
                    FontAttributes = UIStyles.SmallText.FontAttributes,
                    FontFamily = UIStyles.SmallText.FontFamily,
                    BindingContext = CartUpdateRequest
                };

                // Each address is shown by its CodeName property, and the first item is
                // preselected, which is the "None" entry with ID 0.
                altShipPicker.ItemDisplayBinding = new Binding("CodeName");
                altShipPicker.SetBinding(Picker.ItemsSourceProperty, "AltShipID");
                altShipPicker.SelectedItem = Result.AltShip[0];

                // Only the chosen address ID reaches the request. Picking "None" at index 0 sends
                // 0.
                altShipPicker.SelectedIndexChanged += (sender, args) =>
                {
                    var selectedItem = Result.AltShip[altShipPicker.SelectedIndex];
                    CartUpdateRequest.AltShipID = selectedItem.ID;
                };

                StackLayout altShipLine = new StackLayout
                {
                    Padding = new Thickness(5, 5, 5, 5),
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = OnPlatform(ios: 55, android: 60, winphone: 55),
                    Children = {
                        GetViewWithBoldLabel<Picker>("Alt Ship To", altShipPicker, LayoutOptions.StartAndExpand),
                        new Image{ Source=ImageSource.FromFile("caret.png"),HorizontalOptions=LayoutOptions.EndAndExpand, IsVisible = !Cache.Instance.IsViewOnly, Aspect=Aspect.AspectFit}
                    }
                };

                labelStk.Children.Add (altShipLine);
            }               
               
            labelStk.Children.Add (new LineView(LineType.Horizontal, 0, false));

            return labelStk;
        }

        /// <summary>
        /// Builds a new request each time it is read, carrying only the current cart's ID.
        /// </summary>
        Procure.Requests.CartRequest CartRequest => new Procure.Requests.CartRequest(this.Title)
        {
            CartId = SelectedCart.ID
        };

        /// <summary>
        /// Binds the list to a new list model over the given cart's details. The model's load
        /// function returns the details already held in Result.CartViewModel, so pull-to-refresh
        /// reloads that in-memory data and does not fetch anything.
        /// </summary>
        private void UpdateUI(CartsLiteViewModel cartDetailResult){

            ViewData = new ListViewModel<CartDetailsLiteViewModel>(cartDetailResult.Details.ToList(), 
                arg => { return Result.CartViewModel.Details.ToList(); });

            DataTemplate dt = new DataTemplate(typeof(CartDetailCell));
            MainListView.ItemTemplate = dt;
            MainListView.HasUnevenRows = true;
            MainListView.IsPullToRefreshEnabled = true;
            MainListView.BindingContext = ViewData;
            // ItemsSource, the refresh command and the refreshing indicator all bind by name to
            // the List, LoadCommand and IsBusy members of the list model.
            MainListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "List");
            MainListView.SetBinding(ListView.RefreshCommandProperty, "LoadCommand");
            MainListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);  

            // Remove place holder if present
            if (MainStack.Children.Contains(PlaceHolder))
            {
                // The placeholder added by BuildLayout is removed once the list has data. The
                // Contains check keeps a second call from failing.
                this.MainStack.Children.Remove(this.PlaceHolder);
            } 
        }
           
        /// <summary>
        /// Passes the cart already held in the checkout model to UpdateUI, whatever the argument
        /// is.
        /// </summary>
        void LoadData(bool getFromserver=true)
        {
            this.UpdateUI(Result.CartViewModel);
        }

        StackLayout BuildLayout()
        {
            // On iOS the tapped row is deselected right away so it does not stay highlighted.
            this.MainListView.ItemTapped += (object sender, ItemTappedEventArgs e) =>
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    this.MainListView.SelectedItem = null;
                }
            };
            
            Button approvalSummaryButton = new Button()
            {
                HeightRequest = OnPlatform(ios: 25, android: 40, winphone: 40),
                Text = this.SelectedCart.Code + " Requires Approval",                
                BackgroundColor = Color.Transparent,
                TextColor = Color.Red,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily
            };

            var caret = new CaretButton(approvalSummaryButton)
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, OnPlatform(ios: 10, android: 0, winphone: 0), 10, 0)
            };

            approvalSummaryButton.Clicked += (sender, e) =>
            {
                
            };

            /* Define main stack for cart page */
            this.MainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 1.2
            };

            /* Place holder shown until the data is ready */
            this.MainStack.Children.Add(this.PlaceHolder);

            // The approval header appears only when the cached current page is Order Approvals.
            if(Cache.Instance.CurrentPageName == PageNames.Order_Approvals){
                this.MainStack.Children.Add(caret);
                this.MainStack.Children.Add(new LineView(LineType.Horizontal, 0, false) { Color = UIStyles.Borders });
            }

            // Child order is the placeholder, the optional approval header, the checkout options
            // panel, then the item list. UpdateUI later removes only the placeholder.
            this.MainStack.Children.Add(GetCheckoutDetails());
            this.MainStack.Children.Add(this.MainListView);

            return this.MainStack;
        }

        private void OrderCart()
        {
            CartsActionController controller = new CartsActionController();
            
            // Only line items the list model reports as changed are sent. This needs ViewData,
            // which exists only after UpdateUI has run.
            List<CartDetailsLiteViewModel> changedItems = ViewData.GetChangedItems();
            var detailUpdates = new List<CartDetailsUpdateRequest>();
            changedItems.ForEach(changedItem =>
            {
                detailUpdates.Add(new CartDetailsUpdateRequest(Title)
                {
                    CartDetailID = changedItem.ID,
                    GLID = changedItem.GlId,
                    Quantity = changedItem.CartQuantity
                });
            }); 

            // The changed lines become a JSON array of detail, GL and quantity updates, stored in
            // the request's Details string just before the request is sent.
            var json = JsonConvert.SerializeObject(detailUpdates);
            ShowLoading("Ordering..", () =>
            {
                CartUpdateRequest.Details = json;
                // The callback hides the loading indicator on the main thread before showing the
                // result.
                controller.GetResultAsync<Order>(CartUpdateRequest, (Order order) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        HideLoading();
                    });

                    string header = string.Format("Order {0} submitted", order.Code);
                    // The header gains " for approval" only when the order has a non-empty code
                    // and its status text is exactly "Needs Approval". For example, order "A1"
                    // reads "Order A1 submitted for approval".
                    if (!string.IsNullOrEmpty(order.Code) && order.StatusDef == "Needs Approval")
                    {
                        header += " for approval";
                    }

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // DisplayAlert returns true for the "Orders" button and false for "Order
                        // Approval", and the result picks which menu page opens next.
                        bool goToOrders = await DisplayAlert(header, "Navigate to", "Orders", "Order Approval");
                        this.OnMenuSelect(goToOrders ? "Orders" : "Order Approvals");
                    });
                });
            });
        }

        public void OnSetelliteMenuSelect(ContextMenuItem selectedItem){
            switch(selectedItem)
            {
                case ContextMenuItem.Info:
                    // The info view goes in at index 0, and its close callback removes index 0.
                    // This assumes nothing else has been inserted in front of it since.
                    this.MainStack.Children.Insert(0,new InfoView(() => { this.MainStack.Children.RemoveAt(0); }));
                break;

                case ContextMenuItem.Order:
                    OrderCart();
                break;
            }
        }

        public void InitSatelliteMenu(){
            SatelliteMenuDetails mainButton = new SatelliteMenuDetails
            {
                OnSelect = OnSetelliteMenuSelect,
                MainButtonImage = "plus",
                Items = new List<SatelliteMenuDetail>()
            };

            // View-only users get only the Info item. Everyone else also gets Order, which submits
            // the cart.
            if(!Cache.Instance.IsViewOnly){
                mainButton.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Order));
            }
            mainButton.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));

            AddSatelliteMenu(mainButton);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // An empty toolbar marks the first appearance. Adding the settings item makes later
            // appearances, such as returning from the account picker, skip reloading the list.
            if(this.ToolbarItems.Count == 0){
                this.ToolbarItems.Add(new ToolbarItem("Setting", "icon_settings.png", () => {}, ToolbarItemOrder.Default, 0));
                LoadData(true);
            }
            // The satellite menu is added on every appearance because OnDisappearing removes it
            // each time the page is hidden.
            InitSatelliteMenu();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RemoveSatelliteMenu();
        }
    }
}
