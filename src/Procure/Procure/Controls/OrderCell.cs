/*
 * Builds a list cell that shows one order inside a bordered frame: code and cost in a header row,
 * then lines for date, vendor and location, and a button that opens the order's status history.
 * All text and the frame background come from bindings, so the bound object must expose Code,
 * Cost, Vendor, Date, Location, StatusDef and BackgroundColor. The constructor builds the layout
 * once for each cell, and helper calls supply the detail labels, the history button and the
 * navigation.
 */
using Xamarin.Forms;
using System.Linq;
using Newtonsoft.Json;
using Procure.Models;
using Procure.Views;

namespace Procure
{
    public class OrderCell : ProcureCell
    {
        public OrderCell()
        {
            var frame = new Frame();
            frame.Content = CreateOrderLayout();
            frame.HeightRequest = 140;
            frame.BorderColor = UIStyles.Borders;
			frame.HasShadow = false;
			frame.Padding = 5.0;
			// Binding the frame background lets each item choose its own row color.
			frame.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

			// The padding of 5 on the left, top and right, with none at the bottom, separates
			// consecutive framed cells.
			var layout = new StackLayout();
			layout.Padding = new Thickness(5, 5, 5, 0);
			layout.Spacing = 0;
			layout.VerticalOptions = LayoutOptions.CenterAndExpand;
			layout.Children.Add(frame);

			View = layout;
        }

        static StackLayout CreateOrderLayout()
        {
            var code = new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily
            };
            code.SetBinding(Label.TextProperty, "Code");

            var cost = new Label 
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = UIStyles.CellHeading.FontSize,
                FontAttributes = UIStyles.CellHeading.FontAttributes,
                FontFamily = UIStyles.CellHeading.FontFamily
            };
            cost.SetBinding(Label.TextProperty, "Cost");

            var vendor = GetDetailLabel(); vendor.SetBinding(Label.TextProperty, "Vendor");
            var date = GetDetailLabel(); date.SetBinding(Label.TextProperty, "Date");
            var location = GetDetailLabel(); location.SetBinding(Label.TextProperty, "Location");
            var status = GetDetailLabel(); 
			status.HorizontalOptions = LayoutOptions.EndAndExpand;
			status.SetBinding(Label.TextProperty, "StatusDef");

			var headerStackRow = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(0, 0, 0, 0),
				Children = {
					code, cost
				}
			};
			var detailStackRow1 = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(0, 0, 0, 0),
				Children = {
					date
				}
			};

            // This check runs only while the cell is being constructed, not on each rebind. The
            // status label is added only if the current page name is Orders at that moment.
            if (Cache.Instance.CurrentPageName == PageNames.Orders)
            {
                detailStackRow1.Children.Add(status);
            }

            var detailStackRow3 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 0, 0, 0),
                Children = {
                    location
                }
            };

			// The callback receives an Order. A null order skips navigation; otherwise the
			// status-history page opens for that order's Id.
			var historyBtn = GetStatusHistoryButton<Order>(order =>
			{
				if (order != null)
				{
					GotoStatusPage(Requests.StausHistoryRequestType.Order, order.Id);
				}
			});

			var stackLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 2,
				Padding = new Thickness(0, 0, 0, 0),
				Children = {
					headerStackRow,
					new LineView(LineType.Horizontal),
					detailStackRow1,
					vendor,
					detailStackRow3,
					new LineView(LineType.Horizontal),
					historyBtn
				}
			};


			return stackLayout;
        }
    }
}
