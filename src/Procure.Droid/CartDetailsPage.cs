/*
 * Shows one cart's line items in a pull-to-refresh list and lets the user save, order, delete or
 * check out that cart through a satellite menu. The constructor records the cart's IDs in the
 * shared cache and builds a stack whose first child is a placeholder. OnAppearing then starts the
 * first asynchronous load, which swaps the placeholder out for bound list data. Every server
 * callback hops back to the main thread before it touches views or ViewData. Result always holds
 * the latest server copy of the cart, and the pager, save and checkout paths read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AsNum.XFControls;
using Newtonsoft.Json;
using Procure.Controllers;
using Procure.Models;
using Procure.Reponses;
using Procure.Requests;
using Procure.ViewModels;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataControls.ListView.Commands;
using Xamarin.Forms;

namespace Procure.Views
{
	/// <summary>
	/// Page for one selected cart; the satellite menu contract lets the host show and route the
	/// floating action items.
	/// </summary>
	public class CartDetailsPage : ProcureContentPage, IHaveSatelliteMenu
	{
		/// <summary>
		/// Latest cart returned by any load or save call; the pager, SaveCart and Checkout read its
		/// Details list.
		/// </summary>
		CartsLiteViewModel Result { get; set; }
		/// <summary>
		/// List model bound to MainListView; it stays null until the first UpdateUI, so callers use
		/// ?. or run only after a load.
		/// </summary>
		ListViewModel<CartDetailsLiteViewModel> ViewData {get;set;}
		CartsLiteViewModel SelectedCart { get; set; }
		StackLayout MainStack { get; set; }
		ListView MainListView { get; set; }
		PlaceHolderView PlaceHolder { get; set; }
		/// <summary>
		/// List model from the page that opened this one; it is stored here but not read elsewhere
		/// in this file.
		/// </summary>
		ListViewModel<CartsLiteViewModel> ParentViewData { get; set; }

		/// <summary>
		/// Row height is a 290 base plus a per-platform offset, so it is 310 where OnPlatform picks
		/// its second value and 290 otherwise.
		/// </summary>
		int CellHeight
		{
			get
			{
				var BASE_CELL_HEIGHT = 290;
				int PLATFORM_OFFSET = Util.OnPlatform(0, 20, 0);
				return BASE_CELL_HEIGHT + PLATFORM_OFFSET;
			}
		}

		public CartDetailsPage(CartsLiteViewModel cart, ListViewModel<CartsLiteViewModel>parentiewData)
		{
			ParentViewData = parentiewData;
			SelectedCart = cart;
			// The cart and facility IDs go into the shared cache so that code outside this page
			// can see which cart is open.
			Cache.Instance.SelectedID = cart.ID;
            Cache.Instance.SelectedFacilityID = cart.Facility.ID;
			Padding = 0;
            Title = "Cart Details";

            MainListView = new ListView() {
                RowHeight = CellHeight,
                SeparatorColor = Color.Transparent,
                HasUnevenRows = true,
            };

            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Shopping_Carts);	

			Content = BuildLayout();
		}

		/// <summary>
		/// Callback-style reload used by the pager; Result is set and the callback runs only when
		/// the response really is a CartsLiteViewModel, so any other result is dropped silently.
		/// </summary>
		void GetDataFromServer(Action onComlpete)
		{
			var controller = new CartsController();
            controller.GetResultAsync(CartRequest, (result) =>
			{
				if(result is CartsLiteViewModel)
				{
					Result = result as CartsLiteViewModel;
					onComlpete();
				}
			});
		}

		/// <summary>
		/// Blocking fetch that also refreshes Result; the list model's load delegate uses it for
		/// pull-to-refresh.
		/// </summary>
		CartsLiteViewModel GetDataFromServer()
		{
			var controller = new CartsController();
			Result = controller.GetDetailResult(CartRequest);
            return Result;
		}

		/// <summary>
		/// Header shown above the list when the settings toolbar item is tapped: a padded pager row
		/// followed by a horizontal rule.
		/// </summary>
		StackLayout GetMenu()
		{
			var messageView = new StackLayout
			{
				BackgroundColor = Color.Transparent,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				Padding = new Thickness(5, 5, 5, 5)
			};

			messageView.Children.Add(GetPager());

			var mainLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				Padding = 0
			};
			mainLayout.Children.Add(messageView);
			mainLayout.Children.Add(new LineView(LineType.Horizontal, 0, false));
            return mainLayout;
		}

		/// <summary>
		/// The pager's count comes from Result.DetailsCount, so it must be built after a load has
		/// set Result.
		/// </summary>
		Pager GetPager()
        {
            var pager = new Pager(Title, (int)Result.DetailsCount, () =>
			{
				ShowLoading("Loading Cart Details..", () =>
				{
					GetDataFromServer(() =>
					{
						Device.BeginInvokeOnMainThread(() =>
						{
                            HideLoading();
                            ViewData.UpdateItems(Result.Details.ToList());
							// Removes index 0, which is the menu header that the toolbar item
							// inserted, so the header closes once the new page of items is shown.
							MainStack.Children.RemoveAt(0);
                        });
					});
				});
            });
            return pager;
        }

		/// <summary>
		/// Builds a fresh request on each read, keyed only by the selected cart's ID.
		/// </summary>
		CartRequest CartRequest
        {
            get{
                var request = new CartRequest(Title)
                {
                    CartId = SelectedCart.ID
                };
                return request;
            }
        }

		void GetDataFromServerAsync(Action<CartsLiteViewModel> onComplete)
		{
			var controller = new CartsController();
			controller.GetDetailResultAsync(CartRequest, (result) =>
			{
				Result = result;
				onComplete(result);
			});
		}

		void UpdateUI(CartsLiteViewModel cartDetailResult)
		{
			// The delegate passed in is what the list model runs when its LoadCommand fires; it
			// fetches the cart again on the calling thread.
			ViewData = new ListViewModel<CartDetailsLiteViewModel>(cartDetailResult.Details.ToList(), (args) => 
			{
				return GetDataFromServer().Details.ToList();
			});

			var itemTemplate = new DataTemplate(typeof(CartDetailCell));
			MainListView.ItemTemplate = itemTemplate;
			MainListView.HasUnevenRows = true;
			MainListView.IsPullToRefreshEnabled = true;
			MainListView.BindingContext = ViewData;
			// ItemsSource, refresh command and refresh indicator are bound by name to List,
			// LoadCommand and IsBusy on the list model.
			MainListView.SetBinding(ListView.ItemsSourceProperty, "List");
			MainListView.SetBinding(ListView.RefreshCommandProperty, "LoadCommand");
			MainListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);

			// The first successful load replaces the placeholder, which changes the child count
			// that the toolbar toggle in OnAppearing checks.
			if (MainStack.Children.Contains(PlaceHolder))
				MainStack.Children.Remove(PlaceHolder);
		}

		/// <summary>
		/// When getFromserver is false, the cached Result is rebound with no network call, so
		/// Result must already be set.
		/// </summary>
		void LoadData(bool getFromserver = true)
		{
            if (!getFromserver){
                UpdateUI(Result);
                return;
            }
            
			GetDataFromServerAsync((result)=>
			{
                Device.BeginInvokeOnMainThread(() =>
				{
					Result = result;
					UpdateUI(result);
				});
			
			});
		}

		StackLayout BuildLayout()
		{
            MainListView.ItemTapped += (sender, e) =>
            {
                // On iOS the tapped row is deselected at once, so it does not stay highlighted.
                if (Device.RuntimePlatform == Device.iOS)
                    MainListView.SelectedItem = null;
            };

			var approvalSummaryButton = new Button()
			{
				HeightRequest = Util.OnPlatform(25, 40, 40),
				Text = SelectedCart.Code + " Requires Approval",
				BackgroundColor = Color.Transparent,
				TextColor = Color.Red,
				FontSize = UIStyles.CellHeading.FontSize,
				FontAttributes = UIStyles.CellHeading.FontAttributes,
				FontFamily	= UIStyles.CellHeading.FontFamily,
				
			};
            var buttonView = new CaretButton(approvalSummaryButton)
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, Util.OnPlatform(10,0,0), 10, 0),
            };
			approvalSummaryButton.Clicked += (sender, e) =>
			{
			};

			MainStack = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 1.2,
			};
			MainStack.Children.Add(PlaceHolder);

			// The approval banner and its divider are added only under Order Approvals, which
			// gives three children there and one elsewhere once the placeholder is gone.
			if (Cache.Instance.CurrentPageName == PageNames.Order_Approvals)
			{
				MainStack.Children.Add(buttonView );
				MainStack.Children.Add(new LineView(LineType.Horizontal, 0, false){ Color = UIStyles.Borders });
			}
			MainStack.Children.Add(MainListView);

            return MainStack;
		}

		/// <summary>
		/// Sends only the edited lines as a JSON array of detail updates. A save with no edits
		/// makes no call, but an order is always sent, with "[]" when nothing changed.
		/// </summary>
		void SaveCart(Statuses action)
		{
			var controller = new CartsActionController();
			var detailUpdates = new List<CartDetailsUpdateRequest>();

			var changedItems = ViewData?.GetChangedItems() ?? new List<CartDetailsLiteViewModel>();
            changedItems.ForEach(changedItem =>
			{
				detailUpdates.Add(new CartDetailsUpdateRequest(Title)
				{
					CartDetailID = changedItem.ID,
					GLID = changedItem.GlId,
					Quantity = changedItem.CartQuantity
				});
			});

			if (changedItems.Count > 0 || action == Statuses.CartOrder)
			{
                var json = JsonConvert.SerializeObject(detailUpdates);
				var request = new CartUpdateRequest(Title)
                {
					CartId = SelectedCart.ID,
                    Action = (int)action,
                    R1 = SelectedCart.Reference1,
                    R2 = SelectedCart.Reference2,
                    Details = json
				};

				ShowLoading("Saving Details..", () =>
				{
					// An order returns a string and leaves for the Orders page; a save returns the
					// updated cart, which refreshes Result and the list in place.
					if (action == Statuses.CartOrder)
					{
						
						controller.GetResultAsync<string>(request, (r) =>
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								HideLoading();
								OnMenuSelect("Orders");

							});
						});
					}
					else
					{
						controller.GetResultAsync<CartsLiteViewModel>(request, (r) =>
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								Result = r;
								ViewData.UpdateItems(Result.Details.ToList());
								HideLoading();
							});
						});
					}
                });
			}
		}

		void DeleteCart()
        {
			// The confirm dialog is awaited on the main thread; the delete request runs only after
			// "Yes", and it sends empty details.
			Device.BeginInvokeOnMainThread(async () =>
			{
				var Isdelete = await DisplayAlert("Delete Cart", "Are you sure ?", "Yes", "No");
				if (Isdelete)
				{
					ShowLoading("Deleting..", () =>
					{
						var controller = new CartsActionController();
						var request = new CartUpdateRequest(Title)
						{
							CartId = SelectedCart.ID,
							Action = (int)Statuses.CartDelete,
							Details = ""
						};

						controller.GetResultAsync<string>(request, (r) =>
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								HideLoading();
								OnMenuSelect("Shopping Carts");

							});
						});
					});
				}

			});
		}

		/// <summary>
		/// Unlike SaveCart, checkout always calls the server; when nothing changed, Details is an
		/// empty string instead of a JSON array.
		/// </summary>
		void Checkout()
		{
			var controller = new CartsActionController();
			var changedItems = ViewData?.GetChangedItems() ?? new List<CartDetailsLiteViewModel>();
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

			string detailsJson = string.Empty;
			if (detailUpdates.Count > 0)
			{
                detailsJson = JsonConvert.SerializeObject(detailUpdates);
			}

			ShowLoading("Submitting Cart..", () =>
			{
				var request = new CartUpdateRequest(Title)
				{
					CartId = SelectedCart.ID,
					Action = (int)Statuses.CartCheckout,
					R1 = SelectedCart.Reference1,
					R2 = SelectedCart.Reference2,
					Details = detailsJson,
				};

				controller.GetResultAsync<CheckoutViewModel>(request, (checkoutViewModel) =>
					{
                        Device.BeginInvokeOnMainThread(() =>
                        {
							// The list is refilled from Result, the cart already loaded, before
							// CheckoutPage is pushed with the server's checkout model and the
							// shared list model.
							ViewData?.UpdateItems(Result.Details.ToList());
							HideLoading();
							Navigation.PushAsync(new CheckoutPage(checkoutViewModel, ViewData));
                        });
					});
			});
		}

		#region IHaveSatelliteMenu implementation
		public void OnSetelliteMenuSelect(ContextMenuItem selectedItem)
		{
			switch (selectedItem)
			{
				case ContextMenuItem.Save:
					SaveCart(Statuses.CartSave);
					break;
				case ContextMenuItem.Delete:
					DeleteCart();
					break;
				case ContextMenuItem.Checkout:
					Checkout();
					break;
				case ContextMenuItem.Info:
					// The info panel goes in at index 0, and its close callback removes whatever
					// is at index 0 at that time.
					MainStack.Children.Insert(0, new InfoView(() => MainStack.Children.RemoveAt(0)));

					break;		}
		}

        public void InitSatelliteMenu()
		{
			var menuDetails = new SatelliteMenuDetails
			{
				OnSelect = OnSetelliteMenuSelect,
				MainButtonImage = "plus",
				Items = new List<SatelliteMenuDetail>()
			};

			// Save, Delete and Checkout are offered only when the cache is not view-only; Info is
			// always present.
			if (!Cache.Instance.IsViewOnly)
			{
				menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Save));
				menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Delete));
				menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Checkout));
			}
			menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));

			AddSatelliteMenu(menuDetails);
		}
		#endregion

		#region Page Lifecycle
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// An empty toolbar marks the first appearance, so the settings item is added and data
			// loaded only once; the satellite menu is rebuilt on every appearance.
			if (ToolbarItems.Count == 0)
			{
                ToolbarItems.Add(new ToolbarItem("Setting", "icon_settings.png", () =>
				{
					// Example: outside Order Approvals, after the placeholder is gone, the stack
					// holds just the list (1 child), so the header is inserted; a second tap sees
					// 2 children and removes index 0.
					if (MainStack.Children.Count == (Cache.Instance.CurrentPageName == PageNames.Order_Approvals ? 3 : 1))
					{
						MainStack.Children.Insert(0, GetMenu());
					}
					else if (MainStack.Children[0] != PlaceHolder)
					{
						MainStack.Children.RemoveAt(0);
					}
				}, ToolbarItemOrder.Default, 0));

				LoadData();
			}
			InitSatelliteMenu();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// The satellite menu is removed whenever the page is hidden and added again in
			// OnAppearing.
			RemoveSatelliteMenu();
		}
		#endregion
	}
}
