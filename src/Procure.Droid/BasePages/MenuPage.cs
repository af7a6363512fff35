/*
 * Defines the grouped side menu. Grouping pairs a key with an observable list of items, so a
 * ListView can show group headers. MenuPage binds a grouped ListView to Cache.MenuItems and uses
 * each group's Key as its header. Selecting an item first records in the cache whether that menu
 * entry is view-only, then passes the item text to the inherited OnMenuSelect, which swaps the
 * detail page.
 */
using System.Collections.Generic;
using Procure.Controllers;
using Procure.Requests;
using Procure.Views;
using Xamarin.Forms;

namespace Procure
{
    public class Grouping<K, T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public K Key { get; private set; }

        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                Items.Add(item);
        }
    }

    public class MenuPage : ProcureContentPage
    {

        public MenuPage()
        {
            var list = new ListView
            {
                RowHeight = 60,
                BackgroundColor = Color.Transparent,
                SeparatorColor = UIStyles.MenuHeaderBG
            };

            Title = "Menu";
            IconImageSource = "icon_menu.png";
            BackgroundColor = UIStyles.MenuCellBG;

            list.ItemsSource = Cache.Instance.MenuItems;
            list.IsGroupingEnabled = true;
            list.GroupDisplayBinding = new Binding("Key");
            var headerTemplate = new DataTemplate(typeof(MenuHeaderCell));
            var template = new DataTemplate(typeof(MenuCell));
            list.ItemTemplate = template;
            list.GroupHeaderTemplate = headerTemplate;
            Padding = new Thickness(0, Util.OnPlatform<int>(20, 0, 0), 0, 0);

            list.ItemSelected += (sender, e) =>
            {
                var menuName = e.SelectedItem as string;
                // Each menu whose name equals the selected text sets IsViewOnly, so with several
                // matches the last one wins. With no match, the previous value stays.
                if (Cache.Instance.Menus != null)
                {
                    Cache.Instance.Menus.ForEach(m =>
                    {
                        if (m.Name == menuName)
                        {
                            Cache.Instance.IsViewOnly = m.ViewOnly;
                        }
                    });
                }
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Clearing the selection lets the same item be tapped again. It also raises
                    // ItemSelected with a null item, which matches no menu and no OnMenuSelect
                    // case.
                    list.SelectedItem = null;
                }
                OnMenuSelect(e.SelectedItem as string);
            };

            var stackLayout = new StackLayout();
            stackLayout.Padding = 0;
            stackLayout.Orientation = StackOrientation.Vertical;
            stackLayout.BackgroundColor = Util.OnPlatform(Color.Transparent, Color.White, Color.Transparent);
            stackLayout.Children.Add(list);
            this.Content = stackLayout;
        }
    }
}
