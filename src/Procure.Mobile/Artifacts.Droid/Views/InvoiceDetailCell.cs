/*
 * Defines a list cell that shows one invoice line inside a bordered frame, with every value label
 * bound by property name to the cell's bound item. GetProductDetail builds the layout once per
 * cell; the values arrive later through bindings such as ItemName, Price, Gl and Tax, and the
 * frame colour and the visibility of the GL and split-GL rows are bound the same way. The Change
 * GL button carries the whole bound item as its command parameter, and its click handler uses that
 * item to open a GL selection page. A status-history button at the bottom opens the status page
 * for that line.
 */
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
    public class InvoiceDetailCell : ProcureCell
    {
        public InvoiceDetailCell() : base()
        {
            // The requested height stays 200 whichever rows are visible.
            var frame = new Frame
            {
                Content = GetProductDetail(),
                BorderColor = UIStyles.Borders,
                HeightRequest = 200,
                HasShadow = false,
                Padding = 5,
            };
            // The background comes from a BackgroundColor property on the bound item rather than a
            // fixed style colour.
            frame.SetBinding(Frame.BackgroundColorProperty, "BackgroundColor");

            // The outer padding has no bottom inset, so only the top 5 units of the next cell
            // separate neighbouring frames.
            View = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    frame
                }
            };
        }

        /// <summary>
        /// Static, so it cannot touch instance state; every per-item value reaches these views
        /// through the bindings set here, resolved against the cell's binding context.
        /// </summary>
        static StackLayout GetProductDetail()
        {
            var itemLabel = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallBoldText.FontSize,
                FontAttributes = UIStyles.SmallBoldText.FontAttributes,
                FontFamily = UIStyles.SmallBoldText.FontFamily,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            var itemNoLabel = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily,
            };

            var costLabel = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };

            var quantityLabel = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };

            var priceLabel = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };
            var glLabel = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };
            var taxLabel = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };

            // The height is chosen per platform through Util.OnPlatform, unlike the other controls
            // here.
            var changeButton = new Button
            {
                Text = "Change GL",
                HeightRequest = Util.OnPlatform(55, 80, 30),
                TextColor = UIStyles.Blue,
                BackgroundColor = Color.Transparent,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };
            // Binding to "." passes the bound item itself, not one of its properties, as the
            // parameter read in the click handler below.
            changeButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            changeButton.Clicked += (sender, e) =>
            {
                // Runs before the type check, so App.MasterLabel points at this cell's GL label
                // even when the parameter is not an InvoiceDetail and no page is opened.
                App.MasterLabel = glLabel;
                // The pattern match drops a missing or differently typed item and gives typed
                // access to its GL, product and facility ids.
                if (((Button)sender).CommandParameter is Models.InvoiceDetail invoiceDetail)
                {
                    var glCtlr = new GlController();
                    var request = new Procure.Requests.GLRequest
                    {
                        GlGroupId = invoiceDetail.GlGroupId,
                        GlId = invoiceDetail.GlId,
                        OgId = invoiceDetail.OgId,
                        ProductId = invoiceDetail.ProductId,
                        FacilityID = invoiceDetail.FacilityID,
                        AccessToken = Cache.Instance.AccessToken
                    };

                    // Navigation is queued on the main thread and pushed onto the detail page of
                    // App.MDPage; PushAsync is not awaited, so the handler returns before the page
                    // appears.
                    Device.BeginInvokeOnMainThread(() => { 
                            App.MDPage.Detail.Navigation.PushAsync(new GLSelectView(null, invoiceDetail));
                    });
                }

            };

            quantityLabel.SetBinding(Label.TextProperty, "Quantity");
            itemLabel.SetBinding(Label.TextProperty, "ItemName");
            itemNoLabel.SetBinding(Label.TextProperty, "ItemNo");
            priceLabel.SetBinding(Label.TextProperty, "Price");
            glLabel.SetBinding(Label.TextProperty, "Gl");
            costLabel.SetBinding(Label.TextProperty, "Cost");
            taxLabel.SetBinding(Label.TextProperty, "Tax");
            // Hidden for view-only sessions; Cache.Instance.IsViewOnly is read once when the cell
            // is built, so a later change does not update existing cells.
            var caretButtons = new CaretButton(changeButton)
            {
                IsVisible = !Cache.Instance.IsViewOnly
            };
            var glStack = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    GetViewWithLabel<Label>("GL Code", glLabel, LayoutOptions.StartAndExpand),
                    caretButtons
                }
            };
            var splitStack = new StackLayout
            {
                Padding = new Thickness(0, 20, 0, 20),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label {Text = " Split GL", TextColor = UIStyles.Blue,HorizontalOptions= LayoutOptions.StartAndExpand,VerticalOptions = LayoutOptions.CenterAndExpand, FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily}
                }
            };

            // The callback gets the bound InvoiceDetail; on null nothing happens, otherwise the
            // status page is requested with the cached SelectedID and the item's Id.
            var statusView = GetStatusHistoryButton<Models.InvoiceDetail>((obj) =>
            {
                if (obj != null)
                {
                    GotoStatusPage(Requests.StausHistoryRequestType.InvoiceDetail, Cache.Instance.SelectedID, obj.Id);
                }
            });

            // The GL row and the Split GL note follow ShowGL and IsSplitGL on the bound item
            // independently, so either, both or neither can show.
            glStack.SetBinding(VisualElement.IsVisibleProperty, "ShowGL");
            splitStack.SetBinding(VisualElement.IsVisibleProperty, "IsSplitGL");
            // Rows run top to bottom: item name, item number, a rule, price and quantity, total
            // and taxes, a rule, the GL row, the split note, a rule, then the status button; each
            // paired row pushes its second value to the end.
            return new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                Children =
                {
                    itemLabel,
                    GetViewWithLabel<Label>("Item", itemNoLabel, LayoutOptions.StartAndExpand),
                    new LineView(LineType.Horizontal),
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            GetViewWithLabel<Label>("Price/Unit", priceLabel,LayoutOptions.StartAndExpand),
                            GetViewWithLabel<Label>("Qty", quantityLabel,LayoutOptions.EndAndExpand)
                        }
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            GetViewWithLabel<Label>("Total", costLabel,LayoutOptions.StartAndExpand),
                            GetViewWithLabel<Label>("Taxes", taxLabel,LayoutOptions.EndAndExpand)
                        }
                    },
                    new LineView(LineType.Horizontal),
                    glStack,
                    splitStack,
                    new LineView(LineType.Horizontal),
                    statusView

                }
            };
        }

    }
}
