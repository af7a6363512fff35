/*
 * Builds a fixed 60-unit menu row that shows one white label in the subheading font on the menu
 * background color, taking its text from the item the cell is bound to.
 */
using Xamarin.Forms;

namespace Procure
{
    public class MenuCell : ViewCell
    {
        public MenuCell()
        {
            Height = 60;

            var lbl = new Label() { FontSize = UIStyles.SubHeading.FontSize, FontAttributes = UIStyles.SubHeading.FontAttributes, FontFamily = UIStyles.SubHeading.FontFamily, TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
            // The path "." binds to the binding context itself, so each list item supplies the
            // text directly.
            lbl.SetBinding(Label.TextProperty, ".");

            var stack = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 60,
                BackgroundColor = UIStyles.MenuCellBG,
                Padding = new Thickness(30, 5, 15, 5),
                Orientation = StackOrientation.Horizontal,
                Children = { lbl },

            };

            View = stack;
        }
    }
}
