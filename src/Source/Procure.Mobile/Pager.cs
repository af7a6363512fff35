/*
 * Provides a paging control for a list identified by a title: a stepper moves between pages, a
 * picker sets the page size, and a Go button stores both in the Paging entry that Cache.Instance
 * keeps for that title before calling the optional callback. Stepper and picker changes only
 * update the control's own state and label; nothing reaches the cache until Go is pressed. The
 * page count is derived from TotalItems and PageSize, and the whole layout is built only when
 * there is at least one page. Paging holds the per-title page and page size.
 */
using System;
using Xamarin.Forms;

namespace Procure
{
    public class Pager : StackLayout
    {
        int _pageNumber;
        public int PageNumber
        {
            get
            {
                return _pageNumber;
            }
            set
            {
                // A page of 0 is stored as 1, which also covers the stepper's minimum of 0; once
                // the stepper exists, every change refreshes its range, its value and the "Page X
                // of Y" label.
                _pageNumber = value == 0 ? 1 : value;
                if (pageStepper != null)
                {
                    pageStepper.Maximum = MaxPages;
                    pageStepper.Minimum = 0;
                    pageStepper.Value = PageNumber;
                    stepperLabel.Text = PageDetailString;
                }
            }
        }

        int _pageSize;
        public int PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                _pageSize = value;
                // After the stepper exists, a new page size sends the user back to page 1, because
                // the old page may be past the new last page.
                if (pageStepper != null)
                {
                    PageNumber = 1;
                }
            }
        }

        int _totalItems;
        public int TotalItems
        {
            get
            {
                return _totalItems;
            }
            set
            {
                _totalItems = value;
            }
        }

        public int MaxPages
        {
            get
            {
                // Rounds up: 95 items at 10 per page give 9 + 1 = 10 pages, and 0 items give 0
                // pages.
                return ((TotalItems) / PageSize) + ((TotalItems % PageSize) > 0 ? 1 : 0);
            }
        }
        public string PageDetailString
        {
            get
            {
                return $"Page {PageNumber} of {MaxPages}";
            }
        }
        public string TotalString
        {
            get
            {
                return $"Total :{TotalItems}";
            }
        }

        private Stepper pageStepper;
        private Label stepperLabel;
        public Pager(string title, int total, Action onPageChange = null)
        {

            // This runs while pageStepper is still null, so the setter leaves PageNumber alone
            // here.
            PageSize = Cache.Instance.GetOrSetPaging(title).PageSize;
            //Create the picker to change the number of records per page
            var pageSizePicker = new Picker() { SelectedIndex = 0, WidthRequest = 50, VerticalOptions = LayoutOptions.CenterAndExpand };
            pageSizePicker.Items.Add("10");
            pageSizePicker.Items.Add("25");
            pageSizePicker.Items.Add("50");
            pageSizePicker.Items.Add("100");
            pageSizePicker.SelectedIndexChanged += (sender, args) =>
            {
                if (pageSizePicker.SelectedIndex == -1)
                {
                    PageSize = Convert.ToInt32(pageSizePicker.Items[0]);
                }
                else
                {
                    PageSize = Convert.ToInt32(pageSizePicker.Items[pageSizePicker.SelectedIndex]);
                }
            };
            
            // The handler is attached first, so this assignment runs it whenever the index
            // changes; a cached size that is not in the list gives IndexOf -1, and the handler
            // then sets PageSize to 10.
            pageSizePicker.SelectedIndex = pageSizePicker.Items.IndexOf(PageSize.ToString());
            TotalItems = total;
            // TotalItems must be set before this line because MaxPages depends on it; the cached
            // page is clamped to the last page, e.g. page 7 with 3 pages becomes 3, and 0 pages
            // gives 0, which the setter stores as 1.
            PageNumber = Math.Min(Cache.Instance.GetOrSetPaging(title).Page, MaxPages);
            // With no items the Pager stays empty: no stepper, label, picker or Go button is
            // added.
            if (MaxPages > 0)
            {
                //Page stepper (position indicator)
                pageStepper = new Stepper { Maximum = MaxPages, Minimum = 0, Value = PageNumber, Increment = 1, VerticalOptions = LayoutOptions.StartAndExpand, };
                //Stepper Label
                stepperLabel = new Label
                {
                    Text = PageDetailString,
                    TextColor = UIStyles.Blue,
                    FontSize = UIStyles.CellHeading.FontSize,
                    FontAttributes = UIStyles.CellHeading.FontAttributes,
                    FontFamily = UIStyles.CellHeading.FontFamily,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };

                Label pageSizeLabel = new Label
                {
                    Text = "Page Size :",
                    TextColor = UIStyles.Blue,
                    FontSize = UIStyles.CellHeading.FontSize,
                    FontAttributes = UIStyles.CellHeading.FontAttributes,
                    FontFamily = UIStyles.CellHeading.FontFamily,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                Label totalItemsLabel = new Label
                {
                    Text = TotalString,
                    TextColor = UIStyles.Blue,
                    FontSize = UIStyles.CellHeading.FontSize,
                    FontAttributes = UIStyles.CellHeading.FontAttributes,
                    FontFamily = UIStyles.CellHeading.FontFamily,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                //When Go is clicked
                var Go = new Button { ImageSource = "ok.png", HeightRequest = 50, WidthRequest = 50, VerticalOptions = LayoutOptions.CenterAndExpand };
                Go.Clicked += (sender, e) =>
                {
                    // Both values go into the same cache entry before the callback runs, so the
                    // callback can read them from the cache.
                    Cache.Instance.GetOrSetPaging(title).Page = PageNumber == 0 ? 1 : PageNumber;
                    Cache.Instance.GetOrSetPaging(title).PageSize = PageSize;
                    onPageChange?.Invoke();
                };
                pageStepper.ValueChanged += (sender, e) =>
                {
                    // Stepper values are doubles; the cast and the PageNumber setter keep the page
                    // a whole number and at least 1.
                    PageNumber = (int)e.NewValue;
                };

                //Assemble layout
                Orientation = StackOrientation.Vertical;
                Spacing = 5;
                WidthRequest = StaticInfo.ScreenWidth;
                Padding = new Thickness(5, 5, 5, 5);

                //horizontal layout for the left and center(stepper)
                Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Padding = 0,
                    Children =
                    {
                        pageStepper,
                        stepperLabel
                    }
                });

                Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Spacing = 0,
                    Children =
                    {
                        totalItemsLabel,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Spacing = 0,
                            Children =
                            {
                                pageSizeLabel,
                                pageSizePicker
                            }
                        }
                    }
                });

                Children.Add(Go);
            }
        }

    }


    public class Paging
    {
        public string Name { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
        /// <summary>
        /// A new entry starts at page 1 with 10 items per page, which is the first choice in the
        /// Pager's size picker.
        /// </summary>
        public Paging(string name)
        {
            Name = name;
            Page = 1;
            PageSize = 10;

        }
    }
}
