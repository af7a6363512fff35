/*
 * Builds a list row that shows the bound Code value in heading style above the bound Name value in
 * small text. Both labels take their text from the row's binding context, so any item exposing
 * Code and Name can fill it.
 */
using Android.Graphics.Drawables;

using Xamarin.Forms;

namespace Procure {
	public class MasterDbCell : ViewCell {

		public MasterDbCell() {

			var lName = new Label {
				FontSize = UIStyles.CellHeading.FontSize,
				FontAttributes = UIStyles.CellHeading.FontAttributes,
				FontFamily = UIStyles.CellHeading.FontFamily,
				TextColor = UIStyles.Blue,
				VerticalOptions = LayoutOptions.StartAndExpand
			};

			lName.SetBinding(Label.TextProperty, "Code");

			var lDetails = new Label {
				FontSize = UIStyles.SmallText.FontSize,
				FontAttributes = UIStyles.SmallText.FontAttributes,
				FontFamily = UIStyles.SmallText.FontFamily,
				TextColor = UIStyles.Blue,
				VerticalOptions = LayoutOptions.EndAndExpand
			};

			lDetails.SetBinding(Label.TextProperty, "Name");

			// With zero spacing and a 20-unit left indent, the two labels form one block. The
			// StartAndExpand and EndAndExpand options push the code to the top and the name to the
			// bottom.
			var vContent = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent,
				Spacing = 0,
				Padding = new Thickness(20, 5, 5, 5),
				Orientation = StackOrientation.Vertical,
				Children = {
					lName,
					lDetails
				}
			};

			View = vContent;
		}
	}
}
