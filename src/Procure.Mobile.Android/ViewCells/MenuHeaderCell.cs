/*
 * Builds a 60-unit menu header row with white text on the menu header background. Its text is
 * bound to the Key property of the row's binding context.
 */
using Xamarin.Forms;

using Android.Graphics.Drawables;

namespace Procure {
	public class MenuHeaderCell : ViewCell {

		public MenuHeaderCell() {

			// This matches the stack's HeightRequest of 60, so the row and its content agree on
			// height.
			Height = 60;

			var lHeader = new Label {
								FontSize = UIStyles.MenuHeading.FontSize,
								FontAttributes = UIStyles.MenuHeading.FontAttributes,
								FontFamily = UIStyles.MenuHeading.FontFamily,
								TextColor = Color.White,
								VerticalOptions = LayoutOptions.Center
							};

			lHeader.SetBinding(Label.TextProperty, "Key");

			var vContent = new StackLayout {

				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 60,
				BackgroundColor = UIStyles.MenuHeaderBG,
				Padding = new Thickness(15, 5, 15, 5),
				Orientation = StackOrientation.Horizontal,
				Children = {
					lHeader
				}
			};

			View = vContent;
		}
	}
}
