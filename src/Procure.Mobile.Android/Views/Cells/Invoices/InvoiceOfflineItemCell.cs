/*
 * Draws one invoice line in a list as a bordered card whose labels bind to the row's item. The
 * constructor wraps the static GetProductDetail layout in a 110-unit frame whose background is
 * bound to BackgroundColor. GetProductDetail creates the labels, binds each to a property, and
 * stacks them into rows. The rows hold the item name, then item and price per unit, then GL code
 * or split marker beside the quantity, then the total, with dividers between them. The ShowGL and
 * IsSplitGL bindings decide which of the GL pieces appear.
 */
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
    public class InvoiceOfflineItemCell : ProcureCell
    {
        public InvoiceOfflineItemCell() 
                : base()
        {
            // The frame has a fixed height of 110 with 5 units of inner padding, so every line
            // shows as the same size card. Its border uses the shared border color.
            var frame = new Frame
            {
                Content = GetProductDetail(),
                BorderColor = UIStyles.Borders,
                HeightRequest = 110,
                HasShadow = false,
                Padding = 5
            };

            // Each item supplies its own card color through its BackgroundColor property.
            frame.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

            // Padding puts 5 units on the top and sides but none on the bottom. Stacked rows are
            // therefore spaced 5 apart instead of 10.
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
        /// The method is static and holds no state. Its bindings resolve against the binding
        /// context the cell passes down to the frame's content.
        /// </summary>
        private static StackLayout GetProductDetail()
        {
            // Tail truncation keeps a long item name to one line ending in an ellipsis, so it
            // cannot push the rows below out of the fixed-height card.
            var lblItemName = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallBoldText.FontSize,
                FontAttributes = UIStyles.SmallBoldText.FontAttributes,
                FontFamily = UIStyles.SmallBoldText.FontFamily,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            var lblItem = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };

            var lblPriceNormal = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };

            var lblQty = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };

            var lblGlCode = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };

            var lblTotal = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };

            // Each label binds to its own property. TotalFormatted is shown as given, with no
            // formatting done in this cell.
            lblQty.SetBinding(Label.TextProperty, "Qty");
            lblItemName.SetBinding(Label.TextProperty, "ItemName");
            lblItem.SetBinding(Label.TextProperty, "ItemCode");
            lblPriceNormal.SetBinding(Label.TextProperty, "PricePerUnit");
            lblGlCode.SetBinding(Label.TextProperty, "Gl");
            lblTotal.SetBinding(Label.TextProperty, "TotalFormatted");

            // This holds only the labelled GL code. The separate stack lets the whole block be
            // hidden through ShowGL.
            var glStack = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 5),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    ProcureCell.GetViewWithLabel<Label>("GL Code", lblGlCode, LayoutOptions.StartAndExpand),
                }
            };

            // The 20-unit top and bottom padding makes this block taller than the 5-unit GL block
            // it shares a row with.
            StackLayout splitStack = new StackLayout
            {
                Padding = new Thickness(0, 20, 0, 20),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        // The leading space is part of the displayed text.
                        Text = " Split GL",
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = UIStyles.Blue,
                        FontSize = UIStyles.SmallText.FontSize,
                        FontAttributes = UIStyles.SmallText.FontAttributes,
                        FontFamily = UIStyles.SmallText.FontFamily
                    }
                }
            };

            // The two flags are bound independently. If both are true, both the GL code and the
            // split marker show. If both are false, only Qty remains in that row.
            glStack.SetBinding(VisualElement.IsVisibleProperty, "ShowGL");
            splitStack.SetBinding(VisualElement.IsVisibleProperty, "IsSplitGL");

            // From top to bottom the card holds the name, a divider, item with price per unit, a
            // divider, the GL or split block with quantity, a divider, and the total at the right.
            StackLayout content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
                Children =
                {
                    lblItemName,
                    new LineView(LineType.Horizontal),
                    new StackLayout {
                        Padding = new Thickness(0, 5, 0, 5),
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            ProcureCell.GetViewWithLabel<Label>("Item", lblItem, LayoutOptions.StartAndExpand),
                            ProcureCell.GetViewWithLabel<Label>("Price/Unit", lblPriceNormal, LayoutOptions.EndAndExpand)
                        }
                    },
                    new LineView(LineType.Horizontal),
                    new StackLayout
                    {
                        Padding = new Thickness(0,5,0,5),
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            glStack,
                            splitStack,
                            ProcureCell.GetViewWithLabel<Label>("Qty", lblQty, LayoutOptions.EndAndExpand)
                        }
                    },
                    new LineView(LineType.Horizontal),
                    ProcureCell.GetViewWithLabel<Label>("Total", lblTotal, LayoutOptions.EndAndExpand)
                }
            };

            return content;
        }
    }
}
