/*
 * Builds the dashboard tabs. Each page subclass picks a tab type and an icon, and the shared base
 * page fills a scrollable vertical stack from the cached dashboard result whenever the page
 * appears. OnAppearing switches on the tab type. News turns each news message into a row of date
 * plus HTML; the chart tabs add one PieChartView over the cached graph data, flagged for orders or
 * invoices. Nothing is drawn while Cache.Instance.DashboardResult is null, so the stack keeps
 * whatever it last held.
 */
using System;
using Xamarin.Forms;

namespace Procure
{
	public class NewsFeedContentPage : DashboardContentPage
	{
		public NewsFeedContentPage() : base(DashboardTabType.News_feed)
		{
			this.IconImageSource = "news.png";
		}
	}
	public class InvoiceChartContentPage : DashboardContentPage
	{
		public InvoiceChartContentPage() : base(DashboardTabType.Invoice_charts)
		{
			this.IconImageSource = "invoicechart.png";
		}
	}
	public class OrderChartContentPage : DashboardContentPage
	{
		public OrderChartContentPage() : base(DashboardTabType.Order_charts)
		{
			this.IconImageSource = "pochart.png";
		}
	}

	public class DashboardContentPage : ProcureContentPage
	{
		DashboardTabType Type { get; set; }

		/// <summary>
		/// Holds all tab content inside the scroll view; every show method clears and refills it.
		/// </summary>
		StackLayout dashboardStack;

		public DashboardContentPage(DashboardTabType type)
		{
			// Underscores in the enum name become spaces, so News_feed gives the title "News
			// feed".
			Title = type.ToString().Replace("_", " ");
			this.Type = type;
			dashboardStack = new StackLayout { Orientation = StackOrientation.Vertical, WidthRequest = StaticInfo.ScreenWidth, VerticalOptions = LayoutOptions.StartAndExpand };
			var dashboardScroll = new ScrollView { Content = dashboardStack, HeightRequest = StaticInfo.ScreenHeight, VerticalOptions = LayoutOptions.StartAndExpand };
			Content = dashboardScroll;
		}

		public StackLayout GetNewsMessage(NewsMessageResult news)
		{
			// Falls back to today's short date string when the message has no date.
			var newsDateLayoutTitle = new Label
			{
				Text = news.Date ?? DateTime.Now.Date.ToShortDateString(),
				TextColor = UIStyles.TextDark,
				FontSize = UIStyles.SubHeading.FontSize,
				FontFamily = UIStyles.SubHeading.FontFamily,
				FontAttributes = UIStyles.SubHeading.FontAttributes,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};

			Frame newsDateLayoutFrame = new Frame { Content = newsDateLayoutTitle, BorderColor = UIStyles.Borders, HasShadow = false, Padding = 10 };

			// The message body is treated as HTML and rendered in a WebView whose height request
			// is the screen height minus 100.
			var newsMessageLayoutTitle = new WebView
			{
				BackgroundColor = Color.Red,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = StaticInfo.ScreenHeight - 100,
			};
			newsMessageLayoutTitle.Source = new HtmlWebViewSource { Html = news.Message };

			Frame newsMessageLayoutFrame = new Frame { Content = newsMessageLayoutTitle, BorderColor = UIStyles.Borders, HasShadow = false, Padding = 0 };

			StackLayout newsMessageLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 5,
				Padding = new Thickness(5, 10, 5, 5),
				Children =
				{
					newsDateLayoutFrame, newsMessageLayoutFrame
				}

			};

			return newsMessageLayout;
		}

		protected void showNewsMessage()
		{
			if (Cache.Instance.DashboardResult != null)
			{
				dashboardStack.Children.Clear();
				// Adds one row per news message, in list order, after clearing the stack so that
				// reappearing does not duplicate rows.
				Cache.Instance.DashboardResult.Dashboard.NewsMessages.ForEach(newsMessage =>
				{
					dashboardStack.Children.Add(GetNewsMessage(newsMessage));
				});
			}
		}

		protected void showOrderPieCharts()
		{
			if (Cache.Instance.DashboardResult != null)
			{
				dashboardStack.Children.Clear();
				// The true flag makes PieChartView keep order rows; invoice charts pass the
				// default false.
				dashboardStack.Children.Add(new PieChartView(Cache.Instance.DashboardResult.GraphResult, true));
			}
		}

		protected void showInvoicePieCharts()
		{
			if (Cache.Instance.DashboardResult != null)
			{
				dashboardStack.Children.Clear();
				dashboardStack.Children.Add(new PieChartView(Cache.Instance.DashboardResult.GraphResult));
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (Cache.Instance.DashboardResult != null)
			{
				dashboardStack.Children.Clear();

				// A tab type outside these three cases leaves the stack empty.
				switch (Type)
				{
					case DashboardTabType.News_feed:
						showNewsMessage();
						break;
					case DashboardTabType.Invoice_charts:
						showInvoicePieCharts();
						break;
					case DashboardTabType.Order_charts:
						showOrderPieCharts();
						break;
				}
			}
		}
	}
}
