/*
 * Shows the lines of one recurring cart in a pull-to-refresh list and lets the user save edited
 * lines, turn the cart into an order, delete it or open an info panel from a satellite menu. The
 * constructor records the selection in the shared Cache and builds MainStack, and the first
 * appearance starts an async fetch whose main-thread callback stores Result and binds the list
 * through UpdateUI. Result is shared by loading, paging and saving, and the pager reads it, so
 * data must arrive before the header menu can open. MainStack index 0 holds whichever transient
 * view is showing (placeholder, pager header or InfoView), and those views are inserted and
 * removed by position.
 */
using Xamarin.Forms;
using Procure.Controllers;
using Procure.Models;
using Procure.Requests;
using Procure.ViewModels;
using System.Collections.Generic;
using System;
using System.Linq;
using Xamarin.Essentials;
using Procure.Reponses;
using Newtonsoft.Json;

namespace Procure.Views
{
    public class RecurringCartDetailsPage : ProcureContentPage, IHaveSatelliteMenu
    {
        /// <summary>
        /// Latest detail response, overwritten by both fetch paths and by the save callback;
        /// GetPager reads its Items.Total.
        /// </summary>
        RecurringCartDetailsResult Result { get; set; }
        /// <summary>
        /// Null until UpdateUI runs for the first time; SaveCart copes with that through the
        /// null-conditional call.
        /// </summary>
        ListViewModel<RecurringCartDetailsLiteViewModel> ViewData { get; set; }
        RecurringCartsLiteViewModel SelectedCart { get; set; }
        StackLayout MainStack { get; set; }
        ListView MainListView { get; set; }
        PlaceHolderView PlaceHolder { get; set; }
        ListViewModel<RecurringCartsLiteViewModel> ParentViewData { get; set; }
        public RecurringCartDetailsPage(RecurringCartsLiteViewModel cart, ListViewModel<RecurringCartsLiteViewModel> parentiewData)
        {
            ParentViewData = parentiewData;
            SelectedCart = cart;
            // The selected cart and its facility go into the Cache singleton as soon as the page
            // is constructed, before any data is requested.
            Cache.Instance.SelectedID = cart.ID;
            Cache.Instance.SelectedFacilityID = cart.Facility.ID;
            Padding = 0;
            Title = "Recurring order details";
            MainListView = new ListView { RowHeight = 210, SeparatorColor = Color.Transparent, HasUnevenRows = true };
            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Recurring_Orders);
            // BuildLayout runs last because it attaches a handler to MainListView and adds both
            // MainListView and PlaceHolder to MainStack.
            Content = BuildLayout();
        }
        /// <summary>
        /// Blocking fetch used as the loader delegate in UpdateUI; it ignores the page argument, so
        /// it always requests the same cart and facility, and it also replaces Result.
        /// </summary>
        RecurringCartDetailsResult GetDataFromServer()
        {
            RecurringCartsController controller = new RecurringCartsController();

            Result = controller.GetDetailResult(new RecurringCartRequest(Title)
            {
                RecurringCartId = SelectedCart.ID,
                Facility = SelectedCart.Facility.ID
            });

            return Result;
        }

        /// <summary>
        /// Stores Result before calling onComplete; callers switch to the main thread themselves
        /// before touching any views.
        /// </summary>
        void GetDataFromServerAsync(Action<RecurringCartDetailsResult> onComplete) {
            RecurringCartsController controller = new RecurringCartsController();

            controller.GetDetailResultAsync(new RecurringCartRequest(Title)
            {
                RecurringCartId = SelectedCart.ID,
                Facility = SelectedCart.Facility.ID
            }, (result) =>
            {
                Result = result;
                onComplete(result);
            });
        }

        /// <summary>
        /// Builds a new view model on each call and rebinds the list to its List, LoadCommand and
        /// IsBusy properties; IsBusy is one-way, so the refresh spinner follows the view model
        /// without writing back to it.
        /// </summary>
        private void UpdateUI(RecurringCartDetailsResult recurringCartDetailResult)
        {
            ViewData = new ListViewModel<RecurringCartDetailsLiteViewModel>(
                recurringCartDetailResult.Items.Items,
                (page) =>
                {
                    return GetDataFromServer().Items.Items;
                }
            );

            DataTemplate template = new DataTemplate(typeof(RecurringCartDetailCell));

            MainListView.ItemTemplate = template;
            MainListView.HasUnevenRows = true;
            MainListView.IsPullToRefreshEnabled = true;
            MainListView.BindingContext = ViewData;
            MainListView.SetBinding(ListView.ItemsSourceProperty, "List");
            MainListView.SetBinding(ListView.RefreshCommandProperty, "LoadCommand");
            MainListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);

            // The placeholder is shown only until data is first bound; the Contains check lets
            // UpdateUI run again without failing.
            if (MainStack.Children.Contains(PlaceHolder))
            {
                MainStack.Children.Remove(PlaceHolder);
            }
        }
        /// <summary>
        /// Wraps a padded horizontal row holding the pager, plus a separator line, in a vertical
        /// stack that the settings toolbar item inserts at MainStack index 0.
        /// </summary>
        private StackLayout GetMenu()
        {
            StackLayout content = new StackLayout()
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(5, 5, 5, 5)
            };

            content.Children.Add(GetPager());

            StackLayout heading = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            heading.Padding = 0;
            heading.Children.Add(content);
            heading.Children.Add(new LineView(LineType.Horizontal, 0, false));
            return heading;
        }
        /// <summary>
        /// Needs Result to be loaded because the total count comes from it. After a page change it
        /// refetches, refills the existing ViewData in place and removes MainStack index 0, which
        /// is the header holding this pager, so the menu closes.
        /// </summary>
        Pager GetPager()
        {
            Pager pager = new Pager(Title, Result.Items.Total, () =>
            {
                ShowLoading("Loading Details..", () =>
                {
                    GetDataFromServerAsync((result) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ViewData.UpdateItems(result.Items.Items);
                            HideLoading();
                            MainStack.Children.RemoveAt(0);
                        });
                    });
                });
            });

            return pager;
        }
        /// <summary>
        /// Passing false rebinds the cached Result on the caller's thread without a request; the
        /// default path fetches first and binds on the main thread.
        /// </summary>
        void LoadData(bool getFromserver = true)
        {
            if (!getFromserver)
            {
                UpdateUI(Result);
                return;
            }

            GetDataFromServerAsync((result) =>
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
            // On iOS the selection is cleared after each tap so the row does not stay highlighted.
            MainListView.ItemTapped += (sender, e) =>
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    MainListView.SelectedItem = null;
                }
            };

            // The approval label shows the cart code and is only added to the layout on the
            // approvals page.
            Button buttonLabel = new Button
            {
                HeightRequest = Util.OnPlatform<double>(25, 40, 40),
                Text = SelectedCart.Code + " Requires Approval",
                BackgroundColor = Color.Transparent,
                TextColor = Color.Red,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily
            };

            var caretButton = new CaretButton(buttonLabel)
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, Util.OnPlatform<double>(10, 0, 0), 10, 0)
            };

            buttonLabel.Clicked += (sender, e) =>
            {
            };
            MainStack = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 1.2
            };
            // Children are ordered placeholder, then the approval label and line on the approvals
            // page, then the list. Once the placeholder is removed, that leaves 3 children on the
            // approvals page and 1 elsewhere, which are the counts OnAppearing checks.
            MainStack.Children.Add(PlaceHolder);
            if (Cache.Instance.CurrentPageName == PageNames.Order_Approvals)
            {
                MainStack.Children.Add(caretButton);
                MainStack.Children.Add(new LineView(LineType.Horizontal, 0, false) { Color = UIStyles.Borders });
            }
            MainStack.Children.Add(MainListView);
            return MainStack;
        }
        /// <summary>
        /// Sends each changed line as ID, GLID and quantity, serialized into one JSON string in
        /// Details.
        /// </summary>
        void SaveCart(Statuses action)
        {
            RecurringCartsActionController controller = new RecurringCartsActionController();

            List<RecurringCartDetailsLiteViewModel> changedItems = ViewData?.GetChangedItems() ?? new List<RecurringCartDetailsLiteViewModel>();

            List<RecurringCartDetailsUpdateRequest> detailUpdates = new List<RecurringCartDetailsUpdateRequest>();

            changedItems.ForEach(changedItem =>
            {
                detailUpdates.Add(new RecurringCartDetailsUpdateRequest(Title)
                {
                    ID = changedItem.ID,
                    GLID = changedItem.GlId,
                    Quantity = changedItem.CartQuantity
                });
            });

            // A save with no edits sends nothing, but creating an order always sends, even when
            // the change list is empty.
            if (changedItems.Count > 0 || action == Statuses.RecurringCartOrder)
            {

                string json = JsonConvert.SerializeObject(detailUpdates);

                ShowLoading("Saving Details..", () =>
                {
                    RecurringCartUpdateRequest request = new RecurringCartUpdateRequest(Title)
                    {
                        Name = SelectedCart.Name,
                        RecurringCartId = SelectedCart.ID,
                        Action = (int)action,
                        Details = json
                    };

                    // The order response is typed as string and ignored, and the page then moves
                    // to Shopping Carts. A save instead refills the list from the returned
                    // details.
                    if (action == Statuses.RecurringCartOrder)
                    {
                        controller.GetResultAsync<string>(request, (r) =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                HideLoading();
                                OnMenuSelect("Shopping Carts");
                            });
                        });
                    } else
                    {
                        controller.GetResultAsync<RecurringCartDetailsResult>(request, (r) =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Result = r;
                                ViewData.UpdateItems(Result.Items.Items);
                                HideLoading();
                            });
                        });
                    }

                });
            }
        }
        /// <summary>
        /// The confirmation dialog is awaited on the main thread. On Yes, the page sends the delete
        /// action, sets Cache.Reload and navigates to Recurring Orders.
        /// </summary>
        void DeleteCart()
        {
            RecurringCartsActionController controller = new RecurringCartsActionController();

            Device.BeginInvokeOnMainThread(async () =>
            {
                bool result = await DisplayAlert("Delete Recurring Cart", "Are you sure ?", "Yes", "No");

                if (result)
                {
                    ShowLoading("Deleting..", () =>
                    {
                        RecurringCartUpdateRequest request = new RecurringCartUpdateRequest(Title)
                        {
                            RecurringCartId = SelectedCart.ID,
                            Action = (int)Statuses.RecurringCartDelete,
                            Details = ""
                        };

                        controller.GetResultAsync<string>(request, (r) =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Cache.Instance.Reload = true;
                                HideLoading();
                                OnMenuSelect("Recurring Orders");
                            });
                        });
                    });
                }


            });

        }
        /// <summary>
        /// Info inserts an InfoView at index 0, and that view's close callback removes index 0
        /// again.
        /// </summary>
        public void OnSetelliteMenuSelect(ContextMenuItem selectedItem)
        {
            switch (selectedItem)
            {

                case ContextMenuItem.Info:
                    {
                        MainStack.Children.Insert(0, new InfoView(() => MainStack.Children.RemoveAt(0)));
                        break;
                    }

                case ContextMenuItem.Save:
                    {
                        SaveCart(Statuses.RecurringCartSave);
                        break;
                    }
                case ContextMenuItem.Delete:
                    {
                        DeleteCart();
                        break;
                    }
                case ContextMenuItem.CreateCart:
                    {
                        SaveCart(Statuses.RecurringCartOrder);
                        break;
                    }
            }
        }

        /// <summary>
        /// View-only users get only Info; other users get Save, Delete and CreateCart before Info.
        /// </summary>
        public void InitSatelliteMenu()
        {
            SatelliteMenuDetails menuDetails = new SatelliteMenuDetails()
            {
                OnSelect = OnSetelliteMenuSelect,
                MainButtonImage = "plus",
                Items = new List<SatelliteMenuDetail>()
            };
            if (!Cache.Instance.IsViewOnly)
            {
                menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Save));
                menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Delete));
                menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.CreateCart));
            }
            menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));

            AddSatelliteMenu(menuDetails);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The toolbar item stays once added, so this block, including the first LoadData, runs
            // only on the first appearance.
            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(new ToolbarItem("Setting", "icon_settings.png", () =>
                {
                    // With no header showing, the count matches the base (3 on approvals,
                    // otherwise 1) and the menu is inserted. With a header or InfoView at index 0
                    // it is removed instead. Before data loads the placeholder is at index 0 and
                    // the count is 4 or 2, so neither branch acts, which keeps GetPager from
                    // reading an empty Result.
                    if (MainStack.Children.Count == (Cache.Instance.CurrentPageName == PageNames.Order_Approvals ? 3 : 1))
                    {
                        MainStack.Children.Insert(0, GetMenu());
                    }
                    else if (MainStack.Children[0] != PlaceHolder)
                    {
                        MainStack.Children.RemoveAt(0);
                    }
                }));

                LoadData();
            }

            InitSatelliteMenu();
        }

        /// <summary>
        /// Removing the menu here pairs with InitSatelliteMenu, which builds it again on each
        /// appearance.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RemoveSatelliteMenu();
        }
    }
}
