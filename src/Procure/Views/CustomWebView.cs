/*
 * WebView subtype adding no members; PieChartView hosts its chart HTML in it.
 */
using Xamarin.Forms;

namespace Procure
{
    public class CustomWebView : WebView
    {
		public CustomWebView()
		{
		}
    }
}
