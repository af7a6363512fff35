/*
 * Builds a bordered card for one Status record: a top row with StatusDef and the date, a second
 * row with StatusBy and the time, then the trimmed note below. The constructor hosts one such
 * card, so each NotesView shows one status entry. GetDetailStack nests the rows in a vertical
 * detail stack, wraps that in a horizontal main stack and returns it inside a Frame that draws the
 * border. Row widths come from StaticInfo.ScreenWidth, so that value must be set before a view is
 * built.
 */
using System;
using Xamarin.Forms;

namespace Procure
{
    public class NotesView : StackLayout
    {

        public NotesView(Status notes)
        {
            // No spacing and no bottom padding, so the card's frame sits right at the bottom edge
            // of this view.
            Spacing = 0;
            Padding = new Thickness(5, 5, 5, 0);

            Children.Add(GetDetailStack(notes));
        }

        /// <summary>
        /// Public, so a caller can build the same card without the padded wrapper. Note must not be
        /// null, because Trim is called on it.
        /// </summary>
        public Frame GetDetailStack(Status status)
        {
            var main = new StackLayout
                        {
                            Padding = 0,
                            Spacing = 10,
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start
                        };
            var detailStack = new StackLayout
                        {
                            Padding = 0,
                            Spacing = 3,
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start
                        };

            var headerStack = new StackLayout
            {
                Padding = 0,
                Spacing = 15,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            var detail = new Label
            {
                Text = status.StatusDef,
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.SmallBoldText.FontSize,
                FontAttributes = UIStyles.SmallBoldText.FontAttributes,
                FontFamily = UIStyles.SmallBoldText.FontFamily,
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            // EndAndExpand on date and time pushes them to the right end of their fixed-width
            // rows, away from the left-aligned StatusDef and StatusBy labels.
            var date = new Label
            {
                Text = status.D,
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.SmallBoldText.FontSize,
                FontAttributes = UIStyles.SmallBoldText.FontAttributes,
                FontFamily = UIStyles.SmallBoldText.FontFamily,
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            var time = new Label
            {
                Text = status.T,
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily,
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            var by = new Label
            {
                Text = status.StatusBy,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily,
                TextColor = UIStyles.Blue
            };

            // Trim removes leading and trailing whitespace and line breaks, so padding stored in
            // the note adds no empty space to the card.
            var note = new Label
                {
                    TextColor = UIStyles.TextBase,
                    Text = status.Note.Trim(),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = UIStyles.SmallText.FontSize,
                    FontAttributes = UIStyles.SmallText.FontAttributes,
                    FontFamily = UIStyles.SmallText.FontFamily
                };

            // Both rows are ScreenWidth - 40 wide; on a 360-unit screen that is 320, leaving room
            // for the view, frame and card padding. The by/time row joins the detail stack through
            // headerStack.
            headerStack.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, WidthRequest = StaticInfo.ScreenWidth - 40, Children = {by, time}, Padding =0 });
            detailStack.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, WidthRequest = StaticInfo.ScreenWidth - 40, Children = { detail, date }, Padding = 0 });
            // The order of these adds fixes the on-screen order: StatusDef/date row, then
            // StatusBy/time row, then the note.
            detailStack.Children.Add(headerStack);
            detailStack.Children.Add(note);
            main.Children.Add(detailStack);

            return new Frame
            {
                Content = main,
                BorderColor = UIStyles.Borders,
                HasShadow = false,
                Padding = 5
            };
        }
    }
}
