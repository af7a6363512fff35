/*
 * Restyles every Xamarin.Forms Picker on Android. After the base renderer creates the native
 * control, it sets blue text, the default font size, a transparent background and a 10-pixel left
 * padding.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Picker), typeof(Procure.Droid.ColoredPickerRenderer))]

namespace Procure.Droid
{
    public class ColoredPickerRenderer : PickerRenderer
    {
        public ColoredPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);
            // Styling is skipped when no native control exists.
            if (Control != null)
            {
                Control.SetTextColor(UIStyles.Blue.ToAndroid());
                Control.TextSize = (float)UIStyles.DefaultText.FontSize;
                Control.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
                Control.SetPadding(10, 0, 0, 0);
            }
        }
    }
}
