/*
 * Lists orders, or orders awaiting approval, depending on Cache.Instance.CurrentPageName. On first
 * appearance the page loads data asynchronously and replaces the placeholder with a bound ListView
 * or EmptyPlaceHolder. A toolbar button toggles a menu at index 0 of MainStack that holds a pager
 * and, on the Orders page, an order-number search. Both reload through the synchronous
 * GetDataFromServer and push the results into the shared ListViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Procure.Controllers;
using Procure.ViewModels;
using Procure.Models;
using Procure.Requests;

namespace Procure.Views
{
    public class OrdersPage : ProcureContentPage
    {
        StackLayout MainStack { get; set; }
        ListView MainListView { get; set; }
		PlaceHolderView PlaceHolder { get; set; }
        /// <summary>
        /// Starts as an empty ResultList so GetMenu can read Orders.Total before the first load
        /// finishes.
        /// </summary>
        ResultList<Order> Orders { get; set; } = new ResultList<Order> { };
        ListViewModel<Order> ViewData { get; set; }
		string SearchCode { get; set; }
        public OrdersPage()
        {
            // Turns the page name into a title, so Order_Approvals becomes "Order Approvals". This
            // title is also passed to every OrderRequest.
            Title = Cache.Instance.CurrentPageName.ToString().Replace("_", " ");
            Padding = 0;
            
            MainListView = new ListView
            {
                RowHeight = 160,
                SeparatorColor = Color.Transparent
            };

            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Order);

			MainStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 0 };
			MainStack.Children.Add(PlaceHolder);
			this.Content = MainStack;
        }

        /// <summary>
        /// Blocking fetch that applies the current SearchCode. It stores the result in Orders as
        /// well as returning it, and the pager and search handlers read Orders.Items afterwards.
        /// </summary>
        private ResultList<Order> GetDataFromServer()
        {
            var controller = new OrdersController();
			Orders = controller.GetResult(new OrderRequest(this.Title) {
				SearchCode = SearchCode,
				IsApproval = Cache.Instance.CurrentPageName == PageNames.Order_Approvals,
				OrderId =0,
			});
            return Orders;
        }
		/// <summary>
		/// Used only for the initial load. Its request sets no SearchCode.
		/// </summary>
		private void GetDataFromServerAsync(Action<ResultList<Order>> onComplete)
		{
			var controller = new OrdersController();
			controller.GetResultAsync(new OrderRequest(this.Title)
            {
                IsApproval = Cache.Instance.CurrentPageName == PageNames.Order_Approvals,
				OrderId = 0,
			}, onComplete);
		}

        void LoadData()
        {
			GetDataFromServerAsync((orders) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Orders = orders;
                    // Pull-to-refresh runs LoadCommand, which calls the delegate given here. That
                    // delegate runs the synchronous fetch, so a refresh respects the current
                    // search text.
                    ViewData = new ListViewModel<Order>(orders.Items,(object arg)=> 
                    {
                        return GetDataFromServer().Items;
                    });
					var template = new DataTemplate(typeof(OrderCell));
					MainListView.ItemTemplate = template;
					MainListView.HasUnevenRows = true;
					MainListView.IsPullToRefreshEnabled = true;
					MainListView.BindingContext = ViewData;
					MainListView.SetBinding(ListView.ItemsSourceProperty, "List");
					MainListView.SetBinding(ListView.RefreshCommandProperty, "LoadCommand");
					MainListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
					// Details pages receive the same ViewData, so they share this list's model.
					MainListView.ItemTapped += (sender, e) =>
					{
						var o = (Order)e.Item;
						Navigation.PushAsync(new OrdersDetailsPage(o, ViewData));
						if (Device.RuntimePlatform == Device.iOS)
						{
							MainListView.SelectedItem = null;
						}
					};
					// Exactly one content child replaces the placeholder. The toolbar toggle
					// depends on MainStack holding a single child when the menu is closed.
					MainStack.Children.Remove(PlaceHolder);
					if (ViewData.List.Count == 0)
						MainStack.Children.Add(EmptyPlaceHolder);
					else
						MainStack.Children.Add(MainListView);
				});
			});
        }

		public StackLayout GetSearchBar(Action<string> onSearch)
		{
			var searchBar = new SearchBar
			{
				Text = SearchCode,
				Placeholder = "Order No",
				BackgroundColor = Color.White,
				CancelButtonColor = UIStyles.Blue,
			};

			searchBar.SearchButtonPressed += (sender, e) => onSearch(searchBar.Text);

			// Clearing the box counts as a search with an empty code, which brings back the
			// unfiltered list without pressing search.
			searchBar.TextChanged += (sender, textChangedEventArgs) =>
			{
				if (String.IsNullOrEmpty(textChangedEventArgs.NewTextValue))
				{
					onSearch(string.Empty);
				}
			};

			var content = new StackLayout
			{
				Padding = 0,
                Orientation = StackOrientation.Vertical,
				Spacing = 0,
				Children =
				{
					searchBar,
					new LineView()
				}
			};

			return content;
		}
        StackLayout GetMenu()
        {
            var allStack = new StackLayout { BackgroundColor = Color.Transparent, Orientation = StackOrientation.Horizontal, Spacing = 0, Padding = new Thickness(5, 5, 5, 5) };

            var pager = new Pager(Title, Orders.Total, () =>
             {
                 ShowLoading("Loading orders..", () =>
                 {
                     GetDataFromServer();
                     ViewData?.UpdateItems(Orders.Items);
                     HideLoading();
                 });
             });

            allStack.Children.Add(pager);
            var masterStack = new StackLayout { Padding = 0, Orientation = StackOrientation.Vertical, Spacing = 0 };
            masterStack.Children.Add(allStack);
            masterStack.Children.Add(new LineView());

            if (Cache.Instance.CurrentPageName == PageNames.Orders)
            {
                masterStack.Children.Add(GetSearchBar((searchText) =>
                {
                    SearchCode = searchText;
                    ShowLoading("Loading orders..", () =>
                    {
                        GetDataFromServer();
                        ViewData?.UpdateItems(Orders.Items);
                        HideLoading();
                        Device.BeginInvokeOnMainThread(()=>
                        {
                            // Removes the menu at index 0, closing it after a search. If
                            // EmptyPlaceHolder was showing and results now exist, the list takes
                            // its place.
                            MainStack.Children.RemoveAt(0);

                            if (ViewData?.List.Count > 0 && MainStack.Children.Remove(EmptyPlaceHolder))
                                MainStack.Children.Add(MainListView);
                        });
                    });
                }));
            }

            return masterStack;
        }
		public void OnSetelliteMenuSelect(ContextMenuItem selectedItem)
		{
			if (selectedItem == ContextMenuItem.Info)
			{
				// The info panel is also inserted at index 0, ahead of the current content, and
				// its close action removes index 0 again.
				MainStack.Children.Insert(0, new InfoView(() => {
					MainStack.Children.RemoveAt(0);
				}));
			}
		}
        public void InitSatelliteMenu()
		{
			var smenu = new SatelliteMenuDetails
			{
				OnSelect = OnSetelliteMenuSelect,
				MainButtonImage = "plus",
				Items = new System.Collections.Generic.List<SatelliteMenuDetail>(),
			};
			smenu.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));
			AddSatelliteMenu(smenu);
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
			// The toolbar item exists only after the first appearance, so this guard limits
			// toolbar setup and LoadData to one run. Later appearances keep the loaded list.
			if (ToolbarItems.Count == 0)
			{
				ToolbarItems.Add(new ToolbarItem("Setting", "icon_settings.png", () =>
				{

					// One child means the menu is closed, so the menu is inserted above the
					// content. Otherwise index 0 is treated as the menu and removed.
					if(MainStack.Children.Count == 1)
					{
                        MainStack.Children.Insert(0,GetMenu());
					}else
                    {
                        MainStack.Children.RemoveAt(0);
                    }
				}));
				LoadData();
			}
			// The satellite menu is rebuilt on every appearance and removed in OnDisappearing, so
			// each visible period has one menu.
			InitSatelliteMenu();
        }
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			RemoveSatelliteMenu();
		}
    }
}
