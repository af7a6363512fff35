/*
 * Derives display values for a budget gauge from a single usage percentage: a rounded figure, a
 * colour band, a two-entry chart palette and two chart data points.
 */
using Procure.Models;
using System;
using System.Collections.ObjectModel;
using Telerik.XamarinForms.Chart;
using Xamarin.Forms;

namespace Procure
{
    public class BaseGLBudgetModel : BaseGLModel
    {
        public decimal BudgetPercent { get; set; }
        /// <summary>
        /// Rounded to one decimal, e.g. 62.34 becomes 62.3.
        /// </summary>
        public double Budget => (double) Math.Round(BudgetPercent, 1);
        /// <summary>
        /// Hidden (0) when the percentage is zero or negative.
        /// </summary>
        public double BudgetOpacity => BudgetPercent > decimal.Zero ? 1 : 0;
        public Color BudgetColor
        {
            get
            {
                // Bands are checked in order, so 74.5 is green, 90 orange, 120 red, and zero or
                // less transparent.
                if (BudgetPercent > decimal.Zero && BudgetPercent < 75m)
                {
                    return Color.Green;
                }
                else if (BudgetPercent > 74m && BudgetPercent <= 100m)
                {
                    return Color.Orange;
                }
                else if (BudgetPercent > 100m)
                {
                    return Color.Red;
                }
                return Color.Transparent;
            }
        }

        public ChartPalette Palette
        {
            get
            {
                var palette = new ChartPalette();
                // Entries follow Data's order: grey for Available, the band colour for Used.
                palette.Entries.Add(new PaletteEntry(Color.LightGray));
                palette.Entries.Add(new PaletteEntry(BudgetColor));
                return palette;
            }
        }

        public ObservableCollection<CategoricalData> Data
        {
            get
            {
                ObservableCollection<CategoricalData> data = new ObservableCollection<CategoricalData>();
                // Available is capped at zero: 62.3 gives 37.7, while 130 gives 0 and Used stays
                // 130.
                data.Add(new CategoricalData()
                {
                    Category = "Available",
                    Label = " ",
                    Value = 100 - (Budget > 100 ? 100 : Budget)
                });
                data.Add(new CategoricalData()
                {
                    Category = "Used",
                    Label = $"{Budget}%",
                    Value = Budget
                });
                return data;
            }
        }
    }

    public class CategoricalData
    {
        public object Category { get; set; }
        public double Value { get; set; }
        public string Label { get; set; }
    }
}
