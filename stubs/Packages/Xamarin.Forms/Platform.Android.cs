// Stand-in for Xamarin.Forms.Platform.Android (4.x): the activity that runs the app, and renderers on stand-in Android views.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    /// <summary>
    /// Starts the app through the activity and sends the back button to the main page. On first
    /// request for an element, it builds the renderer exported for that element's type, sizes it,
    /// draws it once and caches it per element.
    /// </summary>
    public static class Forms
    {
        internal static Context Context { get; private set; }
        /// <summary>
        /// Only stores the context, where Xamarin.Forms also sets up its platform services.
        /// </summary>
        public static void Init(Context activity, Bundle bundle) { Context = activity; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { Handler = handler; Target = target; }
        internal Type Handler { get; }
        internal Type Target { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        public void LoadApplication(Application application)
        {
            Application.Current = application;
            application.SendStart();
        }

        public override void OnBackPressed()
        {
            if (Application.Current?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
            => new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class FormsViewGroup : global::Android.Views.ViewGroup
    {
        public FormsViewGroup(Context context) : base(context) { }
    }

    public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }

        void IRenderer.SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            // The renderer size is twice the requested size, and unset (negative) requests give 0;
            // Xamarin.Forms sizes renderers through layout instead.
            Width = (int)Math.Max(0, element.WidthRequest * 2);
            Height = (int)Math.Max(0, element.HeightRequest * 2);
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null) Control = (TNativeView)Activator.CreateInstance(typeof(TNativeView), Context);
            base.OnElementChanged(e);
        }
    }

    public class BoxRenderer : VisualElementRenderer<BoxView>
    {
        public BoxRenderer(Context context) : base(context) { }
    }

    public class FormsEditTextBase : global::Android.Widget.EditText
    {
        public FormsEditTextBase(Context context) : base(context) { }
    }

    public class FormsEditText : FormsEditTextBase
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public abstract class EntryRendererBase<TControl> : ViewRenderer<Entry, TControl> where TControl : global::Android.Views.View
    {
        protected EntryRendererBase(Context context) : base(context) { }
    }

    public class EntryRenderer : EntryRendererBase<FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }
    }

    public abstract class DatePickerRendererBase<TControl> : ViewRenderer<DatePicker, TControl> where TControl : global::Android.Widget.EditText
    {
        protected DatePickerRendererBase(Context context) : base(context) { }
    }

    public class DatePickerRenderer : DatePickerRendererBase<global::Android.Widget.EditText>
    {
        public DatePickerRenderer(Context context) : base(context) { }
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context) : base(context) { }
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            // Only URL sources load here; Xamarin.Forms also loads HTML sources.
            if (e.NewElement?.Source is UrlWebViewSource url) Control.LoadUrl(url.Url);
        }
    }

    internal interface IRenderer
    {
        void SetElement(VisualElement element);
    }

    // Makes the renderer exported for an element's type (or a base type) when the element is first shown.
    internal static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, object> renderers = new ConditionalWeakTable<VisualElement, object>();
        static ExportRendererAttribute[] exports;

        public static object GetRenderer(VisualElement element)
        {
            if (renderers.TryGetValue(element, out var existing)) return existing;
            exports ??= AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes(typeof(ExportRendererAttribute), false).Cast<ExportRendererAttribute>()).ToArray();
            ExportRendererAttribute export = null;
            for (var type = element.GetType(); type != null && export == null; type = type.BaseType)
                export = exports.FirstOrDefault(x => x.Target == type);
            object renderer = null;
            if (export != null)
            {
                renderer = Activator.CreateInstance(export.Handler, Forms.Context);
                ((IRenderer)renderer).SetElement(element);
                ((global::Android.Views.View)renderer).Draw(new global::Android.Graphics.Canvas());
            }
            renderers.Add(element, renderer);
            return renderer;
        }
    }
}
