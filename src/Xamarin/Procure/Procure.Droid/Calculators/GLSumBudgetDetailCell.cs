/*
 * Builds a list cell that shows one general-ledger budget line as a bordered card bound to items
 * exposing GLSumItemViewModel's properties. The constructor wraps the layout from GetItemDetail in
 * a frame, and both the frame's height and its rows depend on Cache.Instance.GLSumType. The two
 * invoice types get two extra amount rows and a taller frame. Every label and the pie chart are
 * bound by property path, so whatever item becomes the binding context fills them. The cache value
 * is read only while the cell is being constructed.
 */
using Procure.Models;
using Procure.Requests;
using Procure.Views;
using Telerik.XamarinForms.Chart;
using Xamarin.Forms;

namespace Procure
{
    public class GLSumBudgetDetailCell : ProcureCell
    {
        public GLSumBudgetDetailCell()
        {
            // The height is fixed per type: 210 for Invoice and OfflineInvoice, which add two rows
            // in GetItemDetail, and 180 otherwise. If rows are added or removed there, these
            // numbers must change with them.
            Frame frame = new Frame
            {
                Content = GetItemDetail(),
                BorderColor = UIStyles.Borders,
                HeightRequest = Cache.Instance.GLSumType == GLSumType.Invoice || Cache.Instance.GLSumType == GLSumType.OfflineInvoice ? 210 : 180,
                HasShadow = false,
                Padding = 5
            };

            // Each item supplies its own background colour, and it tints the frame rather than the
            // outer stack.
            frame.SetBinding(Frame.BackgroundColorProperty, nameof(GLSumItemViewModel.BackgroundColor));

            // The bottom padding is 0, so stacked cells are separated by the 5-unit top padding of
            // the next cell.
            View = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { frame },
            };
        }

        /// <summary>
        /// Returns the card's vertical stack: the heading, then the facility/total, budget and
        /// purchase rows split by dividers, then the optional invoice rows, and the
        /// percent-of-budget row with the pie chart last.
        /// </summary>
        protected StackLayout GetItemDetail()
        {
            var accountCodeLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = UIStyles.CellHeading.FontSize, FontAttributes = UIStyles.CellHeading.FontAttributes, FontFamily = UIStyles.CellHeading.FontFamily };
            // Code and Name are bound by string path, so renaming those properties gives no
            // compile error, unlike the nameof bindings below.
            accountCodeLabel.SetBinding(Label.TextProperty, "Code");

            var accountNameLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.EndAndExpand, FontSize = UIStyles.CellHeading.FontSize, FontAttributes = UIStyles.CellHeading.FontAttributes, FontFamily = UIStyles.CellHeading.FontFamily };
            accountNameLabel.SetBinding(Label.TextProperty, "Name");

            var facilityLabel = GetDetailLabel();
            facilityLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            facilityLabel.SetBinding(Label.TextProperty, nameof(GLSumItemViewModel.Facility));

            var totalBoldLabel = GetBoldDetailLabel();
            var totalStackLayout = GetViewWithLabel("Total", totalBoldLabel, LayoutOptions.EndAndExpand);
            totalBoldLabel.SetBinding(Label.TextProperty, "Total");

            var budgetThisPeriodBoldLabel = GetBoldDetailLabel();
            budgetThisPeriodBoldLabel.SetBinding(Label.TextProperty, nameof(GLSumItemViewModel.BudgetThisPeriod));
            var budgetThisPeriodStackLayout = GetViewWithLabel("Budget this period", budgetThisPeriodBoldLabel, LayoutOptions.StartAndExpand);

            var purchaseThisPeriodBoldLabel = GetBoldDetailLabel();
            purchaseThisPeriodBoldLabel.SetBinding(Label.TextProperty, nameof(GLSumItemViewModel.PurchasesThisPeriod));
            var purchaseThisPeriodStackLayout = GetViewWithLabel("Purchases This Period (Including Current Order)", purchaseThisPeriodBoldLabel, LayoutOptions.StartAndExpand);

            var percentOfBudgetLabel = GetDetailLabel();
            var percentOfBudgetStackLayout = GetViewWithLabel("Percent of Budget (Including Current Order)", percentOfBudgetLabel, LayoutOptions.StartAndExpand);

            // PieChart
            var budgetPieChart = new RadPieChart();
            budgetPieChart.BackgroundColor = Color.Transparent;
            budgetPieChart.HeightRequest = 90;
            budgetPieChart.HorizontalOptions = LayoutOptions.EndAndExpand;
            // The chart width is a quarter of StaticInfo.ScreenWidth; a 400-unit screen gives a
            // 100-unit chart beside the percent row.
            budgetPieChart.WidthRequest = StaticInfo.ScreenWidth / 4;
            // Only one series is added, and it is reached below as Series[0]. Slice labels come
            // from each data point's Label and slice sizes from its Value, drawn at 0.8 of the
            // available radius.
            budgetPieChart.Series.Add(new PieSeries
            {
                ShowLabels = true,
                RadiusFactor = 0.8,
                LabelBinding = new PropertyNameDataPointBinding() { PropertyName = nameof(CategoricalData.Label) },
                ValueBinding = new PropertyNameDataPointBinding() { PropertyName = "Value" }
            });

            // Palette, slice data and opacity all come from the bound item, so each item decides
            // the chart's colours, slices and how faded it appears.
            budgetPieChart.SetBinding(RadPieChart.PaletteProperty, "Palette");
            budgetPieChart.Series[0].SetBinding(PieSeries.ItemsSourceProperty, "Data");
            budgetPieChart.SetBinding(RadPieChart.OpacityProperty, nameof(GLSumItemViewModel.BudgetOpacity));


            var budgetPieChartStakLayout = new StackLayout
            {
                Padding = new Thickness(0,5,0,5),
                Margin = new Thickness(0,0,0,0),  
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                   percentOfBudgetStackLayout,
                   budgetPieChart
                }
            };

            var accountCodeStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Children =
                {
                    accountCodeLabel,
                    accountNameLabel
                }
            };

            var facilityTotalStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Children = 
                {
                    facilityLabel,
                    totalStackLayout
                }
            };

            // Both rows start empty and are filled and attached only in the invoice branch below;
            // otherwise they are never added to the card.
            var invoiceStackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0
            };

            var sacRowStackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0
            };

            // These base rows are common to every GL sum type, and each is followed by a
            // horizontal divider.
            var verticalStacklayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 0,
                Spacing = 2,
                Children =
                {
                    accountCodeStackLayout,
                    new LineView(LineType.Horizontal, 0), // Line
                    facilityTotalStackLayout,
                    new LineView(LineType.Horizontal, 0), //Line
                    budgetThisPeriodStackLayout,
                    new LineView(LineType.Horizontal, 0), //Line
                    purchaseThisPeriodStackLayout,
                    new LineView(LineType.Horizontal, 0), //Line
                }

            };

            // This is the same condition as the frame height in the constructor. Invoice types add
            // item amount beside tax and sac amount beside sac tax, each row closed by a divider
            // like the base rows.
            if (Cache.Instance.GLSumType == GLSumType.Invoice || Cache.Instance.GLSumType == GLSumType.OfflineInvoice)
            {
                var itemLabel = GetBoldDetailLabel();
                var itemAmtStackLayout = GetViewWithLabel("Item Amount", itemLabel, LayoutOptions.StartAndExpand);
                itemLabel.SetBinding(Label.TextProperty, nameof(GLSumItemViewModel.ItemAmt));

                var taxLabel = GetBoldDetailLabel();
                var taxStackLayout = GetViewWithLabel("Tax", taxLabel, LayoutOptions.EndAndExpand);
                taxLabel.SetBinding(Label.TextProperty, nameof(GLSumItemViewModel.Tax));

                var sacLabel = GetBoldDetailLabel();
                var sacStackLayout = GetViewWithLabel("Sac Amount", sacLabel, LayoutOptions.StartAndExpand);
                sacLabel.SetBinding(Label.TextProperty, nameof(GLSumItemViewModel.SacAmt));

                var sacTaxLabel = GetBoldDetailLabel();
                var sacTaxStackLayout = GetViewWithLabel("Sac Tax", sacTaxLabel, LayoutOptions.EndAndExpand);
                sacTaxLabel.SetBinding(Label.TextProperty, nameof(GLSumItemViewModel.SacTax));

                invoiceStackLayout.Children.Add(itemAmtStackLayout);
                invoiceStackLayout.Children.Add(taxStackLayout);
                verticalStacklayout.Children.Add(invoiceStackLayout);
                verticalStacklayout.Children.Add(new LineView(LineType.Horizontal, 0)); //Line

                sacRowStackLayout.Children.Add(sacStackLayout);
                sacRowStackLayout.Children.Add(sacTaxStackLayout);
                verticalStacklayout.Children.Add(sacRowStackLayout);
                verticalStacklayout.Children.Add(new LineView(LineType.Horizontal, 0)); //Line
            }
            // Added after the optional invoice rows, so the pie chart row always sits at the
            // bottom of the card.
            verticalStacklayout.Children.Add(budgetPieChartStakLayout);


            return verticalStacklayout;
        }
    }
}
