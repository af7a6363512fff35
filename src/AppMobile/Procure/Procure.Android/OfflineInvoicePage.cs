/*
 * Shows a list of invoices for whichever invoice page is current in Cache, loaded through
 * InvoicesController with filters taken from the page name, SearchCode and SearchType. A
 * placeholder fills the page until the first asynchronous fetch completes, and then the list or an
 * empty placeholder replaces it. The settings toolbar item toggles a menu at the top of MainStack
 * holding a pager and a search bar; both re-fetch into the shared Invoices field and push the new
 * items into ViewData. The satellite menu offers Info and, unless the user is view-only, Save,
 * which sends the view model's changed invoices back to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Procure.Controllers;
using Procure.Models;
using Procure.Requests;
using Procure.ViewModels;
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
    public class OfflineInvoicePage : ProcureContentPage, IHaveSatelliteMenu
    {
        #region Properties

        private StackLayout MainStack { get; set; }
        private ListView MainListView { get; set; }
        private PlaceHolderView PlaceHolder { get; set; }

        /// <summary>
        /// Holds the latest server result; every successful fetch overwrites it, and the pager
        /// reads its Total.
        /// </summary>
        private ResultList<Invoice> Invoices { get; set; }
        /// <summary>
        /// Stays null until the first load finishes, which is why the pager and search callbacks
        /// reach it with null-conditional access.
        /// </summary>
        private ListViewModel<Invoice> ViewData { get; set; }

        string SearchCode { get; set; }
        /// <summary>
        /// 0 searches by invoice number and 1 by order number, as set by the switch in
        /// GetSearchBar.
        /// </summary>
        int SearchType { get; set; }
        #endregion

        public OfflineInvoicePage()
        {
            SearchType = 0;
            SearchCode = string.Empty;
            Invoices = new ResultList<Invoice>();
            // Underscores become spaces, so a page name Invoice_Holds gives the title "Invoice
            // Holds"; this title also goes into each InvoiceRequest and the Pager.
            Title = Cache.Instance.CurrentPageName.ToString().Replace("_", " ");
            Padding = 0;

            MainListView = new ListView
            {
                RowHeight = 230,
                SeparatorColor = Color.Transparent
            };

            PlaceHolder = new PlaceHolderView(Procure.Views.PlaceHolderView.PlaceHolderType.Invoice);

            var mainStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 0 };
            // Only the placeholder at first; LoadData later swaps it for the list or the empty
            // placeholder.
            mainStack.Children.Add(PlaceHolder);
            MainStack = mainStack;

            Content = mainStack;
        }

        #region Model
        /// <summary>
        /// Asks for all invoices (InvoiceId 0) of the current page. The hold and approval pages set
        /// their matching flag; any other page sets neither. Search values are read at call time,
        /// so a search must store SearchCode before fetching.
        /// </summary>
        private InvoiceRequest GetRequest()
        {
            var req = new InvoiceRequest(Title) { InvoiceId = 0 };

            if (Cache.Instance.CurrentPageName == PageNames.Invoice_Holds)
                req.IsHold = true;
            else if (Cache.Instance.CurrentPageName == PageNames.Invoice_Approvals)
                req.IsApproval = true;

            req.SearchCode = SearchCode;
            req.SearchType = SearchType;

            return req;
        }
        /// <summary>
        /// Fetches in the background and stores the result in Invoices before calling onComlpete.
        /// If the result is not a ResultList&lt;Invoice&gt;, Invoices keeps its old value and
        /// onComlpete is not called.
        /// </summary>
        private void GetDataFromServer(Action onComlpete)
        {
            var controller = new InvoicesController();
            controller.GetResultAsync(GetRequest(), (result) =>
            {
                if (result is ResultList<Invoice>)
                {
                    Invoices = result as ResultList<Invoice>;
                    onComlpete();
                }
            });
        }
        /// <summary>
        /// Blocking variant used by the view model's load function for pull-to-refresh; it returns
        /// the result instead of storing it in Invoices.
        /// </summary>
        private ResultList<Invoice> GetDataFromServer()
        {
            var controller = new InvoicesController();
            return controller.GetResult(GetRequest());
        }
        #endregion

        #region LoadData
        /// <summary>
        /// Runs only on first appearance. The callback moves to the main thread because it creates
        /// bindings and changes MainStack's children.
        /// </summary>
        private void LoadData()
        {
            GetDataFromServer(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
            {
                // The initial items come from the first fetch; list refreshes go through the
                // lambda, which ignores its argument and repeats the blocking fetch with the
                // current request.
                ViewData = new ListViewModel<Invoice>(Invoices.Items, (arg) => GetDataFromServer().Items);

                var itemTemplate = new DataTemplate(typeof(InvoiceCell));
                MainListView.ItemTemplate = itemTemplate;
                MainListView.HasUnevenRows = true;
                MainListView.IsPullToRefreshEnabled = true;

                MainListView.BindingContext = ViewData;
                MainListView.SetBinding(ListView.ItemsSourceProperty, "List");
                MainListView.SetBinding(ListView.RefreshCommandProperty, "LoadCommand");
                // TwoWay keeps the list's refresh spinner and the view model's IsBusy flag in step
                // in both directions.
                MainListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.TwoWay);

                MainListView.ItemTapped += (sender, e) =>
                {
                    var invoice = e.Item as Invoice;
                    // The details page gets the same ViewData instance this list is bound to.
                    Navigation.PushAsync(new InvoiceDetailsPage(invoice, ViewData));

                    MainListView.BackgroundColor = Color.Transparent;

                    // The selection is cleared on iOS only, so the tapped row is not left selected
                    // there.
                    if (Device.RuntimePlatform == Device.iOS)
                        MainListView.SelectedItem = null;
                };

                MainStack.Children.Remove(PlaceHolder);

                // An empty first result shows EmptyPlaceHolder instead of the list; either way
                // MainStack ends up with a single child.
                if (ViewData.List.Count == 0)
                    MainStack.Children.Add(EmptyPlaceHolder);
                else
                    MainStack.Children.Add(MainListView);
            });
            });
        }

        #endregion

        #region ViewControls
        /// <summary>
        /// The pager gets the Total known right now; GetMenu builds a new pager each time the menu
        /// opens, so it reflects the latest fetch at that moment. Its callback re-fetches with the
        /// current request inside a loading overlay.
        /// </summary>
        private Pager GetPager()
        {
            var pager = new Pager(Title, Invoices.Total, () =>
            {
                ShowLoading("Loading invoices..", () =>
                {
                    GetDataFromServer(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ViewData?.UpdateItems(Invoices.Items);
                            HideLoading();

                            // Remove returns true only if the empty placeholder was on screen, so
                            // the list is swapped in only then and is not added a second time when
                            // already showing.
                            if (ViewData?.List.Count > 0 && MainStack.Children.Remove(EmptyPlaceHolder))
                                MainStack.Children.Add(MainListView);
                        });
                    });
                });

            });

            return pager;
        }
        private StackLayout GetMenu()
        {
            // The pager row, a divider and the search bar are wrapped in one stack so the whole
            // block is inserted and removed as a single child at index 0.
            var menu = new StackLayout { BackgroundColor = Color.Transparent, Orientation = StackOrientation.Horizontal, Spacing = 0, Padding = new Thickness(5, 5, 5, 5) };

            var pager = GetPager();

            menu.Children.Add(pager);

            var main = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, Padding = 0 };
            main.Children.Add(menu);
            main.Children.Add(new LineView(Procure.Views.LineType.Horizontal));
            main.Children.Add(GetSearchBar((searchText) =>
            {
                // Stored before fetching because GetRequest reads SearchCode.
                SearchCode = searchText;
                ShowLoading("Loading invoices..", () =>
                {
                    GetDataFromServer(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ViewData?.UpdateItems(Invoices.Items);
                            HideLoading();
                            // Removes the first child of MainStack, which is this menu when the
                            // toolbar item inserted it, so the menu closes after a search.
                            MainStack.Children.RemoveAt(0);

                            if (ViewData?.List.Count > 0 && MainStack.Children.Remove(EmptyPlaceHolder))
                                MainStack.Children.Add(MainListView);
                        });
                    });
                });
            }));

            return main;
        }
        /// <summary>
        /// The switch changes only SearchType and the placeholder text; a fetch runs only when the
        /// search button is pressed or the text is cleared.
        /// </summary>
        public StackLayout GetSearchBar(Action<string> onSearch)
        {

            var itemNoLbl = new Label
            {
                Text = "Invoice No ",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };

            var orderNoLbl = new Label
            {
                Text = "Order No ",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };

            var searchTypeSwitch = new Switch
            {
                IsToggled = false,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            var searchBar = new SearchBar
            {
                Text = SearchCode,
                Placeholder = "Invoice No",
                BackgroundColor = Color.White,
                CancelButtonColor = UIStyles.Blue
            };

            var searchTypeStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, Padding = 5 };
            searchTypeStack.Children.Add(itemNoLbl);
            searchTypeStack.Children.Add(searchTypeSwitch);
            searchTypeStack.Children.Add(orderNoLbl);

            searchBar.SearchButtonPressed += (sender, e) =>
            {
                onSearch(searchBar.Text);
            };

            searchBar.TextChanged += (sender, textChangedEventArgs) =>
            {
                // Clearing the box, including through its cancel button, runs a search with an
                // empty code and so reloads the unfiltered list.
                if (string.IsNullOrEmpty(textChangedEventArgs.NewTextValue))
                { onSearch(string.Empty); }
            };

            searchTypeSwitch.Toggled += (sender, e) =>
            {
                searchBar.Placeholder = e.Value ? "Order No" : "Invoice No";
                SearchType = e.Value ? 1 : 0;
            };

            var searchStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, Padding = 0 };
            searchStack.Children.Add(searchTypeStack);
            searchStack.Children.Add(new LineView(Procure.Views.LineType.Horizontal));
            searchStack.Children.Add(searchBar);
            searchStack.Children.Add(new LineView(Procure.Views.LineType.Horizontal));

            return searchStack;
        }
        /// <summary>
        /// Info inserts an InfoView at index 0 whose close action removes index 0 again; items
        /// other than Save and Info are ignored.
        /// </summary>
        public void OnSetelliteMenuSelect(ContextMenuItem selectedItem)
        {
            switch (selectedItem)
            {
                case ContextMenuItem.Save:
                    SaveInvoice();
                    break;
                case ContextMenuItem.Info:
                    MainStack.Children.Insert(0, new InfoView(() => MainStack.Children.RemoveAt(0)));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs inside the loading overlay and hides it on both paths: at once when nothing
        /// changed, or when the update call reports back. The result itself is not inspected.
        /// </summary>
        private void SaveInvoice()
        {
            ShowLoading("Updating invoices", () =>
            {
                var changedItems = ViewData.GetChangedItems();
                if (changedItems.Count > 0)
                {
                    var controller = new InvoiceUpdateController();
                    // The three arrays come from the same list in the same order, so position i in
                    // Dates, Ids and Statuses describes the same invoice.
                    var request = new InvoiceUpdateRequest()
                    {
                        AccessToken = Cache.Instance.AccessToken,
                        Dates = changedItems.Select(o => o.RecievingDate).ToArray(),
                        Ids = changedItems.Select(o => o.Id.ToString()).ToArray(),
                        Statuses = changedItems.Select(o => o.Status.ToString()).ToArray(),
                    };

                    controller.GetResult(request, (result) =>
                    {
                        HideLoading();
                    });
                }
                else
                    HideLoading();
            });
        }

        /// <summary>
        /// Called on every appearance and removed on every disappearance, so the menu is rebuilt
        /// each time and follows the current view-only setting.
        /// </summary>
        public void InitSatelliteMenu()
        {
            SatelliteMenuDetails menusetting = new SatelliteMenuDetails();
            menusetting.OnSelect = OnSetelliteMenuSelect;
            menusetting.MainButtonImage = "plus";
            menusetting.Items = new List<SatelliteMenuDetail>();
            if (!Cache.Instance.IsViewOnly)
            {
                menusetting.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Save));
            }
            menusetting.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));
            AddSatelliteMenu(menusetting);

        }

        #endregion

        #region LifeCycle
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Toolbar items persist across appearances, so an empty collection marks the first
            // one; the settings item and LoadData are set up only then.
            if (ToolbarItems.Count == 0)
            {
                this.ToolbarItems.Add(new ToolbarItem("Setting", "icon_settings.png", () =>
                {
                    // One child means only the list or a placeholder is showing, so the menu goes
                    // on top; with more children, whatever sits at index 0 is removed.
                    if (MainStack.Children.Count == 1)
                        MainStack.Children.Insert(0, GetMenu());
                    else
                        MainStack.Children.RemoveAt(0);
                }, ToolbarItemOrder.Default, 0));

                LoadData();

            }
            InitSatelliteMenu();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RemoveSatelliteMenu();
        }
        #endregion
    }
}
