/*
 * Builds a list cell for one cart: a bordered frame of fixed height holding two horizontal rows,
 * user name with vendor name above facility name with formatted total, split by a horizontal line.
 * Each label takes its text from the cell's binding context, and the frame takes its background
 * colour from the same item.
 */
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
	public class CartCell : ProcureCell
	{
		public CartCell()
		{
			var cellFrame = new Frame
			{
				Content = CreateCartLayout(),
				HeightRequest = 70,
				BorderColor = UIStyles.Borders,
				HasShadow = false,
				Padding = 5
			};

			// Background comes from the item's BackgroundColor property, so each row can be
			// coloured per item without rebuilding the cell.
			cellFrame.SetBinding(Frame.BackgroundColorProperty, "BackgroundColor");

			// Padding of 5 on the left, top and right but none below, so stacked cells are
			// separated by a single 5-unit gap rather than 10.
			var rootLayout = new StackLayout
			{
				Children = {cellFrame},
                Padding = new Thickness(5,5,5,0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

			View = rootLayout;
		}

		static StackLayout CreateCartLayout()
		{
			// Each row pairs a StartAndExpand label with an EndAndExpand one, pushing the first to
			// the left edge and the second to the right; the headline values use the CellHeading
			// style and the secondary ones SmallText.
			var user = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand};
			user.FontSize = UIStyles.CellHeading.FontSize;
			user.FontAttributes = UIStyles.CellHeading.FontAttributes;
			user.FontFamily = UIStyles.CellHeading.FontFamily;
			user.SetBinding(Label.TextProperty, "UserName");
			var vendor = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.EndAndExpand};
			vendor.FontSize = UIStyles.SmallText.FontSize;
			vendor.FontAttributes = UIStyles.SmallText.FontAttributes;
			vendor.FontFamily = UIStyles.SmallText.FontFamily;
			vendor.SetBinding(Label.TextProperty, "Vendor.Name");
			var facility = new Label {TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand};
			facility.FontSize = UIStyles.SmallText.FontSize;
			facility.FontAttributes = UIStyles.SmallText.FontAttributes;
			facility.FontFamily = UIStyles.SmallText.FontFamily;
			facility.SetBinding(Label.TextProperty, "Facility.Name");
			var total = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.EndAndExpand};
			total.FontSize = UIStyles.CellHeading.FontSize;
			total.FontAttributes = UIStyles.CellHeading.FontAttributes;
			total.FontFamily = UIStyles.CellHeading.FontFamily;
			total.SetBinding(Label.TextProperty, "FormattedTotal");

			// The right padding keeps the right-aligned vendor and total text off the frame
			// border.
			var stackA = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { user, vendor },
                Padding = new Thickness(0, 0, FORMS_UTILS.FIVE, 0)
			};

			var stackB = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { facility, total },
                Padding = new Thickness(0, 0, FORMS_UTILS.FIVE, 0)
			};

			var stackC = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
                Spacing = FORMS_UTILS.TWO,
                Padding = 0,
				Children =  {
					stackA,
					new LineView(LineType.Horizontal),
					stackB
				}
			};
			return stackC;
		}
	}
}
