/*
 * Two picker subclasses, one for item lists and one for dates, each add a bindable Font property
 * that defaults to UIStyles.SmallText. Neither class applies the font to the control; each only
 * stores and returns it through the bindable-property system.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Procure
{
    public class ExtendedPicker : Picker
    {
        /// <summary>
        /// Registered under the name "Font". Every instance shares the default until a value is set
        /// on it.
        /// </summary>
        public static readonly BindableProperty FontProperty =
  BindableProperty.Create(
    propertyName: "Font",
    returnType: typeof(Font),
    declaringType: typeof(ExtendedPicker),
    defaultValue: UIStyles.SmallText);

        public Font Font
        {
            get
            {
                return (Font)GetValue(FontProperty);
            }
            set
            {
                SetValue(FontProperty, value);
            }
        }
    }

    public class ExtendedDatePicker : DatePicker
    {
        public static readonly BindableProperty FontProperty =
  BindableProperty.Create(
    propertyName: "Font",
    returnType: typeof(Font),
    declaringType: typeof(ExtendedDatePicker),
    defaultValue: UIStyles.SmallText);

        public Font Font
        {
            get
            {
                return (Font)GetValue(FontProperty);
            }
            set
            {
                SetValue(FontProperty, value);
            }
        }
    }
}
