/*
 * Shows a pick list of master-data records and reports the tapped record back to the caller. The
 * constructor only stores the callback, the data and the preselected id, and shows a placeholder
 * for the record type. Each time the page appears, GetData swaps in the real list on the main
 * thread. Tapping a row invokes the callback with that record and then pops the page from
 * App.MDPage's detail navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Procure.Views
{
    public class MasterDataSelectView : ProcureContentPage
    {
        private Action<MasterDbModel> OnSelected { get; set; }
        private long SelectedID { get; set; }
        private List<MasterDbModel> Data { get; set; }
        
        public MasterDataSelectView(Action<MasterDbModel> onSelect, PlaceHolderView.PlaceHolderType type, List<MasterDbModel> data, long selectedID)
        {
            OnSelected = onSelect;
            this.SelectedID = selectedID;
            this.Data = data;

            // The title is "Select " followed by the type's name, with underscores turned into
            // spaces.
            Title = $"Select {type.ToString().Replace("_", " ")}";
            Content = new PlaceHolderView(type);
        }

        void GetData()
        {
            // Without a callback the placeholder stays, because a tap could not be reported.
            if (OnSelected != null)
            {
                // Content is replaced on the UI thread. This runs on every appearance, so
                // returning to the page rebuilds the list.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Content = GetView();
                });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            GetData();
        }

        public StackLayout GetView()
        {
            var list = new ListView { RowHeight = 50 };
            list.ItemsSource = Data;
            var dataTemplate = new DataTemplate(typeof(MasterDbCell));
            list.ItemTemplate = dataTemplate;
            list.HasUnevenRows = true;
            // Preselects the record whose ID equals SelectedID, or nothing if none matches. Data
            // must not be null, or Where throws.
            list.SelectedItem = Data.Where(o => o.ID == SelectedID).FirstOrDefault();
            Padding = 0;

            // Runs on the main thread and calls the callback before popping, so the caller
            // receives the choice before the page closes.
            list.ItemTapped += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() => 
                {
                    var selectedItem = (MasterDbModel)e.Item;
                    OnSelected.Invoke(selectedItem);

                    App.MDPage.Detail.Navigation.PopAsync();
                });
            };

            var view = new StackLayout();
            view.Padding = 0;
            view.Children.Add(list);
            // Sets Content to a stack holding the list; GetData then replaces it with the stack
            // returned below.
            this.Content = view;
            
            var stack = new StackLayout { Orientation = StackOrientation.Vertical };
            stack.VerticalOptions = LayoutOptions.FillAndExpand;
            stack.HorizontalOptions = LayoutOptions.FillAndExpand;
            stack.Children.Add(list);

            return stack;
        }
    }


}
