/*
 * Builds a list cell that shows one order line: item name, item number, price, total, quantity, GL
 * code, split-GL flag, status history and a GL summary pie chart, all bound to the row's
 * OrderDetail. The constructor wraps the layout from GetProductDetail in a bordered frame with a
 * fixed height. GetProductDetail creates and binds every control, then stacks them vertically. The
 * quantity steppers are only added when the cell is built while the current page is Order
 * Approvals, and they are hidden in view-only mode. The GL and GL summary buttons navigate on the
 * main thread, using CaretButton to pair each button with an arrow image.
 */
using Procure.Models;
using Procure.Views;
using Telerik.XamarinForms.Chart;
using Xamarin.Forms;

namespace Procure
{
	public class OrderDetailCell : ProcureCell
	{
		/// <summary>
		/// The height is 320 on the Order Approvals page and 305 elsewhere, plus whatever
		/// Util.OnPlatform returns (0, 30 or 0). For example, Order Approvals with a zero platform
		/// offset gives 320. The page is read each time this property is evaluated.
		/// </summary>
		private double CellHeight => (Cache.Instance.CurrentPageName == PageNames.Order_Approvals ? 320 : 305) + (Util.OnPlatform(0, 30, 0));

		public OrderDetailCell()
		{
			var detailView = new Frame
			{
				Content = GetProductDetail(),
				BorderColor = UIStyles.Borders,
				HeightRequest = CellHeight,
				HasShadow = false,
				Padding = 5
			};
			// The row color comes from BaseModel.BackgroundColor, so rows with odd and even Index
			// values alternate colors.
			detailView.SetBinding(VisualElement.BackgroundColorProperty, nameof(BaseModel.BackgroundColor));

			var stackedView = new StackLayout { Padding = new Thickness(5, 5, 5, 0), Spacing = 0, VerticalOptions = LayoutOptions.CenterAndExpand };
			stackedView.Children.Add(detailView);
			View = stackedView;

		}

		private static StackLayout GetProductDetail()
		{

			var nameLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = UIStyles.SmallBoldText.FontSize, FontAttributes = UIStyles.SmallBoldText.FontAttributes, FontFamily = UIStyles.SmallBoldText.FontFamily, LineBreakMode = LineBreakMode.TailTruncation };
			var upcLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily };
			var priceLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily };
			var qtyLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily };
			var glLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily };
			var totalLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily };

			// Holds the whole-number part of the quantity, from 0 to 999. Its value is bound to
			// Quantity further down.
			var qtyStepper = new Stepper
			{
				Maximum = 999,
				Minimum = 0,
				Increment = 1,
				IsVisible = !Cache.Instance.IsViewOnly,
				VerticalOptions = LayoutOptions.StartAndExpand

			};

			//decimalQty stepper
			var decQty = new Stepper
			{
				Maximum = 99,
				Minimum = 0,
				Increment = 1,
				IsVisible = !Cache.Instance.IsViewOnly,
				VerticalOptions = LayoutOptions.End
			};

			// Updates the label as soon as the stepper moves, without waiting for the Quantity
			// binding to refresh it.
			qtyStepper.ValueChanged += (sender, e) => { qtyLabel.Text = e.NewValue.ToString(); };
			// The ValueChanged handler below reads the OrderDetail from this stepper's
			// BindingContext.
			decQty.SetBinding(BindingContextProperty, new Binding("."));
			// After the decimal part changes, the handler re-reads Quantity from the bound
			// OrderDetail and copies it into the whole-number stepper and its label. If the
			// context is not an OrderDetail, the handler does nothing.
			decQty.ValueChanged += (sender, e) =>
			{
				var orderDetail = (sender as Stepper)?.BindingContext as OrderDetail;
				if (orderDetail == null) return;
				qtyStepper.Value = (double)orderDetail.Quantity;
				qtyLabel.Text = orderDetail.Quantity.ToString();
			};

			//GL button
			var glButton = new Button
			{
				Text = "Change GL",
				TextColor = UIStyles.Blue,
				HeightRequest = Util.OnPlatform(55, 60, 30),
				BackgroundColor = Color.Transparent,
				FontSize = UIStyles.SmallText.FontSize,
				FontAttributes = UIStyles.SmallText.FontAttributes,
				FontFamily = UIStyles.SmallText.FontFamily

			};

			// CommandParameter carries the row's OrderDetail to the Clicked handler, which reads
			// it from there.
			glButton.SetBinding(Button.CommandParameterProperty, new Binding("."));


			glButton.Clicked += (sender, e) =>
			{
				// This row's GL label goes into the shared static App.MasterLabel, so any code
				// that reads that static sees the label of the most recently clicked row. The
				// label is stored even when no page is then pushed.
				App.MasterLabel = glLabel;
				var detail = (((Button)sender).CommandParameter as OrderDetail);
				if (detail != null)
					Device.BeginInvokeOnMainThread(() => App.MDPage.Detail.Navigation.PushAsync(new GLSelectView(null, detail, false)));
			};

			qtyLabel.SetBinding(Label.TextProperty, nameof(OrderDetail.Quantity));
			qtyStepper.SetBinding(Stepper.ValueProperty, nameof(OrderDetail.Quantity));
			decQty.SetBinding(Stepper.ValueProperty, nameof(OrderDetail.DecimalPart));
			// The decimal stepper is only visible for lines whose quantity allows decimals.
			decQty.SetBinding(VisualElement.IsVisibleProperty, nameof(OrderDetail.IsDecimalQuantity));
			nameLabel.SetBinding(Label.TextProperty, nameof(OrderDetail.ItemName));
			upcLabel.SetBinding(Label.TextProperty, nameof(OrderDetail.ItemNo));
			priceLabel.SetBinding(Label.TextProperty, nameof(OrderDetail.Price));
			glLabel.SetBinding(Label.TextProperty, nameof(OrderDetail.Gl));
			totalLabel.SetBinding(Label.TextProperty, nameof(OrderDetail.Cost));

			#region Stack Layout

			var glRow = new StackLayout { Padding = new Thickness(0, 5, 0, 5), Orientation = StackOrientation.Horizontal };
			glRow.Children.Add(GetViewWithLabel<Label>("GL Code", glLabel, LayoutOptions.StartAndExpand));

			var splitGlRow = new StackLayout { Padding = new Thickness(0, 20, 0, 20), Orientation = StackOrientation.Horizontal };
			var splitGLText = new Label { Text = " Split GL", TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily };
			splitGlRow.Children.Add(splitGLText);

			// The caret's visibility is fixed when the cell is built, so a later change to the
			// view-only setting does not affect cells that already exist.
			var caretButton = new CaretButton(glButton) { IsVisible = !Cache.Instance.IsViewOnly };
			glRow.Children.Add(caretButton);
			glRow.SetBinding(VisualElement.IsVisibleProperty, nameof(OrderDetail.ShowGL));
			splitGlRow.SetBinding(VisualElement.IsVisibleProperty, nameof(OrderDetail.IsSplitGL));
			var qtyLayout = new StackLayout { Padding = new Thickness(0, 5, 0, 5), Orientation = StackOrientation.Horizontal };
			qtyLayout.Children.Add(GetViewWithLabel<Label>("Qty", qtyLabel, LayoutOptions.StartAndExpand));

			// This check runs once, at construction, so a cell created on any other page never
			// gets the steppers.
			if (Cache.Instance.CurrentPageName == PageNames.Order_Approvals)
			{
				qtyLayout.Children.Add(qtyStepper);
				qtyLayout.Children.Add(decQty);
			}

			// The status page is opened with the order's SelectedID from the shared cache together
			// with this line's Id. A null detail opens nothing.
			var statusLayout = GetStatusHistoryButton<OrderDetail>((orderDetail) =>
			{
				if (orderDetail != null)
				{
					GotoStatusPage(Requests.StausHistoryRequestType.OrderDetail, Cache.Instance.SelectedID, orderDetail.Id);
				}
			});

			var glSummaryButton = new Button
			{
				Text = "GL Sum",
				TextColor = UIStyles.Blue,
				HeightRequest = Util.OnPlatform(55, 60, 30),
				BackgroundColor = Color.Transparent,
				FontSize = UIStyles.SmallText.FontSize,
				FontAttributes = UIStyles.SmallText.FontAttributes,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				FontFamily = UIStyles.SmallText.FontFamily
			};
			// A single pie series, a quarter of the screen wide, draws the items in the bound
			// "Data" collection using each item's Label and Value properties.
			var pie = new RadPieChart
			{
				BackgroundColor = Color.Transparent,
				HeightRequest = 90,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				WidthRequest = StaticInfo.ScreenWidth / 4,
				Series =
				{
					new PieSeries
					{
						ShowLabels = true,
						RadiusFactor = .8,
						LabelBinding = new PropertyNameDataPointBinding { PropertyName = "Label" },
						ValueBinding = new PropertyNameDataPointBinding { PropertyName = "Value" }
					}
				}
			};
			// Palette and Data are bound by string name instead of nameof, so renaming those
			// properties on the bound object silently breaks the chart.
			pie.SetBinding(RadChartBase.PaletteProperty, "Palette");
			pie.Series[0].SetBinding(ChartSeries.ItemsSourceProperty, "Data");
			pie.SetBinding(VisualElement.OpacityProperty, nameof(OrderDetail.BudgetOpacity));

			var glSumCaretButton = new CaretButton(glSummaryButton);
			var glSummaryLayout = new StackLayout
			{
				Padding = new Thickness(0, 5, 0, 5),
				Margin = new Thickness(0, 0, 0, 0),
				Orientation = StackOrientation.Horizontal
			};
			glSummaryLayout.Children.Add(pie);
			glSummaryLayout.Children.Add(glSumCaretButton);

			// Tapping anywhere on the summary row and clicking the GL Sum button both open the
			// same order-level GL summary for Cache.Instance.SelectedID, not a summary for this
			// line.
			var detailTap = new TapGestureRecognizer();
			detailTap.Tapped += (sender, e) =>
			{
				Device.BeginInvokeOnMainThread(() => App.MDPage.Detail.Navigation.PushAsync(new GLSumPage(Requests.GLSumType.Order, Cache.Instance.SelectedID)));
			};
			glSummaryLayout.GestureRecognizers.Add(detailTap);
			glSummaryButton.Clicked += (sender, e) =>
			{
				Device.BeginInvokeOnMainThread(() => App.MDPage.Detail.Navigation.PushAsync(new GLSumPage(Requests.GLSumType.Order, Cache.Instance.SelectedID)));
			};

			// The order of the rows, top to bottom, is: name, item, price, total, quantity, GL,
			// split GL, status, then GL summary. Horizontal lines separate the groups.
			var priceQtyLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, Padding = 0 };
			priceQtyLayout.Children.Add(nameLabel);
			priceQtyLayout.Children.Add(GetViewWithLabel<Label>("Item", upcLabel, LayoutOptions.StartAndExpand));
			priceQtyLayout.Children.Add(GetViewWithLabel<Label>("Price/Unit", priceLabel, LayoutOptions.StartAndExpand));
			priceQtyLayout.Children.Add(GetViewWithLabel<Label>("Total", totalLabel, LayoutOptions.StartAndExpand));
			priceQtyLayout.Children.Add(new LineView(LineType.Horizontal));
			priceQtyLayout.Children.Add(qtyLayout);
			priceQtyLayout.Children.Add(new LineView(LineType.Horizontal));
			priceQtyLayout.Children.Add(glRow);
			priceQtyLayout.Children.Add(splitGlRow);
			priceQtyLayout.Children.Add(new LineView(LineType.Horizontal));
			priceQtyLayout.Children.Add(statusLayout);
			priceQtyLayout.Children.Add(new LineView(LineType.Horizontal));
			priceQtyLayout.Children.Add(glSummaryLayout);

			#endregion

			return priceQtyLayout;
		}

	}


	/// <summary>
	/// Lays out the given button followed by a caret image, in a horizontal row, so the pair can be
	/// added as one view.
	/// </summary>
	public class CaretButton : StackLayout
	{
		public CaretButton(Button button)
		{
			var caret = new Image { Source = ImageSource.FromFile("caret.png"), Aspect = Aspect.AspectFit };
			Orientation = StackOrientation.Horizontal;

			Children.Add(button);
			Children.Add(caret);
		}

	}
}
