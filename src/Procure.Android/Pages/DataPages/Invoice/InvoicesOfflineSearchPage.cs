/*
 * Shows a searchable list of offline invoices that opens a details page for a tapped row or a new
 * entry. A placeholder shows first; on first appearance, LoadData fetches results asynchronously
 * and, on the main thread, builds the list model and swaps in either the list or an empty view.
 * Invoices holds the last fetch and SearchCode feeds every request, so the search bar, pager,
 * pull-to-refresh and later appearances all reload through the same request. MainStack's child at
 * index 0 may be a toggled menu or info view, and several handlers remove index 0 to close it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Procure.Views;
using Procure.ViewModels;
using Procure.Controllers;
using Procure.Requests;
using Procure.Models;

namespace Procure
{
    public class InvoicesOfflineSearchPage : ProcureContentPage, IHaveSatelliteMenu
    {
        StackLayout MainStack { get; set; }
        ListView MainListView { get; set; }
        PlaceHolderView PlaceHolder { get; set; }
        ResultList<InvoiceOfflineSearchResult> Invoices { get; set; }
        ListViewModel<InvoiceOfflineSearchResult> ViewData { get; set; }
        /// <summary>
        /// Read by GetRequest on every fetch; typing, searching and clearing the search bar all
        /// update it.
        /// </summary>
        string SearchCode { get; set; }

        int SearchType { get; set; } = 0;

        public InvoicesOfflineSearchPage()
        {
            // Starts empty, so the first request carries an empty code.
            SearchCode = string.Empty;
            // Starts as an empty list, so Invoices.Items and Invoices.Total can be read before the
            // first fetch returns.
            Invoices = new ResultList<InvoiceOfflineSearchResult>();

            // Underscores in the current page name become spaces, so a name like A_B shows as "A
            // B"; the same Title is passed to each request and to the Pager.
            Title = Cache.Instance.CurrentPageName.ToString().Replace("_", " ");
            Padding = 0;

            // Configured here but added to MainStack only after LoadData gets results.
            MainListView = new ListView
            {
                RowHeight = 100,
                SeparatorColor = Color.Transparent,
            };

            // Stays as the only child until the first fetch completes.
            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Offline_Invoice);

            MainStack = new StackLayout()
            {
                Padding = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    PlaceHolder
                }
            };

            Content = MainStack;
        }

        /// <summary>
        /// Built fresh on each call, so it carries whatever SearchCode holds at that moment.
        /// </summary>
        InvoiceOfflineSearchRequest GetRequest()
        {
            var request = new InvoiceOfflineSearchRequest(Title)
            {
                Code = SearchCode,
            };

            return request;
        }

        /// <summary>
        /// Callers marshal their UI work to the main thread themselves; a result of any other type
        /// leaves Invoices unchanged and skips onComlpete entirely.
        /// </summary>
        void GetDataFromServer(Action onComlpete)
        {
            InvoiceOfflineSearchController controller = new InvoiceOfflineSearchController();
            controller.GetResultAsync(GetRequest(), (result) =>
            {
                if (result is ResultList<InvoiceOfflineSearchResult>)
                {
                    Invoices = result as ResultList<InvoiceOfflineSearchResult>;
                    onComlpete.Invoke();
                }
            });
        }

        /// <summary>
        /// Blocking overload used by the list model's reload path; it does not touch Invoices.
        /// </summary>
        ResultList<InvoiceOfflineSearchResult> GetDataFromServer()
        {
            InvoiceOfflineSearchController controller = new InvoiceOfflineSearchController();
            return controller.GetResult(GetRequest());
        }

        /// <summary>
        /// Runs only on the first appearance, so the ItemTapped handler below is attached once.
        /// </summary>
        void LoadData()
        {
            GetDataFromServer(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The model starts with the fetched items and reloads through the blocking
                    // fetch, so pull-to-refresh uses the current SearchCode.
                    ViewData = new ListViewModel<InvoiceOfflineSearchResult>(Invoices.Items, (arg) =>
                    {
                        return GetDataFromServer().Items;
                    });

                    var itemTemplate = new DataTemplate(typeof(InvoiceOfflineCell));

                    MainListView.ItemTemplate = itemTemplate;
                    MainListView.HasUnevenRows = true;
                    MainListView.IsPullToRefreshEnabled = true;
                    MainListView.BindingContext = ViewData;

                    // These paths are strings resolved against ViewData, so renaming List,
                    // LoadCommand or IsBusy there breaks them silently; IsBusy flows one way, from
                    // model to list.
                    MainListView.SetBinding(ListView.ItemsSourceProperty, "List");
                    MainListView.SetBinding(ListView.RefreshCommandProperty, "LoadCommand");
                    MainListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);

                    MainListView.ItemTapped += (sender, e) =>
                    {
                        var invoice = (InvoiceOfflineSearchResult)e.Item;

                        Navigation.PushAsync(new InvoiceOfflineDetailsPage(invoice));

                        MainListView.BackgroundColor = Color.Transparent;

                        // Only on iOS is the selection cleared after navigating.
                        if (Device.RuntimePlatform == Device.iOS) { MainListView.SelectedItem = null; }
                    };

                    // The list or empty view is appended after any menu already inserted at index
                    // 0.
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
        /// The Pager gets Invoices.Total as it stands when the menu is built; its callback
        /// refetches with a loading indicator and pushes the new items into ViewData.
        /// </summary>
        Pager GetPager()
        {
            return new Pager(Title, this.Invoices.Total, () =>
            {
                ShowLoading("Loading Offline invoices..", () =>
                {
                    GetDataFromServer(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ViewData?.UpdateItems(Invoices.Items);
                            HideLoading();

                            // Remove returns false when the empty view is absent, so the list is
                            // added only when results now exist and the empty view was showing,
                            // never twice.
                            if (ViewData?.List.Count > 0 && MainStack.Children.Remove(EmptyPlaceHolder))
                                MainStack.Children.Add(MainListView);
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Builds the toggled menu: the pager row, a divider, then the search block; the toolbar
        /// button inserts it at index 0.
        /// </summary>
        StackLayout GetMenu()
        {
            var menu = new StackLayout()
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(5, 5, 5, 5),
            };
            menu.Children.Add(GetPager());

            var mainStack = new StackLayout()
            {
                Padding = 0,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children =
                {
                    menu,
                    new LineView(LineType.Horizontal),
                    GetSearchBar((searchText) =>
                    {
                        // Set before fetching so GetRequest sends the submitted text.
                        SearchCode = searchText;
                        ShowLoading("Loading offline invoices..", () =>
                        {
                            GetDataFromServer(() =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    ViewData?.UpdateItems(Invoices.Items);
                                    HideLoading();

                                    // Drops the child at index 0, which closes the menu after a
                                    // search is submitted.
                                    MainStack.Children.RemoveAt(0);

                                    if (ViewData?.List.Count > 0 && MainStack.Children.Remove(EmptyPlaceHolder))
                                        MainStack.Children.Add(MainListView);
                                });
                            });
                        });
                    })
                }
            };

            return mainStack;
        }

        /// <summary>
        /// Pressing search submits the text; clearing the text submits an empty code, which reloads
        /// the unfiltered list. Typing alone only updates SearchCode, so a later refresh also uses
        /// the typed text.
        /// </summary>
        public StackLayout GetSearchBar(Action<string> onSearch)
        {
            var searchBar = new SearchBar
            {
                Text = SearchCode,
                Placeholder = "Invoice No",
                BackgroundColor = Color.White,
                CancelButtonColor = UIStyles.Blue,
            };

            searchBar.SearchButtonPressed += (sender, e) =>
            {
                onSearch(searchBar.Text);
            };

            searchBar.TextChanged += (sender, textChangedEventArgs) =>
            {
                SearchCode = textChangedEventArgs.NewTextValue;
                if (string.IsNullOrEmpty(textChangedEventArgs.NewTextValue))
                    onSearch(string.Empty);
            };

            // Ranges run from 1990 up to today, defaulting to two months back; only a picked date
            // is written to Cache.Instance.StartDate, not the default.
            ExtendedDatePicker startDateTime = new ExtendedDatePicker
            {
                Format = "MM/dd/yy",
                Font = UIStyles.SmallText,
                HeightRequest = 23,
                BackgroundColor = Color.Transparent,
                MinimumDate = new DateTime(1990, 1, 1),
                MaximumDate = DateTime.Now.Date,
                WidthRequest = StaticInfo.ScreenWidth / 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Date = DateTime.Now.AddMonths(-2)
            };
            startDateTime.DateSelected += (sender, e) =>
            {
                Cache.Instance.StartDate = e.NewDate;
            };

            // Ranges run from today to the end of 2099, defaulting to tomorrow; as with the start
            // date, only a picked date reaches Cache.Instance.EndDate.
            ExtendedDatePicker endDateTime = new ExtendedDatePicker
            {
                Format = "MM/dd/yy",
                Font = UIStyles.SmallText,
                HeightRequest = 23,
                BackgroundColor = Color.Transparent,
                MinimumDate = DateTime.Now.Date,
                MaximumDate = new DateTime(2099, 12, 31),
                WidthRequest = StaticInfo.ScreenWidth / 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Date = DateTime.Now.AddDays(1)
            };
            endDateTime.DateSelected += (sender, e) =>
            {
                Cache.Instance.EndDate = e.NewDate;
            };

            return new StackLayout
            {
                Padding = 0,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children =
                {
                    searchBar,
                    new LineView(LineType.Horizontal),
                    GetViewWithLabel("Date From", startDateTime),
                    new LineView(LineType.Horizontal),
                    GetViewWithLabel("Date To", endDateTime),
                    new LineView(LineType.Horizontal)
                }
            };
        }

        /// <summary>
        /// Info inserts an InfoView at index 0 whose close action removes index 0 again;
        /// Add_Offline_Invoice opens a blank entry; Save and every other item do nothing.
        /// </summary>
        public void OnSetelliteMenuSelect(ContextMenuItem selectedItem)
        {
            switch (selectedItem)
            {
                case ContextMenuItem.Info:
                    MainStack.Children.Insert(0, new InfoView(() =>
                    {
                        MainStack.Children.RemoveAt(0);
                    }));
                    break;
                case ContextMenuItem.Add_Offline_Invoice:
                    AddNewInvoice();
                    break;
                case ContextMenuItem.Save:
                default:
                    break;
            }
        }

        /// <summary>
        /// The new invoice has Status "Entry" and default values elsewhere; it is passed to the
        /// details page and not added to this list.
        /// </summary>
        private void AddNewInvoice()
        {
            InvoiceOfflineSearchResult invoice = new InvoiceOfflineSearchResult
            {
                Status = "Entry"
            };
            Navigation.PushAsync(new InvoiceOfflineDetailsPage(invoice));

            MainListView.BackgroundColor = Color.Transparent;
        }

        /// <summary>
        /// Rebuilt on every appearance and removed on each disappearance, so the menu exists only
        /// while this page is showing.
        /// </summary>
        public void InitSatelliteMenu()
        {
            var menuDetails = new SatelliteMenuDetails()
            {
                OnSelect = OnSetelliteMenuSelect,
                MainButtonImage = "plus",
                Items = new List<SatelliteMenuDetail>
                {
                }
            };

            menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));
            menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Add_Offline_Invoice));

            AddSatelliteMenu(menuDetails);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // An empty toolbar marks the first appearance: the Setting item is added before
            // LoadData, so every later appearance takes the else branch.
            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(new ToolbarItem("Setting", "icon_settings.png", () =>
                {
                    // A single child means only the placeholder, list or empty view is present, so
                    // the menu is inserted; otherwise index 0 (the menu or info view) is removed.
                    if (MainStack.Children.Count == 1)
                    {
                        MainStack.Children.Insert(0, GetMenu());
                    }
                    else
                    {
                        MainStack.Children.RemoveAt(0);
                    }
                }, ToolbarItemOrder.Default, 0));
                LoadData();
            }
            else
            {
                // Later appearances reload through the bound LoadCommand, for example after
                // returning from a details page; it is null if the first async load has not bound
                // it yet.
                MainListView.RefreshCommand?.Execute(null);

                if (ViewData?.List.Count > 0 && MainStack.Children.Remove(EmptyPlaceHolder))
                    MainStack.Children.Add(MainListView);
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
