/*
 * Builds a full-screen white help panel whose instruction lines depend on the page name held in
 * Cache.Instance.CurrentPageName. The constructor lays out the panel and wires the caller's onTap
 * action to both a tap anywhere on the panel and a click on the Close button, so the caller
 * decides what dismissing it means. GetLabels runs once during construction, so the text reflects
 * the page at the moment the panel is created and does not change afterwards.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Procure
{

    public class InfoView : StackLayout
    {
        /// <summary>
        /// onTap runs on every tap of the panel and every Close click; it is not null-checked, so a
        /// null action would throw when either event fires.
        /// </summary>
        public InfoView(Action onTap)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => onTap();
            // Requests the full screen width and height from StaticInfo rather than sizing to its
            // content.
            WidthRequest = StaticInfo.ScreenWidth;
            HeightRequest = StaticInfo.ScreenHeight;
            IsVisible = true;
            BackgroundColor = Color.White;
            // EndAndExpand pushes the button to the bottom of the vertical stack, below the
            // instruction labels, however few lines the page has.
            var closeButton = new Xamarin.Forms.Button
            {
                Text = "Close",
                TextColor = Color.White,
                Font = UIStyles.DefaultBoldText,
                BackgroundColor =UIStyles.Blue,
                WidthRequest = 150,
                HeightRequest = 40,
                CornerRadius = 0,
                BorderColor =Color.Transparent,
                BorderWidth = 1,
                VerticalOptions = LayoutOptions.EndAndExpand,
            };
            closeButton.Clicked += (sender, e) => onTap();
            Padding = new Thickness(5, 10, 5, 5);
            Orientation = StackOrientation.Vertical;
            // Labels are added before the button, which fixes the top-to-bottom order.
            Children.Add(GetLabels());
            Children.Add(closeButton);
            GestureRecognizers.Add(tap);

        }

        /// <summary>
        /// Returns a new vertical stack with an "Instructions :" heading followed by one label per
        /// entry chosen for the current page.
        /// </summary>
        public StackLayout GetLabels()
        {
            var contextMenEntry1 = "  * Left Hamburger icon bring up page menu";
            var contextMenEntry2 = "  * Setting button (top right) brings up the search and paging option";
            var contextMenEntry3 = "  * Plus button (bottom left) to bring contextual menu for the page";
            var contextMenEntry4 = "  * You can click the Plus button again to close the menu";
            var contextMenEntry5 = "  * To change the quantity click on Steppers";
            var contextMenEntry6 = "  * For Decimal quantity there are two steppers, first for the whole number and second for the decimal point number.";
            var loginMenEntry1 = "  * Enter portal id, user id and password and click login";
            var loginMenEntry2 = "  * if you have sigle sign on, please use single sign on tab and paste the key as SSO Key";


            var entries = new List<string>();


            // A page with no matching case adds no entries, leaving only the heading. Order pages
            // get all six lines, including the two about steppers; Login reuses the hamburger-menu
            // line after its two login lines; invoice pages get the first four menu lines but none
            // about steppers.
            switch (Cache.Instance.CurrentPageName)
            {
                case PageNames.Orders:
                case PageNames.Order_Approvals:
                    entries.AddRange(new[]
                    {
                        contextMenEntry1,
                        contextMenEntry2,
                        contextMenEntry3,
                        contextMenEntry4,
                        contextMenEntry5,
                        contextMenEntry6
                    });
                    break;
                case PageNames.Login:
                    entries.AddRange(new[]
                    {
                        loginMenEntry1,
                        loginMenEntry2,
                        contextMenEntry1
                    });
                    break;
                case PageNames.Invoices:
                case PageNames.Invoice_Approvals:
                case PageNames.Invoice_Holds:
                    entries.Add(contextMenEntry1);
                    entries.Add(contextMenEntry2);
                    entries.Add(contextMenEntry3);
                    entries.Add(contextMenEntry4);
                    break;
            }

            var labelStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 5,
                Spacing = 5,
            };

            labelStack.Children.Add(new Label
            {
                TextColor = UIStyles.TextBase,
                Text = "Instructions :",
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.Heading.FontSize,
                FontAttributes = UIStyles.Heading.FontAttributes,
                FontFamily = UIStyles.Heading.FontFamily
            });

            // Each entry becomes its own label in list order, styled with the cell-heading font
            // rather than the heading font used above.
            entries.ForEach(text => { labelStack.Children.Add( new Label
                {
                  TextColor = UIStyles.TextBase,
                  Text = text,
                  HorizontalOptions = LayoutOptions.StartAndExpand,
                  FontSize = UIStyles.CellHeading.FontSize,
                  FontAttributes = UIStyles.CellHeading.FontAttributes,
                  FontFamily = UIStyles.CellHeading.FontFamily
                });
            });


            return labelStack;
        }



    }
}
