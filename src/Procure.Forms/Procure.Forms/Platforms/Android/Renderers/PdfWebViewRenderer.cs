/*
 * Shows a PDF from the app's packaged assets inside a WebView by loading a bundled pdf.js viewer
 * page and passing the file location as its file query parameter.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Procure.PdfWebView), typeof(Procure.Droid.PdfWebViewRenderer))]

namespace Procure.Droid {
    public class PdfWebViewRenderer : WebViewRenderer {
        public PdfWebViewRenderer(Context context) : base(context) {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e) {
            base.OnElementChanged(e);
            if (e.NewElement != null) {
                var view = (Element as PdfWebView);

                Control.Settings.AllowUniversalAccessFromFileURLs = true;
                Control.LoadUrl($"file:///android_asset/pdfjs/web/viewer.html?file={"file:///android_asset/Content/" + System.Net.WebUtility.UrlEncode(view.Uri)}");
            }
        }
    }
}
