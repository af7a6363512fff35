// Stand-in for Xamarin.Forms (4.x): value types, enums, event arguments, commands and the device services.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// Value types, enums and event arguments only hold what they are given. Device runs work and
    /// timers through the MainLoop queue, which the host drains with RunOnce. DependencyService
    /// makes implementors named in Dependency attributes, keeping one shared instance of each
    /// unless a new one is asked for.
    /// </summary>
    public struct Color
    {
        internal double R { get; }
        internal double G { get; }
        internal double B { get; }
        internal double A { get; }

        Color(double r, double g, double b, double a) { R = r; G = g; B = b; A = a; }

        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);

        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            // #F00 becomes FF0000 and then FFFF0000, giving R=1 and A=1; a four-digit #ARGB
            // string, which Xamarin.Forms expands, is not expanded here and parses as one number.
            if (hex.Length == 3) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6) hex = "FF" + hex;
            uint v = uint.Parse(hex, NumberStyles.HexNumber);
            return new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0, (v >> 24) / 255.0);
        }

        public Color MultiplyAlpha(double alpha) => new Color(R, G, B, A * alpha);

        public static bool operator ==(Color a, Color b) => a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
        public static bool operator !=(Color a, Color b) => !(a == b);
        public override bool Equals(object obj) => obj is Color c && c == this;
        public override int GetHashCode() => HashCode.Combine(R, G, B, A);

        public static Color Transparent => new Color(1, 1, 1, 0);
        public static Color White => new Color(1, 1, 1, 1);
        public static Color Red => new Color(1, 0, 0, 1);
        /// <summary>
        /// Green is exactly 0.5 here, so it is not equal to FromHex("#008000"), which gives 128/255
        /// as in Xamarin.Forms.
        /// </summary>
        public static Color Green => new Color(0, 0.5, 0, 1);
        public static Color Blue => new Color(0, 0, 1, 1);
        public static Color Yellow => new Color(1, 1, 0, 1);
        public static Color Orange => new Color(1, 0.65, 0, 1);
        public static Color Aqua => new Color(0, 1, 1, 1);
        public static Color LightGray => new Color(0.83, 0.83, 0.83, 1);
    }

    public struct Thickness
    {
        internal double Left, Top, Right, Bottom;
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
    }

    public struct Rectangle
    {
        internal double X, Y, Width, Height;
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
    }

    internal enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        internal LayoutAlignment Alignment { get; }
        internal bool Expands { get; }
        LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }

        public static LayoutOptions Start => new LayoutOptions(LayoutAlignment.Start, false);
        public static LayoutOptions Center => new LayoutOptions(LayoutAlignment.Center, false);
        public static LayoutOptions End => new LayoutOptions(LayoutAlignment.End, false);
        public static LayoutOptions Fill => new LayoutOptions(LayoutAlignment.Fill, false);
        public static LayoutOptions StartAndExpand => new LayoutOptions(LayoutAlignment.Start, true);
        public static LayoutOptions CenterAndExpand => new LayoutOptions(LayoutAlignment.Center, true);
        public static LayoutOptions EndAndExpand => new LayoutOptions(LayoutAlignment.End, true);
        public static LayoutOptions FillAndExpand => new LayoutOptions(LayoutAlignment.Fill, true);
    }

    [Flags]
    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

    public struct Font
    {
        public string FontFamily { get; private set; }
        public double FontSize { get; private set; }
        public FontAttributes FontAttributes { get; private set; }

        public static Font OfSize(string name, double size) => new Font { FontFamily = name, FontSize = size };
    }

    public enum StackOrientation { Vertical, Horizontal }
    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum ToolbarItemOrder { Default, Primary, Secondary }
    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    public class Keyboard
    {
        internal string Name { get; private set; }
        public static Keyboard Numeric { get; } = new Keyboard { Name = "Numeric" };
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        internal string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double oldValue, double newValue) { OldValue = oldValue; NewValue = newValue; }
        internal double OldValue { get; }
        public double NewValue { get; }
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        internal DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item) { Group = group; Item = item; }
        internal object Group { get; }
        public object Item { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }
        public object SelectedItem { get; }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public class Command : ICommand
    {
        readonly Action execute;
        readonly Func<bool> canExecute;
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// A null execute is accepted here and fails only when Execute runs, whereas Xamarin.Forms
        /// throws ArgumentNullException in the constructor.
        /// </summary>
        public Command(Action execute, Func<bool> canExecute) { this.execute = execute; this.canExecute = canExecute; }
        public bool CanExecute(object parameter) => canExecute == null || canExecute();
        public void Execute(object parameter) => execute();
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";
        /// <summary>
        /// Always Android in this stub, whatever the device.
        /// </summary>
        public static string RuntimePlatform => Android;

        public static void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

        public static void StartTimer(TimeSpan interval, Func<bool> callback) => MainLoop.AddTimer(interval, callback);
    }

    // The device's main (UI) thread: a queue of work and timers that the host runs.
    internal static class MainLoop
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly List<(DateTime due, TimeSpan interval, Func<bool> callback)> timers = new List<(DateTime, TimeSpan, Func<bool>)>();

        public static void Post(Action action) => queue.Add(action);

        public static void AddTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (timers) timers.Add((DateTime.UtcNow + interval, interval, callback));
        }

        public static int Pending => queue.Count;

        // Runs one queued action or due timer, waiting up to the timeout; false when there was nothing to do.
        public static bool RunOnce(int timeoutMs)
        {
            (DateTime due, TimeSpan interval, Func<bool> callback) timer = default;
            lock (timers)
            {
                int i = timers.FindIndex(t => t.due <= DateTime.UtcNow);
                if (i >= 0) { timer = timers[i]; timers.RemoveAt(i); }
            }
            if (timer.callback != null)
            {
                if (timer.callback()) AddTimer(timer.interval, timer.callback);
                return true;
            }
            if (!queue.TryTake(out var action, timeoutMs)) return false;
            action();
            return true;
        }
    }

    internal sealed class MainLoopSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        internal Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            var implementor = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes(typeof(DependencyAttribute), false).Cast<DependencyAttribute>())
                .Select(d => d.Implementor).FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
            if (implementor == null) return null;
            if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(implementor);
            lock (instances)
            {
                if (!instances.TryGetValue(implementor, out var instance))
                    instances[implementor] = instance = Activator.CreateInstance(implementor);
                return (T)instance;
            }
        }
    }
}
