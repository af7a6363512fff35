/*
 * Two list cells for recurring carts: a compact summary row and a product-detail row with quantity
 * and GL controls. Each constructor wraps a bordered Frame, whose background follows the row's
 * BackgroundColor property, in a padded StackLayout set as the cell's View. The static builder
 * methods create every label and bind it by property-name string to the row's binding context, so
 * renamed model properties fail silently at runtime. The detail cell also reads
 * Cache.Instance.IsViewOnly and writes App.MasterLabel before opening the GL selection page.
 */
using Procure.Models;
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
    /// <summary>
    /// Summary cell for one recurring cart, shown as two text rows separated by a horizontal line.
    /// </summary>
    public class RecurringCartCell : ProcureCell
    {
        public RecurringCartCell()
        {
            // The fixed HeightRequest of 70 is sized for the two single-line rows built by
            // CreateRecurringCartLayout; longer text is not given more room.
            var cellFrame = new Frame
            {
                Content = CreateRecurringCartLayout(),
                HeightRequest = 70,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5
            };

            cellFrame.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
            // Padding has no bottom inset, so stacked cells are separated by the next cell's top
            // padding of 5 rather than a double gap.
            var cStack = new StackLayout { Padding = new Thickness(5, 5, 5, 0), Spacing = 0, VerticalOptions = LayoutOptions.CenterAndExpand };

            cStack.Children.Add(cellFrame);

            View = cStack;
        }

        /// <summary>
        /// Builds the row content: SelectedBy on the left with Name on the right, then
        /// Facility.Name on the left with FormattedTotal on the right. The headline pair uses
        /// CellHeading fonts and the other two values use SmallText.
        /// </summary>
        static StackLayout CreateRecurringCartLayout()
        {
            var lblheader = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
            lblheader.FontSize = UIStyles.CellHeading.FontSize;
            lblheader.FontAttributes = UIStyles.CellHeading.FontAttributes;
            lblheader.FontFamily = UIStyles.CellHeading.FontFamily;
            // Bindings resolve against the cell's BindingContext, so these paths must match the
            // item's property names exactly.
            lblheader.SetBinding(Label.TextProperty, "SelectedBy");

            var lblSubHeader = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.EndAndExpand };
            lblSubHeader.FontSize = UIStyles.SmallText.FontSize;
            lblSubHeader.FontAttributes = UIStyles.SmallText.FontAttributes;
            lblSubHeader.FontFamily = UIStyles.SmallText.FontFamily;
            lblSubHeader.SetBinding(Label.TextProperty, "Name");

            var lblFacility = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
            lblFacility.FontSize = UIStyles.SmallText.FontSize;
            lblFacility.FontAttributes = UIStyles.SmallText.FontAttributes;
            lblFacility.FontFamily = UIStyles.SmallText.FontFamily;
            // A dotted path; if Facility is null the label shows nothing rather than throwing.
            lblFacility.SetBinding(Label.TextProperty, "Facility.Name");

            var lblTotal = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.EndAndExpand };
            lblTotal.FontSize = UIStyles.CellHeading.FontSize;
            lblTotal.FontAttributes = UIStyles.CellHeading.FontAttributes;
            lblTotal.FontFamily = UIStyles.CellHeading.FontFamily;
            lblTotal.SetBinding(Label.TextProperty, "FormattedTotal");

            // Within each horizontal row, StartAndExpand on the left label and EndAndExpand on the
            // right label push the two values to opposite edges; the right padding of 5 keeps the
            // right-hand text off the frame border.
            var lblAndName = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 0, 5, 0) };
            lblAndName.Children.Add(lblheader);
            lblAndName.Children.Add(lblSubHeader);

            var facilityTotal = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 0, 5, 0) };
            facilityTotal.Children.Add(lblFacility);
            facilityTotal.Children.Add(lblTotal);

            var cStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 2, Padding = new Thickness(0) };
            cStack.Children.Add(lblAndName);
            cStack.Children.Add(new LineView(LineType.Horizontal));
            cStack.Children.Add(facilityTotal);


            return cStack;
        }
    }

    /// <summary>
    /// Detail cell for one product line of a recurring cart, with a quantity stepper and a GL code
    /// that can be changed.
    /// </summary>
    public class RecurringCartDetailCell : ProcureCell
    {
        public RecurringCartDetailCell()
        {
            // HeightRequest of 200 is fixed, so the rows added in GetProductDetail must fit within
            // it.
            var cellFrame = new Frame
            {
                Content = GetProductDetail(),
                BorderColor = UIStyles.Borders,
                HeightRequest = 200,
                HasShadow = false,
                Padding = 5
            };

            cellFrame.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var cStack = new StackLayout { Padding = new Thickness(5, 5, 5, 0), Spacing = 0, VerticalOptions = LayoutOptions.CenterAndExpand };

            cStack.Children.Add(cellFrame);

            View = cStack;
        }

        /// <summary>
        /// Creates all labels first, wires the stepper and Change GL button, binds everything, then
        /// assembles rows top to bottom: vendor, product name, item code, price, total, a line,
        /// quantity, a line, GL code and split-GL note.
        /// </summary>
        static StackLayout GetProductDetail()
        {
            var lblVendorName = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
            lblVendorName.FontSize = UIStyles.SmallBoldText.FontSize;
            lblVendorName.FontAttributes = UIStyles.SmallBoldText.FontAttributes;
            lblVendorName.FontFamily = UIStyles.SmallBoldText.FontFamily;
            // Only the vendor name wraps; the other labels keep the default line break mode.
            lblVendorName.LineBreakMode = LineBreakMode.WordWrap;

            var lblName = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
            lblName.FontSize = UIStyles.SmallBoldText.FontSize;
            lblName.FontAttributes = UIStyles.SmallBoldText.FontAttributes;
            lblName.FontFamily = UIStyles.SmallBoldText.FontFamily;

            var lblCode = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
            lblCode.FontSize = UIStyles.SmallText.FontSize;
            lblCode.FontAttributes = UIStyles.SmallText.FontAttributes;
            lblCode.FontFamily = UIStyles.SmallText.FontFamily;

            var qtyLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
            qtyLabel.FontSize = UIStyles.SmallText.FontSize;
            qtyLabel.FontAttributes = UIStyles.SmallText.FontAttributes;
            qtyLabel.FontFamily = UIStyles.SmallText.FontFamily;

            var glLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
            glLabel.FontSize = UIStyles.SmallText.FontSize;
            glLabel.FontAttributes = UIStyles.SmallText.FontAttributes;
            glLabel.FontFamily = UIStyles.SmallText.FontFamily;

            var lblPricePerUnit = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
            lblPricePerUnit.FontSize = UIStyles.SmallText.FontSize;
            lblPricePerUnit.FontAttributes = UIStyles.SmallText.FontAttributes;
            lblPricePerUnit.FontFamily = UIStyles.SmallText.FontFamily;

            var lblTotal = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
            lblTotal.FontSize = UIStyles.SmallText.FontSize;
            lblTotal.FontAttributes = UIStyles.SmallText.FontAttributes;
            lblTotal.FontFamily = UIStyles.SmallText.FontFamily;

            // The range is 0 to 999 with a starting step of 1, which the IncQuantity binding below
            // replaces. IsViewOnly is read once here, so a later change in the cache does not show
            // or hide existing cells.
            var stepper = new Stepper { Maximum = 999, Minimum = 0, Increment = 1, VerticalOptions = LayoutOptions.StartAndExpand, IsVisible = !Cache.Instance.IsViewOnly };
            // Copies the new value to the quantity label immediately. For example, stepping from 3
            // with IncQuantity of 2 shows "5".
            stepper.ValueChanged += (sender, e) => qtyLabel.Text = e.NewValue.ToString();
            var changeGL = new Button
            {
                Text = "Change GL",
                TextColor = UIStyles.Blue,
                HeightRequest = Util.OnPlatform(55d, 60d, 30d),
                BackgroundColor = Color.Transparent,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };
            // Binding "." sets the parameter to the whole binding context, which is how the click
            // handler below gets the row's item.
            changeGL.SetBinding(Button.CommandParameterProperty, new Binding("."));
            changeGL.Clicked += (sender, e) =>
            {
                // Stored before the type check, so App.MasterLabel points at this cell's GL label
                // even when the handler returns without navigating.
                App.MasterLabel = glLabel;
                var vmData = ((Button)sender).CommandParameter as RecurringCartDetailsLiteViewModel;
                // Any other context type, or a null one, ends the click with no page opened.
                if (vmData == null)
                {
                    return;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Opens GLSelectView on the detail page's navigation stack, passing the row's
                    // view model with null and false as the other arguments.
                    App.MDPage.Detail.Navigation.PushAsync(new GLSelectView(null, vmData, false));
                });
            };

            lblVendorName.SetBinding(Label.TextProperty, "VendorName");
            qtyLabel.SetBinding(Label.TextProperty, "CartQuantity");
            lblName.SetBinding(Label.TextProperty, "ProductName");
            lblCode.SetBinding(Label.TextProperty, "ProductCode");
            lblPricePerUnit.SetBinding(Label.TextProperty, "PricePerUnit");
            // Stepper value and quantity label share the CartQuantity path; the ValueChanged
            // handler above updates the label without waiting for the binding.
            stepper.SetBinding(Stepper.ValueProperty, "CartQuantity");
            stepper.SetBinding(Stepper.IncrementProperty, "IncQuantity");
            glLabel.SetBinding(Label.TextProperty, "Gl");
            lblTotal.SetBinding(Label.TextProperty, "FormattedCost");

            var glStack = new StackLayout()
            {
                Padding = new Thickness(0, 5, 0, 5),
                Orientation = StackOrientation.Horizontal,
            };

            // The GL row holds the captioned GL label and, added below, the caret-wrapped Change
            // GL button.
            glStack.Children.Add(GetViewWithLabel("GL Code", glLabel, LayoutOptions.StartAndExpand));

            var changeGlStack = new StackLayout()
            {
                Padding = new Thickness(0, 20, 0, 20),
                Orientation = StackOrientation.Horizontal,
            };

            // Holds only this caption; its visibility comes from the IsSplitGL binding set below.
            changeGlStack.Children.Add(new Label()
            {
                Text = " Split GL",
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            });
            // Hidden in view-only mode, matching the stepper, so the GL code is still shown but
            // cannot be changed.
            var changeGLButton = new CaretButton(changeGL) { IsVisible = !Cache.Instance.IsViewOnly };

            glStack.Children.Add(changeGLButton);
            // ShowGL and IsSplitGL are bound separately, so the GL row and the Split GL note can
            // be visible at the same time or neither can be.
            glStack.SetBinding(VisualElement.IsVisibleProperty, "ShowGL");
            changeGlStack.SetBinding(VisualElement.IsVisibleProperty, "IsSplitGL");

            var sndLine = new StackLayout()
            {
                Padding = new Thickness(0, 5, 0, 5),
                Orientation = StackOrientation.Horizontal,
            };

            sndLine.Children.Add(GetViewWithLabel("Qty", qtyLabel, LayoutOptions.StartAndExpand));
            sndLine.Children.Add(stepper);

            // Spacing is 0, so vertical separation comes from the padding on sndLine, glStack and
            // changeGlStack and from the two horizontal lines.
            var cStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, Padding = new Thickness(0) };

            cStack.Children.Add(lblVendorName);
            cStack.Children.Add(GetViewWithLabel("Vendor", lblVendorName, LayoutOptions.StartAndExpand));
            cStack.Children.Add(lblName);
            cStack.Children.Add(GetViewWithLabel("Item", lblCode, LayoutOptions.StartAndExpand));
            cStack.Children.Add(GetViewWithLabel("Price/Unit", lblPricePerUnit, LayoutOptions.StartAndExpand));
            cStack.Children.Add(GetViewWithLabel("Total", lblTotal, LayoutOptions.StartAndExpand));
            cStack.Children.Add(new LineView(LineType.Horizontal));
            cStack.Children.Add(sndLine);
            cStack.Children.Add(new LineView(LineType.Horizontal));
            cStack.Children.Add(glStack);
            cStack.Children.Add(changeGlStack);

            return cStack;
        }
    }
}
