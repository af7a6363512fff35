/*
 * Shows a list of invoices fetched through InvoicesController, filtered by the current page name
 * (holds, approvals or neither) and by an optional search code and search type. On first
 * appearance the page adds a settings toolbar button and loads data asynchronously. The results
 * are marshalled to the main thread, wrapped in a ListViewModel and bound to a ListView, which
 * replaces the loading placeholder; an empty placeholder is shown instead when nothing came back.
 * The settings button toggles a top panel with a pager and a search bar, both of which refetch
 * into the shared Invoices field and push the items into the same ViewData. A satellite menu,
 * added on each appearance and removed on disappearance, saves changed invoices or shows an info
 * view.
 */
using Procure.Controllers;
using Procure.Models;
using Procure.Requests;
using Procure.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Procure.ViewModels;

namespace Procure
{
    public class InvoicesPage : ProcureContentPage, IHaveSatelliteMenu
    {
        private StackLayout MainStack { get; set; }
        private ListView MainListView { get; set; }
        private PlaceHolderView PlaceHolder { get; set; }
        /// <summary>
        /// Latest server result; each successful asynchronous fetch replaces it, and the list
        /// setup, the pager and the search callback then read it.
        /// </summary>
        private ResultList<Invoice> Invoices { get; set; }
        /// <summary>
        /// View model bound to the list; it is null until the first load completes, hence the null
        /// checks in the pager, search and save paths.
        /// </summary>
        private ListViewModel<Invoice> ViewData { get; set; }
        /// <summary>
        /// Search filters that GetRequest copies into every request; SearchType is 0 for invoice
        /// number and 1 for order number, as set by the search bar's switch.
        /// </summary>
        private string SearchCode { get; set; }
        private int SearchType { get; set; }

        public InvoicesPage()
        {
            SearchType = 0;
            SearchCode = string.Empty;
            Invoices = new ResultList<Invoice>();
            // The title is the current page name with underscores turned to spaces, e.g.
            // Invoice_Holds becomes "Invoice Holds"; it is also passed to each request and to the
            // pager.
            Title = Cache.Instance.CurrentPageName.ToString().Replace("_", " ");
            Padding = 0;
            MainListView = new ListView()
            {
                RowHeight = 320,
                SeparatorColor = Color.Transparent
            };
            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Invoice);
            MainStack = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Padding = 0,
                Children = { PlaceHolder }
            };
            // The page starts with only the loading placeholder; LoadData later swaps it for the
            // list or the empty placeholder.
            Content = MainStack;
        }

        /// <summary>
        /// Builds a request from the page name and the current search fields; pages other than
        /// holds and approvals set neither flag.
        /// </summary>
        InvoiceRequest GetRequest()
        {
            InvoiceRequest request = new InvoiceRequest(Title);
            request.InvoiceId = 0;
            if (Cache.Instance.CurrentPageName == PageNames.Invoice_Holds)
            {
                request.IsHold = true;
            }
            else if (Cache.Instance.CurrentPageName == PageNames.Invoice_Approvals)
            {
                request.IsApproval = true;
            }
            request.SearchCode = SearchCode;
            request.SearchType = SearchType;
            return request;
        }

        /// <summary>
        /// Fetches asynchronously and stores the result in Invoices before calling onComlpete;
        /// callers marshal UI work to the main thread. If the result is not a
        /// ResultList&lt;Invoice&gt;, Invoices keeps its old value and onComlpete is not called.
        /// </summary>
        private void GetDataFromServer(Action onComlpete)
        {
            InvoicesController invoicesController = new InvoicesController();
            invoicesController.GetResultAsync(GetRequest(), (result) =>
            {
                if (result is ResultList<Invoice>)
                {
                    Invoices = result as ResultList<Invoice>;
                    onComlpete?.Invoke();
                }
            });

        }

        /// <summary>
        /// Synchronous variant used as the view model's loader; it returns the result without
        /// touching Invoices.
        /// </summary>
        private ResultList<Invoice> GetDataFromServer()
        {
            InvoicesController invoicesController = new InvoicesController();
            return invoicesController.GetResult(GetRequest());
        }

        private void LoadData()
        {
            GetDataFromServer(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The loader delegate ignores its argument and refetches with GetRequest, so
                    // the current search code and type apply.
                    ViewData = new ListViewModel<Invoice>(Invoices.Items, (a) =>
                    {
                        return GetDataFromServer().Items;
                    });

                    var cellTemplate = new DataTemplate(typeof(InvoiceCell));
                    MainListView.ItemTemplate = cellTemplate;
                    MainListView.HasUnevenRows = true;
                    MainListView.IsPullToRefreshEnabled = true;
                    MainListView.BindingContext = ViewData;
                    // These bindings read ViewData's List, LoadCommand and IsBusy, so pull to
                    // refresh runs the view model's command and the refresh spinner follows IsBusy
                    // one way.
                    MainListView.SetBinding(ListView.ItemsSourceProperty, "List");
                    MainListView.SetBinding(ListView.RefreshCommandProperty, "LoadCommand");
                    MainListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
                    // Tapping opens the details page with the same ViewData instance that
                    // SaveInvoice later reads changed items from; on iOS the selection is then
                    // cleared.
                    MainListView.ItemTapped += (sender, e) =>
                    {
                        var invoice = (Invoice)e.Item;
                        Navigation.PushAsync(new InvoiceDetailsPage(invoice, ViewData));
                        MainListView.BackgroundColor = Color.Transparent;
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            MainListView.SelectedItem = null;
                        }
                    };
                    // The loading placeholder is replaced: an empty result shows EmptyPlaceHolder,
                    // otherwise the list.
                    MainStack.Children.Remove(PlaceHolder);
                    if (ViewData.List.Count == 0)
                    {
                        MainStack.Children.Add(EmptyPlaceHolder);
                    }
                    else
                    {
                        MainStack.Children.Add(MainListView);
                    }
                });
            });
        }

        /// <summary>
        /// The pager gets the total known when the menu is built; its callback refetches into
        /// Invoices and updates the existing items in ViewData on the main thread.
        /// </summary>
        private Pager GetPager()
        {
            return new Pager(Title, Invoices.Total, () =>
            {
                ShowLoading("Loading invoices..", () =>
                {
                    GetDataFromServer(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ViewData?.UpdateItems(Invoices.Items);
                            HideLoading();
                        });
                    });
                });
            });
        }

        private StackLayout GetMenu()
        {
            StackLayout pagerStackView = new StackLayout()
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
            // The panel stacks the pager, a divider and the search bar; the settings button
            // inserts it at index 0 of MainStack.
            return new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                Children = {
                    pagerStackView,
                    new LineView(LineType.Horizontal, 0),
                    GetSearchBar((searchText) => {
                        // The new code is stored before the fetch so GetRequest includes it.
                        SearchCode = searchText;
                        ShowLoading("Loading invoices..", () =>
                        {
                            GetDataFromServer(() =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    ViewData?.UpdateItems(Invoices.Items);
                                    HideLoading();
                                    // Removes the first child, which is the menu panel opened by
                                    // the settings button, closing it after the search.
                                    MainStack.Children.RemoveAt(0);

                                    // If results arrive while the empty placeholder is shown,
                                    // Remove returns true and the list takes its place; when the
                                    // list is already shown nothing is swapped.
                                    if (ViewData?.List.Count > 0 && MainStack.Children.Remove(EmptyPlaceHolder))
                                        MainStack.Children.Add(MainListView);
                                });
                            });
                        });
                    })
                }
            };
        }

        /// <summary>
        /// Builds the search row: a switch between the invoice and order number labels, and a
        /// search bar prefilled with the current SearchCode.
        /// </summary>
        public StackLayout GetSearchBar(Action<string> onSearch)
        {
            var invoiceNoLabel = new Label()
            {
                Text = $"Invoice No ",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
            };
            var orderNoLabel = new Label()
            {
                Text = $"Order No ",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
            };
            var switchBtn = new Switch
            {
                IsToggled = false,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var searchBar = new SearchBar
            {
                Text = SearchCode,
                Placeholder = "Invoice No",
                BackgroundColor = Color.White,
                CancelButtonColor = UIStyles.Blue
            };
            var switchLblStack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = 5,
                Children =
                {
                        invoiceNoLabel,
                        switchBtn,
                        orderNoLabel
               }
            };
            searchBar.SearchButtonPressed += (sender, e) =>
            {
                onSearch(searchBar.Text);
            };
            // Clearing the text runs a search with an empty code at once, without waiting for the
            // search button.
            searchBar.TextChanged += (sender, textChangedEventArgs) =>
            {
                if (string.IsNullOrEmpty(textChangedEventArgs.NewTextValue))
                {
                    onSearch(string.Empty);
                }
            };
            // Toggling only changes SearchType and the placeholder; the new type takes effect on
            // the next search.
            switchBtn.Toggled += (object sender, ToggledEventArgs e) =>
            {
                searchBar.Placeholder = e.Value ? "Order No" : "Invoice No";
                SearchType = e.Value ? 1 : 0;
            };
            return new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                Children =
                {
                  switchLblStack,
                  new LineView(LineType.Horizontal, 0),
                  searchBar,
                  new LineView(LineType.Horizontal, 0)
                }
            };
        }

        public void OnSetelliteMenuSelect(ContextMenuItem selectedItem)
        {
            switch (selectedItem)
            {
                case ContextMenuItem.Save:
                    SaveInvoice();
                    break;
                case ContextMenuItem.Info:
                    // The InfoView's close action removes index 0, the slot it was inserted into.
                    MainStack.Children.Insert(0, new InfoView(() => { MainStack.Children.RemoveAt(0); }));
                    break;
            }

        }

        /// <summary>
        /// Sends only changed items, as three parallel arrays built in one order, so index i of
        /// Dates, Ids and Statuses describes the same invoice. With no ViewData or no changes it
        /// just hides the loading view; the update result itself is not inspected.
        /// </summary>
        private void SaveInvoice()
        {
            ShowLoading("Updating invoices", () =>
            {
                var list = ViewData?.GetChangedItems();
                if (list?.Count > 0)
                {
                    var invoiceUpdateController = new InvoiceUpdateController();
                    var invoiceUpdateRequest = new InvoiceUpdateRequest()
                    {
                        AccessToken = Cache.Instance.AccessToken,
                        Dates = list.Select(o => o.RecievingDate).ToArray(),
                        Ids = list.Select(o => o.Id.ToString()).ToArray(),
                        Statuses = list.Select(o => o.Status.ToString()).ToArray()
                    };
                    invoiceUpdateController.GetResult(invoiceUpdateRequest, (result) =>
                    {
                        HideLoading();
                    });
                }
                else
                {
                    HideLoading();
                }
            });
        }

        public void InitSatelliteMenu()
        {
            SatelliteMenuDetails menuDetails = new SatelliteMenuDetails()
            {
                OnSelect = OnSetelliteMenuSelect,
                MainButtonImage = "plus",
                Items = new List<SatelliteMenuDetail>()
            };

            // Save is offered only when the cache is not view only; Info is always added, after
            // Save.
            if (!Cache.Instance.IsViewOnly)
                menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Save));

            menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));

            AddSatelliteMenu(menuDetails);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The toolbar is empty only on first appearance, so the settings button and LoadData
            // run once per page instance, while the satellite menu is re-added each time and
            // removed in OnDisappearing.
            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(new ToolbarItem("Setting", "icon_settings.png", () =>
                {
                    // One child means only the list or a placeholder is shown, so the menu is
                    // inserted; otherwise the top child is removed, whichever view it is.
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
            InitSatelliteMenu();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RemoveSatelliteMenu();
        }
    }
}
