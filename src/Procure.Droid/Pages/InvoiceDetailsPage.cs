/*
 * A page that shows the line items of one invoice and lets the user approve, hold, release or save
 * it. The constructor records the invoice in Cache and builds the layout without fetching
 * anything. The first OnAppearing fetches the details and binds the list, and the attachments view
 * then replaces the placeholder. Index 0 of MainStack is a slot that can hold the placeholder, the
 * attachments view, the pager menu or an info view, and several handlers insert at or remove index
 * 0. The Approve, Hold and Release actions post through InvoicesController, refresh the parent
 * list when the reply is an invoice list, and pop back.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;

using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;
using Procure.Models;
using Procure.Controllers;
using Procure.Requests;
using Procure.ViewModels;
using Procure.Views;
using Telerik.XamarinForms.Common;

using Telerik.XamarinForms.Chart;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.PdfViewer;

using System.Net.Http.Headers;

namespace Procure
{
    public partial class InvoiceDetailsPage : ProcureContentPage
        , IHaveSatelliteMenu
    {
        /// <summary>
        /// Holds the latest server reply. GetDataFromServer replaces it on every call; LoadData,
        /// GetMenu, the pager callback and ShowAppovalText read it.
        /// </summary>
        InvoiceDetailResult Result { get; set; }
        /// <summary>
        /// View model bound to MainListView. Its reload delegate fetches again from the server, and
        /// SaveInvoice reads the current rows from its List.
        /// </summary>
        Procure.ViewModels.ListViewModel<InvoiceDetail> ViewData { get; set; }
        Invoice SelectedInvoice { get; set; }

        /// <summary>
        /// Root layout created by BuildLayout. LoadData, the toolbar toggle and the Info action all
        /// edit its child at index 0.
        /// </summary>
        StackLayout MainStack { get; set; }
        ListView MainListView { get; set; }

        PlaceHolderView PlaceHolder { get; set; }

        ViewModels.ListViewModel<Invoice> ParentViewModel { get; set; }

        /// <summary>
        /// Set by LoadData, which puts it at index 0 in place of the placeholder. The settings
        /// toggle compares index 0 against this instance.
        /// </summary>
        AttachmentsView AttachmentView { get; set; }

        #region LAYOUT

        /// <summary>
        /// Stores the invoice id and facility id in the shared Cache; GLSumPage later receives
        /// SelectedID. Server data is loaded in OnAppearing, not here.
        /// </summary>
        public InvoiceDetailsPage(Invoice invoice, Procure.ViewModels.ListViewModel<Invoice> parentViewModel)
        {

            SelectedInvoice = invoice;
            Cache.Instance.SelectedID = invoice.Id;
            Cache.Instance.SelectedFacilityID = invoice.FacilityID;

            Padding = 0;

            ParentViewModel = parentViewModel;

            Title = $"Invoice Details";
            this.MainListView = new ListView
            {
                RowHeight = 220,
                SeparatorColor = Color.Transparent,
                HasUnevenRows = true
            };

            this.PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Invoice_Detail);

            // BuildLayout has to run before LoadData, because LoadData edits MainStack, which
            // BuildLayout creates.
            Content = BuildLayout();

        }

        /// <summary>
        /// This method will fetch fresh data from the server
        /// </summary>
        InvoiceDetailResult GetDataFromServer()
        {
            var controller = new InvoiceDetailsController();
            // The request carries the page title together with the invoice id.
            Result = controller.GetResult(new Procure.Requests.InvoiceRequest(this.Title)
            {
                InvoiceId = SelectedInvoice.Id
            });

            // Replaces a null InvoiceDetails with an empty list, so callers can read Items and
            // Total without their own null checks.
            if (Result.InvoiceDetails == null)
            {
                Result.InvoiceDetails = new ResultList<InvoiceDetail>();
            }

            return Result;
        }

        /// <summary>
        /// This will load data into the view model from the Result
        /// </summary>
        /// <param name="getFromserver"></param>
        void LoadData(bool getFromserver = true)
        {
            // When getFromserver is false, the current Result is reused without a call to the
            // server; the null guard below covers that path.
            var result = getFromserver ? GetDataFromServer() : Result;
            if (result.InvoiceDetails == null)
            {
                result.InvoiceDetails = new ResultList<InvoiceDetail>();
            }

            // The reload delegate ignores its argument and fetches everything again, so
            // pull-to-refresh also replaces Result.
            ViewData = new ListViewModel<InvoiceDetail>(result.InvoiceDetails.Items, (arg) =>
            {
                return GetDataFromServer().InvoiceDetails.Items;

            });

            // Reads Result rather than the local result. They are the same object on both paths,
            // because GetDataFromServer assigns Result.
            AttachmentView = new AttachmentsView(UIStyles.Row, AttachmentsType.Invoice, SelectedInvoice.Id, Result.Attachments);

            var template = new DataTemplate(typeof(InvoiceDetailCell));


            //Bind the listview
            this.MainListView.ItemTemplate = template;
            this.MainListView.HasUnevenRows = true;
            this.MainListView.IsPullToRefreshEnabled = true;

            this.MainListView.BindingContext = ViewData;
            // Bindings use property names on ViewData: List for ItemsSource, LoadCommand for
            // refresh, and IsBusy one way for the spinner. The view model therefore drives the
            // refresh indicator.
            this.MainListView.SetBinding(ListView.ItemsSourceProperty, $"List");
            this.MainListView.SetBinding(ListView.RefreshCommandProperty, $"LoadCommand");
            this.MainListView.SetBinding(ListView.IsRefreshingProperty, $"IsBusy", BindingMode.OneWay);
            // Only the first load finds the placeholder, so a later call does not insert a second
            // attachments view at index 0.
            if (MainStack.Children.Contains(PlaceHolder))
            {
                MainStack.Children.Remove(PlaceHolder);
                MainStack.Children.Insert(0, AttachmentView);
            }


        }

        void ShowAppovalText()
        {
            // Shows Result.ApprovalText, so it needs data to have been loaded.
            Navigation.PushAsync(new ProcureWebView(Result.ApprovalText, 500) { Title = "Details" });
        }


        StackLayout GetMenu()
        {
            StackLayout filtersStack = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(5, 5, 5, 5)
            };



            // The pager receives the title and the total detail count. Its callback fetches again
            // behind a loading overlay and pushes the new items into the existing ViewData, so the
            // list bindings stay in place.
            var pager = new Pager(Title, Result.InvoiceDetails.Total, new Action(() =>
            {
                ShowLoading($"Loading invoice details..", new Action(() =>
                 {
                     GetDataFromServer();
                     ViewData.UpdateItems(Result.InvoiceDetails.Items);
                     HideLoading();

                 }));
            }));

            filtersStack.Children.Add(pager);

            var panel = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, Padding = 0 };

            panel.Children.Add(filtersStack);
            panel.Children.Add(new LineView(LineType.Horizontal));




            return panel;
        }


        StackLayout BuildLayout()
        {
            this.MainListView.ItemTapped += (sender, e) =>
             {
                 // Clears the selection after each tap on iOS only. Other platforms keep the
                 // tapped row selected.
                 if (Device.RuntimePlatform == Device.iOS)
                 {
                     MainListView.SelectedItem = null;

                 }

             };

            var approvButton = new Button
            {
                HeightRequest = Util.OnPlatform(50, 65, 65),
                Text = $"{SelectedInvoice.Code} Requires Approval",
                BackgroundColor = Color.Transparent,
                TextColor = Color.Red,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,


            };

            var showApprovlayout = new CaretButton(approvButton)
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, Util.OnPlatform<double>(10, 0, 0), 10, 0)
            };

            approvButton.Clicked += (sender, e) =>
             {
                 ShowAppovalText();
             };

            var glSumButton = new Button
            {
                HeightRequest = Util.OnPlatform(50, 65, 65),
                Text = $"GL Sum",
                BackgroundColor = Color.Transparent,
                TextColor = Color.Red,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,


            };

            var showGlSum = new CaretButton(glSumButton)
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, Util.OnPlatform<double>(10, 0, 0), 10, 0)
            };


            glSumButton.Clicked += (sender, e) =>
             {
                 Device.BeginInvokeOnMainThread(() =>
                 {
                     // Navigates on the main thread through the app's master-detail page. It
                     // passes Cache.Instance.SelectedID, which the constructor set to this
                     // invoice's id.
                     App.MDPage.Detail.Navigation.PushAsync(new GLSumPage(GLSumType.Invoice, Cache.Instance.SelectedID));

                 });
             };


            // Starting order is: placeholder at index 0, the GL Sum button, then a border line.
            // The approval row follows only when needed, and the list is added last.
            StackLayout topBar = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 1.2 };
            topBar.Children.Add(this.PlaceHolder);
            topBar.Children.Add(showGlSum);
            topBar.Children.Add(new LineView(LineType.Horizontal) { Color = UIStyles.Borders });
            this.MainStack = topBar;
            // ToLower makes the status match ignore case. A null StatusDef throws here.
            if (SelectedInvoice.StatusDef.ToLower() == "needs approval")
            {
                this.MainStack.Children.Add(showApprovlayout);

                this.MainStack.Children.Add(new LineView(LineType.Horizontal));
            }

            this.MainStack.Children.Add(this.MainListView);

            return MainStack;

        }

        /// <summary>
        /// Sends the id and GL id of every row currently in ViewData. The reply's bool is not used;
        /// only the loading overlay is hidden.
        /// </summary>
        void SaveInvoice()
        {
            this.ShowLoading("Saving Details..", () =>
            {
                var controller = new InvoiceDetailUpdateController();
                var request = new InvoiceDetailUpdateRequest
                {
                    AccessToken = Cache.Instance.AccessToken,
                    InvoiceId = SelectedInvoice.Id,
                    Ids = ViewData.List.Select(o => o.Id.ToString()).ToArray(),
                    Gls = ViewData.List.Select(o => o.GlId.ToString()).ToArray()


                };

                controller.GetResult(request, (r) =>
                {
                    // HideLoading changes the UI, so it is posted to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        HideLoading();
                    });

                });
            });
        }
        #endregion


        #region SATELLITE
        /// <summary>
        /// Dispatches satellite menu choices. Info inserts an InfoView at index 0, and its close
        /// callback removes whatever sits at index 0 at that moment.
        /// </summary>
        public void OnSetelliteMenuSelect(ContextMenuItem selectedItem)
        {
            switch (selectedItem)
            {
                case ContextMenuItem.Approve:
                    {
                        ApproveInvoice();
                        break;
                    }
                case ContextMenuItem.Hold:
                    {
                        HoldInvoice();
                        break;
                    }

                case ContextMenuItem.Save:
                    {
                        SaveInvoice();
                        break;
                    }
                case ContextMenuItem.Release:
                    {
                        ReleaseInvoice();
                        break;
                    }
                case ContextMenuItem.Info:
                    {
                        MainStack.Children.Insert(0, new InfoView(() =>
                        {
                            MainStack.Children.RemoveAt(0);


                        }));
                        break;
                    }
            }

        }

        /// <summary>
        /// Posts an approval for this invoice. If the reply is a ResultList&lt;Invoice&gt;, its
        /// items refresh the parent list; the page pops either way.
        /// </summary>
        void ApproveInvoice()
        {
            ShowLoading($"Approving Invoice..", () =>
            {
                var controller = new InvoicesController();
                var request = new InvoiceRequest(Title)
                {
                    InvoiceId = SelectedInvoice.Id,
                    IsApproval = true

                };

                controller.GetResultAsync(request, result =>
                {
                    HideLoading();

                    //if th result returned is the updated records, use it.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Any other reply type leaves the parent list unchanged before the pop.
                        if (result is ResultList<Invoice>)
                        {
                            var res = result as ResultList<Invoice>;
                            ParentViewModel.UpdateItems(res.Items);


                        }
                        Navigation.PopAsync();
                    });



                });
            });
        }

        /// <summary>
        /// Same flow as ApproveInvoice, with IsRelease set. InitSatelliteMenu offers it only for
        /// invoices whose status is "on hold".
        /// </summary>
        void ReleaseInvoice()
        {
            ShowLoading($"Releasing invoice..", () =>
            {
                var controller = new InvoicesController();
                var request = new InvoiceRequest(Title)
                {
                    InvoiceId = SelectedInvoice.Id,
                    IsRelease = true
                };

                controller.GetResultAsync(request, result =>
                {
                    HideLoading();

                    //if th result returned is the updated records, use it.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (result is ResultList<Invoice>)
                        {
                            var res = result as ResultList<Invoice>;
                            ParentViewModel.UpdateItems(res.Items);


                        }
                        Navigation.PopAsync();
                    });



                });
            });
        }

        /// <summary>
        /// This will add an invoice to the list of those on hold
        /// </summary>
        void HoldInvoice()
        {
            ShowLoading($"Putting Invoice on hold..", () =>
            {
                var controller = new InvoicesController();
                // IsHold marks this request. The reply is handled as in ApproveInvoice.
                var request = new InvoiceRequest(Title)
                {
                    InvoiceId = SelectedInvoice.Id,
                    IsHold = true
                };

                controller.GetResultAsync(request, result =>
                {
                    HideLoading();

                    //if th result returned is the updated records, use it.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (result is ResultList<Invoice>)
                        {
                            var res = result as ResultList<Invoice>;
                            ParentViewModel.UpdateItems(res.Items);


                        }
                        Navigation.PopAsync();
                    });



                });
            });
        }

        /// <summary>
        /// Builds the menu from the invoice status. View-only users get only Info. Other users also
        /// get Approve when the status is "needs approval", exactly one of Hold or Release
        /// depending on "on hold", and Save. For example, an editable invoice that is on hold gets
        /// Release, Save and Info.
        /// </summary>
        public void InitSatelliteMenu()
        {
            var menuDetails = new SatelliteMenuDetails
            {
                OnSelect = this.OnSetelliteMenuSelect,
                MainButtonImage = "plus",
                Items = new List<SatelliteMenuDetail>()


            };

            //Add the buttons
            if (!Cache.Instance.IsViewOnly)
            {
                if (SelectedInvoice.StatusDef.ToLower() == "needs approval")
                {
                    menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Approve));
                }

                //Add a button only if the invoice isn't already on hold
                if (SelectedInvoice.StatusDef.ToLower() != "on hold")
                {
                    menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Hold));

                }
                else
                {
                    //Otherwise, allow them to release it
                    menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Release));

                }

                menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Save));
            }

            menuDetails.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));
            // Runs on every OnAppearing and is removed in OnDisappearing, so the menu is rebuilt
            // each time the page shows.
            this.AddSatelliteMenu(menuDetails);
        }
        #endregion
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The toolbar is empty only on first appearance, so the settings item and the initial
            // LoadData happen once. Later appearances keep the loaded data.
            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(new ToolbarItem("Setting", "icon_settings.png", () =>
                 {
                     // Toggles the pager menu. When the attachments view is at index 0, a fresh
                     // GetMenu is inserted above it; otherwise whatever is at index 0 is removed.
                     if (MainStack.Children[0] == AttachmentView)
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

            // Paired with the InitSatelliteMenu call in OnAppearing.
            this.RemoveSatelliteMenu();
        }
    }
}
