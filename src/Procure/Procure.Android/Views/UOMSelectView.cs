/*
 * Shows the units of measure as a list, without search, and passes the tapped unit's ID, code and
 * name back to the caller. Every time the page appears, GetData fetches all units through
 * UOMController inside ShowLoading. It then uses the main thread to replace the placeholder with
 * the list that GetUoms builds. A tap calls the callback and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Procure.Controllers;
using Procure.Models;
using Procure.Requests;
using Xamarin.Forms;

namespace Procure.Views
{
    public class UOMSelectView : ProcureContentPage
    {
        System.Action<long, string, string> OnSelected { get; set; }
        long SelectedID { get; set; }
        public UOMSelectView(System.Action<long, string, string> onSelect, long selectedID)
        {
            OnSelected = onSelect;
            SelectedID = selectedID;
            Title = "Select Unit Of Measure";
            Content = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Unit_Of_Measure);
        }
        void GetData()
        {
            // With a null callback nothing is fetched and the placeholder remains.
            if (OnSelected != null)
            {
                UOMController controller = new UOMController();
                UnitMeasureRequest request = new UnitMeasureRequest();
                request.AccessToken = Cache.Instance.AccessToken;
                // Unlike the facility and vendor requests, this one sets only the token and ID, so
                // no filter is applied.
                request.ID = 0;
                ShowLoading("", () =>
                {
                    List<UnitMeasureResult> results = controller.GetResult(request);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Content = GetUoms(results);
                        HideLoading();
                    });
                });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Called on every appearance, so the units are fetched again whenever the page comes
            // back into view.
            GetData();
        }
        public StackLayout GetUoms(List<UnitMeasureResult> items)
        {
            var list = new ListView { RowHeight = 50, ItemsSource = items };
            DataTemplate dataTemplate = new DataTemplate(typeof(MasterDbCell));
            list.ItemTemplate = dataTemplate;
            list.HasUnevenRows = true;
            // Preselects the unit matching SelectedID, or nothing when no ID matches.
            list.SelectedItem = items.Where((o) => { return o.ID == SelectedID; }).FirstOrDefault();
            Padding = 0;
            list.ItemTapped += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var r = (UnitMeasureResult)e.Item;
                    // Caller receives ID, Code and Name before the page is popped.
                    OnSelected(r.ID, r.Code, r.Name);
                    App.MDPage.Detail.Navigation.PopAsync();
                });
            };
            var itemStack = new StackLayout { Padding = 0 };
            itemStack.Children.Add(list);
            Content = itemStack;
            // The caller assigns this layout to Content, overriding itemStack.
            return new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { list }
            };
        }
    }
}
