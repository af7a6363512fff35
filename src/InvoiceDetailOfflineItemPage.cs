/*
 * Shows one offline invoice line item for editing. The constructor shows only a placeholder, and
 * the first OnAppearing adds an "ok" toolbar button and swaps the placeholder for a scrollable
 * form bound to the item. Quantity and Price entries copy the item's formatted total into the
 * read-only Total entry whenever their text changes. The unit-of-measure and GL rows push
 * selection pages whose callbacks write the chosen id and code into the item and into the tapped
 * label through App.MasterLabel. The satellite menu is added on every appearance and removed on
 * every disappearance.
 */
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Procure.Views;

namespace Procure
{
    public class InvoiceDetailOfflineItemPage : ProcureContentPage, IHaveSatelliteMenu 
    {
        ListView MainListView { get; set; }
        /// <summary>
        /// The item being edited, passed in by the caller. It is the BindingContext of every entry
        /// and label, so edits and selection callbacks change this object directly.
        /// </summary>
        InvoiceDetailOfflineItem Result;
        StackLayout MainStack { get; set; }
        /// <summary>
        /// Shown until LoadData removes it and appends the real form.
        /// </summary>
        Procure.Views.PlaceHolderView PlaceHolder { get; set; }
        /// <summary>
        /// Starts as a detached Entry that is not in the layout. GetTextFrame replaces it with the
        /// on-screen Total entry when the "Total" row is built.
        /// </summary>
        Entry TotalEntry { get; set; }
        /// <summary>
        /// Shared width and height requests for every entry and value label built below.
        /// </summary>
        int textWidth = 200;
        int textHeight = 30;

        public InvoiceDetailOfflineItemPage (InvoiceDetailOfflineItem item) 
        {
            this.Result = item;
            // Records the item's code in the shared cache before any view is built, so other code
            // reading Cache.Instance sees this item as selected.
            Cache.Instance.SelectedCode = item.ItemCode;
            Padding = 0;
            Title = "Items";
            PlaceHolder = new Procure.Views.PlaceHolderView(Procure.Views.PlaceHolderView.PlaceHolderType.Offline_Invoice_Detail_Item);
            TotalEntry = new Entry();
            // Only the placeholder and a border line exist at this point; the form is built later,
            // on the first OnAppearing.
            Content = BuildLayout ();
        }

        /// <summary>
        /// Returns the item given to the constructor; LoadData ignores the returned value.
        /// </summary>
        InvoiceDetailOfflineItem GetDataFromServer()
        {
            return Result;
        }

        /// <summary>
        /// OnAppearing calls this only while the toolbar is still empty, so the form is appended
        /// just once and the placeholder removal happens only then.
        /// </summary>
        void LoadData(bool getFromserver = true)
        {
            if (getFromserver) { GetDataFromServer(); }
            MainStack.Children.Remove(PlaceHolder);
            MainStack.Children.Add(GetInvoiceDetailView());
        }

        Increamenter GetIncreamenter()
        {
            return new Increamenter(Title, () => { Result.DecimalIncreaseBy = Cache.Instance.DecimalIncreaseBy; Result.IncreaseBy = Cache.Instance.IncreaseBy; });
        }

        StackLayout GetMenu()
        {
            var menu = new StackLayout { BackgroundColor = Color.Transparent, Orientation = StackOrientation.Horizontal, Spacing = 0, Padding = new Thickness(5, 5, 5, 5) };
            var increamenter = GetIncreamenter();
            menu.Children.Add(increamenter);
            var line = new LineView(LineType.Horizontal);//* Line
            var menuWithLineAbove = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0, Padding = 0 };
            menuWithLineAbove.Children.Add(menu);
            menuWithLineAbove.Children.Add(line);
            return menuWithLineAbove;
        }

        /// <summary>
        /// Keeps the root stack in MainStack, because LoadData and the Info view insert and remove
        /// children on it later.
        /// </summary>
        StackLayout BuildLayout()
        {
            var result = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 1.2 };
            result.Children.Add(PlaceHolder); result.Children.Add(new LineView(LineType.Horizontal) { Color = UIStyles.Borders });
            MainStack = result; return MainStack;
        }
        Label GetGlCodeLabel()
        {
            var glLabel = new Label { Text = "Select GL", BackgroundColor = Color.White, TextColor = UIStyles.Blue, WidthRequest = textWidth, HeightRequest = textHeight, FontSize = UIStyles.SmallText.FontSize, FontFamily = UIStyles.SmallText.FontFamily, FontAttributes = UIStyles.SmallText.FontAttributes, BindingContext = Result };
            glLabel.SetBinding(Label.TextProperty, "Gl");

            var labelTapped = new TapGestureRecognizer();
            labelTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            labelTapped.Tapped += (sender, e) =>
            {
                App.MasterLabel = glLabel;
                var p = (e as TappedEventArgs).Parameter;
                if (p is InvoiceDetailOfflineItem)
                {
                    Device.BeginInvokeOnMainThread(() => App.MDPage.Detail.Navigation.PushAsync(new GLSelectView((id, code, name) => { Result.GlId = id; Result.Gl = code; glLabel.Text = code; }, Result, true)));
                }
            };
            glLabel.GestureRecognizers.Add(labelTapped);
            return glLabel;
        }
        Label GetUMCodeLabel()
        {
            var umLabel = new Label { Text = "Select UM", BackgroundColor = Color.White, TextColor = UIStyles.Blue, WidthRequest = textWidth, HeightRequest = textHeight, FontSize = UIStyles.SmallText.FontSize, FontFamily = UIStyles.SmallText.FontFamily, FontAttributes = UIStyles.SmallText.FontAttributes, BindingContext = Result };
            umLabel.SetBinding(Label.TextProperty, "UmCode");
            var labelTapped = new TapGestureRecognizer();
            labelTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            labelTapped.Tapped += (sender, e) =>
            {
                App.MasterLabel = umLabel;
                if (((TappedEventArgs)e).Parameter is InvoiceDetailOfflineItem)
                {
                    Device.BeginInvokeOnMainThread(() => App.MDPage.Detail.Navigation.PushAsync(new UOMSelectView((id, code, name) => { Result.UmID = id; Result.UmCode = code; umLabel.Text = code; }, Result.UmID)));
                }
            };
            umLabel.GestureRecognizers.Add(labelTapped);
            return umLabel;
        }
        /// <summary>
        /// Builds a titled frame around a numeric entry, which is disabled when the cache is
        /// view-only. The TextChanged handler reads the TotalEntry field at event time rather than
        /// at build time. Because of this, it reaches the Total entry that GetInvoiceDetailView
        /// creates after the Quantity and Price rows.
        /// </summary>
        Frame GetDeciamlTextFrame(string placeHolder, string binding, Color bgColor)
        {
            var entry = new Entry { Placeholder = placeHolder, BackgroundColor = bgColor, TextColor = UIStyles.Blue, WidthRequest = textWidth, HeightRequest = textHeight, Keyboard = Keyboard.Numeric, IsEnabled = !Cache.Instance.IsViewOnly, BindingContext = Result };
            entry.SetBinding(Entry.TextProperty, binding);
            entry.TextChanged += (sender, e) => { TotalEntry.Text = Result.TotalFormatted; };
            var frame = new Frame { HeightRequest = 60, BorderColor = UIStyles.Borders, HasShadow = false, Padding = 5, BackgroundColor = bgColor };
            var st = new StackLayout { HeightRequest = 60, VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.StartAndExpand, BackgroundColor = bgColor };
            st.Children.Add(new Label { HorizontalOptions = LayoutOptions.StartAndExpand, TextColor = UIStyles.Blue, Text = placeHolder, FontSize = UIStyles.CellHeading.FontSize, FontAttributes = UIStyles.CellHeading.FontAttributes,FontFamily= UIStyles.CellHeading.FontFamily }); st.Children.Add(new LineView(LineType.Horizontal));
            st.Children.Add(entry);
            frame.Content = st;
            return frame;
        }
        /// <summary>
        /// The placeholder text chooses the behaviour. Only "Total" makes the entry read-only and
        /// stores it in TotalEntry. For example, ("Total", "TotalFormatted", Row) yields a disabled
        /// entry that the decimal entries update, while ("Item Name", "ItemName", AlternateRow)
        /// yields an ordinary editable entry.
        /// </summary>
        Frame GetTextFrame(string placeHolder, string binding, Color bgColor)
        {
            var entry = new Entry { Placeholder = placeHolder, BackgroundColor = bgColor, TextColor = UIStyles.Blue, WidthRequest = textWidth, HeightRequest = textHeight, BindingContext = Result };
            entry.SetBinding(Entry.TextProperty, binding);
            if (placeHolder == "Total")
            {
                TotalEntry = entry;
                entry.IsEnabled = false;
            }
            var frame = new Frame { HeightRequest = 60, BorderColor = UIStyles.Borders, HasShadow = false, Padding = 5, BackgroundColor = bgColor };
            var st = new StackLayout { HeightRequest = 60, VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.StartAndExpand, BackgroundColor = bgColor };
            st.Children.Add(new Label { HorizontalOptions = LayoutOptions.StartAndExpand, TextColor = UIStyles.Blue, Text = placeHolder, FontSize = UIStyles.CellHeading.FontSize, FontAttributes = UIStyles.CellHeading.FontAttributes, FontFamily = UIStyles.CellHeading.FontFamily }); st.Children.Add(new LineView(LineType.Horizontal));
            st.Children.Add(entry);
            frame.Content = st;
            return frame;
        }

        /// <summary>
        /// aPage is created once, by the caller, and the same instance is pushed on every tap. The
        /// CommandParameter binding to "." resolves to the label's BindingContext, the item, so the
        /// type check passes. Before pushing, the tap stores this label in App.MasterLabel, because
        /// the selection callbacks set App.MasterLabel.Text to the chosen code.
        /// </summary>
        Frame GetComboFrame(string placeHolder, string binding, Color bgColor, ProcureContentPage aPage)
        {
            var label = new Label { Text = placeHolder, BackgroundColor = bgColor, TextColor = UIStyles.Blue, WidthRequest = textWidth, HeightRequest = textHeight, FontSize = UIStyles.SmallText.FontSize, FontFamily = UIStyles.SmallText.FontFamily, FontAttributes = UIStyles.SmallText.FontAttributes, BindingContext = Result };
            label.SetBinding(Label.TextProperty, binding);
            var labelTapped = new TapGestureRecognizer();
            labelTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            labelTapped.Tapped += (sender, e) =>
            {
                App.MasterLabel = label;
                var p = (e as TappedEventArgs).Parameter;
                if (p is InvoiceDetailOfflineItem)
                {
                    Device.BeginInvokeOnMainThread(() => App.MDPage.Detail.Navigation.PushAsync(aPage));
                }
            };
            label.GestureRecognizers.Add(labelTapped);
            var frame = new Frame { HeightRequest = 60, BorderColor = UIStyles.Borders, HasShadow = false, Padding = 5, BackgroundColor = bgColor };
            var st = new StackLayout { HeightRequest = 60, VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.StartAndExpand, BackgroundColor = bgColor };
            st.Children.Add(new Label { HorizontalOptions = LayoutOptions.StartAndExpand, TextColor = UIStyles.Blue, Text = placeHolder, FontSize = UIStyles.CellHeading.FontSize, FontAttributes = UIStyles.CellHeading.FontAttributes, FontFamily = UIStyles.CellHeading.FontFamily }); st.Children.Add(new LineView(LineType.Horizontal));
            st.Children.Add(label);
            frame.Content = st;
            return frame;
        }


        /// <summary>
        /// The row order matters. Total is built last, so TotalEntry points at the visible entry
        /// before any Quantity or Price text change can fire. The row backgrounds alternate between
        /// Row and AlternateRow.
        /// </summary>
        ScrollView GetInvoiceDetailView()
        {
            var st = new StackLayout { Spacing = 5, Margin = new Thickness(0, 0, 0, 0), Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand };
            st.Children.Add(GetTextFrame("Item Number", "ItemCode", UIStyles.Row));
            st.Children.Add(GetTextFrame("Item Name", "ItemName", UIStyles.AlternateRow));
            // The callback updates the label through App.MasterLabel, which the tap handler set to
            // this row's label just before pushing the page. It also stores the unit id and code
            // on the item.
            st.Children.Add(GetComboFrame("Unit Of Measure", "UmCode", UIStyles.Row, new UOMSelectView((id, code, name) => { App.MasterLabel.Text = code; Result.UmID = id; Result.UmCode = code; }, Result.UmID)));
            // Works the same way for the GL row, writing GlId and Gl on the item. The selection
            // page also receives the item itself and true.
            st.Children.Add(GetComboFrame("GL Code", "Gl", UIStyles.AlternateRow, new GLSelectView((id, code, name) => { App.MasterLabel.Text = code; Result.GlId = id; Result.Gl = code; }, Result, true)));
            st.Children.Add(GetDeciamlTextFrame("Quantity", "Qty", UIStyles.Row));
            st.Children.Add(GetDeciamlTextFrame("Price", "Price", UIStyles.AlternateRow));
            st.Children.Add(GetTextFrame("Total", "TotalFormatted", UIStyles.Row));
            return new ScrollView { Content = st };
        }
        /// <summary>
        /// Info inserts an InfoView at the top of MainStack. Its close callback removes whatever
        /// child is at index 0, so it relies on the InfoView still being first.
        /// </summary>
        public void OnSetelliteMenuSelect(ContextMenuItem selectedItem)
        {
            if (selectedItem == ContextMenuItem.Info)
            {
                MainStack.Children.Insert(0, new InfoView(() => { MainStack.Children.RemoveAt(0); }));
            }
        }

        /// <summary>
        /// Builds a menu with a single Info entry, routes selections to OnSetelliteMenuSelect and
        /// registers it through AddSatelliteMenu.
        /// </summary>
        public void InitSatelliteMenu()
        {
            // Create SatalliteMenu
            var satMenu = new SatelliteMenuDetails()
            {
                OnSelect = OnSetelliteMenuSelect,
                MainButtonImage = "plus",
                Items = new System.Collections.Generic.List<SatelliteMenuDetail>(),
            };
            satMenu.Items.Add(new SatelliteMenuDetail(ContextMenuItem.Info));
            AddSatelliteMenu(satMenu);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // An empty toolbar marks the first appearance. Returning from a selection page calls
            // OnAppearing again, and this check keeps the ok button and the form from being added
            // twice.
            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(new ToolbarItem("ok", "ok.png", () =>
                {
                    // Validate returns error text; a null or empty result counts as valid and the
                    // page goes back at once.
                    var err = Result.Validate();
                    if (!string.IsNullOrEmpty(err))
                    {
                        // The accept button "Fix it!" yields true and keeps the page open. Cancel
                        // yields false, and the continuation then goes back even though the item
                        // failed validation.
                        DisplayAlert("Procure", err, "Fix it!", "Cancel").ContinueWith(
                            (choice) =>
                            {
                                if (choice.Result == false) 
                                { 
                                    GoBack(); 
                                }
                            });
                        return;
                    }
                    GoBack();
                }, ToolbarItemOrder.Default, 0));
                LoadData();
            }
            // Runs on every appearance; OnDisappearing removes the menu, so each visit adds
            // exactly one.
            InitSatelliteMenu();
        }

        /// <summary>
        /// Adds no behaviour and leaves back navigation to the base page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RemoveSatelliteMenu();
        }
    }
}
