// Stand-in for Xamarin.Forms (4.x): views and layouts. Layout and drawing are not done; the host reads the tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Xamarin.Forms
{
    // A child list that makes its owner the parent of what it holds.
    internal class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element owner;
        public ElementCollection(Element owner) { this.owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); owner.Adopt(item); }
        protected override void SetItem(int index, T item) { owner.Release(this[index]); base.SetItem(index, item); owner.Adopt(item); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); owner.Release(item); }
        protected override void ClearItems() { var items = this.ToList(); base.ClearItems(); items.ForEach(owner.Release); }
    }

    public class NavigableElement : Element
    {
        public INavigation Navigation => new NavigationProxy(this);
    }

    public class VisualElement : NavigableElement
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Of<VisualElement, Color>(nameof(BackgroundColor));
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Of<VisualElement, bool>(nameof(IsVisible), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Of<VisualElement, double>(nameof(Opacity), 1.0);

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double HeightRequest { get; set; } = -1;
        public double WidthRequest { get; set; } = -1;
        public bool IsEnabled { get; set; } = true;
        public double Scale { get; set; } = 1;
        /// <summary>
        /// Always -1 in this stub because nothing is laid out; in Xamarin.Forms -1 is only the
        /// value before the first layout pass, after which it holds the rendered height.
        /// </summary>
        public double Height => -1;
        /// <summary>
        /// Never raised in this stub; Xamarin.Forms raises it when a layout pass changes Width or
        /// Height.
        /// </summary>
        public event EventHandler SizeChanged;

        /// <summary>
        /// Only reports whether the view could take focus; Xamarin.Forms asks the platform to focus
        /// the control and returns whether that succeeded.
        /// </summary>
        public bool Focus() => IsVisible && IsEnabled;
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Of<TapGestureRecognizer, object>(nameof(CommandParameter));
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler Tapped;

        internal void SendTapped(View view) => Tapped?.Invoke(view, new TappedEventArgs(CommandParameter));
    }

    public class View : VisualElement
    {
        readonly ElementCollection<GestureRecognizer> gestures;

        public View() { gestures = new ElementCollection<GestureRecognizer>(this); }

        /// <summary>
        /// Each read wraps a fresh copy: insert, remove and clear reach the real list, but
        /// assigning by index changes only the copy, whereas Xamarin.Forms returns one live
        /// collection.
        /// </summary>
        public IList<IGestureRecognizer> GestureRecognizers => new GestureList(gestures);
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public Thickness Margin { get; set; }

        internal IEnumerable<TapGestureRecognizer> Taps => gestures.OfType<TapGestureRecognizer>();
        internal override IEnumerable<Element> LogicalChildren => gestures;

        sealed class GestureList : Collection<IGestureRecognizer>
        {
            readonly ElementCollection<GestureRecognizer> inner;
            public GestureList(ElementCollection<GestureRecognizer> inner) : base(inner.Cast<IGestureRecognizer>().ToList()) { this.inner = inner; }
            protected override void InsertItem(int index, IGestureRecognizer item) { base.InsertItem(index, item); inner.Insert(index, (GestureRecognizer)item); }
            protected override void RemoveItem(int index) { base.RemoveItem(index); inner.RemoveAt(index); }
            protected override void ClearItems() { base.ClearItems(); inner.Clear(); }
        }
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
    }

    public abstract class Layout<T> : Layout where T : View
    {
        readonly ElementCollection<T> children;
        protected Layout() { children = CreateChildren(); }
        internal virtual ElementCollection<T> CreateChildren() => new ElementCollection<T>(this);
        public IList<T> Children => children;
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(children);
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public class AbsoluteLayout : Layout<View>
    {
        public interface IAbsoluteList<T> : IList<T> where T : View { }

        sealed class AbsoluteList : ElementCollection<View>, IAbsoluteList<View>
        {
            public AbsoluteList(Element owner) : base(owner) { }
        }

        internal override ElementCollection<View> CreateChildren() => new AbsoluteList(this);
        public new IAbsoluteList<View> Children => (IAbsoluteList<View>)base.Children;
        public static double AutoSize => -1;
        /// <summary>
        /// Empty body, so the bounds are dropped and cannot be read back, while Xamarin.Forms
        /// stores them as an attached property that the layout uses.
        /// </summary>
        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) { }
    }

    // A layout holding one Content view.
    public class TemplatedView : Layout
    {
        View content;
        internal View ContentView
        {
            get => content;
            set => Replace(ref content, value);
        }
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(content);
    }

    public class ContentView : TemplatedView
    {
        public View Content { get => ContentView; set => ContentView = value; }
    }

    public class Frame : ContentView
    {
        public Color BorderColor { get; set; }
        public bool HasShadow { get; set; } = true;
    }

    public class ScrollView : TemplatedView
    {
        public View Content { get => ContentView; set => ContentView = value; }
    }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Of<Label, string>(nameof(Text));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public string FontFamily { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
        public LineBreakMode LineBreakMode { get; set; }
    }

    public class Button : View
    {
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Of<Button, object>(nameof(CommandParameter));
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public int CornerRadius { get; set; }
        public Font Font { get; set; }
        public double FontSize { get; set; }
        public string FontFamily { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public ImageSource ImageSource { get; set; }
        public event EventHandler Clicked;

        internal void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Of<InputView, string>(nameof(Text), null, BindingMode.TwoWay,
            (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get; set; }
        public Color TextColor { get; set; }
        public Keyboard Keyboard { get; set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public bool IsPassword { get; set; }
    }

    public class SearchBar : InputView
    {
        public Color CancelButtonColor { get; set; }
        public double FontSize { get; set; }
        public string FontFamily { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public event EventHandler SearchButtonPressed;

        internal void SendSearch() => SearchButtonPressed?.Invoke(this, EventArgs.Empty);
    }

    public class Switch : View
    {
        bool toggled;
        public bool IsToggled
        {
            get => toggled;
            set { if (toggled == value) return; toggled = value; OnPropertyChanged(); Toggled?.Invoke(this, new ToggledEventArgs(value)); }
        }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class Picker : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Of<Picker, IList>(nameof(ItemsSource), null, BindingMode.OneWay,
            (b, o, n) => ((Picker)b).OnItemsSourceChanged());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Of<Picker, int>(nameof(SelectedIndex), -1, BindingMode.TwoWay,
            (b, o, n) => ((Picker)b).OnSelectedIndexChanged(), (b, v) => ((Picker)b).ClampIndex((int)v));

        public Picker() { Items = new ObservableCollection<string>(); }

        public IList<string> Items { get; }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem
        {
            get => SelectedIndex < 0 ? null : ItemsSource != null ? ItemsSource[SelectedIndex] : Items[SelectedIndex];
            set => SelectedIndex = ItemsSource != null ? ItemsSource.IndexOf(value) : Items.IndexOf(value as string);
        }
        BindingBase itemDisplayBinding;
        public BindingBase ItemDisplayBinding { get => itemDisplayBinding; set { itemDisplayBinding = value; OnItemsSourceChanged(); } }
        public string Title { get; set; }
        public double FontSize { get; set; }
        public string FontFamily { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public event EventHandler SelectedIndexChanged;

        int ClampIndex(int index) => Math.Max(-1, Math.Min(index, (ItemsSource?.Count ?? Items.Count) - 1));

        void OnItemsSourceChanged()
        {
            if (ItemsSource == null) return;
            Items.Clear();
            // Only a Binding's Path is used, read as a single property name by reflection, so a
            // dotted path gives null entries; Xamarin.Forms evaluates the whole binding, including
            // nested paths and converters.
            var path = (ItemDisplayBinding as Binding)?.Path;
            foreach (var item in ItemsSource)
                Items.Add(path == null ? item?.ToString() : item?.GetType().GetProperty(path)?.GetValue(item)?.ToString());
            SelectedIndex = ClampIndex(SelectedIndex);
        }

        void OnSelectedIndexChanged()
        {
            OnPropertyChanged(nameof(SelectedItem));
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DatePicker : View
    {
        DateTime minimum = new DateTime(1900, 1, 1), maximum = new DateTime(2100, 12, 31);
        public static readonly BindableProperty DateProperty = BindableProperty.Of<DatePicker, DateTime>(nameof(Date), DateTime.Today, BindingMode.TwoWay,
            (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)),
            (b, v) => ((DateTime)v).Date < ((DatePicker)b).minimum ? ((DatePicker)b).minimum : ((DateTime)v).Date > ((DatePicker)b).maximum ? ((DatePicker)b).maximum : ((DateTime)v).Date);
        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public string Format { get; set; } = "d";
        public DateTime MinimumDate { get => minimum; set { minimum = value.Date; Date = Date; } }
        public DateTime MaximumDate { get => maximum; set { maximum = value.Date; Date = Date; } }
        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    public class Stepper : View
    {
        double minimum, maximum = 100;
        public static readonly BindableProperty ValueProperty = BindableProperty.Of<Stepper, double>(nameof(Value), 0.0, BindingMode.TwoWay,
            (b, o, n) => ((Stepper)b).ValueChanged?.Invoke(b, new ValueChangedEventArgs((double)o, (double)n)),
            (b, v) => Math.Clamp((double)v, ((Stepper)b).minimum, ((Stepper)b).maximum));
        public static readonly BindableProperty IncrementProperty = BindableProperty.Of<Stepper, double>(nameof(Increment), 1.0);

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Increment { get => (double)GetValue(IncrementProperty); set => SetValue(IncrementProperty, value); }
        public double Minimum { get => minimum; set { minimum = value; Value = Value; } }
        public double Maximum { get => maximum; set { maximum = value; Value = Value; } }
        public event EventHandler<ValueChangedEventArgs> ValueChanged;
    }

    public class ActivityIndicator : View
    {
        public Color Color { get; set; }
        public bool IsRunning { get; set; }
    }

    public class BoxView : View
    {
        public Color Color { get; set; }
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = stream };
        /// <summary>
        /// Always makes a file source; Xamarin.Forms turns an absolute non-file URI string into a
        /// URI source instead.
        /// </summary>
        public static implicit operator ImageSource(string source) => FromFile(source);
    }

    internal sealed class FileImageSource : ImageSource
    {
        internal string File { get; set; }
        public override string ToString() => File;
    }

    internal sealed class StreamImageSource : ImageSource
    {
        internal Func<Stream> Stream { get; set; }
        public override string ToString() => $"picture, {Stream().Length} bytes";
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }
    }

    public abstract class WebViewSource : BindableObject
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
    }

    internal sealed class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get; set; }
    }

    public class WebView : View
    {
        public WebViewSource Source { get; set; }
    }

    public class BaseMenuItem : Element { }

    public class MenuItem : BaseMenuItem
    {
        internal string Text;
        internal ImageSource Icon;
        internal Action Activated;
    }

    public class ToolbarItem : MenuItem
    {
        /// <summary>
        /// order and priority are ignored, unlike Xamarin.Forms, which keeps them in the Order and
        /// Priority properties.
        /// </summary>
        public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
        {
            Text = name; Icon = icon; Activated = activated;
        }
    }
}
