/*
 * Lists recurring carts fetched from the server, filtered by values held in Cache.Instance: the
 * "my" flag, the search text and the selected facility. The page starts with a loading
 * placeholder. On first appearance it adds a settings toolbar item and calls LoadData, which
 * fetches asynchronously, rebuilds the list binding on the main thread and shows either the list
 * or the empty placeholder. The settings item toggles a menu inserted at index 0 of MainStack,
 * holding a pager, the my/all switch, a search bar and a facility picker. Searching and paging
 * refetch and update the existing ViewData, then remove index 0 to close the menu. Other handlers
 * likewise assume that index 0 holds the menu or info view whenever one is shown. A satellite menu
 * is added on each appearance and removed on disappearing.
 */
using System;
using Procure;
using Procure.Controllers;
using Procure.Models;
using Procure.Requests;
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
    public class RecurringCartsPage : ProcureContentPage, IHaveSatelliteMenu
    {

        /// <summary>
        /// Horizontal stack. When an overlay is open, index 0 holds the menu or info view; the
        /// other child is the placeholder, the empty placeholder or the list.
        /// </summary>
        StackLayout MainStack { get; set; }
        ListView MainListView { get; set; }
        PlaceHolderView PlaceHolder { get; set; }
        /// <summary>
        /// Holds the last server result. It is replaced only when a fetch returns non-null.
        /// </summary>
        ResultList<RecurringCartsLiteViewModel> RecurringCarts { get; set; }
        /// <summary>
        /// Recreated by every LoadData and bound to MainListView. It is also handed to the details
        /// page.
        /// </summary>
        ViewModels.ListViewModel<RecurringCartsLiteViewModel> ViewData { get; set; }

        public RecurringCartsPage()
        {

            RecurringCarts = new ResultList<RecurringCartsLiteViewModel>();
            // Underscores in the page name become spaces. The title is also passed to every
            // request and to the pager.
            Title = Cache.Instance.CurrentPageName.ToString().Replace("_", " ");
            Padding = 0;

            MainListView = new ListView()
            {
                RowHeight = 80,
                SeparatorColor = Color.Transparent
            };

            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Recurring_Orders);

            MainStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Children = { PlaceHolder }
            };

            Content = MainStack;
        }



        /// <summary>
        /// Built fresh on each call from the current Cache values, so filter changes made just
        /// before a fetch are applied.
        /// </summary>
        RecurringCartRequest GetRequest()
        {

            return new RecurringCartRequest(Title)
            {
                RecurringCartId = 0,
                My = Cache.Instance.My,
                Name = Cache.Instance.SearchText,
                Facility = Cache.Instance.Facility.ID
            };
        }

        /// <summary>
        /// HideLoading runs on every reply. onComlpete runs only for a non-null result, so a failed
        /// fetch keeps the previous RecurringCarts and leaves the screen unchanged.
        /// </summary>
        void GetDataFromServer(Action onComlpete)
        {

            var controller = new RecurringCartsController();

            ShowLoading("Recurring Carts Loading", () =>
            {
                controller.GetResultAsync(GetRequest(), (result) =>
                {
                    HideLoading();
                    if (result != null)
                    {
                        RecurringCarts = result;
                        onComlpete();
                    }
                });
            });
          
        }

        /// <summary>
        /// Synchronous overload, used as the reload delegate passed to ListViewModel.
        /// </summary>
        ResultList<RecurringCartsLiteViewModel> GetDataFromServer()
        {
            var controller = new RecurringCartsController();
            return controller.GetResult(GetRequest());
        }

        void LoadData()
        {
            
            GetDataFromServer(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The delegate ignores its argument and always refetches with the current
                    // request.
                    ViewData = new ViewModels.ListViewModel<RecurringCartsLiteViewModel>(RecurringCarts.Items, (x) =>
                    {
                        return GetDataFromServer().Items;
                    });

                    DataTemplate cellTemplate = new DataTemplate(typeof(RecurringCartCell));
                    MainListView.ItemTemplate = cellTemplate;
                    MainListView.HasUnevenRows = true;
                    MainListView.IsPullToRefreshEnabled = true;
                    MainListView.BindingContext = ViewData;
                    // Items, the refresh command and the refreshing state come from ViewData's
                    // List, LoadCommand and IsBusy. IsBusy binds one-way, so the list never writes
                    // back to it.
                    MainListView.SetBinding(ListView.ItemsSourceProperty, "List");
                    MainListView.SetBinding(ListView.RefreshCommandProperty, "LoadCommand");
                    MainListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);

                    // Whatever content child is present is removed before exactly one is added
                    // back. ItemTapped is unsubscribed before the list is removed, so re-adding it
                    // does not attach the handler twice.
                    if (MainStack.Children.Contains(PlaceHolder)) { MainStack.Children.Remove(PlaceHolder); }
                    if (MainStack.Children.Contains(EmptyPlaceHolder)) { MainStack.Children.Remove(EmptyPlaceHolder); }
                    if (MainStack.Children.Contains(MainListView)) { MainListView.ItemTapped -= MainListView_ItemTapped; MainStack.Children.Remove(MainListView); }

                    // An empty result shows EmptyPlaceHolder instead of the list.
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

        /// <summary>
        /// Opens the details page with the tapped item and the shared ViewData. The selection is
        /// cleared on iOS only.
        /// </summary>
        void MainListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var listItem = (RecurringCartsLiteViewModel)e.Item;

            Navigation.PushAsync(new RecurringCartDetailsPage(listItem,ViewData));

             MainListView.BackgroundColor = Color.Transparent;

            if (Device.RuntimePlatform == Device.iOS)
            {
                MainListView.SelectedItem = null;
            }

        }

        /// <summary>
        /// The pager receives the total from RecurringCarts at the moment the menu is built. Its
        /// callback refetches and updates the existing ViewData rather than rebuilding the list.
        /// </summary>
        Pager GetPager()
        {
            return new Pager(Title, RecurringCarts.Total, () =>
            {
                GetDataFromServer(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {

                        ViewData?.UpdateItems(RecurringCarts.Items);
                        HideLoading();
                        // Removes index 0, which closes the menu once results arrive.
                        MainStack.Children.RemoveAt(0);

                        // Remove returns true only if the empty placeholder was showing. In that
                        // case, non-empty results swap the list in and subscribe to its taps.
                        if (ViewData?.List.Count > 0 && MainStack.Children.Remove(EmptyPlaceHolder))
                        {
                            MainStack.Children.Add(MainListView);
                            MainListView.ItemTapped += MainListView_ItemTapped;
                        }
                    });
                });

            });
        }

        /// <summary>
        /// A new menu, with a new pager and search bar, is built each time the settings item opens
        /// it.
        /// </summary>
        StackLayout GetMenu()
        {
            StackLayout TopStackLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(5, 5, 5, 5),
                Children =
                {
                    GetPager()
                }
            };

            StackLayout AllStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                Children = 
                {
                    TopStackLayout,
                    new LineView(LineType.Horizontal),
                    GetSearchBar((searchText) =>
                    {
                        // The search text is stored before fetching so that GetRequest picks it
                        // up.
                        Cache.Instance.SearchText = searchText;
                        GetDataFromServer(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {

                                ViewData?.UpdateItems(RecurringCarts.Items);
                                HideLoading();
                                MainStack.Children.RemoveAt(0);

                                if (ViewData?.List.Count > 0 && MainStack.Children.Remove(EmptyPlaceHolder))
                                {
                                    MainStack.Children.Add(MainListView);
                                    MainListView.ItemTapped += MainListView_ItemTapped;
                                }
                            });
                        });
                    }),
                }

            };



            return AllStackLayout;
        }

        public StackLayout GetSearchBar(Action<string> onSearch)
        {
            var myFilterLabel = new Label
            {
                Text = "My Recurring Orders",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            var allFilterLabel = new Label
            {
                Text = "All Recurring Orders",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };


            // Starts from the cached "my" flag, so the menu reflects the filter already in use.
            var mySwitch = new Switch { IsToggled = Cache.Instance.My, HorizontalOptions = LayoutOptions.CenterAndExpand };

            var searchBar = new SearchBar
            {
                Text = Cache.Instance.SearchText,
                Placeholder = Cache.Instance.My ? "My Recurring Orders" : "All Recurring Orders",
                FontSize = UIStyles.SmallText.FontSize,
                FontFamily = UIStyles.SmallText.FontFamily,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                BackgroundColor = Color.White,
                CancelButtonColor = UIStyles.Blue
            };



            var FilterStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = 5,
                Children =
                {

                    allFilterLabel,mySwitch,myFilterLabel

                }
            };


            searchBar.SearchButtonPressed += (sender, e) =>
            {
                Cache.Instance.SearchText = searchBar.Text;

                onSearch(searchBar.Text);
            };

            // Clearing the box fires a search with an empty string, which resets the cached search
            // text through onSearch.
            searchBar.TextChanged += (sender, textChangedEventArgs) =>
            {

                if (string.IsNullOrEmpty(textChangedEventArgs.NewTextValue))
                {
                    onSearch(string.Empty);
                }

            };

            // Stores the new flag, closes the menu through index 0, then calls LoadData for a full
            // rebuild rather than an item update.
            mySwitch.Toggled += (sender, e) =>
            {

                searchBar.Placeholder = e.Value ? "My Recurring orders" : "All Recurring Orders";
                Cache.Instance.My = e.Value;

                Device.BeginInvokeOnMainThread(() =>
                    {

                        MainStack.Children.RemoveAt(0);
                    });

                LoadData();

            };



            Label facilityTitle = new Label
            {
                Text = "Facility:",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };

            Label selectedFacility = new Label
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

            // The label shows the cached facility's name through its binding context. The select
            // callback below also sets Text directly.
            selectedFacility.SetBinding(Label.TextProperty, "Name");

            TapGestureRecognizer selectFacilityTap = new TapGestureRecognizer();
            // "." resolves to the label's binding context, the cached facility. The Tapped handler
            // therefore does nothing when no facility is cached.
            selectFacilityTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            selectFacilityTap.Tapped += (s, e) =>
            {
                App.MasterLabel = selectedFacility;
                var tappedFacility = ((TappedEventArgs)e).Parameter as FacilityResult;
                if (tappedFacility != null)
                {

                    Device.BeginInvokeOnMainThread(() =>
                        {
                            // The picker's callback writes the chosen id and name back into the
                            // cached facility, which later requests then use.
                            App.MDPage.Detail.Navigation.PushAsync(new FacilitiesSelectView((id, code, name) =>
                            {
                                // on select  
                                Cache.Instance.Facility.ID = id;
                                Cache.Instance.Facility.Name = name;
                                selectedFacility.Text = name;

                            },
                            Cache.Instance.Facility.ID,
                            0,
                            true));
                        });

                }

            };
            selectedFacility.GestureRecognizers.Add(selectFacilityTap);


            StackLayout selectedFacilityStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 0, 0, 0),
                Children =
                        {
                            facilityTitle,
                            selectedFacility
                        }
            };

            StackLayout rightStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                Children =
                {
                    FilterStackLayout,
                    new LineView(LineType.Horizontal),
                    searchBar,
                    new LineView(LineType.Horizontal),
                    selectedFacilityStack,
                    new LineView(LineType.Horizontal),
                }
            };


            return rightStackLayout;
        }

        public void OnSetelliteMenuSelect(ContextMenuItem selectedItem)
        {
            switch (selectedItem)
            {
                case ContextMenuItem.Save:
                    SaveRecurringCarts();
                    break;
                case ContextMenuItem.Info:

                    // The info view sits at index 0, and its close callback removes index 0 again.
                    MainStack.Children.Insert(0, new InfoView(() =>
                        {
                            MainStack.Children.RemoveAt(0);
                        }));

                    break;
            }
        }

        void SaveRecurringCarts()
        {
        }

        /// <summary>
        /// Save is offered only when the cache is not view-only; Info is always offered.
        /// </summary>
        public void InitSatelliteMenu()
        {
            SatelliteMenuDetails menuParams = new SatelliteMenuDetails
            {
                OnSelect = OnSetelliteMenuSelect,
                MainButtonImage = "plus",
                Items = new System.Collections.Generic.List<SatelliteMenuDetail>()
            };



            if (!Cache.Instance.IsViewOnly)
            {
                menuParams.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Save));
            }
            
            menuParams.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));
            AddSatelliteMenu(menuParams);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // An empty toolbar marks the first appearance, so the settings item and the initial
            // LoadData are added only once.
            if (ToolbarItems.Count == 0)
            {
                this.ToolbarItems.Add(new ToolbarItem("Setting", "icon_settings.png", () =>
            {
                // A single child means no overlay is open, so the menu is inserted; otherwise
                // index 0 is removed, closing the menu or info view.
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

            // The flag is cleared before reloading, so one request triggers one refresh.
            if (Cache.Instance.Reload)
            {
                Cache.Instance.Reload = false;
                LoadData();
            }

            // Runs on every appearance; OnDisappearing removes the satellite menu again.
            InitSatelliteMenu();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RemoveSatelliteMenu();
        }

    }
}
