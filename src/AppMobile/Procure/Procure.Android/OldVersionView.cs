/*
 * Builds a scrollable page with today's date in a bordered card above a button that opens
 * Constants.DownloadURL through Xamarin.Essentials. All content is built once in the constructor
 * through GetNewsMessage. Sizes come from StaticInfo.ScreenWidth and ScreenHeight, so those must
 * be set before this page is created.
 */
using System;
using Xamarin.Forms;

namespace Procure
{
    public class OldVersionView : ProcureContentPage
    {
        private StackLayout dashboardStack;

        public OldVersionView()
        {
            dashboardStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                WidthRequest = StaticInfo.ScreenWidth,
                VerticalOptions = LayoutOptions.StartAndExpand,
            };

            dashboardStack.Children.Add(GetNewsMessage());

            // Height is fixed at screen height minus 100, so content taller than that scrolls
            // inside this view.
            var scrollView = new ScrollView
            {
                Content = dashboardStack,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = StaticInfo.ScreenHeight - 100
            };

            Content = scrollView;
        }

        public StackLayout GetNewsMessage()
        {
            var dateHeaderLabel = new Label
            {
                Text = DateTime.Now.Date.ToShortDateString(),
                TextColor = UIStyles.TextDark,
                FontSize = UIStyles.SubHeading.FontSize,
                FontFamily = UIStyles.SubHeading.FontFamily,
                FontAttributes = UIStyles.SubHeading.FontAttributes,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var dateHeader = new Frame
            {
                Content = dateHeaderLabel,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 10
            };

            var webview = new WebView() {
                BackgroundColor = Color.Red,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 500 ,
                Scale = 2
                };
            webview.Source = Constants.DownloadURL;

            var messageHeader = new Frame
            {
                Content = webview,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 0
            };

            // Half the screen width by 40 high; on a 360-unit screen the button is 180 wide.
            var DownloadBtn = new Button
            {
                Text = "Please Download New Version",
                BackgroundColor = UIStyles.Blue,
                TextColor = Color.White,
                WidthRequest = (StaticInfo.ScreenWidth / 2),
                HeightRequest = 40,
                Font = UIStyles.DefaultBoldText,
                CornerRadius = 0,
                BorderColor = Color.Transparent,
                BorderWidth = 1
            };

            DownloadBtn.Clicked += (sender, e) => {

                // Launcher hands the URI to an app on the device able to open it.
                Xamarin.Essentials.Launcher.TryOpenAsync(new Uri(Constants.DownloadURL));
            };

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand, 
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                Spacing = 5,
                Padding = new Thickness(5, 10, 5, 5)
            };
            // The date card goes above the button in the returned stack.
            stack.Children.Add(dateHeader);
            stack.Children.Add(DownloadBtn);
 
            return stack;
        }
    }
}
