/*
 * Shows a searchable vendor list, filtered by facility and an offline flag, and passes the tapped
 * vendor's ID, code and name back to the caller. On each appearance, GetData builds a
 * VendorRequest from the stored FacilityID and IsOffline and runs VendorsController inside
 * ShowLoading. On the main thread it then replaces the placeholder with the list from GetVendors.
 * Tapping a row fires the callback and pops the page from App.MDPage.Detail's navigation stack.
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
    public class VendorsSelectView : ProcureContentPage
    {
        System.Action<long, string, string> OnSelected { get; set; }
        long SelectedID { get; set; }
        long FacilityID { get; set; }
        bool IsOffline { get; set; }
        /// <summary>
        /// This overload always sets IsOffline to true. FacilityID defaults to 0 when omitted.
        /// </summary>
        public VendorsSelectView(System.Action<long, string, string> onSelect, long selectedID, long facilityID = 0)
        {
            OnSelected = onSelect;
            SelectedID = selectedID;
            FacilityID = facilityID;
            Title = "Select Vendor";
            IsOffline = true;
            Content = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Vendor);
        }

        /// <summary>
        /// Same as the overload above, except the caller chooses IsOffline.
        /// </summary>
        public VendorsSelectView(System.Action<long, string, string> onSelect, long selectedID, bool isOffline, long facilityID = 0)
        {
            OnSelected = onSelect;
            SelectedID = selectedID;
            FacilityID = facilityID;
            Title = "Select Vendor";
            IsOffline = isOffline;
            Content = new PlaceHolderView(PlaceHolderView.PlaceHolderType.Vendor);
        }

        void GetData()
        {
            // No callback means no request; the vendor placeholder stays visible.
            if (OnSelected != null)
            {
                VendorsController controller = new VendorsController();
                VendorRequest request = new VendorRequest();
                request.AccessToken = Cache.Instance.AccessToken;
                request.IsOffline = IsOffline;
                // Both values come straight from the constructor and are sent unchanged on every
                // refetch.
                request.FacilityID = FacilityID;
                request.ID = 0;
                ShowLoading("", () =>
                {
                    List<VendorResult> results = controller.GetResult(request);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Content = GetVendors(results);
                        HideLoading();
                    });
                });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            GetData();
        }

        public StackLayout GetVendors(List<VendorResult> vendors)
        {
            var list = new ListView { RowHeight = 50, ItemsSource = vendors };
            var sb = new SearchBar() { Placeholder = "Search vendors" };
            sb.TextChanged += (sender, e) =>
            {
                // Filters the original vendors list on each text change, so deleting characters
                // brings back earlier matches. Matching is case-sensitive, and vendors with a null
                // Name are hidden whenever the box is not empty.
                list.ItemsSource = vendors.Where((o) => { return string.IsNullOrEmpty(sb.Text) || o.Name?.Contains(sb.Text) == true; }).ToList();
            };

            sb.SearchButtonPressed += (sender, e) =>
            {
                // Applies the same filter as TextChanged, so pressing search with unchanged text
                // leaves the list as it is.
                list.ItemsSource = vendors.Where((o) => { return string.IsNullOrEmpty(sb.Text) || o.Name?.Contains(sb.Text) == true; }).ToList();
            };
            DataTemplate dataTemplate = new DataTemplate(typeof(MasterDbCell));
            list.ItemTemplate = dataTemplate;
            list.HasUnevenRows = true;
            // Highlights the vendor whose ID is SelectedID, or none if no vendor has that ID.
            list.SelectedItem = vendors.Where((o) => { return o.ID == SelectedID; }).FirstOrDefault();
            Padding = 0;
            list.ItemTapped += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var r = (VendorResult)e.Item;
                    // The cast assumes every item is a VendorResult, which holds while ItemsSource
                    // comes only from the vendors list. The callback fires before PopAsync.
                    OnSelected(r.ID, r.Code, r.Name);
                    App.MDPage.Detail.Navigation.PopAsync();
                });
            };
            var itemStack = new StackLayout { Padding = 0 };
            itemStack.Children.Add(sb);
            itemStack.Children.Add(list);
            Content = itemStack;
            // GetData sets this layout as Content, replacing itemStack.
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
