/*
 * Sets up CustomWebView on Android so its page fits the screen width and both scrollbars are
 * hidden.
 */
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Procure.CustomWebView), typeof(Procure.Droid.CustomWebViewRenderer))]

namespace Procure.Droid
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        public CustomWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // OldElement is null on first attachment, so these settings are applied once and are
            // not repeated when the renderer is re-targeted.
            if (e.OldElement == null)
            {
                var webView = Control;
                webView.Settings.LoadWithOverviewMode = true;
                webView.HorizontalScrollBarEnabled = false;
                webView.VerticalScrollBarEnabled = false;
                webView.Settings.UseWideViewPort = true;
            }
        }
    }
}
