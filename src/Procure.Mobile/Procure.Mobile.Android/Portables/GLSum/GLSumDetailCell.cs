/*
 * Builds the list row for one GL summary entry. It is a bordered frame whose labels bind to the
 * row item's Code, Name, Facility and Total. When the shared cache marks the summary as an
 * invoice, it also shows item amount, tax, sac amount and sac tax. The invoice check reads
 * Cache.Instance.GLSumType each time a cell is constructed, so that value must be set before the
 * list creates its rows, and both the frame height and the extra rows follow it.
 */
using Procure.Models;
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
    public class GLSumDetailCell : ProcureCell
    {
        public GLSumDetailCell()
        {
            // Frame height uses the same invoice test as GetItemDetail. Invoice and offline
            // invoice cells carry two more rows, so they get 120 instead of 90, and GLSumPage sets
            // list row heights 10 higher (130 and 100) to fit the surrounding padding.
            Frame frame = new Frame
            {
                Content = GetItemDetail(),
                BorderColor = UIStyles.Borders,
                HeightRequest = Cache.Instance.GLSumType == Requests.GLSumType.Invoice || Cache.Instance.GLSumType == Requests.GLSumType.OfflineInvoice ? 120 : 90,
                HasShadow = false,
                Padding = 5
            };
            // The background colour comes from the bound item's BackgroundColor property rather
            // than a fixed style, so each row's tint is decided by its data.
            frame.SetBinding(Frame.BackgroundColorProperty, "BackgroundColor");
            // Padding is 5 on the left, top and right but none below, so consecutive rows are
            // separated only by each row's top gap.
            var lay = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { frame }
            };
            View = lay;
        }

        /// <summary>
        /// Returns a vertical stack. It holds code and name, a divider, and facility and total,
        /// plus two more divided rows of amounts for invoice types. Every label binds by property
        /// name to the cell's binding context, which is the list item.
        /// </summary>
        protected StackLayout GetItemDetail()
        {
            Label itemCodeLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                TextColor = UIStyles.Blue
            };
            itemCodeLabel.SetBinding(Label.TextProperty, new Binding("Code"));

            Label itemDescLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily,
                TextColor = UIStyles.Blue
            };
            itemDescLabel.SetBinding(Label.TextProperty, new Binding("Name"));

            // GetDetailLabel, GetBoldDetailLabel and GetViewWithLabel come from the base cell.
            // Each value label is created, wrapped with its caption, and then bound, and binding
            // after wrapping works because the label instance is shared.
            Label facilityLabel = GetDetailLabel();
            facilityLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            facilityLabel.SetBinding(Label.TextProperty, new Binding("Facility"));

            Label totalValueLabel = GetBoldDetailLabel();
            StackLayout totalView = GetViewWithLabel("Total", totalValueLabel, LayoutOptions.EndAndExpand);
            totalValueLabel.SetBinding(Label.TextProperty, new Binding("Total"));

            StackLayout labelLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 0, Children = { itemCodeLabel, itemDescLabel } };
            StackLayout facilityTotal = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 0, Children = { facilityLabel, totalView } };

            StackLayout masterLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 2, Padding = 0, Children = { labelLayout, new LineView(LineType.Horizontal), facilityTotal } };
            
            // Both section rows are created every time but are attached to the tree only in the
            // invoice branch below.
            StackLayout section1 = new StackLayout() { Orientation = StackOrientation.Horizontal, Padding = 0 };
            StackLayout section2 = new StackLayout() { Orientation = StackOrientation.Horizontal, Padding = 0 };

            // This condition must stay in step with the frame height in the constructor, so that
            // the 120-unit frame has room for the divider and the two extra rows.
            if (Cache.Instance.GLSumType == Requests.GLSumType.Invoice || Cache.Instance.GLSumType == Requests.GLSumType.OfflineInvoice)
            {
                Label itemAmountLabel = GetBoldDetailLabel();
                StackLayout itemAmountStack = GetViewWithLabel("Item Amount", itemAmountLabel, LayoutOptions.StartAndExpand);
                itemAmountLabel.SetBinding(Label.TextProperty, new Binding("ItemAmt"));

                Label taxLabel = GetBoldDetailLabel();
                StackLayout taxStack = GetViewWithLabel("Tax", taxLabel, LayoutOptions.EndAndExpand);
                taxLabel.SetBinding(Label.TextProperty, new Binding("Tax"));

                Label sacLabel = GetBoldDetailLabel();
                StackLayout sacStack = GetViewWithLabel("Sac Amount", sacLabel, LayoutOptions.StartAndExpand);
                sacLabel.SetBinding(Label.TextProperty, new Binding("SacAmt"));

                Label sacTaxLabel = GetBoldDetailLabel();
                StackLayout sacTaxStack = GetViewWithLabel("Sac Tax", sacTaxLabel, LayoutOptions.EndAndExpand);
                sacTaxLabel.SetBinding(Label.TextProperty, new Binding("SacTax"));

                // The order of children gives: divider, item amount and tax, divider, sac amount
                // and sac tax.
                masterLayout.Children.Add(new LineView(LineType.Horizontal));
                section1.Children.Add(itemAmountStack);
                section1.Children.Add(taxStack);
                masterLayout.Children.Add(section1);
                masterLayout.Children.Add(new LineView(LineType.Horizontal));
                section2.Children.Add(sacStack);
                section2.Children.Add(sacTaxStack);
                masterLayout.Children.Add(section2);
            }
            return masterLayout;
        }
    }
}
