/*
 * Turns graph rows into chart cards for either orders or invoices. Rows are filtered by their C
 * value, "0" for orders and "1" otherwise, then grouped by D. Each group yields a summary frame
 * with a count and a currency total, plus two charts: one sized by T amounts and one by N counts.
 * Each chart is an HTML page that draws a 3D pie with the Google visualization library inside a
 * CustomWebView, framed above a color-keyed legend listing every row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
	public class PieChartView : StackLayout
	{
		public PieChartView(List<ArrayOfGraphResultG> graphResults, bool isOrder = false)
		{
			Children.Add(GetDataStringByMonths(graphResults, isOrder));
		}

		StackLayout GetDataStringByMonths(List<ArrayOfGraphResultG> graphResults, bool isOrder)
		{
			// Grouping is by the exact D string, and groups come out in order of first appearance.
			var dataStringByMonths = graphResults.Where(graph => graph.C == (isOrder ? "0" : "1")).GroupBy(graph => graph.D);

			StackLayout allPiechartStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 5, Padding = new Thickness(5, 10, 5, 5) };

			dataStringByMonths.ToList().ForEach(graphResult => {
				// N is a string; Convert.ToInt64 parses it in the current culture, and a null N
				// counts as 0. Example: N values "2" and "3" give a sum of 5.
				var sum = graphResult.Sum(o => Convert.ToInt64(o.N));
				string noTitle = "";

				// Example: a sum of 1 gives "1 Order", and a sum of 5 gives "5 Orders".
				if (sum > 1)
				{
					noTitle = isOrder ? "Orders" : "Invoices";
				}
				else
				{
					noTitle = isOrder ? "Order" : "Invoice";
				}
				var title = string.Format("{0} {1}", sum, noTitle);

				var dollarFormat = "{0}";
				// ToString("C") formats the summed T values as currency in the device's current
				// culture.
				var amount = string.Format(dollarFormat, graphResult.Sum( o => Convert.ToDouble(o.T)).ToString("C"));

				var labelFormat = "{0}";
				// DateTime.Parse reads the group key D in the current culture and throws
				// FormatException if it is not a date; "Y" renders it as month and year.
				var label = string.Format(labelFormat, DateTime.Parse(graphResult.Key).ToString("Y"), title, amount);

				var sectionLabel = new Label { Text = label, TextColor = UIStyles.TextDark, FontSize = UIStyles.SubHeading.FontSize, FontFamily = UIStyles.SubHeading.FontFamily, FontAttributes = UIStyles.SubHeading.FontAttributes, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

				var leftTotal = new Label { Text = title, TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = UIStyles.SmallText.FontSize, FontFamily = UIStyles.SmallText.FontFamily, FontAttributes = UIStyles.SmallText.FontAttributes, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
				var rightTotal = new Label { Text = amount, TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.EndAndExpand, FontSize = UIStyles.SmallText.FontSize, FontFamily = UIStyles.SmallText.FontFamily, FontAttributes = UIStyles.SmallText.FontAttributes, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

				StackLayout itemPiechartStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 5, Padding = new Thickness(5) };
				itemPiechartStack.Children.Add(sectionLabel);
				// The card shows the month heading, a divider line, then the count on the left and
				// the currency total on the right.
				itemPiechartStack.Children.Add(new LineView(LineType.Horizontal) { Color = UIStyles.Borders });
				itemPiechartStack.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, Padding = 0, 
					Children =
					{
						leftTotal, rightTotal
					}
				});

				Frame contentFrame = new Frame() { Content = itemPiechartStack, BorderColor = UIStyles.Borders, HasShadow = false, Padding = 10 };

				allPiechartStack.Children.Add(contentFrame);

				// Two charts per group: false plots T amounts and true plots N counts; both get
				// the same rows.
				StackLayout itemPiechartStackWithHTML = getHtmlLayout(graphResult.Where(o => o.C == (isOrder ? "0" : "1")).ToList(), graphResult.Key, false);
				StackLayout itemPiechartStackByNumber = getHtmlLayout(graphResult.Where(o => o.C == (isOrder ? "0" : "1")).ToList(), graphResult.Key, true);
				allPiechartStack.Children.Add(itemPiechartStackWithHTML);
				allPiechartStack.Children.Add(itemPiechartStackByNumber);
			});

			return allPiechartStack;
		}

		/// <summary>
		/// Builds the chart page by splicing one JavaScript array row per item into a fixed HTML
		/// template, then returns the web view wrapped with its legend.
		/// </summary>
		StackLayout getHtmlLayout(List<ArrayOfGraphResultG> graphResult, string key, bool byNumber)
		{
			StackLayout stacklayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 5, Padding = 0 };

			var charthtml = @"<html>
								  <head>
								    <script type=""text/javascript"" src=""https://www.google.com/jsapi""></script>
								    <script type=""text/javascript"">

								      google.load('visualization', '1.0', {'packages':['corechart']});

								      google.setOnLoadCallback(drawChart);

								      function drawChart() {

								        // Create the data table.
								        var data = new google.visualization.DataTable();
								        data.addColumn('string', 'Status');
								        data.addColumn('number', 'Count');
									    data.addRows([";

			graphResult.ForEach(item => {
				if (byNumber)
				{
					// JavaScriptStringEncode escapes quotes and backslashes in S so it stays
					// inside the single-quoted literal. InvariantCulture keeps a period as the
					// decimal point, since a comma would split the row. Example: S "Open" with T
					// 12.5 gives ['Open', 12.5],.
					charthtml += string.Format(CultureInfo.InvariantCulture, "['{0}', {1}],", HttpUtility.JavaScriptStringEncode(item.S), Convert.ToInt64(item.N));
				}
				else
				{
					charthtml += string.Format(CultureInfo.InvariantCulture, "['{0}', {1}],", HttpUtility.JavaScriptStringEncode(item.S), Convert.ToDouble(item.T));
				}
			});
			// Drops the comma after the last row; with no items the row array is left empty.
			charthtml = charthtml.TrimEnd(',');

			charthtml += @"		]);

								        var options = {'title':null,
								                       	is3D: true,
														colors: ['gray', 'blue', 'orange', 'green',  'pink', 'brown', 'purple', 'yellow', 'red', 'Indigo', 'IndianRed',
																'Hotpink', 'Crimson', 'Cyan', 'DarkMagenta'],
											          	legend: {position:'none'},
														chartArea:{width:'100%',height:'100%'}
														};

								        var chart = new google.visualization.PieChart(document.getElementById('chart_div'));
								        chart.draw(data, options);

								      }
								    </script>
								  </head>

								  <body>
								    <div id=""chart_div"" style=""width: 900px; height: 900px;""></div>
								  </body>
								</html>";

			CustomWebView graph = new CustomWebView();
			graph.BackgroundColor = Color.Aqua;
			graph.Source = new HtmlWebViewSource { Html = charthtml };
			graph.VerticalOptions = LayoutOptions.FillAndExpand;
			graph.HorizontalOptions = LayoutOptions.FillAndExpand;
			// Height derives from screen width, keeping the chart roughly square: on a 400-wide
			// screen it requests 395 by 365.
			graph.WidthRequest = StaticInfo.ScreenWidth- 5;
			graph.HeightRequest = StaticInfo.ScreenWidth - 35;

			stacklayout.Children.Add(GetLegend(graphResult, byNumber, graph));

			return stacklayout;
		}

		/// <summary>
		/// Puts the chart at the top of a framed vertical stack and adds one legend line per item,
		/// in the same order as the chart rows.
		/// </summary>
		Frame GetLegend(List<ArrayOfGraphResultG> graphResult, bool byNumber, CustomWebView graph)
		{
			string[] colors = { "#4D4D4D", "#5DA5DA", "#FAA43A", "#60BD68", "#F17CB0", "#B2912F", "#B276B2", "#DECF3F", "#F15854", "#4B0082", "#CD5C5C", "#FF69B4", "#DC143C", "#00FFFF", "#8B008B" };

			StackLayout legendstacklayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 5, Padding = 5 };

			legendstacklayout.Children.Add(graph);

			int index = 0;
			graphResult.ForEach(item => {
				StackLayout legendItemStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5, Padding = new Thickness(5, 0, 5, 0) };

				var legendLabel = new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand, WidthRequest = StaticInfo.ScreenWidth - 50, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };

				if (byNumber)
				{
					legendLabel.Text = string.Format("{0} - {1}", item.S, Convert.ToInt64(item.N));
				}
				else
				{
					legendLabel.Text = string.Format("{0} - {1}", item.S, Convert.ToDouble(item.T).ToString("C"));
				}

				// Colors are picked by position and wrap after fifteen, so the sixteenth item
				// reuses the first hex color.
				var colorBox = new BoxView { Color = Color.FromHex(colors[index % colors.Length]), WidthRequest = 10, HeightRequest = 10, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
				index++;

				legendItemStack.Children.Add(colorBox);
				legendItemStack.Children.Add(legendLabel);
				legendstacklayout.Children.Add(legendItemStack);
			});

			return new Frame() { Content = legendstacklayout, BorderColor = UIStyles.Borders, HasShadow = false, Padding = 0 };
		}
	}
}
