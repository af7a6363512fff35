/*
 * Shows a searchable list of facilities, optionally narrowed by vendor, and passes the tapped
 * facility's ID, code and name back to the caller. Each time the page appears, OnAppearing calls
 * GetData, which queries FacilitiesController inside ShowLoading. It then switches to the main
 * thread to swap the placeholder content for the list that GetFacilities builds. A tap runs the
 * caller's callback and then pops this page off App.MDPage.Detail's navigation stack.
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
    public class FacilitiesSelectView : ProcureContentPage
    {
        System.Action<long, string, string> OnSelected { get; set; }
        long SelectedID { get; set; }
        long VendorID { get; set; }
        /// <summary>
        /// Copied into FacilityRequest.All on every fetch.
        /// </summary>
        bool All { get; set; }
        public FacilitiesSelectView(System.Action<long, string, string> onSelect, long selectedID, long vendorID, bool all = false)
        {
            OnSelected = onSelect;
            SelectedID = selectedID;
            VendorID = vendorID;
            Title = "Select Facility";
            All = all;
            Content = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Facility);
        }
        void GetData()
        {
            // Without a callback no fetch happens, so the placeholder from the constructor stays
            // on screen.
            if (OnSelected != null)
            {
                FacilitiesController controller = new FacilitiesController();
                FacilityRequest request = new FacilityRequest();
                request.AccessToken = Cache.Instance.AccessToken;
                request.ID = 0;
                request.All = All;
                request.VendorID = VendorID;
                ShowLoading("", () =>
                {
                    List<FacilityResult> results = controller.GetResult(request);
                    // Content and HideLoading are UI work, so they are sent to the main thread
                    // rather than run from wherever the ShowLoading callback executes.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Content = GetFacilities(results);
                        HideLoading();
                    });
                });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Because the fetch sits here and not in the constructor, it runs again each time the
            // page reappears and rebuilds the list.
            GetData();
        }

        public StackLayout GetFacilities(List<FacilityResult> facilities)
        {
            var list = new ListView { RowHeight = 50, ItemsSource = facilities };
            var sb = new SearchBar() { Placeholder = "Search facilities" };
            sb.TextChanged += (sender, e) =>
            {
                // Every keystroke rebuilds the list from the full facilities list, not from the
                // last filtered result. An empty box shows everything. The match is
                // case-sensitive, so "Ware" matches "Warehouse 1" but not "warehouse 2". A
                // facility with a null Name never matches non-empty text, because null == true is
                // false.
                list.ItemsSource = facilities.Where((o) => { return string.IsNullOrEmpty(sb.Text) || o.Name?.Contains(sb.Text) == true; }).ToList();
            };

            sb.SearchButtonPressed += (sender, e) =>
            {
                list.ItemsSource = facilities.Where((o) => { return string.IsNullOrEmpty(sb.Text) || o.Name?.Contains(sb.Text) == true; }).ToList();
            };
            DataTemplate dataTemplate = new DataTemplate(typeof(MasterDbCell));
            list.ItemTemplate = dataTemplate;
            list.HasUnevenRows = true;
            // Highlights the entry whose ID equals SelectedID; if none matches, FirstOrDefault
            // gives null and nothing is highlighted.
            list.SelectedItem = facilities.Where((o) => { return o.ID == SelectedID; }).FirstOrDefault();
            Padding = 0;
            list.ItemTapped += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var r = (FacilityResult)e.Item;
                    // The callback runs before the pop, so the caller has the chosen values by the
                    // time the page closes.
                    OnSelected(r.ID, r.Code, r.Name);
                    App.MDPage.Detail.Navigation.PopAsync();
                });
            };
            var itemStack = new StackLayout { Padding = 0 };
            itemStack.Children.Add(sb);
            itemStack.Children.Add(list);
            Content = itemStack;
            // GetData assigns this returned layout to Content, replacing itemStack set just above.
            return new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { sb, list }
            };
        }
    }
}
