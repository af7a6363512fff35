/*
 * A horizontal row of a bold, right-aligned caption and a switch, whose state is exposed as the
 * bindable two-way property Value. The two stay in step both ways. Toggling the switch raises
 * Toggled, which sets Value. Setting Value, from code or a binding, updates IsToggled through the
 * setter and the property-changed callback.
 */
using Xamarin.Forms;

namespace Procure
{
    public class SwitchLabel : StackLayout
    {
        /// <summary>
        /// Bindings call SetValue directly and skip the Value setter, so this callback is what
        /// moves their value into the switch. It runs only when the value actually changes, which
        /// ends the toggle-to-Value round trip.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
         BindableProperty.Create(nameof(Value),
                 typeof(bool), typeof(SwitchLabel), false, BindingMode.TwoWay,
                 propertyChanged: (bindable, oldValue, newValue) => ((SwitchLabel)bindable)._switch.IsToggled = (bool)newValue);

        public bool Value
        {
            get
            {
                return (bool)GetValue(SwitchLabel.ValueProperty);
            }

            set
            {
                SetValue(SwitchLabel.ValueProperty, value);
                _switch.IsToggled = value;
            }
        }

        Switch _switch { get; set; }
        public SwitchLabel(string text, bool value)
        {
            Label label = new Label
            {
                Text = text,
                TextColor = UIStyles.Blue,
                FontAttributes = UIStyles.DefaultBoldText.FontAttributes,
                FontSize = UIStyles.DefaultBoldText.FontSize,
                FontFamily = UIStyles.DefaultBoldText.FontFamily,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
            };

            _switch = new Switch
            {
                IsToggled = value,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            _switch.Toggled += (sender, e) => Value = e.Value;
            // Value's default is false. For an initial true the callback runs; for false it does
            // not, and the switch already holds that state from its initializer.
            Value = value;
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.EndAndExpand;
            Padding = new Thickness(0, 0, 0, 0);
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    Spacing = 2;
                    break;
                case Device.iOS:
                    Spacing = 20;
                    break;
                case Device.UWP:
                    Spacing = 2;
                    break;
                default:
                    Spacing = 2;
                    break;
            }

            Children.Add(label);
            Children.Add(_switch);
        }
    }
}
