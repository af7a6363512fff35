/*
 * Builds the Android floating satellite menu for a page from shared menu details and routes taps
 * back to them. Init stores the page name and details, asks the app to create the menu button, and
 * sets each item's drawable id from its ContextMenuItem tag. It then adds the items to
 * App.SatelliteMenuButton and subscribes to its clicks. OnMenuItemClick hands the tapped tag to
 * the details' OnSelect callback. RemoveMenu tears the menu down only when called with the page
 * name that last ran Init.
 */
using SatelliteMenu;
using System.Collections.Generic;
using Telerik.XamarinForms.ChartView;
using Xamarin.Forms;
using static SatelliteMenu.SatelliteMenuButton;

[assembly: Dependency(typeof(Procure.Droid.SatelliteMenu))]

namespace Procure.Droid
{
    public class SatelliteMenu : ISatelliteMenu {
        private SatelliteMenuDetails Details;
        private string Name { get; set; }
        /// <summary>
        /// Static, so the list from the latest Init is shared by every instance; RemoveMenu clears
        /// it.
        /// </summary>
        static List<global::SatelliteMenu.SatelliteMenuButtonItem> menuItems;

        public void Init(string pageName, SatelliteMenuDetails details) {
            Name = pageName;
            Details = details;
            // App.InitSatelliteMenu is an optional hook; when it is unset, Init uses
            // App.SatelliteMenuButton as it already is.
            if (App.InitSatelliteMenu != null) {
                App.InitSatelliteMenu();
            }
            // Must run before the button items are built, because each one reads the
            // AndroidResourceId assigned here.
            UpdateAndroidResources(details);
            menuItems = new List<SatelliteMenuButtonItem>();
            details.Items.ForEach(item => {
                // The enum tag travels as an int, and OnMenuItemClick casts it back to
                // ContextMenuItem.
                menuItems.Add(new SatelliteMenuButtonItem((int)item.Tag, item.AndroidResourceId));
            });
            App.SatelliteMenuButton.AddItems(menuItems.ToArray());
            App.SatelliteMenuButton.MenuItemClick += OnMenuItemClick;
        }

        public void OnMenuItemClick(object sender, SatelliteMenuItemEventArgs e) {
            Details.OnSelect((ContextMenuItem)e.MenuItem.Tag);
        }

        void UpdateAndroidResources(SatelliteMenuDetails details) {
            details.Items.ForEach(item => {
                // Tags with no case keep whatever AndroidResourceId they already had; Checkout and
                // CreateCart share the cart icon.
                switch (item.Tag) {
                    case ContextMenuItem.Approve:
                        item.AndroidResourceId = Resource.Drawable.ic_check_white_24dp;
                        break;
                    case ContextMenuItem.Deny:
                        item.AndroidResourceId = Resource.Drawable.ic_close_white_24dp;
                        break;
                    case ContextMenuItem.Hold:
                        item.AndroidResourceId = Resource.Drawable.ic_pause_white_24dp;
                        break;
                    case ContextMenuItem.Info:
                        item.AndroidResourceId = Resource.Drawable.ic_more_horizontal_white_24dp;
                        break;
                    case ContextMenuItem.Release:
                        item.AndroidResourceId = Resource.Drawable.ic_rotate_3d_white_24dp;
                        break;
                    case ContextMenuItem.Save:
                        item.AndroidResourceId = Resource.Drawable.ic_save_white_24dp;
                        break;
                    case ContextMenuItem.Add_Attachment:
                        item.AndroidResourceId = Resource.Drawable.ic_attach_white_24dp;
                        break;
                    case ContextMenuItem.Add_Invoice_Item:
                        item.AndroidResourceId = Resource.Drawable.ic_add_white_24dp;
                        break;
                    case ContextMenuItem.Add_Note:
                        item.AndroidResourceId = Resource.Drawable.ic_chat_white_24dp;
                        break;
                    case ContextMenuItem.Add_Offline_Invoice:
                        item.AndroidResourceId = Resource.Drawable.ic_scanner;
                        break;
                    case ContextMenuItem.Submit_Offline_Invoice:
                        item.AndroidResourceId = Resource.Drawable.ic_send_white_24dp;
                        break;
                    case ContextMenuItem.Delete:
                        item.AndroidResourceId = Resource.Drawable.ic_delete_white_24dp;
                        break;
                    case ContextMenuItem.Checkout:
                        item.AndroidResourceId = Resource.Drawable.ic_cart_white_24dp;
                        break;
					case ContextMenuItem.Order:
						item.AndroidResourceId = Resource.Drawable.ic_purchase_white_24dp;
						break;
					case ContextMenuItem.CreateCart:
						item.AndroidResourceId = Resource.Drawable.ic_cart_white_24dp;
						break;

					default: break;
                }
            });
        }

        public void RemoveMenu(string pageName) {
            // Only the page that last called Init can remove the menu; e.g. Init("A") then
            // RemoveMenu("B") does nothing. Nothing happens either when the app's remove hook is
            // unset.
            if (App.RemoveSatelliteMenu != null && pageName == Name) {
                if (App.SatelliteMenuButton != null) {
                    App.SatelliteMenuButton.Close();
                    // Closing and clearing are skipped if the button is already gone, but the
                    // remove hook still runs.
                    menuItems.Clear();
                }
                App.RemoveSatelliteMenu();
            }
        }
    }
}
