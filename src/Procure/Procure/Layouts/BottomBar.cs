/*
 * Builds a framed bottom bar of three tappable tiles: news feed, order charts and invoice charts.
 * Each tile is an image over a label, and a tap calls the Action passed to the constructor for
 * that tile. Tiles are added left to right in that order.
 */
using System;
using Xamarin.Forms;

namespace Procure
{
	public class BottomBar : Frame
	{
		public BottomBar(Action onNewsClick, Action onOrderPieClick, Action onInvoicePieClick)
		{
			StackLayout bottomBarimageStack = new StackLayout { Orientation = StackOrientation.Horizontal, WidthRequest = StaticInfo.ScreenWidth, BackgroundColor = Color.White };
			bottomBarimageStack.Children.Add(GetImageStack("News feed", "news.png", onNewsClick));
			bottomBarimageStack.Children.Add(GetImageStack("Order charts ", "chart.png", onOrderPieClick));
			bottomBarimageStack.Children.Add(GetImageStack("Invoice charts", "chart.png", onInvoicePieClick));

			this.Content = bottomBarimageStack;
			this.BorderColor = UIStyles.Borders;
			this.HasShadow = false;
			this.Padding = 0;
		}

		/// <summary>
		/// Stacks the image above the caption in a 100-unit-wide column and attaches the tap
		/// recognizer to the whole column, so tapping either the image or the label fires onClick.
		/// </summary>
		StackLayout GetImageStack(string text, string image, Action onClick)
		{
			Image categoryImage = new Image
			{
				Source = ImageSource.FromFile(image),
				BackgroundColor = Color.Blue,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Aspect = Aspect.AspectFit
			};

			var imageLabel = new Label
			{
				TextColor = UIStyles.Blue,
				Text = text,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontSize = UIStyles.SmallText.FontSize,
				FontFamily = UIStyles.SmallText.FontFamily,
				FontAttributes = UIStyles.SmallText.FontAttributes,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};

			StackLayout imageStackLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, Padding = 0, WidthRequest = 100, Children = { categoryImage, imageLabel } };

			TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
			// onClick is invoked directly, so a null Action throws on tap.
			tapGestureRecognizer.Tapped += (object sender, EventArgs e) => { onClick(); };
			imageStackLayout.GestureRecognizers.Add(tapGestureRecognizer);

			return imageStackLayout;
		}
	}
}
