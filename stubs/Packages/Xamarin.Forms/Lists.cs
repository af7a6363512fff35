// Stand-in for Xamarin.Forms (4.x): cells, templates and the list view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// A list view that builds one cell per distinct item object from its templates, keeps cells by
    /// item reference across calls to Rows, and drops the cells of items that no longer appear.
    /// </summary>
    public class ElementTemplate
    {
        internal Type Type { get; set; }
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate(Type type) { Type = type; }
        internal object CreateContent() => Activator.CreateInstance(Type);
    }

    public abstract class Cell : Element
    {
        public double Height { get; set; } = -1;
    }

    public class ViewCell : Cell
    {
        View view;
        public View View
        {
            get => view;
            set => Replace(ref view, value);
        }
        internal override IEnumerable<Element> LogicalChildren => new Element[] { view };
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Of<ItemsView, IEnumerable>("ItemsSource");
    }

    public abstract class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Of<ItemsView<TVisual>, IEnumerable>(nameof(ItemsSource));
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get; set; }
    }

    public class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Of<ListView, bool>(nameof(IsRefreshing), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Of<ListView, ICommand>(nameof(RefreshCommand));
        static readonly BindableProperty SelectedItemProperty = BindableProperty.Of<ListView, object>(nameof(SelectedItem), null, BindingMode.OneWayToSource,
            (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n)));

        readonly Dictionary<object, Cell> cells = new Dictionary<object, Cell>(ReferenceEqualityComparer.Instance);

        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool HasUnevenRows { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public int RowHeight { get; set; } = -1;
        public Color SeparatorColor { get; set; }
        public bool IsGroupingEnabled { get; set; }
        /// <summary>
        /// Never read here, so a group without a header template shows its ToString();
        /// Xamarin.Forms binds the header text to this binding instead.
        /// </summary>
        public BindingBase GroupDisplayBinding { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(cells.Values);

        // The rows as the device shows them: each item's cell (made once from the template), group headers first in their group.
        internal List<(Cell cell, object item, object group)> Rows()
        {
            var rows = new List<(Cell, object, object)>();
            if (ItemsSource == null) return rows;
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var entry in ItemsSource)
            {
                if (!IsGroupingEnabled) { rows.Add((CellFor(entry, ItemTemplate, seen), entry, null)); continue; }
                rows.Add((CellFor(entry, GroupHeaderTemplate, seen), null, entry));
                foreach (var item in (IEnumerable)entry) rows.Add((CellFor(item, ItemTemplate, seen), item, entry));
            }
            foreach (var stale in cells.Keys.Where(k => !seen.Contains(k)).ToList()) { Release(cells[stale]); cells.Remove(stale); }
            return rows;
        }

        Cell CellFor(object item, DataTemplate template, HashSet<object> seen)
        {
            seen.Add(item);
            if (cells.TryGetValue(item, out var cell)) return cell;
            cell = template?.CreateContent() as Cell
                ?? new ViewCell { View = new Label { Text = item?.ToString() } };
            cell.BindingContext = item;
            cells[item] = cell;
            Adopt(cell);
            return cell;
        }

        internal void TapRow(object item, object group)
        {
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(group, item));
        }

        internal void BeginRefresh()
        {
            if (!IsPullToRefreshEnabled || RefreshCommand == null || !RefreshCommand.CanExecute(null)) return;
            IsRefreshing = true;
            RefreshCommand.Execute(null);
        }
    }
}
