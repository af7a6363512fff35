// Stand-in for Xamarin.Forms (4.x): bindable properties, bindings and the element tree.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        internal string PropertyName { get; private set; }
        internal Type ReturnType { get; private set; }
        internal Type DeclaringType { get; private set; }
        internal object DefaultValue { get; private set; }
        internal BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate Changed;
        internal CoerceValueDelegate Coerce;

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            // The validateValue, propertyChanging and defaultValueCreator arguments are accepted
            // but never kept, so unlike Xamarin.Forms no validation, changing callback or
            // per-object default takes place.
            if (defaultValue == null && returnType.IsValueType)
                defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                Changed = propertyChanged, Coerce = coerceValue,
            };
        }

        // Shorthand for the stand-in's own properties.
        internal static BindableProperty Of<TOwner, T>(string name, T defaultValue = default, BindingMode mode = BindingMode.OneWay,
            BindingPropertyChangedDelegate changed = null, CoerceValueDelegate coerce = null)
            => Create(name, typeof(T), typeof(TOwner), defaultValue, mode, propertyChanged: changed, coerceValue: coerce);
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> bindings = new Dictionary<BindableProperty, BindingExpression>();
        bool contextSetByUser;

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject),
            propertyChanged: (b, o, n) => b.OnBindingContextChanged());

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        public object GetValue(BindableProperty property) => values.TryGetValue(property, out var v) ? v : property.DefaultValue;

        public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, false);

        internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
        {
            if (property == BindingContextProperty) contextSetByUser = true;
            if (!fromBinding && bindings.TryGetValue(property, out var binding))
            {
                if (binding.Mode == BindingMode.OneWay || binding.Mode == BindingMode.OneTime) { binding.Detach(); bindings.Remove(property); }
            }
            value = ConvertTo(value, property.ReturnType);
            if (property.Coerce != null) value = property.Coerce(this, value);
            var old = GetValue(property);
            bool same = property == BindingContextProperty ? ReferenceEquals(old, value) : Equals(old, value);
            if (same && values.ContainsKey(property)) return;
            values[property] = value;
            if (!fromBinding && bindings.TryGetValue(property, out binding)) binding.WriteBack(value);
            if (same) return;
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, old, value);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (bindings.TryGetValue(targetProperty, out var existing)) existing.Detach();
            var expression = new BindingExpression(this, targetProperty, (Binding)binding);
            bindings[targetProperty] = expression;
            expression.Apply();
        }

        // Called by a parent when its binding context changes; a context the user set is kept.
        internal void SetInheritedBindingContext(object context)
        {
            if (bindings.TryGetValue(BindingContextProperty, out var own)) { own.Apply(); return; }
            if (contextSetByUser) return;
            var old = GetValue(BindingContextProperty);
            if (ReferenceEquals(old, context)) return;
            values[BindingContextProperty] = context;
            OnPropertyChanged(nameof(BindingContext));
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
            foreach (var pair in bindings.ToList())
                if (pair.Key != BindingContextProperty) pair.Value.Apply();
        }

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        internal static object ConvertTo(object value, Type type)
        {
            if (type == typeof(object)) return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null) return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            var implicitOp = target.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == target && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (implicitOp != null) return implicitOp.Invoke(null, new[] { value });
            if (target == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (target.IsEnum) return value is string s ? Enum.Parse(target, s) : Enum.ToObject(target, value);
            if (value is string text && string.IsNullOrWhiteSpace(text) && target.IsValueType) return Activator.CreateInstance(target);
            return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }
    }

    public abstract class BindingBase
    {
        internal BindingMode Mode { get; set; }
        internal string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        internal string Path { get; set; }
        internal IValueConverter Converter { get; set; }
        internal object ConverterParameter { get; set; }
        internal object Source { get; set; }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }

    // A binding applied to one target property: follows the path on the source and pushes values (and writes back for two-way).
    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly Binding binding;
        readonly List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();
        object leafOwner;
        PropertyInfo leafProperty;
        bool applying;

        public BindingMode Mode { get; }

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            this.target = target; this.property = property; this.binding = binding;
            Mode = binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
        }

        object Source => binding.Source ?? (property == BindableObject.BindingContextProperty
            ? (target as Element)?.Parent?.BindingContext : target.BindingContext);

        public void Apply()
        {
            Detach();
            var source = Source;
            if (source == null) return;
            object current = source;
            leafOwner = null; leafProperty = null;
            // Only dotted property and field names are followed; Xamarin.Forms also takes indexers
            // such as Items[0], which this split does not handle. A path of "." or null yields no
            // parts and binds to the source itself.
            var parts = (binding.Path ?? ".").Split('.', StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                if (current == null) return;
                if (current is INotifyPropertyChanged npc) { npc.PropertyChanged += OnSourceChanged; watched.Add(npc); }
                leafOwner = current;
                leafProperty = current.GetType().GetProperty(part);
                if (leafProperty != null) current = leafProperty.GetValue(current);
                else current = current.GetType().GetField(part)?.GetValue(current);
            }
            if (Mode == BindingMode.OneWayToSource) return;
            var value = current;
            if (binding.Converter != null) value = binding.Converter.Convert(value, property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            // Applied whatever the target type, while Xamarin.Forms uses StringFormat only when
            // the target property is a string.
            if (binding.StringFormat != null) value = string.Format(binding.StringFormat, value);
            try { applying = true; target.SetValueCore(property, value, true); }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) { }
            finally { applying = false; }
            if (Mode == BindingMode.OneTime) Detach();
        }

        public void WriteBack(object value)
        {
            if (applying || (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource) || leafProperty == null || !leafProperty.CanWrite) return;
            if (binding.Converter != null) value = binding.Converter.ConvertBack(value, leafProperty.PropertyType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            try { leafProperty.SetValue(leafOwner, BindableObject.ConvertTo(value, leafProperty.PropertyType)); }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) { }
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (applying) return;
            var parts = (binding.Path ?? ".").Split('.', StringSplitOptions.RemoveEmptyEntries);
            if (string.IsNullOrEmpty(e.PropertyName) || parts.Contains(e.PropertyName)) Apply();
        }

        public void Detach()
        {
            foreach (var npc in watched) npc.PropertyChanged -= OnSourceChanged;
            watched.Clear();
        }
    }

    public class Element : BindableObject
    {
        Element parent;
        internal Dictionary<string, object> NameScope;

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value) return;
                parent = value;
                if (value != null) SetInheritedBindingContext(value.BindingContext);
            }
        }

        // The children that inherit this element's binding context.
        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in LogicalChildren.ToList())
                child?.SetInheritedBindingContext(BindingContext);
        }

        internal void Adopt(Element child) { if (child != null) child.Parent = this; }
        internal void Release(Element child) { if (child != null && child.Parent == this) child.Parent = null; }

        // Puts a child in a one-child slot (Content, View, Detail...), releasing the one it held.
        internal void Replace<T>(ref T slot, T child) where T : Element { Release(slot); slot = child; Adopt(child); }
    }

    public static class NameScopeExtensions
    {
        /// <summary>
        /// Looks only in this element's own name table and gives default when there is none;
        /// Xamarin.Forms searches up the parents for a name scope and throws when none is found.
        /// </summary>
        public static T FindByName<T>(this Element element, string name)
            => element.NameScope != null && element.NameScope.TryGetValue(name, out var found) ? (T)found : default;
    }
}
