/*
 * Base cell holding static factories that the invoice cell uses to build its rows: labelled value
 * rows, info and detail labels in the shared small text style, a status-history row, and
 * navigation to the status page. The factories return new, unbound views. Callers attach bindings
 * afterwards, and each bound path resolves against the cell's item through inherited binding
 * context.
 */
using System;
using Procure.Models;
using Procure.Requests;
using Xamarin.Forms;

namespace Procure
{
	public class ProcureCell:ViewCell
	{
        /// <summary>
        /// Overwrites the passed view's VerticalOptions to centre it beside the label, so any
        /// vertical setting the caller gave the view is lost; options then place the label-and-view
        /// pair within its parent row.
        /// </summary>
        protected static StackLayout GetViewWithLabel<T>(string text, T view, LayoutOptions options) where T:View
        {
            view.VerticalOptions = LayoutOptions.CenterAndExpand;
            return new StackLayout{
                Orientation= StackOrientation.Horizontal, HorizontalOptions = options, Spacing = 0, Padding=0,
                Children = {GetInfoLabel(text), view}
            };
        }
        /// <summary>
        /// Appends " :" to the text, so "Order" is shown as "Order :".
        /// </summary>
        protected static Label GetInfoLabel(string text)
        {
            return new Label { Text = text + " :", TextColor = UIStyles.Blue, 
                HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions=LayoutOptions.CenterAndExpand,
                FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily
            };
        }

        protected static Label GetDetailLabel()
        {
            return new Label { TextColor = UIStyles.Blue, HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes,FontFamily = UIStyles.SmallText.FontFamily};
        }
        protected static Label GetBoldDetailLabel()
        {
            return new Label
            {
                TextColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallBoldText.FontSize, FontAttributes = UIStyles.SmallBoldText.FontAttributes, FontFamily = UIStyles.SmallBoldText.FontFamily
            };
        }

        /// <summary>
        /// Both the View button and a tap anywhere on the row call onClick with the bound item.
        /// Each binds its command parameter to ".", the inherited binding context, and casts it to
        /// T, so the cast throws if the cell's item is not a T. For a reference-type T, a null item
        /// is passed on as null.
        /// </summary>
        protected static StackLayout GetStatusHistoryButton<T>(Action<T> onClick)
        {
            var statusBtn = new Label
            {
                TextColor = UIStyles.Blue, Text = "Status History & Notes",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var btn = new Button
            {
                Text = "View", TextColor= UIStyles.Blue, HeightRequest = Util.OnPlatform(55, 60, 80),
                BackgroundColor = Color.Transparent, 
                FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily
            };
            btn.SetBinding(Button.CommandParameterProperty, new Binding("."));
            btn.Clicked += (sender, e) => 
            {
                onClick((T)((Button)sender).CommandParameter);
            };
            var statusLayout = new StackLayout{
                Padding = new Thickness(0, 5, 0,5),
                Orientation = StackOrientation.Horizontal,
                Children = {statusBtn,new CaretButton(btn)}
            };
            var statusLayoutTap = new TapGestureRecognizer();
            statusLayoutTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            statusLayoutTap.Tapped += (sender, e) =>
            {
                onClick((T)((TappedEventArgs)e).Parameter);
            };
            statusLayout.GestureRecognizers.Add(statusLayoutTap);
            return statusLayout;
        }

        /// <summary>
        /// Pushes a new StatusPage onto the navigation stack of the App.MDPage detail page without
        /// awaiting it, so the method returns before the page is shown; detailId defaults to 0.
        /// </summary>
        protected static void GotoStatusPage(StausHistoryRequestType type,  long id, long detailId = 0)
        {
            var page = new StatusPage(type, id, detailId);
            App.MDPage.Detail.Navigation.PushAsync(page);
        }
	}
}
