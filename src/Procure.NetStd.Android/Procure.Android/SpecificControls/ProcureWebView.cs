/*
 * Shows the given HTML string in a page-filling WebView whose height request defaults to 500
 * unless the caller supplies another value.
 */
using Xamarin.Forms;

namespace Procure
{
	public class ProcureWebView : ProcureContentPage
	{
		public ProcureWebView(string htmlText, double height = 500)
		{
			var browser = new WebView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = height,
				Source = new HtmlWebViewSource
				{
					Html = htmlText
				}
			};
			var stackLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = { browser }
			};


			Content = stackLayout;
		}
	}
}
