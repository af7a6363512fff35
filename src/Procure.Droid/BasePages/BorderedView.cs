/*
 * Draws a thin rounded border around a view by placing a box behind it in an absolute layout. The
 * box is the view's requested size plus the margin on each side, and the view is offset by those
 * margins so the border shows evenly around it.
 */
using Procure;
using Xamarin.Forms;

namespace Procure
{
    public class BorderedView<T> : StackLayout where T : View
    {
        public BorderedView(T view, int left = 2, int top = 2, Color borderColor = default(Color))
        {
            if (borderColor == default(Color)) { borderColor = UIStyles.Borders; }
            // The box takes the view's background color and its requested size plus both margins.
            // For example, a 100x40 view with the default margins of 2 gets a 104x44 box, with the
            // view placed at (2,2).
            RoundedBoxView boxView = new RoundedBoxView
            {
                Color = view.BackgroundColor,
                HeightRequest = view.HeightRequest + top + top,
                WidthRequest = view.WidthRequest + left + left,
                HasShadow = false,
                Stroke = borderColor,
                StrokeThickness = 1.2,
                EdgeColor = UIStyles.Blue,
                HasSaperator = false,
                CornerRadius = 2,
                EdgeThickness = 1,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            Padding = 0;
            Spacing = 0;
            AbsoluteLayout absoluteLayout = new AbsoluteLayout
            {
                BackgroundColor = view.BackgroundColor,
                Padding = 0,
            };
            AbsoluteLayout.SetLayoutBounds(boxView, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutBounds(view, new Rectangle(left, top, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            absoluteLayout.Children.Add(boxView);
            absoluteLayout.Children.Add(view);

            Children.Add(absoluteLayout);
        }
    }
}
