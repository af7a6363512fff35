/*
 * Builds the list row for one offline invoice, with every label bound by property name to the
 * row's binding context. The row is a bordered frame of fixed height whose background is also
 * bound. Inside, a vertical stack shows code and status, a divider, the date and total, the
 * facility, the vendor and a closing divider.
 */
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
    public class InvoiceOfflineCell : ProcureCell
    {
        public InvoiceOfflineCell()
        {
            // The 100 height request matches the page's RowHeight of 100, though the page also
            // turns on uneven rows.
            var frame = new Frame
            {
                Content = CreateInvoiceOfflineLayout(),
                HeightRequest = 100,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5,
            };
            // BackgroundColor is not declared on the model, so it comes from its base class; each
            // row can tint itself through it.
            frame.SetBinding(Frame.BackgroundColorProperty, nameof(InvoiceOfflineSearchResult.BackgroundColor));

            // Padding of 5 on the left, top and right with none at the bottom leaves a 5-unit gap
            // above each frame when rows stack.
            View = new StackLayout()
            {
                Padding = new Thickness(5, 5, 5, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0,
                Children =
                {
                    frame
                }
            };
        }

        /// <summary>
        /// Static because it touches no instance state; each call returns a fresh tree for one
        /// cell.
        /// </summary>
        static StackLayout CreateInvoiceOfflineLayout()
        {
            Label lblCode = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = UIStyles.CellHeading.FontSize, FontAttributes = UIStyles.CellHeading.FontAttributes, FontFamily = UIStyles.CellHeading.FontFamily };
            // Code is not declared on the model itself, so this binds to a property inherited from
            // its base.
            lblCode.SetBinding(Label.TextProperty, nameof(InvoiceOfflineSearchResult.Code));

            Label lblFacility = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily };
            lblFacility.SetBinding(Label.TextProperty, nameof(InvoiceOfflineSearchResult.FacilityName));

            Label lblVendor = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily };
            lblVendor.SetBinding(Label.TextProperty, nameof(InvoiceOfflineSearchResult.VendorName));

            // EndAndExpand pushes the date, total and status labels to the right side of their
            // rows, while StartAndExpand keeps code, facility and vendor on the left.
            Label lblDate = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.EndAndExpand, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily };
            lblDate.SetBinding(Label.TextProperty, nameof(InvoiceOfflineSearchResult.Date));

            Label lblPrice = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.EndAndExpand, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily };
            lblPrice.SetBinding(Label.TextProperty, nameof(InvoiceOfflineSearchResult.TotalString));

            Label lblStatus = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.EndAndExpand, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily };
            lblStatus.SetBinding(Label.TextProperty, nameof(InvoiceOfflineSearchResult.Status));

            // Code and status share the header row: the code fills from the left and the status
            // sits at the right end, 5 units from the edge.
            StackLayout fieldLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 0, 5, 0), Children = { lblCode, lblStatus } };

            // GetViewWithLabel pairs the "Date" caption with lblDate on the left, and the total
            // follows at the right.
            StackLayout layoutborder = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    GetViewWithLabel("Date", lblDate, LayoutOptions.StartAndExpand),
                    lblPrice
                },
                Padding = 0,
            };

            StackLayout facilityLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 0, 5, 0), Children = { lblFacility } };
            StackLayout vendorLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 0, 0, 0), Children = { lblVendor } };

            // Spacing of 2 keeps the five rows and two dividers tight enough to fit the 100-high
            // frame.
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 0,
                Spacing = 2,
                Children =
                {
                    fieldLayout,
                    new LineView(LineType.Horizontal),
                    layoutborder,
                    facilityLayout,
                    vendorLayout,
                    new LineView(LineType.Horizontal)
                }
            };

            return layout;
        }
    }
}
