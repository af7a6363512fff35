/*
 * Styles ExtendedDatePicker controls on Android the same way pickers are styled: blue text, the
 * default font size, a transparent background and 10 pixels of left padding. These are applied
 * after the base renderer creates the native control.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Procure.ExtendedDatePicker), typeof(Procure.Droid.ExtendedDatePickerRenderer))]

namespace Procure.Droid
{
    public class ExtendedDatePickerRenderer : DatePickerRenderer
    {
        public ExtendedDatePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.DatePicker> e)
        {
            base.OnElementChanged(e);
            if (Control != null) {
                Control.SetTextColor(UIStyles.Blue.ToAndroid());
                Control.TextSize = (float)UIStyles.DefaultText.FontSize;
                Control.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
                Control.SetPadding(10, 0, 0, 0);
            }
        }
    }
}
