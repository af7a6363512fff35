/*
 * Holds the look of a box view with optional rounded corners as bindable properties, so each
 * setting can be set in code, set by a style or data-bound. The class contains no drawing logic.
 * Each property is a thin wrapper that reads and writes its registered BindableProperty in the
 * element's property store, and whatever draws the view must read the values from there. The
 * defaults are neutral: zero radius and thicknesses, transparent colors and both flags off.
 */
using Xamarin.Forms;

namespace Procure
{
    public class RoundedBoxView : BoxView
    {
        #region Shape

        public RoundedBoxView ()
        {
        }

        /// <summary>
        /// Registered with nameof so that the name used by bindings and styles always matches the
        /// wrapper property; the default of 0.0 gives square corners.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = 
            BindableProperty.Create (
            nameof(CornerRadius), typeof(double), typeof(RoundedBoxView), 0.0);

        /// <summary>
        /// The wrappers go through GetValue and SetValue instead of a backing field, so bindings,
        /// styles and property-change notifications all see the same value.
        /// </summary>
        public double CornerRadius{
            get { 
                return (double)GetValue (CornerRadiusProperty); 
            }
            set {
                SetValue (CornerRadiusProperty, value);
            }
        }   

        /// <summary>
        /// With the transparent default, no edge shows until a color is set, even when
        /// EdgeThickness is nonzero.
        /// </summary>
        public static readonly BindableProperty EdgeColorProperty = 
            BindableProperty.Create (
            nameof(EdgeColor), typeof(Color), typeof(RoundedBoxView), Color.Transparent);

        public Color EdgeColor{
            get { 
                return (Color)GetValue (EdgeColorProperty); 
            }
            set {
                SetValue (EdgeColorProperty, value);
            }
        }

        public static readonly BindableProperty EdgeThicknessProperty = 
            BindableProperty.Create (
            nameof(EdgeThickness), typeof(double), typeof(RoundedBoxView), 0.0);

        public double EdgeThickness{
            get { 
                return (double)GetValue (EdgeThicknessProperty); 
            }
            set {
                SetValue (EdgeThicknessProperty, value);
            }
        }   

        /// <summary>
        /// Stroke and StrokeThickness are stored apart from EdgeColor and EdgeThickness, so setting
        /// one pair leaves the other pair unchanged.
        /// </summary>
        public static readonly BindableProperty StrokeProperty = 
            BindableProperty.Create (
            nameof(Stroke), typeof(Color), typeof(RoundedBoxView), Color.Transparent);

        public Color Stroke{
            get { 
                return (Color)GetValue (StrokeProperty); 
            }
            set {
                SetValue (StrokeProperty, value);
            }
        }

        public static readonly BindableProperty StrokeThicknessProperty = 
            BindableProperty.Create (
            nameof(StrokeThickness), typeof(double), typeof(RoundedBoxView), 0.0);

        public double StrokeThickness{
            get { 
                return (double)GetValue (StrokeThicknessProperty); 
            }
            set {
                SetValue (StrokeThicknessProperty, value);
            }
        }   

        public static readonly BindableProperty HasShadowProperty = 
            BindableProperty.Create (
            nameof(HasShadow), typeof(bool), typeof(RoundedBoxView), false);

        public bool HasShadow{
            get { 
                return (bool)GetValue (HasShadowProperty); 
            }
            set {
                SetValue (HasShadowProperty, value);
            }
        }

        /// <summary>
        /// Off by default, like HasShadow. The property is registered under the name HasSaperator,
        /// so bindings and styles must use that spelling.
        /// </summary>
        public static readonly BindableProperty HasSaperatorProperty = 
            BindableProperty.Create (
            nameof(HasSaperator), typeof(bool), typeof(RoundedBoxView), false);

        public bool HasSaperator{
            get { 
                return (bool)GetValue (HasSaperatorProperty); 
            }
            set {
                SetValue (HasSaperatorProperty, value);
            }
        }

        #endregion
    }
}
