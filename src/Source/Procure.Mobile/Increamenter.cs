/*
 * Builds a pair of pickers that let the user choose two step sizes, one for whole-number increases
 * and one for decimal increases, both seeded from Cache.Instance. When a picker's selection
 * changes, its value is written back to the matching Cache.Instance setting and then the optional
 * callback runs, so the callback can read the new value from the cache. The two pickers sit side
 * by side, each under its own label, inside one horizontal row.
 */
using System;
using Xamarin.Forms;

namespace Procure
{
    public class Increamenter : StackLayout
    {
        int _by = 1, _decimalBy = 1;
        Picker byPicker, decimalPicker;
        /// <summary>
        /// A value of zero is stored as 1, so a cached IncreaseBy of 0 gives a step of 1; DecimalBy
        /// has no such mapping and keeps whatever it is given.
        /// </summary>
        public int By { get { return _by; } set { _by = value == 0 ? 1 : value; } }
        public int DecimalBy { get { return _decimalBy; } set { _decimalBy = value; } }

        public Increamenter(string title, Action onIncreamentorChange = null)
        {
            // Both values are read before the pickers are built because each picker's Title shows
            // the current value as text.
            DecimalBy = Cache.Instance.DecimalIncreaseBy;
            By = Cache.Instance.IncreaseBy;

            byPicker = new Picker { SelectedIndex = 0, WidthRequest = 50 };
            byPicker.Title = By.ToString();
            byPicker.HorizontalOptions = LayoutOptions.CenterAndExpand;

            decimalPicker = new Picker { SelectedIndex = 0, WidthRequest = 50 };
            decimalPicker.Title = DecimalBy.ToString();
            decimalPicker.HorizontalOptions = LayoutOptions.CenterAndExpand;

            // Fills byPicker with "1", 10, 20 … 1000, which is 101 entries; the first pass (i = 0)
            // adds "1" instead of "0", so a step of zero is never offered.
            for (int i = 0; i <= 1000; i += 10)
            {
                if (i > 0)
                {
                    byPicker.Items.Add(i.ToString());
                }
                else
                {
                    byPicker.Items.Add("1");
                }
            };

            // Same pattern with an upper bound of 100, giving "1", 10 … 100, which is 11 entries.
            for (int i = 0; i <= 100; i += 10)
            {
                if (i > 0)
                {
                    decimalPicker.Items.Add(i.ToString());
                }
                else
                {
                    decimalPicker.Items.Add("1");
                }
            };


            var increamentBaseLabel = new Label
            {
                Text = "Increament Base",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.SubHeading.FontSize,
                FontAttributes = UIStyles.SubHeading.FontAttributes,
                FontFamily = UIStyles.SubHeading.FontFamily,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var DecimalIncreamentBaseLabel = new Label
            {
                Text = "Decimal Increament Base",
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.SubHeading.FontSize,
                FontAttributes = UIStyles.SubHeading.FontAttributes,
                FontFamily = UIStyles.SubHeading.FontFamily,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            // The handlers are attached only after the pickers are filled, so building the pickers
            // writes nothing to the cache; an index of -1 falls back to the first entry, "1".
            byPicker.SelectedIndexChanged += (sender, args) =>
            {
                if (byPicker.SelectedIndex == -1)
                {
                    By = Convert.ToInt32(byPicker.Items[0]);
                }
                else
                {
                    By = Convert.ToInt32(byPicker.Items[byPicker.SelectedIndex]);
                }
                // The cache is written before the callback runs, so the callback sees the new
                // value.
                Cache.Instance.IncreaseBy = By;
                onIncreamentorChange?.Invoke();
            };
            decimalPicker.SelectedIndexChanged += (sender, args) =>
            {
                if (decimalPicker.SelectedIndex == -1)
                {
                    DecimalBy = Convert.ToInt32(decimalPicker.Items[0]);
                }
                else
                {
                    DecimalBy = Convert.ToInt32(decimalPicker.Items[decimalPicker.SelectedIndex]);
                }
                Cache.Instance.DecimalIncreaseBy = DecimalBy;
                onIncreamentorChange?.Invoke();
            };

            Orientation = StackOrientation.Vertical;
            Spacing = 5;
            WidthRequest = StaticInfo.ScreenWidth;
            Padding = new Thickness(5, 5, 5, 5);

            Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing = 0,
                Children =
                    {
                        new StackLayout {Orientation= StackOrientation.Vertical,HorizontalOptions= LayoutOptions.StartAndExpand,Spacing=10, Children ={ increamentBaseLabel, byPicker } },
                        new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.EndAndExpand, Spacing = 10, Children = { DecimalIncreamentBaseLabel, decimalPicker } }
                    }
            });
        }
    }
}
