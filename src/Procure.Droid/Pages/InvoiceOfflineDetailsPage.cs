/*
 * Shows and edits one offline invoice: its header fields, vendor and location pickers,
 * attachments, item list and menu actions for save, submit, delete and adding items. The
 * constructor records the invoice ID and a view-only flag in Cache.Instance, then builds MainStack
 * holding only a placeholder and a separator. On first appearance OnAppearing adds a toolbar item
 * and calls LoadData, which fetches or creates Result and removes the placeholder; on every
 * appearance the last child of MainStack is replaced by a fresh form bound to Result and the
 * satellite menu is rebuilt. SaveInvoice and Delete send Result through
 * InvoiceOfflineUpdateController, and a successful save replaces Result and rebuilds the form.
 */
using System;
using System.Collections.Generic;
using Procure.Controllers;
using Procure.Requests;
using Procure.ViewModels;
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
    /// <summary>
    /// OnSetelliteMenuSelect is the handler that InitSatelliteMenu passes as OnSelect, so every
    /// satellite menu choice on this page is dispatched there.
    /// </summary>
    public class InvoiceOfflineDetailsPage : ProcureContentPage,  IHaveSatelliteMenu
    {
        /// <summary>
        /// Recreated on each call to GetInvoiceDetailView; the handlers in AddNewItem and
        /// ItemTapped act on whichever instance was built last.
        /// </summary>
        private ListView MainListView { get; set; }
        /// <summary>
        /// Invoice being edited, and the BindingContext of every control in the form. It stays null
        /// if the controller returns null, in which case LoadData calls GoBack and OnAppearing
        /// skips building the form. SaveInvoice replaces it with the data returned by the server.
        /// </summary>
        private InvoiceDetailOfflineResult Result;
        /// <summary>
        /// Only its ID is read after construction: zero makes GetDataFromServer build an empty
        /// invoice instead of calling the controller.
        /// </summary>
        private InvoiceOfflineSearchResult SelectedInvoice { get; set; }

        /// <summary>
        /// Kept as a field because the vendor picker callback resets its text when a different
        /// vendor is chosen.
        /// </summary>
        Label facilityLabel;
        Label vendorLabel;
        /// <summary>
        /// Root layout whose child positions are relied on: index 0 may hold the toolbar menu or an
        /// InfoView, and the last child is the placeholder or the current form. Before LoadData it
        /// is [placeholder, line]; after LoadData [line]; after OnAppearing [line, form].
        /// </summary>
        private StackLayout MainStack { get; set; }
        private PlaceHolderView PlaceHolder { get; set; }
        private AttachmentsView AttachmentView { get; set; }

        /// <summary>
        /// Shared size requests for the entries and labels in the form.
        /// </summary>
        int textWidth = 200;
        int textHeight = 30;

        /// <summary>
        /// Cache.Instance must be set before any controls are built, because IsViewOnly is read
        /// while creating every entry, picker, gesture recognizer and the satellite menu.
        /// </summary>
        public InvoiceOfflineDetailsPage(InvoiceOfflineSearchResult invoice)
        {
            SelectedInvoice = invoice;
            Cache.Instance.SelectedID = invoice.ID;
            // The status is lowercased before comparing, so "Submitted" and "SUBMITTED" both make
            // the page view-only.
            Cache.Instance.IsViewOnly = (invoice.Status.ToLower() == "submitted");

            Padding = 0;
            Title = "Invoice Offline Details";
            
            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Offline_Invoice_Detail);
            // Only the placeholder and separator are shown at this point; the form is added later
            // in OnAppearing once Result exists.
            Content = BuildLayout();
        }

        /// <summary>
        /// Returns the invoice to show and also stores it in Result, so Result is overwritten even
        /// when the controller returns null.
        /// </summary>
        private InvoiceDetailOfflineResult GetDataFromServer()
        {
            var controller = new InvoiceOfflineDetailController();

            // ID zero means the invoice has never been saved, so no request is made; Items and
            // Attachments are created as empty lists so that the list view model, AttachmentsView
            // and AddNewItem get non-null collections.
            if (SelectedInvoice.ID == 0)
            {
                Result = new InvoiceDetailOfflineResult
                {
                    Items = new List<InvoiceDetailOfflineItem>(),
                    Attachments = new List<AttachmentResult>(),
                };
            }
            else
            {
                Result = controller.GetResult(new InvoiceOfflineDetailRequest { InvoiceOfflineId = SelectedInvoice.ID });
            }
            
            return Result;
        }

        /// <summary>
        /// With the default argument the data is fetched again; passing false reuses the current
        /// Result. In this class it is only called with the default, from the first OnAppearing.
        /// </summary>
        private void LoadData(bool getFromserver = true)
        {
            var result = getFromserver ? GetDataFromServer() : Result;

            // On a null result the placeholder is left in place and the page navigates back;
            // OnAppearing then sees a null Result and builds nothing.
            if (result == null)
            {
                GoBack();
                return;
            }

            // Guarantees a non-null Items list, which GetInvoiceDetailView hands to ListViewModel
            // and AddNewItem appends to.
            if (result.Items == null)
                result.Items = new List<InvoiceDetailOfflineItem>();

            // Removing the placeholder leaves only the separator, so OnAppearing's Count > 1 check
            // is false the first time and the form is simply appended.
            MainStack.Children.Remove(PlaceHolder);
        }

        /// <summary>
        /// Builds a transparent horizontal row over a separator, wrapped in a vertical stack; the
        /// toolbar item inserts it at index 0 of MainStack and removes it again on the next tap.
        /// </summary>
        private StackLayout GetMenu()
        {
            var stack = new StackLayout { BackgroundColor = Color.Transparent, Orientation = StackOrientation.Horizontal, Spacing = 0, Padding = new Thickness(5, 5, 5, 5) };

            var innerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0
            };

            innerStack.Children.Add(stack);
            innerStack.Children.Add(new LineView(LineType.Horizontal, 0));
            
            return innerStack;
        }

        /// <summary>
        /// MainStack is assigned here, before LoadData and OnAppearing use it; the placeholder sits
        /// first so LoadData can remove it by reference.
        /// </summary>
        private StackLayout BuildLayout()
        {
            var stack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 1.2 };
            stack.Children.Add(PlaceHolder);
            stack.Children.Add(new LineView(LineType.Horizontal, 0) { Color = UIStyles.Borders });
            MainStack = stack;
            return MainStack;
        }

        /// <summary>
        /// Builds the vendor field as a label bound to Result.VendorName and makes it tappable only
        /// when the invoice is editable. It also reassigns vendorLabel, so the picker callback
        /// updates the label from the latest form.
        /// </summary>
        Label GetVendorLabel ()
        {
            vendorLabel = new Label
            {
                Text = "Select Vendor",
                BackgroundColor = Color.White,
                TextColor = UIStyles.Blue,
                WidthRequest = textWidth,
                HeightRequest = textHeight,
                FontSize = UIStyles.SmallText.FontSize,
                FontFamily = UIStyles.SmallText.FontFamily,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                BindingContext = Result,
            };
            

            vendorLabel.SetBinding(Label.TextProperty, new Binding("VendorName"));

            var tapGestureRecognizer = new TapGestureRecognizer();
            // Binding "." passes the recognizer's own binding context, which it takes from the
            // label it is added to (Result), as the Tapped parameter; the type check below
            // therefore passes only when that context is an InvoiceDetailOfflineResult.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                App.MasterLabel = vendorLabel;

                if (((TappedEventArgs)e).Parameter is InvoiceDetailOfflineResult)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The picker receives the current Result.VendorID. Its callback clears the
                        // facility to ID 0 and "Please select" because the facility picker is
                        // filtered by Result.VendorID, so a facility chosen for the old vendor is
                        // dropped. Both Result and the labels are written directly.
                        App.MDPage.Detail.Navigation.PushAsync(new VendorsSelectView((id, code, name) =>
                        {
                            facilityLabel.Text = "Please select";
                            Result.FacilityID = 0;
                            Result.FacilityName = "Please select";
                            Result.VendorID = id;
                            Result.VendorName = name;
                            vendorLabel.Text = name;
                        }, Result.VendorID, 0));
                    });
                }
            };

            // In view-only mode the recognizer is never attached, so tapping the label does
            // nothing.
            if (!Cache.Instance.IsViewOnly)
                vendorLabel.GestureRecognizers.Add(tapGestureRecognizer);

            return vendorLabel;
        }

        StackLayout GetItemDetailsStack()
        {
            return new StackLayout();
        }

        /// <summary>
        /// Builds a new form bound to the current Result each time it is called, from OnAppearing
        /// and after a save. It reads Result.ID, Result.Items and Result.Attachments, so Result
        /// must be non-null, and it reassigns facilityLabel, vendorLabel, AttachmentView and
        /// MainListView.
        /// </summary>
        ScrollView GetInvoiceDetailView ()
        {
            // Entry.Text binds two-way by default, so typing writes straight into Result.Code; the
            // same holds for the Ref1, Ref2, TotalTax and Sac entries below.
            var invoiceNumberEntry = new Entry
            {
                Placeholder = "Invoice Number",
                BackgroundColor = UIStyles.Row,
                TextColor = UIStyles.Blue, 
                IsEnabled = !Cache.Instance.IsViewOnly,
                WidthRequest = textWidth,
                HeightRequest = textHeight,
                BindingContext = Result
            };

            invoiceNumberEntry.SetBinding(Entry.TextProperty, new Binding("Code"));

            var ref1Entry = new Entry
            {
                Placeholder = "Reference 1",
                BackgroundColor = UIStyles.Row,
                TextColor = UIStyles.Blue,
                WidthRequest = textWidth,
                IsEnabled = !Cache.Instance.IsViewOnly,
                HeightRequest = textHeight,
                BindingContext = Result
            };

            ref1Entry.SetBinding(Entry.TextProperty, new Binding("Ref1"));

            var ref2Entry = new Entry
            {
                Placeholder = "Reference 2",
                BackgroundColor = Color.White,
                TextColor = UIStyles.Blue,
                WidthRequest = textWidth,
                IsEnabled = !Cache.Instance.IsViewOnly,
                HeightRequest = textHeight,
                BindingContext = Result
            };

            ref2Entry.SetBinding(Entry.TextProperty, new Binding("Ref2"));

            // The numeric keyboard only changes the on-screen keyboard; the text is still
            // converted by the binding into the TotalTax property.
            var totalTaxEntry = new Entry
            {
                Placeholder = "Total Tax",
                BackgroundColor = UIStyles.AlternateRow,
                TextColor = UIStyles.Blue,
                WidthRequest = textWidth,
                HeightRequest = textHeight,
                Keyboard = Keyboard.Numeric,
                IsEnabled = !Cache.Instance.IsViewOnly,
                BindingContext = Result
            };

            totalTaxEntry.SetBinding(Entry.TextProperty, new Binding("TotalTax"));

            var totalServiceEntry = new Entry
            {
                Placeholder = "Shipping & Handling",
                BackgroundColor = UIStyles.Row,
                TextColor = UIStyles.Blue,
                WidthRequest = textWidth,
                Keyboard = Keyboard.Numeric,
                IsEnabled = !Cache.Instance.IsViewOnly,
                HeightRequest = textHeight,
                BindingContext = Result
            };

            totalServiceEntry.SetBinding(Entry.TextProperty, new Binding("Sac"));

            // Reassigns the field so that the vendor picker callback built in this same pass
            // resets this label and not an older one.
            facilityLabel = new Label
            {
                Text = "Select Facility",
                BackgroundColor = Color.White,
                TextColor = UIStyles.Blue,
                WidthRequest = textWidth,
                HeightRequest = textHeight,
                FontSize = UIStyles.SmallText.FontSize,
                IsEnabled = !Cache.Instance.IsViewOnly,
                FontFamily = UIStyles.SmallText.FontFamily,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                BindingContext = Result
            };

            facilityLabel.SetBinding(Label.TextProperty, new Binding("FacilityName"));

            var tapGestureRecognizer = new TapGestureRecognizer();
            // Same pattern as the vendor label: the tap parameter is the label's binding context,
            // Result, which the Tapped handler checks for.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            tapGestureRecognizer.Tapped += (s, e) =>
            {
                App.MasterLabel = facilityLabel;

                if (((TappedEventArgs)e).Parameter is InvoiceDetailOfflineResult)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The picker receives the current facility ID and the vendor ID as a
                        // filter; the chosen ID and name are written into Result and the label
                        // text set directly.
                        App.MDPage.Detail.Navigation.PushAsync(new FacilitiesSelectView((id, code, name) =>
                        {
                            Result.FacilityID = id;
                            Result.FacilityName = name;
                            facilityLabel.Text = name;
                        }, Result.FacilityID, Result.VendorID, false));
                    });
                }
            };

            if (!Cache.Instance.IsViewOnly)
                facilityLabel.GestureRecognizers.Add(tapGestureRecognizer);

            // The minimum date is recomputed every time the form is built as one year before the
            // current time; the width is half the screen width.
            var invoicedatepicker = new ExtendedDatePicker
            {
                Format = "MM/dd/yy",
                Font = UIStyles.SmallText,
                HeightRequest = 23,
                BackgroundColor = Color.Transparent,
                MinimumDate = DateTime.Now.AddYears(-1),
                MaximumDate = new DateTime(2099, 12, 31),
                WidthRequest = StaticInfo.ScreenWidth / 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsEnabled = !Cache.Instance.IsViewOnly,
                BindingContext = Result,                
            };

            // DatePicker.Date binds two-way by default, so a picked date is written into
            // Result.InvoiceDate.
            invoicedatepicker.SetBinding(DatePicker.DateProperty, new Binding("InvoiceDate"));
            invoicedatepicker.IsEnabled = !Cache.Instance.IsViewOnly;

            // Each field is wrapped in a 60-high bordered frame holding a heading, a separator and
            // the control; the frames alternate between the Row and AlternateRow backgrounds.
            var invoicenumberFrame = new Frame
            {
                HeightRequest = 60,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5,
                BackgroundColor = UIStyles.Row,

                Content = new StackLayout
                {
                    HeightRequest = 60,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = UIStyles.Row,

                    Children =
                    {
                        new Label
                        {
                            TextColor = UIStyles.Blue,
                            Text = "Invoice Number",
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = UIStyles.CellHeading.FontSize,
                            FontAttributes = UIStyles.CellHeading.FontAttributes,
                            FontFamily = UIStyles.CellHeading.FontFamily,
                        },
                        new LineView(LineType.Horizontal, 0),

                        invoiceNumberEntry,
                    }
                }
            };
            
            var vendorFrame = new Frame
            {
                HeightRequest = 60,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5,
                BackgroundColor = UIStyles.AlternateRow,
                Content = new StackLayout
                {
                    HeightRequest = 60,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = UIStyles.AlternateRow,

                    Children =
                    {
                        new Label
                        {
                            TextColor = UIStyles.Blue,
                            Text = "Vendor",
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = UIStyles.CellHeading.FontSize,
                            FontAttributes = UIStyles.CellHeading.FontAttributes,
                            FontFamily = UIStyles.CellHeading.FontFamily,
                        },
                        new LineView(LineType.Horizontal, 0),
                        GetVendorLabel()
                    }
                }
            };

            var facilityFrame = new Frame
            {
                HeightRequest = 60,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5,
                BackgroundColor = UIStyles.AlternateRow,

                Content = new StackLayout
                {
                    HeightRequest = 60,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = UIStyles.AlternateRow,
                    Children =
                    {
                        new Label
                        {
                            TextColor = UIStyles.Blue,
                            Text = "Location",
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = UIStyles.CellHeading.FontSize,
                            FontAttributes = UIStyles.CellHeading.FontAttributes,
                            FontFamily = UIStyles.CellHeading.FontFamily,
                        },
                        new LineView(LineType.Horizontal, 0),
                        facilityLabel,
                    }
                }
            };


            var invoiceDateFrame = new Frame
            {
                HeightRequest = 60,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5,
                BackgroundColor = UIStyles.Row,
                Content = new StackLayout
                {
                    HeightRequest = 60,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = UIStyles.Row,
                    Children =
                    {
                        new Label
                        {
                            TextColor = UIStyles.Blue,
                            Text = "Invoice Date",
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = UIStyles.CellHeading.FontSize,
                            FontAttributes = UIStyles.CellHeading.FontAttributes,
                            FontFamily = UIStyles.CellHeading.FontFamily,
                        },
                        new LineView(LineType.Horizontal, 0),

                        invoicedatepicker
                    }
                }
            };

            var referenceNumber1Frame = new Frame
            {
                HeightRequest = 60,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5,
                BackgroundColor = UIStyles.Row,

                Content = new StackLayout
                {
                    HeightRequest = 60,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = UIStyles.Row,

                    Children =
                    {
                        new Label
                        {
                            TextColor = UIStyles.Blue,
                            Text = "Reference Number 1",
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = UIStyles.CellHeading.FontSize,
                            FontAttributes = UIStyles.CellHeading.FontAttributes,
                            FontFamily = UIStyles.CellHeading.FontFamily,
                        },
                        new LineView(LineType.Horizontal, 0),
                        ref1Entry,
                    }
                }
            };

            var referenceNumber2Frame = new Frame
            {
                HeightRequest = 60,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5,
                BackgroundColor = UIStyles.AlternateRow,
                Content = new StackLayout
                {
                    HeightRequest = 60,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = UIStyles.AlternateRow,
                    Children =
                    {
                        new Label
                        {
                            TextColor = UIStyles.Blue,
                            Text = "Reference Number 2",
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = UIStyles.CellHeading.FontSize,
                            FontAttributes = UIStyles.CellHeading.FontAttributes,
                            FontFamily = UIStyles.CellHeading.FontFamily,
                        },
                        new LineView(LineType.Horizontal, 0),
                        ref2Entry,
                    }
                }
            };

            var totalTaxFrame = new Frame
            {
                HeightRequest = 60,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5,
                BackgroundColor = UIStyles.AlternateRow,
                Content = new StackLayout
                {
                    HeightRequest = 60,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = UIStyles.AlternateRow,
                    Children =
                    {
                        new Label
                        {
                            TextColor = UIStyles.Blue,
                            Text = "Total Tax",
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = UIStyles.CellHeading.FontSize,
                            FontAttributes = UIStyles.CellHeading.FontAttributes,
                            FontFamily = UIStyles.CellHeading.FontFamily,
                        },
                        new LineView(LineType.Horizontal, 0),
                        totalTaxEntry,
                    }
                }
            };

            var totalServiceFrame = new Frame
            {
                HeightRequest = 60,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5,
                BackgroundColor = UIStyles.Row,
                Content = new StackLayout
                {
                    HeightRequest = 60,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = UIStyles.Row,
                    Children =
                    {
                        new Label
                        {
                            TextColor = UIStyles.Blue,
                            Text = "Shipping And Handling",
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = UIStyles.CellHeading.FontSize,
                            FontAttributes = UIStyles.CellHeading.FontAttributes,
                            FontFamily = UIStyles.CellHeading.FontFamily,
                        },
                        new LineView(LineType.Horizontal, 0),
                        totalServiceEntry,
                    }
                }
            };

            // Heading frame for the item list, 30 high and without its own control; the list
            // follows it directly in the form.
            var itemHeadingFrame = new Frame
            {
                HeightRequest = 30,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5,
                BackgroundColor = UIStyles.AlternateRow,
                Content = new StackLayout
                {
                    HeightRequest = 30,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = UIStyles.AlternateRow,
                    Children =
                    {
                        new Label
                        {
                            TextColor = UIStyles.Blue,
                            Text = "Items",
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = UIStyles.CellHeading.FontSize,
                            FontAttributes = UIStyles.CellHeading.FontAttributes,
                            FontFamily = UIStyles.CellHeading.FontFamily,
                        },
                        new LineView(LineType.Horizontal, 0),
                    }
                }
            };
            

            // AttachmentsView gets the invoice ID and its attachment list; the Add_Attachment menu
            // entry that calls InitMedia on it is offered only when Result.ID is above zero.
            AttachmentView = new AttachmentsView(UIStyles.Row, AttachmentsType.OfflineInvoice, Result.ID, Result.Attachments);

            var template = new DataTemplate(typeof(InvoiceOfflineItemCell));

            // The loader lambda given to ListViewModel returns the in-memory Result.Items, so
            // whatever the view model loads on pull-to-refresh comes from that list and not from a
            // request.
            MainListView = new ListView
            {
                RowHeight = 110,
                SeparatorColor = Color.Transparent,
                ItemTemplate = template,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                BindingContext = new ListViewModel<InvoiceDetailOfflineItem>(Result.Items, (arg) => { return Result.Items; })
            };

            // These paths name members of the ListViewModel set as BindingContext: the items, the
            // refresh command and the busy flag that drives the refresh spinner one way.
            MainListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "List");
            MainListView.SetBinding(ListView.RefreshCommandProperty, "LoadCommand");
            MainListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);

            // In edit mode the tapped object, the same instance held in Result.Items, is passed to
            // the item page. On iOS the selection is cleared so the row does not stay highlighted.
            MainListView.ItemTapped += (sender, e) =>
            {
                if (!Cache.Instance.IsViewOnly)
                {
                    var item = (InvoiceDetailOfflineItem)e.Item;
                    Navigation.PushAsync(new InvoiceDetailOfflineItemPage(item));
                    MainListView.BackgroundColor = Color.Transparent;
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    MainListView.SelectedItem = null;
                }
            };

            // The GL Sum button is built and wired even in view-only mode; it opens GLSumPage for
            // Result.ID.
            var glSumButton = new Button
            {
                HeightRequest = Util.OnPlatform(50,65,65),
                Text = "GL Sum",
                BackgroundColor = Color.Transparent,
                TextColor = Color.Red,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
            };            

            CaretButton glSumCaret = new CaretButton(glSumButton)
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, Util.OnPlatform(10,0,0), 10, 0),
            };

            glSumButton.Clicked += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.MDPage.Detail.Navigation.PushAsync(new GLSumPage(GLSumType.OfflineInvoice, Result.ID));
                });
            };

            // Child order here is the on-screen order: GL Sum, invoice number, vendor, date,
            // location, both references, attachments, tax, shipping, item heading and item list.
            var mainStackLayout = new StackLayout
            {
                Spacing = 5,
                Margin = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = {
                    glSumCaret,
                    invoicenumberFrame,
                    vendorFrame,
                    invoiceDateFrame,
                    facilityFrame,
                    referenceNumber1Frame,
                    referenceNumber2Frame,
                    AttachmentView,
                    totalTaxFrame,
                    totalServiceFrame,
                    itemHeadingFrame,
                    MainListView
                }
            };

            // This ScrollView is the last child of MainStack, the element OnAppearing and
            // SaveInvoice remove before adding a new one.
            return new ScrollView { Content = mainStackLayout };
        }

        /// <summary>
        /// Validates, then saves or submits Result. A non-empty error shows an alert: "Fix it!"
        /// leaves the page open, Cancel navigates back. Otherwise the update runs inside
        /// ShowLoading; a null response leaves Result and the form unchanged.
        /// </summary>
        void SaveInvoice(bool isSubmit = false)
        {
            var error = Result.Validate();

            if (!string.IsNullOrEmpty(error))
            {
                DisplayAlert("Procure", error, "Fix it!", "Cancel").ContinueWith(choice =>
                {
                    if (!choice.Result)
                    {
                        GoBack();
                    }
                });
                return;
            }

            ShowLoading("Saving Details..", () =>
            {
                var controller = new InvoiceOfflineUpdateController();

                var request = new InvoiceOfflineUpdateRequest(Result)
                {
                    AccessToken = Cache.Instance.AccessToken,
                    IsSubmit = isSubmit
                };

                var data = controller.GetResult(request);

                HideLoading();

                if (data == null)
                    return;

                // After a submit the page navigates back, but the code below still replaces Result
                // and rebuilds the form and menu.
                if (isSubmit)
                {
                    GoBack();
                }

                // Rebuilding the menu matters after a first save: if the returned ID is above
                // zero, InitSatelliteMenu now adds Delete and Add_Attachment, which a new invoice
                // with ID 0 did not have.
                Result = data;

                if (MainStack.Children.Count > 1)
                    MainStack.Children.RemoveAt(MainStack.Children.Count - 1);
                
                MainStack.Children.Add(GetInvoiceDetailView());
                
                InitSatelliteMenu();
            });
        }

        /// <summary>
        /// Shows the attach choices; any answer other than "Cancel" is passed as the action text to
        /// AttachmentView.InitMedia, so the button labels here must match what InitMedia expects.
        /// </summary>
        async void OnActionSheetSimpleClicked()
        {
            var action = await DisplayActionSheet("Attach", "Cancel", null, "Take a picture", "Select a picture");

            if (action != "Cancel")
            {
                AttachmentView.InitMedia(action, null, "");
            }
        }
        
        /// <summary>
        /// Dispatches a menu choice. Info inserts an InfoView at index 0 whose close callback
        /// removes index 0, assuming it is still first; the remaining listed cases do nothing on
        /// this page.
        /// </summary>
        public void OnSetelliteMenuSelect(ContextMenuItem selectedItem)
        {
            switch (selectedItem)
            {
                case ContextMenuItem.Add_Attachment:
                    OnActionSheetSimpleClicked();
                    break;
                case ContextMenuItem.Save:
                    SaveInvoice();
                    break;
                case ContextMenuItem.Submit_Offline_Invoice:
                    SaveInvoice(true);
                    break;
                case ContextMenuItem.Add_Invoice_Item:
                    AddNewItem();
                    break;
                case ContextMenuItem.Delete:
                    Delete();
                    break;
                case ContextMenuItem.Info:
                    this.MainStack.Children.Insert(0, new InfoView(() =>
                    {
                        this.MainStack.Children.RemoveAt(0);
                    }));
                    break;
                case ContextMenuItem.Approve:
                    break;
                case ContextMenuItem.Deny:
                    break;
                case ContextMenuItem.Release:
                    break;
                case ContextMenuItem.Hold:
                    break;
                case ContextMenuItem.Add_Note:
                    break;
                case ContextMenuItem.Add_Offline_Invoice:
                    break;
            }
        }

        /// <summary>
        /// The empty item is appended to Result.Items before the item page opens, so it is already
        /// in the list that the form rebuilt by OnAppearing will show on return.
        /// </summary>
        public void AddNewItem()
        {
            var item = new InvoiceDetailOfflineItem();

            Result.Items.Add(item);

            Navigation.PushAsync(new InvoiceDetailOfflineItemPage(item));

            MainListView.BackgroundColor = Color.Transparent;
        }
        /// <summary>
        /// Edit mode offers Save, Submit and Add item, plus Delete and Add_Attachment only when
        /// Result.ID &gt; 0; view-only offers Info alone. A new invoice with ID 0 therefore gets
        /// three entries: Save, Submit and Add item.
        /// </summary>
        public void InitSatelliteMenu()
        {
            var menu = new SatelliteMenuDetails()
            {
                OnSelect = OnSetelliteMenuSelect,
                MainButtonImage = "plus",
                Items = new List<SatelliteMenuDetail>()
            };

            if (!Cache.Instance.IsViewOnly)
            {
                menu.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Save));
                menu.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Submit_Offline_Invoice));

                if (Result.ID > 0)
                    menu.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Delete));

                if (Result.ID > 0)
                    menu.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Add_Attachment));

                menu.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Add_Invoice_Item));
            }
            else
            {
                menu.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));
            }

            AddSatelliteMenu(menu);
        }

        /// <summary>
        /// Sends Result through the same update request with IsDelete set; the response is ignored
        /// and the page navigates back whatever the outcome, with no confirmation prompt.
        /// </summary>
        private void Delete()
        {
            ShowLoading("Deleting Invoice..", () =>
            {
                var controller = new InvoiceOfflineUpdateController();

                var request = new InvoiceOfflineUpdateRequest(Result)
                {
                    AccessToken = Cache.Instance.AccessToken,
                    IsDelete = true
                };

                controller.GetResult(request);

                HideLoading();

                GoBack();
            });
        }

        /// <summary>
        /// ToolbarItems.Count == 0 serves as a first-appearance check, so the toolbar item is added
        /// and data is loaded only once; coming back from the item or picker pages rebuilds the
        /// form from the in-memory Result without reloading it.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(new ToolbarItem("Setting", "icon_settings.png", () => 
                {
                    // Count == 2 is the normal [line, form] state, so the menu is inserted at the
                    // top; with any other count index 0 is removed, whichever view sits there.
                    if (MainStack.Children.Count == 2)
                        MainStack.Children.Insert(0, GetMenu());
                    else
                        MainStack.Children.RemoveAt(0);
                }, ToolbarItemOrder.Default, 0));

                LoadData();
            }

            // A null Result, left by a failed load, means no form or menu is built.
            if (Result == null)
                return;

            // Removes the previous form so that only one form is ever kept at the end of
            // MainStack.
            if (MainStack.Children.Count > 1)
                MainStack.Children.RemoveAt(MainStack.Children.Count - 1);

            MainStack.Children.Add(GetInvoiceDetailView());
            InitSatelliteMenu();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            // The satellite menu exists only while the page is visible; OnAppearing adds it back
            // through InitSatelliteMenu.
            RemoveSatelliteMenu();
        }
    }
}
