/*
 * Builds a two-tab screen for one record: a timeline of its status history and a list of its
 * notes. StatusPage creates both tabs, and each tab starts with a placeholder. Every time a tab
 * appears, it sends a StatusHistoryRequest through StatusHistoryController using the cached access
 * token. In the callback it moves to the main thread and replaces its content with either a
 * scrolling stack of rows or a "nothing found" placeholder. History rows are TimelineView
 * instances, which pair a dot and a vertical line with the status text. Note rows are NotesView
 * instances, and the two tabs differ in the IsNote flag and the ids they send.
 */
using System;
using Procure.Controllers;
using Procure.Requests;
using Procure.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Procure
{
    /// <summary>
    /// One timeline entry laid out as a horizontal row: on the left a column with a dot and a
    /// vertical line, on the right the status text, whose note height drives the line's length.
    /// </summary>
    public class TimelineView : StackLayout
    {
        /// <summary>
        /// Shared between GetTimeLine, which places it under the dot, and the SizeChanged handler
        /// in GetDetailStack, which resizes it.
        /// </summary>
        private BoxView verticalLine;

        public TimelineView(Status status)
        {
            // This must be assigned before GetDetailStack runs, because GetTimeLine adds this
            // field as a child and would otherwise add null.
            verticalLine = new BoxView
            {
                Color = UIStyles.DarkYellow,
                WidthRequest = 2,
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.Center
            };
            Spacing = 0;
            // Thickness order is left, top, right, bottom, so this gives 10 on the left, 5 on the
            // right and none vertically.
            Padding = new Thickness(10, 0, 5, 0);
            Children.Add(GetDetailStack(status));
        }
        /// <summary>
        /// The text column holds three rows: StatusDef with D, then StatusBy with T, then the
        /// trimmed note. It sits beside the dot-and-line column that GetTimeLine builds.
        /// </summary>
        public StackLayout GetDetailStack(Status status)
        {
            var stack = new StackLayout() { Padding = 0, Spacing = 10, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };

            var stack1 = new StackLayout() { Padding = 0, Spacing = 3, Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };
            var data = new StackLayout() { Padding = 0, Spacing = 15, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };

            var statusLabel = new Label()
            {
                Text = status.StatusDef,
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.SmallBoldText.FontSize,
                FontAttributes = UIStyles.SmallBoldText.FontAttributes,
                FontFamily = UIStyles.SmallBoldText.FontFamily,
                VerticalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Start
            };

            var dateLabel = new Label()
            {
                Text = status.D,
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.SmallBoldText.FontSize,
                FontAttributes = UIStyles.SmallBoldText.FontAttributes,
                FontFamily = UIStyles.SmallBoldText.FontFamily,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Start
            };

            var timeLabel = new Label()
            {
                Text = status.T,
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Start
            };

            var statusByLabel = new Label { Text = status.StatusBy, FontSize = UIStyles.SmallText.FontSize, FontAttributes = UIStyles.SmallText.FontAttributes, FontFamily = UIStyles.SmallText.FontFamily, TextColor = UIStyles.Blue };
            var noteLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = UIStyles.TextBase,
                Text = status.Note.Trim(),
                FontSize = UIStyles.SmallText.FontSize,
                FontAttributes = UIStyles.SmallText.FontAttributes,
                FontFamily = UIStyles.SmallText.FontFamily
            };
            // Fixing the row width at ScreenWidth - 40 lets the EndAndExpand label reach the row's
            // right end. For example, a screen width of 360 gives a 320-wide row, with the time
            // pushed to its right side.
            var statusByRow = new StackLayout { Orientation = StackOrientation.Horizontal, WidthRequest = StaticInfo.ScreenWidth - 40 };
            statusByRow.Children.Add(statusByLabel);
            statusByRow.Children.Add(timeLabel);
            statusByRow.Padding = 0;
            data.Children.Add(statusByRow);

            var statusRow = new StackLayout { Orientation = StackOrientation.Horizontal, WidthRequest = StaticInfo.ScreenWidth - 40 };
            statusRow.Children.Add(statusLabel);
            statusRow.Children.Add(dateLabel);
            statusRow.Padding = 0;
            stack1.Children.Add(statusRow);
            stack1.Children.Add(data);
            stack1.Children.Add(noteLabel);

            var timeLine = GetTimeLine();

            stack.Children.Add(timeLine);
            stack.Children.Add(stack1);

            // The line keeps its initial height of 100 until the note is laid out. After that it
            // becomes 40 plus the note's height, so a 60-high note yields 100 and a 120-high note
            // yields 160. It is recomputed whenever the note's size changes.
            noteLabel.SizeChanged += (sender, e) =>
            {
                verticalLine.HeightRequest = 40 + noteLabel.Height;
            };

            return stack;
        }
        /// <summary>
        /// The dot and the line are stacked with zero spacing so they touch. The line added here is
        /// the same verticalLine instance that the SizeChanged handler resizes.
        /// </summary>
        public StackLayout GetTimeLine()
        {
            var stack = new StackLayout() { Padding = 0, Spacing = 0, Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Start };

            var iamge = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };

            iamge.Source = ImageSource.FromFile("icondot.png");
            stack.Children.Add(iamge);
            stack.Children.Add(verticalLine);
            return stack;
        }

    }
    /// <summary>
    /// Hosts the history and notes tabs for one record. The history tab receives detailId when it
    /// is positive and id otherwise, while the notes tab receives both ids.
    /// </summary>
    public class StatusPage : TabbedPage
    {
        public StatusPage(StausHistoryRequestType type, long id, long detailId)
        {
            // For example, id 12 with detailId 0 loads history for 12, and id 12 with detailId 5
            // loads history for 5.
            var page0 = new StatusHistoryPage(type, detailId > 0 ? detailId : id);
            var page1 = new StatusNotesPage(type, id, detailId);
            Children.Add(page0);
            Children.Add(page1);
        }
    }

    public class StatusHistoryPage : ProcureContentPage
    {
        /// <summary>
        /// This is shown from construction until the first load finishes; LoadData then replaces
        /// Content outright.
        /// </summary>
        PlaceHolderView PlaceHolder { get; set; }
        StausHistoryRequestType Type { get; set; }
        long IdToGet { get; set; }
        public StatusHistoryPage(StausHistoryRequestType type, long id)
        {
            IconImageSource = "history.png";
            Title = "Status history";
            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Status_History);
            Type = type;
            IdToGet = id;
            Content = PlaceHolder;
        }

        /// <summary>
        /// Requests the non-note statuses for IdToGet and rebuilds the tab's whole content from the
        /// result.
        /// </summary>
        void LoadData()
        {
            var controller = new StatusHistoryController();
            var req = new StatusHistoryRequest()
            {
                AccessToken = Cache.Instance.AccessToken,
                Id = IdToGet,
                IsNote = false,
                Type = Type
            };
            controller.GetResult(req, (statuses) =>
            {
                // Content and child views are UI objects, so the rebuild is posted to the main
                // thread rather than run inside the controller's callback.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // An empty result shows the Nothing_Found placeholder instead of the initial
                    // status-history placeholder.
                    if (statuses.Count > 0)
                    {
                        var verticalStack = new StackLayout() { Spacing = 0, Padding = new Thickness(0, 20, 0, 0), Orientation = StackOrientation.Vertical };
                        statuses.ForEach((status) =>
                        {
                            var timeLineView = new TimelineView(status);
                            verticalStack.Children.Add(timeLineView);
                        });
                        // Each load builds a fresh ScrollView, so earlier rows are discarded
                        // rather than appended to.
                        Content = new ScrollView { Content = verticalStack };
                    }
                    else
                    {
                        Content = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Nothing_Found);
                    }

                });
            });
        }

        /// <summary>
        /// The data is reloaded on every appearance, not just the first, so switching back to this
        /// tab refetches and rebuilds the list.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadData();
        }
    }

    /// <summary>
    /// Follows the same placeholder, request and rebuild flow as StatusHistoryPage, but sends
    /// IsNote true with both the id and the detail id.
    /// </summary>
    public class StatusNotesPage : ProcureContentPage
    {
        PlaceHolderView PlaceHolder { get; set; }
        StausHistoryRequestType Type { get; set; }
        long IdToGet { get; set; }
        long DetailIdToGet { get; set; }
        /// <summary>
        /// Unlike the history tab, this tab keeps id and detailId separate instead of choosing one
        /// of them.
        /// </summary>
        public StatusNotesPage(StausHistoryRequestType type, long id, long detailId)
        {
            IconImageSource = "note.png";
            Title = "Notes";
            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Notes);
            Type = type;
            IdToGet = id;

            DetailIdToGet = detailId;
            Content = PlaceHolder;
        }

        void LoadData()
        {
            var controller = new StatusHistoryController();
            var req = new StatusHistoryRequest()
            {
                AccessToken = Cache.Instance.AccessToken,
                Id = IdToGet,
                DetailId = DetailIdToGet,
                IsNote = true,
                Type = Type
            };
            controller.GetResult(req, (statuses) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // As with history, an empty result replaces the notes placeholder with
                    // Nothing_Found.
                    if (statuses.Count > 0)
                    {
                        var verticalStack = new StackLayout() { Spacing = 0, Padding = new Thickness(0, 20, 0, 0), Orientation = StackOrientation.Vertical };
                        statuses.ForEach((status) =>
                        {
                            // Each status is rendered with NotesView instead of TimelineView.
                            var timeLineView = new NotesView(status);
                            verticalStack.Children.Add(timeLineView);
                        });
                        Content = new ScrollView { Content = verticalStack };
                    }
                    else
                    {
                        Content = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Nothing_Found);
                    }

                });
            });
        }

        /// <summary>
        /// Reloads on every appearance, just as the history tab does.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadData();
        }
    }



}
