/*
 * Draws a one-unit blue rule, horizontal by default or vertical when asked. A length of 0 means
 * the full screen width or height. For example, new LineView() gives a screen-wide divider.
 */
using Xamarin.Forms;

namespace Procure.Views
{
    public class LineView : BoxView
    {
        public LineView(LineType type = LineType.Horizontal,int length = 0,bool rightAligned = false)
        {
            Color = UIStyles.Blue;
            HorizontalOptions = rightAligned ? LayoutOptions.End : LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Start;
            if (type == LineType.Horizontal)
            {
                HeightRequest = 1;
                if (length == 0) length = StaticInfo.ScreenWidth;
                WidthRequest = length;
            }
            else
            {
                WidthRequest = 1;
				if (length == 0) length = StaticInfo.ScreenHeight;
                HeightRequest = length;
            }
        }
	}
}
