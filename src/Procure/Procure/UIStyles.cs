/*
 * Shared UI styling and small helpers: colors and fonts as static properties, selection of a value
 * per platform, mutable screen and user info, layout constants and a chaining extension. The color
 * and font properties are expression-bodied, so each read builds a new value. Borders calls
 * Util.OnPlatform, so it depends on Device.RuntimePlatform at the time of the read.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Procure
{
	public static class UIStyles
	{
        public static int DefaultMargin = 8;

        public static int StatusBarHeight = 20;
        public static int TabBarHeight = 50;

        public static Color TextDark => Color.FromRgba(0.239f, 0.271f, 0.298f, 1);
        public static Color MenuHeaderBG => Color.FromHex("#efa91e");
        public static Color MenuCellBG => Color.FromHex("#025289");

        public static Color TextBase => Color.FromRgba(0.322f, 0.365f, 0.4f, 1);
        public static Color TextLight => Color.FromRgba(0.631f, 0.667f, 0.698f, 1);
        /// <summary>
        /// Each channel chooses between an iOS, an Android and an other value. On Android the
        /// border is darker and 35% opaque; on every other platform it is a light grey and fully
        /// opaque.
        /// </summary>
        public static Color Borders => Color.FromRgba(
            Util.OnPlatform(0.922f, 0.4117647f, 0.922f),
            Util.OnPlatform(0.902f, 0.34901962f, 0.902f),
            Util.OnPlatform(0.886f, 0.34901962f, 0.886f),
            Util.OnPlatform(1f, 0.35f, 1f)
        );
        public static Color Background => Color.FromRgba(0.969f, 0.961f, 0.953f, 1);
        public static Color Red => Color.FromRgba(0.886f, 0.341f, 0.267f, 1);
        public static Color Orange => Color.FromRgba(1f, 0.655f, 0.2f, 1);
        public static Color Green => Color.FromRgba(0, 0.737f, 0.737f, 1);
        public static Color Grey => Color.FromHex("#f2f1f1");
        public static Color Blue => Color.FromHex("#2372b9");
        public static Color LightBlue => Color.FromHex("#2372b9").MultiplyAlpha(0.15f);
        public static Color LightYellow => Color.Yellow.MultiplyAlpha(0.10f);
        public static Color AlternateRow => Color.White;
        public static Color Row => Color.FromHex("#F0F8FF");
        public static Color DarkYellow => Color.FromHex("#EFA91E");
        
        public static Color Violet => Color.FromRgba(0.631f, 0.392f, 0.8f, 1);

        public static Font SmallText => Font.OfSize("AvenirNext-Regular", 12);
        public static Font SmallBoldText => Font.OfSize("AvenirNext-DemiBold", 12);
        public static Font Heading => Font.OfSize("AvenirNext-DemiBold", 24);
        public static Font MenuHeading => Font.OfSize("AvenirNext-Bold", 16);
        public static Font SubHeading => Font.OfSize("AvenirNext-Medium", 16);
        public static Font CellHeading => Font.OfSize("AvenirNext-DemiBold", 14);
        public static Font DefaultText => Font.OfSize("AvenirNext-Regular", 14);
        public static Font DefaultBoldText => Font.OfSize("AvenirNext-DemiBold", 16);
    }

    /// <summary>
    /// These static properties have no initializers, so the ints start at 0 and UserTags stays null
    /// until something assigns it.
    /// </summary>
    public class StaticInfo
    {
        public static int Density {get;set;}
        public static int ScreenWidth {get;set;}
        public static int ScreenHeight {get;set;}
        public static List<string> UserTags { get; set; }
    }

    public class Util{
        /// <summary>
        /// Concatenates an optional "No", the number when it is positive, a space, the type and an
        /// "s" for zero or for more than one. With "order", 0 gives "No orders", 1 gives "1 order"
        /// and 3 gives "3 orders".
        /// </summary>
        public static string FormatNumber(int number, string type)
        {
            return $"{(number == 0 ? "No" : "" )}{(number > 0 ? number.ToString() : "")} {type}{(number > 1 || number == 0 ? "s" : "")}";
        }

        /// <summary>
        /// Any platform other than iOS or Android falls through to the third argument.
        /// </summary>
        public static T OnPlatform<T>(T ios, T android, T winphone)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return ios;
                case Device.Android:
                    return android;
                default:
                    return winphone;
            }
        }
    }

    public static class FORMS_UTILS
    {
        public const int FIVE = 5;
        public const int TWO = 2;
        public const int HEIGHT55 = 55;
        public const int HEIGHT60 = 60;
    }

    public static class ObjectExtensions
    {
        /// <summary>
        /// Runs the action on the value and returns that same value, so an object can be configured
        /// inside an expression. A struct is passed to the action as a copy, so the action's
        /// changes do not reach the returned value.
        /// </summary>
        public static T Apply<T>(this T obj, Action<T> action)
        {
            action(obj);
            return obj;
        }
    }
}
