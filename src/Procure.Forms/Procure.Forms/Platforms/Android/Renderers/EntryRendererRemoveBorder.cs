/*
 * Applies to every Entry on Android. Once the base renderer has built the native text box, its
 * text size is set to the app's default font size and its background is replaced with solid white,
 * which drops the default underline drawable.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(Procure.Droid.BorderLessEntryRenderer))]

namespace Procure.Droid
{
    public class BorderLessEntryRenderer : EntryRenderer
    {
        public BorderLessEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                Control.TextSize = (float)UIStyles.DefaultText.FontSize;
                Control.SetBackgroundColor(Xamarin.Forms.Color.White.ToAndroid());
            }
        }
    }
}
