/*
 * Shows a list of shopping carts fetched from the server, filtered by the vendor, facility and "my
 * carts" flag held in Cache.Instance. The page opens with a loading placeholder; LoadData fetches
 * carts asynchronously and, on the main thread, swaps that placeholder for either the cart
 * ListView or an empty placeholder. A settings toolbar item toggles a filter menu (pager, my/all
 * switch, vendor and facility pickers) at index 0 of MainStack, and pager or search changes
 * refresh the existing ViewData in place. MainStack therefore holds one content child, plus a menu
 * or info panel at index 0 while one is open.
 */
using System;
using System.Collections.Generic;
using Procure.Controllers;
using Procure.Models;
using Procure.Requests;
using Procure.ViewModels;
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
    public class CartsPage : ProcureContentPage, IHaveSatelliteMenu
    {
        /// <summary>
        /// Root layout of the page; code throughout relies on an open menu or info panel being at
        /// index 0 and the content child being the only other child.
        /// </summary>
        StackLayout MainStack { get; set; }
        ListView MainListView { get; set; }

        /// <summary>
        /// Shown until the first successful load replaces it.
        /// </summary>
        PlaceHolderView PlaceHolder { get; set; }

        public CartsPage()
        {
            Carts = new ResultList<CartsLiteViewModel>();
            // The page title is the cached page name with underscores turned into spaces, so a
            // name like "My_Page" becomes "My Page"; the same title is passed into every
            // CartRequest and the Pager.
            Title = Cache.Instance.CurrentPageName.ToString().Replace("_", " ");
            Padding = 0;
            // The page always starts in "my carts" mode, and the switch in GetSearchCriterion
            // reads this flag for its initial position.
            Cache.Instance.My = true;

            MainListView = new ListView
            {
                RowHeight = 80,
                SeparatorColor = Color.Transparent
            };
            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Shopping_Carts);
            MainStack = new StackLayout 
            {
                Orientation = StackOrientation.Vertical,
                Padding = 0,
                Children = 
                    {
                        PlaceHolder
                    }
            };
            Content = MainStack;
        }

        /// <summary>
        /// Builds a request from the current cache state, so changes to the vendor, facility or My
        /// flag take effect on the next fetch; CartId 0 is always sent.
        /// </summary>
        CartRequest GetRequest()
        {
            return new CartRequest(Title)
            {
                CartId = 0,
                My = Cache.Instance.My,
                FacilityId = Cache.Instance.Facility.ID,
                VendorId = Cache.Instance.Vendor.ID
            };
        }

        /// <summary>
        /// Fetches carts in the background under a loading indicator and stores them in Carts. The
        /// callback runs only when the result is a ResultList&lt;CartsLiteViewModel&gt;; for any
        /// other result the indicator is hidden but Carts keeps its old value and onComlpete is
        /// never called. The callback may run off the UI thread, so callers marshal view changes
        /// with BeginInvokeOnMainThread.
        /// </summary>
        void GetDataFromServer(Action onComlpete)
        {
            var controller = new CartsController();
            ShowLoading("Carts Loading", () =>
            {
                controller.GetResultAsync(GetRequest(), (result) =>
                {
                    HideLoading();
                    if (result is ResultList<CartsLiteViewModel>)
                    {
                        Carts = result as ResultList<CartsLiteViewModel>;
                        onComlpete();
                    }
                });
            });
        }

        /// <summary>
        /// Blocking fetch with the same request, used as the reload function handed to
        /// ListViewModel in LoadData.
        /// </summary>
        ResultList<CartsLiteViewModel> GetDataFromServer()
        {
            var controller = new CartsController();
            return controller.GetResult(GetRequest());
        }

        /// <summary>
        /// Latest result from the server; starts as an empty list so Carts.Items and Carts.Total
        /// can be read before the first fetch.
        /// </summary>
        ResultList<CartsLiteViewModel> Carts { get; set; }
        /// <summary>
        /// Bound to MainListView and also passed to CartDetailsPage, so both share one list model;
        /// it stays null until LoadData first succeeds, hence the null-conditional uses in the
        /// refresh callbacks.
        /// </summary>
        ListViewModel<CartsLiteViewModel> ViewData { get; set; }

        /// <summary>
        /// Rebuilds the list from scratch: fetches, creates a new ViewData, rebinds the ListView,
        /// clears every content child that might be present and then adds exactly one, either the
        /// list or the empty placeholder.
        /// </summary>
        void LoadData()
        {
            GetDataFromServer(() =>
            {
                Device.BeginInvokeOnMainThread(() => {
                    // The reload function ignores its argument and returns the items from a fresh
                    // synchronous fetch.
                    ViewData = new ListViewModel<CartsLiteViewModel>(Carts.Items, (arg) =>
                    {
                        return GetDataFromServer().Items;
                    });
                    DataTemplate dt = new DataTemplate(typeof(CartCell));
                    MainListView.ItemTemplate = dt;
                    MainListView.HasUnevenRows = true;
                    MainListView.IsPullToRefreshEnabled = true;

                    MainListView.BindingContext = ViewData;
                    // The list's items, pull-to-refresh command and refreshing indicator all come
                    // from ViewData through these bindings, so ViewData must expose List,
                    // LoadCommand and IsBusy.
                    MainListView.SetBinding(ListView.ItemsSourceProperty, "List", BindingMode.Default);
                    MainListView.SetBinding(ListView.RefreshCommandProperty, "LoadCommand");
                    MainListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);

                    if (MainStack.Children.Contains(PlaceHolder))
                    {
                        MainStack.Children.Remove(PlaceHolder);
                    }

                    if(MainStack.Children.Contains(EmptyPlaceHolder))
                    {
                        MainStack.Children.Remove(EmptyPlaceHolder);
                    }

                    // Unsubscribing before removal keeps exactly one ItemTapped handler, since the
                    // else branch below subscribes again each time the list is added.
                    if (MainStack.Children.Contains(MainListView))
                    {
                        MainListView.ItemTapped -= MainListView_ItemTapped;
                        MainStack.Children.Remove(MainListView);
                    }

                    // An empty result shows EmptyPlaceHolder instead of a blank list, and in that
                    // case no tap handler is attached.
                    if (ViewData.List.Count == 0)
                    {
                        MainStack.Children.Add(EmptyPlaceHolder);
                    }
                    else
                    {
                        MainStack.Children.Add(MainListView);
                        MainListView.ItemTapped += MainListView_ItemTapped;
                    }
                });
            });
        }

        void MainListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection on iOS lets the same cart be tapped again after returning
            // from the details page.
            if (Device.RuntimePlatform == Device.iOS) MainListView.SelectedItem = null;

            var selectedItem = (CartsLiteViewModel)e.Item;
            Navigation.PushAsync(new CartDetailsPage(selectedItem, ViewData));
            MainListView.BackgroundColor = Color.Transparent;
        }

        /// <summary>
        /// The pager's callback refetches with the current request and updates the existing
        /// ViewData in place rather than rebuilding the list. Carts.Total is read when the menu is
        /// built, so the pager starts from the total of the last fetch.
        /// </summary>
        Pager GetPager()
        {
            return new Pager(Title, Carts.Total,
                () => {
                    GetDataFromServer(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ViewData?.UpdateItems(Carts.Items);
                            // Removes the child at index 0, which is the open filter menu, so the
                            // menu closes after paging.
                            MainStack.Children.RemoveAt(0);

                            // The list is re-added only when results are now non-empty and the
                            // empty placeholder was actually present and removed; if the list was
                            // already showing, Remove returns false and nothing is added, which
                            // avoids a duplicate list and handler.
                            if (ViewData?.List.Count > 0 && MainStack.Children.Remove(EmptyPlaceHolder))
                            {
                                MainStack.Children.Add(MainListView);
                                MainListView.ItemTapped += MainListView_ItemTapped;
                            }
                        });
                    });
                }
            );
        }

        /// <summary>
        /// Builds the settings menu inserted at index 0 of MainStack: the pager row, a divider,
        /// then the filter panel from GetSearchCriterion.
        /// </summary>
        StackLayout GetMenu()
        {
            var layout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(5, 5, 5, 5)
            };

            layout.Children.Add(GetPager());

            var sl = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 0,
                Spacing = 0,
                Children =
                {
                    layout,
                    new LineView(LineType.Horizontal, 0),
                    GetSearchCriterion((searchText) =>
                    {
                        // The search text goes into the shared cache before the fetch; the rest
                        // mirrors the pager callback, closing the menu and showing the list when
                        // results appear.
                        Cache.Instance.SearchText = searchText;
                        GetDataFromServer(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                ViewData?.UpdateItems(Carts.Items);
                                MainStack.Children.RemoveAt(0);

                                if (ViewData?.List.Count > 0 && MainStack.Children.Remove(EmptyPlaceHolder))
                                {
                                    MainStack.Children.Add(MainListView);
                                    MainListView.ItemTapped += MainListView_ItemTapped;
                                }
                            });
                        });
                    })
                }
            };
            return sl;
        }

        /// <summary>
        /// Builds the filter panel: an All/My switch plus vendor and facility labels that open
        /// selection pages. onSearch is handed on to no control inside this method; the switch
        /// reloads through LoadData directly.
        /// </summary>
        public StackLayout GetSearchCriterion(Action<string> onSearch)
        {
            var myLabel = new Label
            {
                Text = "My Carts",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };

            var allLabel = new Label
            {
                Text = "All Carts",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            var switchButton = new Switch
            {
                IsToggled = Cache.Instance.My,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = 5,
                Children = {
                    allLabel,
                    switchButton,
                    myLabel,
                }
            };

            // Toggling stores the flag, closes the menu at index 0 and fully reloads; the removal
            // is queued to the main thread while LoadData starts its own fetch, and LoadData's own
            // swap of content children is queued to the main thread only after that fetch returns.
            switchButton.Toggled += (object sender, ToggledEventArgs e) => {
                Cache.Instance.My = e.Value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    MainStack.Children.RemoveAt(0);
                });
                LoadData();
            };

            var vendorTitle = new Label
            {
                Text = "Vendor:",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // Width is three quarters of the screen, e.g. 300 on a 400-wide screen; the text is
            // bound to the cached vendor's Name, so "Select Vendor" shows only until the binding
            // applies.
            var selectedVendor = new Label
            {
                Text = "Select Vendor",
                BackgroundColor = Color.White,
                TextColor = UIStyles.Blue,
                WidthRequest = StaticInfo.ScreenWidth * 3 / 4,
                HeightRequest = 75,
                FontSize = UIStyles.SmallText.FontSize,
                FontFamily = UIStyles.SmallText.FontFamily,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                BindingContext = Cache.Instance.Vendor
            };
            selectedVendor.SetBinding(Label.TextProperty, "Name", BindingMode.Default);
            var selectVendorTap = new TapGestureRecognizer();
            // Binding to "." makes the command parameter the label's binding context, the cached
            // vendor object, which is what the type check below inspects.
            selectVendorTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            selectVendorTap.Tapped += (object sender, EventArgs e) =>
            {
                App.MasterLabel = selectedVendor;
                var select = e as TappedEventArgs;
                // The vendor picker opens only when the cached vendor is a VendorViewModel;
                // otherwise the tap does nothing.
                if (select.Parameter is VendorViewModel)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The picker's callback writes id, code and name into the shared cached
                        // vendor object, so the next GetRequest uses the new VendorId, and sets
                        // the label text directly as well.
                        App.MDPage.Detail.Navigation.PushAsync(new VendorsSelectView((id, code, name) => {
                            Cache.Instance.Vendor.ID = id;
                            Cache.Instance.Vendor.Code = code;
                            Cache.Instance.Vendor.Name = name;
                            selectedVendor.Text = name;
                        }, Cache.Instance.Vendor.ID, false, 0));
                    });
                } 
            };
            selectedVendor.GestureRecognizers.Add(selectVendorTap);

            var selectedVendorStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 0, 0, 0),
                Children =
                {
                    vendorTitle,
                    selectedVendor
                }
            };
            var facilityTitle = new Label
            {
                Text = "Facility:",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            var selectedFacility = new Label
            {
                Text = "Select Facility",
                BackgroundColor = Color.White,
                TextColor = UIStyles.Blue,
                WidthRequest = StaticInfo.ScreenWidth * 3 / 4,
                HeightRequest = 75,
                FontSize = UIStyles.SmallText.FontSize,
                FontFamily = UIStyles.SmallText.FontFamily,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                BindingContext = Cache.Instance.Facility
            };
            selectedFacility.SetBinding(Label.TextProperty, "Name", BindingMode.Default);

            var selectFacilityTap = new TapGestureRecognizer();
            // Same pattern as the vendor tap: the parameter is the cached facility object, and the
            // picker opens only when it is a FacilityResult.
            selectFacilityTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            selectFacilityTap.Tapped += (object sender, EventArgs e) =>
            {
                App.MasterLabel = selectedFacility;
                var select = e as TappedEventArgs;
                if (select.Parameter is FacilityResult)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The selection writes straight into Cache.Instance.Facility, so the next
                        // request carries the new FacilityId; no reload is triggered here.
                        App.MDPage.Detail.Navigation.PushAsync(new FacilitiesSelectView((id, code, name) => {
                            Cache.Instance.Facility.ID = id;
                            Cache.Instance.Facility.Code = code;
                            Cache.Instance.Facility.Name = name;
                            selectedFacility.Text = name;
                        }, Cache.Instance.Facility.ID, 0, true));
                    });
                } 
            };
            selectedFacility.GestureRecognizers.Add(selectFacilityTap);

            var selectedFacilityStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 0, 0, 0),
                Children =
                {
                    facilityTitle,
                    selectedFacility
                }
            };

            var sl = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 0,
                Spacing = 0,
                Children =
                {
                    headerStack,
                    new LineView(LineType.Horizontal, 0),
                    selectedVendorStack,
                    new LineView(LineType.Horizontal, 0),
                    selectedFacilityStack,
                    new LineView(LineType.Horizontal, 0)
                }
            };
            return sl;
        }

        /// <summary>
        /// Called from the satellite menu. Info inserts an InfoView at index 0, and its close
        /// callback removes index 0 again, so it relies on nothing else having been inserted above
        /// it meanwhile.
        /// </summary>
        public void OnSetelliteMenuSelect(ContextMenuItem selectedItem)
        {
            switch(selectedItem)
            {
                case ContextMenuItem.Save:
                    SaveCarts();
                    break;
                case ContextMenuItem.Info:
                    MainStack.Children.Insert(0, new InfoView(() =>
                    {
                        MainStack.Children.RemoveAt(0);
                    }));
                    break;
            }
        }

        void SaveCarts()
        {
       
        }

        /// <summary>
        /// Save is offered only when the session is not view-only; Info is always present.
        /// </summary>
        public void InitSatelliteMenu()
        {
            var menuItems = new SatelliteMenuDetails
            {
                OnSelect = OnSetelliteMenuSelect,
                MainButtonImage = "plus"
            };

            menuItems.Items = new List<SatelliteMenuDetail>();
            if(!Cache.Instance.IsViewOnly)
            {
                menuItems.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Save));
            }
            menuItems.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));

            AddSatelliteMenu(menuItems);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // An empty toolbar marks the first appearance, so the settings item is added once and
            // the initial load runs once, not on every return to the page.
            if (ToolbarItems.Count == 0)
            {

                ToolbarItems.Add(new ToolbarItem("Setting", "icon_settings.png", () =>
                {
                    // With only the content child present, the menu is inserted on top; otherwise
                    // the child at index 0, the open menu or info panel, is removed, making the
                    // button a toggle.
                    if (MainStack.Children.Count == 1)
                    {
                        MainStack.Children.Insert(0, GetMenu());
                    }
                    else
                    {
                        MainStack.Children.RemoveAt(0);
                    }
                }));

                LoadData();
            }

            if (Cache.Instance.Reload) 
            {
                // The flag is cleared before loading so one request from elsewhere causes exactly
                // one reload on the next appearance.
                Cache.Instance.Reload = false;
                LoadData();
            }

            // The satellite menu is rebuilt on every appearance and removed on disappearing, so it
            // reflects the current view-only state.
            InitSatelliteMenu();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RemoveSatelliteMenu();
        }
    }
}
