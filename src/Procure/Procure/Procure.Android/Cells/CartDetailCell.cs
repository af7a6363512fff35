/*
 * Builds the detail cell for one cart line: product name, item code, unit price and line total,
 * then a quantity row with a stepper, a GL code row with a change button, a split-GL notice, and a
 * pie chart beside a GL Sum button. Text, row visibility, chart data, palette and opacity all come
 * from bindings on the line's view model. The stepper and change-GL button are instead shown or
 * hidden once, from the view-only flag in Cache.Instance. Changing the GL pushes a selection page
 * for this line, while both GL-sum actions push a cart-level sum page for the currently selected
 * ID.
 */
using Procure.Models;
using Procure.Views;
using Telerik.XamarinForms.Chart;
using Xamarin.Forms;

namespace Procure
{
    public class CartDetailCell : ProcureCell
    {
		/// <summary>
		/// Fixed frame height of 260 plus a per-platform extra from Util.OnPlatform: where the
		/// extra is 30 the cell is 290, and where it is 0 it stays 260.
		/// </summary>
		double CellHeight
		{
			get
			{
				var height = 260;
				var platformHeight = Util.OnPlatform(0, 30, 0);
				return height + platformHeight;
			}
        }
        public CartDetailCell()
        {
            var cellFrame = new Frame
            {
				Content = GetProductDetail(),
				BorderColor = UIStyles.Borders,
				HeightRequest = CellHeight,
                HasShadow = false,
                Padding = 5
            };

            cellFrame.SetBinding(Frame.BackgroundColorProperty, "BackgroundColor");

            var rootLayout = new StackLayout
            {
                Children = { cellFrame },
                Padding = new Thickness(FORMS_UTILS.FIVE, FORMS_UTILS.FIVE, FORMS_UTILS.FIVE, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

			View = rootLayout;
        }

        static StackLayout GetProductDetail()
        {
			var product = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
			product.FontSize = UIStyles.SmallBoldText.FontSize;
			product.FontAttributes = UIStyles.SmallBoldText.FontAttributes;
			product.FontFamily = UIStyles.SmallBoldText.FontFamily;
			var itemcode = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
			itemcode.FontSize = UIStyles.SmallText.FontSize;
			itemcode.FontAttributes = UIStyles.SmallText.FontAttributes;
			itemcode.FontFamily = UIStyles.SmallText.FontFamily;
			var unitprice = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
			unitprice.FontSize = UIStyles.SmallText.FontSize;
			unitprice.FontAttributes = UIStyles.SmallText.FontAttributes;
			unitprice.FontFamily = UIStyles.SmallText.FontFamily;
			var qtyLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
			qtyLabel.FontSize = UIStyles.SmallText.FontSize;
			qtyLabel.FontAttributes = UIStyles.SmallText.FontAttributes;
			qtyLabel.FontFamily = UIStyles.SmallText.FontFamily;
			var glLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
			glLabel.FontSize = UIStyles.SmallText.FontSize;
			glLabel.FontAttributes = UIStyles.SmallText.FontAttributes;
			glLabel.FontFamily = UIStyles.SmallText.FontFamily;
			var lineTotalLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand };
			lineTotalLabel.FontSize = UIStyles.SmallText.FontSize;
			lineTotalLabel.FontAttributes = UIStyles.SmallText.FontAttributes;
			lineTotalLabel.FontFamily = UIStyles.SmallText.FontFamily;

			// The range is 0 to 999, and the Increment of 1 is only a starting value that the
			// IncQuantity binding below replaces. Visibility reads IsViewOnly once when the cell
			// is built, so changing the flag later leaves existing cells unchanged.
			var stepper = new Stepper { Maximum = 999, Minimum = 0, Increment = 1, IsVisible = !Cache.Instance.IsViewOnly, VerticalOptions = LayoutOptions.StartAndExpand };
			// Writes the stepper's value straight into the label so the shown quantity follows
			// each press; for example, at 3 with IncQuantity 5, one press shows 8. The stepper
			// keeps its value within 0 to 999, so the label stays in that range.
			stepper.ValueChanged += (sender, e) =>
			{
				qtyLabel.Text = e.NewValue.ToString();
			};

            var changeGlButton = new Button
            {
                Text = "Change GL",
                TextColor = UIStyles.Blue,
				HeightRequest = Util.OnPlatform(FORMS_UTILS.HEIGHT55, FORMS_UTILS.HEIGHT60, 30),
				BackgroundColor = Color.Transparent,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily,
            };
            // Binding to "." makes the command parameter the cell's whole binding context, which
            // the click handler reads back to tell which cart line was pressed.
            changeGlButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

            changeGlButton.Clicked += (sender, e) =>
            {
                // This is set before the type check, so App.MasterLabel points at this row's GL
                // label even if no navigation follows; each click replaces it with the label of
                // the row clicked last.
                App.MasterLabel = glLabel;

                // Only a CartDetailsLiteViewModel context opens the GL selection page; with any
                // other context, or none, the click goes no further.
                if (((Button)sender).CommandParameter is CartDetailsLiteViewModel vmData)
                {
                    // The push is posted to the main thread and not awaited, so the handler
                    // returns before the page appears.
                    Device.BeginInvokeOnMainThread(() => App.MDPage.Detail.Navigation.PushAsync(new GLSelectView(null, vmData)));
                }
            };

            qtyLabel.SetBinding(Label.TextProperty, "CartQuantity");
            
			// The label is also bound to CartQuantity, so it shows the stored quantity as well as
			// the changes written by the ValueChanged handler.
			stepper.SetBinding(Stepper.ValueProperty, "CartQuantity");
			stepper.SetBinding(Stepper.IncrementProperty, "IncQuantity");

			product.SetBinding(Label.TextProperty, "ProductName");
			itemcode.SetBinding(Label.TextProperty, "ProductCode");
            unitprice.SetBinding(Label.TextProperty, "PricePerUnit");
            glLabel.SetBinding(Label.TextProperty, "Gl");
			lineTotalLabel.SetBinding(Label.TextProperty, "FormattedCost");

			var glBox = new StackLayout { Padding = new Thickness(0, 5, 0, 5), Orientation = StackOrientation.Horizontal };
            glBox.Children.Add(GetViewWithLabel<Label>("GL Code", glLabel, LayoutOptions.StartAndExpand));

			var splitGlBox = new StackLayout { Padding = new Thickness(0, 20, 0, 20), Orientation = StackOrientation.Horizontal };
			splitGlBox.Children.Add(new Label { Text = " Split GL", TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily });

			// The change-GL button is wrapped in CaretButton and, like the stepper, hidden when
			// the cache is in view-only mode.
			var changeGlButtonWithImage = new CaretButton(changeGlButton) { IsVisible = !Cache.Instance.IsViewOnly };

			glBox.Children.Add(changeGlButtonWithImage);

			// ShowGL and IsSplitGL control the single GL code row and the split-GL notice
			// separately; nothing here stops both from showing at once.
			glBox.SetBinding(VisualElement.IsVisibleProperty, "ShowGL");
			splitGlBox.SetBinding(VisualElement.IsVisibleProperty, "IsSplitGL");

			var qtyBox = new StackLayout { Padding = new Thickness(0, 5, 0, 5), Orientation = StackOrientation.Horizontal };
			qtyBox.Children.Add(GetViewWithLabel<Label>("Qty", qtyLabel, LayoutOptions.StartAndExpand));
			qtyBox.Children.Add(stepper);

			var glSumButton = new Button
			{
				Text = "GL Sum",
				TextColor = UIStyles.Blue,
				HeightRequest = Util.OnPlatform(FORMS_UTILS.HEIGHT55, FORMS_UTILS.HEIGHT60, 30),
				BackgroundColor = Color.Transparent,
				FontSize = UIStyles.SmallText.FontSize,
				FontAttributes = UIStyles.SmallText.FontAttributes,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				FontFamily = UIStyles.SmallText.FontFamily,
			};

			// The chart is a quarter of the screen width wide. Its single series draws one slice
			// per item in the bound Data collection, labelled from each item's Label property and
			// sized from its Value.
			var chart = new RadPieChart()
			{
				BackgroundColor = Color.Transparent,
				HeightRequest = 90,
				HorizontalOptions =LayoutOptions.StartAndExpand,
				WidthRequest = StaticInfo.ScreenWidth / 4,
				Series =
				{
					new PieSeries{ShowLabels = true, RadiusFactor= 0.8, LabelBinding= new PropertyNameDataPointBinding(){ PropertyName="Label" }, ValueBinding= new PropertyNameDataPointBinding(){ PropertyName="Value" } }
				},
			};

			chart.SetBinding(RadChartBase.PaletteProperty, "Palette");
			chart.Series[0].SetBinding(ChartSeries.ItemsSourceProperty, "Data");
			// Binding opacity to BudgetOpacity lets the view model fade the chart without removing
			// it from the layout.
			chart.SetBinding(VisualElement.OpacityProperty, "BudgetOpacity");

			var glSumButtonWithImage = new CaretButton(glSumButton);

			var glSumBox = new StackLayout { Padding = new Thickness(0, 5, 0, 5),Margin = new Thickness(0, 0, 0, 0), Orientation = StackOrientation.Horizontal, Children = { chart ,glSumButtonWithImage } };
			// Both this tap recognizer on the whole box and the button's Clicked handler push the
			// same GLSumPage, so the chart area works as a target as well as the button.
			var tap = new TapGestureRecognizer();
			tap.Tapped += (sender, e) =>
				{
					// The page is built from Cache.Instance.SelectedID rather than this line's
					// data, so every line of the selected cart opens the same cart-level sum.
					Device.BeginInvokeOnMainThread(() => App.MDPage.Detail.Navigation.PushAsync(new GLSumPage(Requests.GLSumType.Cart, Cache.Instance.SelectedID)));
				};
			glSumBox.GestureRecognizers.Add(tap);

			glSumButton.Clicked += (sender, e) =>
				{
					Device.BeginInvokeOnMainThread(() => App.MDPage.Detail.Navigation.PushAsync(new GLSumPage(Requests.GLSumType.Cart, Cache.Instance.SelectedID)));
				};

			// The children appear from top to bottom in this order: line details, quantity row, GL
			// row, split notice and the chart row, with lines between the groups.
			var stackA = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0,
				Children =  {
					product,
					GetViewWithLabel<Label>("Item", itemcode, LayoutOptions.StartAndExpand),
					GetViewWithLabel<Label>("Price/Unit", unitprice, LayoutOptions.StartAndExpand),
					GetViewWithLabel<Label>("Total", lineTotalLabel, LayoutOptions.StartAndExpand),
					new LineView(LineType.Horizontal),
					qtyBox,
					new LineView(LineType.Horizontal),
					glBox,
					splitGlBox,
					new LineView(LineType.Horizontal),
					glSumBox
				}
			};

            return stackA;
        }
    }
}
