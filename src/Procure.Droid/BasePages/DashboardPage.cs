/*
 * Builds the dashboard as a tabbed page with three tabs in fixed order: news feed, invoice chart,
 * order chart. OnMenuSelect opens it for both Dashboard and Announcements.
 */
using Xamarin.Forms;

namespace Procure
{
    public class DashboardPage : TabbedPage
    {
        public DashboardPage()
        {
            Title = "Dashboard";
            ContentPage newsPage = new NewsFeedContentPage();
            ContentPage invoiceChart = new InvoiceChartContentPage();
            ContentPage orderChart = new OrderChartContentPage();
            Children.Add(newsPage);
            Children.Add(invoiceChart);
            Children.Add(orderChart);
        }
    }
}
