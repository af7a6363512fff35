/*
 * Builds the list cell that shows one invoice: a bordered frame holding rows of labels, two
 * editable pickers and a status-history link, all bound by property name to the cell's binding
 * context. The constructor wraps the layout made by CreateInvoiceLayout in a frame and an outer
 * padded stack. CreateInvoiceLayout assembles the rows from top to bottom using the label and row
 * helpers inherited from ProcureCell. Cache.Instance is read while the layout is built, so
 * view-only mode and the current page name decide, once per cell, whether the pickers are
 * editable, whether caret images show and whether a status label is added.
 */
using System;
using System.Linq;
using Procure.Models;
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
	public class InvoiceCell:ProcureCell
	{


		/// <summary>
		/// The frame is fixed at 300 units high whatever its content needs; the outer stack pads
		/// left, top and right by 5 but adds nothing below.
		/// </summary>
		public InvoiceCell()
		{
            var cell = new Frame
            {
                Content = CreateInvoiceLayout(),
                HeightRequest = 300,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5
            };

            // The background colour comes from the bound item's BackgroundColor property rather
            // than a fixed style, so each item decides how its cell is tinted.
            cell.SetBinding(Frame.BackgroundColorProperty, "BackgroundColor");

            View = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = {
                    cell
                }
            };
		}

        /// <summary>
        /// Creates a fresh set of views on every call; the returned stack has no binding context of
        /// its own and gets the cell's item by inheritance, which is what lets every string path
        /// below resolve.
        /// </summary>
        static StackLayout CreateInvoiceLayout()
        {
            //Common
            var orderNamelabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand,
                          FontSize = UIStyles.CellHeading.FontSize, FontAttributes = UIStyles.CellHeading.FontAttributes, FontFamily = UIStyles.CellHeading.FontFamily};
            orderNamelabel.SetBinding(Label.TextProperty, "Code");
            var totalPricelabel = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = UIStyles.CellHeading.FontSize,FontAttributes = UIStyles.CellHeading.FontAttributes, FontFamily = UIStyles.CellHeading.FontFamily
            };
            totalPricelabel.SetBinding(Label.TextProperty, "Total");
            
            var vendorlabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand,
                          FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily};
            vendorlabel.SetBinding(Label.TextProperty, "Vendor");
            var datelabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand,
                          FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily};
            datelabel.SetBinding(Label.TextProperty, "Date");
            var statuslabel = new Label {TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand,
                          FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily};
            statuslabel.SetBinding(Label.TextProperty, "StatusDef");

            // Dates outside 1990 through 2099 cannot be picked; the width is half of
            // StaticInfo.ScreenWidth, leaving room in the row for its label and caret.
            ExtendedDatePicker reqDatePicker = new ExtendedDatePicker
            {
                Format = "MM/dd/yy",
                Font = UIStyles.SmallText,
                HeightRequest = 23,
                BackgroundColor = Color.Transparent,
                MinimumDate = new DateTime(1990, 1, 1),
                MaximumDate = new DateTime(2099, 12, 31),
                WidthRequest = StaticInfo.ScreenWidth / 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            reqDatePicker.SetBinding(DatePicker.DateProperty, "RecievingDate");
            // Editability is decided when the cell is built, so a later change to IsViewOnly does
            // not affect cells that already exist.
            reqDatePicker.IsEnabled = !Cache.Instance.IsViewOnly;

            var locatinLbl = new Label{
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes, 
                FontFamily = UIStyles.SmallText.FontFamily
            };
            locatinLbl.SetBinding(Label.TextProperty, "Location");

            var sacLbl = GetDetailLabel();
            sacLbl.SetBinding(Label.TextProperty, "Sac");
            var orderLbl = GetDetailLabel();
            orderLbl.SetBinding(Label.TextProperty, "Order");

            var headerLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0,0,5,0),
                Children = {orderNamelabel, totalPricelabel}
            };

            var vendorLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 0, 5, 0),
                Children = {vendorlabel}
            };
            var locationLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 0, 0, 0),
                Children = { locatinLbl }
            };
            var statusPicker = new ExtendedPicker
            {
                Title = "Status",
                Font = UIStyles.SmallText,
                BackgroundColor = Color.Transparent,
                WidthRequest = StaticInfo.ScreenWidth / 2,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Items are added in the order Enum.GetNames returns them, which is sorted by
            // underlying value, with underscores shown as spaces, e.g. a name A_B appears as A B.
            // Because the binding below uses SelectedIndex, the bound Status value is treated as a
            // position in this list, which matches the enum value only when the values run 0, 1, 2
            // and so on.
            Enum.GetNames(typeof(ReceivingStatusType)).ToList()
            .ForEach((name) =>
            {
                statusPicker.Items.Add(name.Replace("_", " "));
            });

            statusPicker.SetBinding(Picker.SelectedIndexProperty, "Status");
            statusPicker.IsEnabled = !Cache.Instance.IsViewOnly;


            var statusLayout = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 5),
                HeightRequest = Util.OnPlatform(55, 60, 80),
                Orientation = StackOrientation.Horizontal,
                Children = { 
                    GetViewWithLabel("Recieving Status", statusPicker, LayoutOptions.StartAndExpand),
                    new Image{Source = Xamarin.Forms.ImageSource.FromFile("caret.png"), Aspect = Aspect.AspectFit, IsVisible = !Cache.Instance.IsViewOnly, HorizontalOptions = LayoutOptions.EndAndExpand }
                }
            };
            // Tapping anywhere in the row, not just on the picker, focuses the picker so its
            // selector opens; the date row below repeats this pattern for the date picker.
            var statusLayoutTap = new TapGestureRecognizer();
            statusLayoutTap.Tapped += (Object sender, EventArgs e) =>
            {
                statusPicker.Focus();
            };
            statusLayout.GestureRecognizers.Add(statusLayoutTap);

            var reqLayout = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 5),
                Orientation = StackOrientation.Horizontal,
                HeightRequest = Util.OnPlatform(55, 60, 80),
                Children = {
                    GetViewWithLabel<DatePicker>("Recieving Date",reqDatePicker, LayoutOptions.StartAndExpand),
                    new Image{Source = Xamarin.Forms.ImageSource.FromFile("caret.png"), Aspect = Aspect.AspectFit, IsVisible = !Cache.Instance.IsViewOnly, HorizontalOptions = LayoutOptions.EndAndExpand }
                }
            };
            var reqLayoutTap = new TapGestureRecognizer();
            reqLayoutTap.Tapped += (Object sender, EventArgs e) =>
            {
                reqDatePicker.Focus();
            };
            reqLayout.GestureRecognizers.Add(reqLayoutTap);

            var statuslayoutL = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { GetViewWithLabel("Date", datelabel, LayoutOptions.StartAndExpand)},
                Padding = 0
            };
            //For Header Invoices page
            if (Cache.Instance.CurrentPageName == PageNames.Invoices)
            {
                // Only on the Invoices page does the date row also carry the status text, pushed
                // to the far end; on other pages the row holds the date alone.
                statuslayoutL.Children.Add(GetViewWithLabel("Status", statuslabel, LayoutOptions.EndAndExpand));
            }
            // The callback receives the bound item cast to Invoice. A null item, e.g. before a
            // binding context is set, is ignored; otherwise the status page opens for that
            // invoice's Id with detail id 0.
            var records = GetStatusHistoryButton<Invoice>((obj) => 
            {
                if (obj != null)
                    GotoStatusPage(Requests.StausHistoryRequestType.Invoice, obj.Id, 0);
            });
            // Rows stack from the top: code and total, order and Sac, date (plus status),
            // location, vendor, receiving date picker, status picker, and the history link, with
            // horizontal lines between groups.
            var cellLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 2,
                Padding = 0,
                Children =
                {
                    headerLayout,
                    new StackLayout {Padding = 0, Orientation =StackOrientation.Horizontal,
                    Children = {GetViewWithLabel("Order",orderLbl, LayoutOptions.StartAndExpand),GetViewWithLabel("Sac",sacLbl, LayoutOptions.EndAndExpand)}},
                    new LineView(LineType.Horizontal),
                    statuslayoutL,
                    locationLayout,
                    vendorLayout,
                    new LineView(LineType.Horizontal),
                    reqLayout,
                    new LineView(LineType.Horizontal),
                    statusLayout,
                    new LineView(LineType.Horizontal),
                    records
                }
            };
            return cellLayout;
        }
    }
}
