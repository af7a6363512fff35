// Stand-in for Mono.Android: views, layout inflation from the app's layout resources, and graphics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
    }

    public sealed class Bitmap : Java.Lang.Object { }

    public class BitmapFactory : Java.Lang.Object
    {
        /// <summary>
        /// Returns an empty Bitmap for any id; Android decodes the resource image and gives null
        /// when it cannot.
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => new Bitmap();
    }

    public class Rect : Java.Lang.Object
    {
        internal int Left, Top, Right, Bottom;
        public void Inset(int dx, int dy) { Left += dx; Top += dy; Right -= dx; Bottom -= dy; }
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }

    public sealed class RectF : Java.Lang.Object
    {
        public RectF(Rect r) { }
    }

    public class Paint : Java.Lang.Object
    {
        public sealed class Style : Java.Lang.Object
        {
            public static Style Stroke { get; } = new Style();
        }

        public Color Color { get; set; }
        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }
        public void SetStyle(Style style) { }
    }

    // Drawing is not done: a canvas only counts what it was asked to draw.
    public class Canvas : Java.Lang.Object
    {
        internal int Shapes;
        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => Shapes++;
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) => Shapes++;
    }
}

namespace Android.Views
{
    public interface IViewParent { }

    public class View : Java.Lang.Object
    {
        internal int Id;
        internal int Width, Height;
        protected Context Context { get; }

        public View(Context context) { Context = context; }

        public IViewParent Parent { get; internal set; }
        public float Alpha { get; set; } = 1;
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public bool VerticalScrollBarEnabled { get; set; } = true;

        public virtual void Draw(Android.Graphics.Canvas canvas) { }
        /// <summary>
        /// Width and Height stay 0 unless set, since no layout pass runs, and scroll offsets are
        /// not added as Android adds them.
        /// </summary>
        public void GetDrawingRect(Android.Graphics.Rect outRect) { outRect.Left = 0; outRect.Top = 0; outRect.Right = Width; outRect.Bottom = Height; }
        public void SetBackgroundColor(Android.Graphics.Color color) { }
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetWillNotDraw(bool willNotDraw) { }

        public T FindViewById<T>(int id) where T : View
            => Descendants().OfType<T>().FirstOrDefault(v => v.Id == id);

        internal virtual IEnumerable<View> Descendants() { yield return this; }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public LayoutParams(int width, int height) { }
        }

        internal readonly List<View> Children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }

        /// <summary>
        /// No check for a child that already has a parent, which Android rejects with an exception.
        /// </summary>
        internal void AddView(View child) { Children.Add(child); child.Parent = this; }
        public void RemoveView(View view) { if (Children.Remove(view)) view.Parent = null; }
        public void RemoveAllViewsInLayout() { Children.ForEach(c => c.Parent = null); Children.Clear(); }

        internal override IEnumerable<View> Descendants() => base.Descendants().Concat(Children.ToList().SelectMany(c => c.Descendants()));
    }

    public abstract class LayoutInflater : Java.Lang.Object
    {
        public abstract View Inflate(int resource, ViewGroup root, bool attachToRoot);

        // Builds views from the app's layout resources (Resources/layout/*.xml embedded beside its Resource class).
        internal sealed class Inflater : LayoutInflater
        {
            static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
            readonly Context context;
            public Inflater(Context context) { this.context = context; }

            public override View Inflate(int resource, ViewGroup root, bool attachToRoot)
            {
                // Resolves the id through the literal fields of a nested Resource.Layout class and
                // reads the embedded XML; an unknown id throws InvalidOperationException here,
                // unlike Android's Resources.NotFoundException.
                var (assembly, name, _) = Find("Layout", f => (int)f.GetValue(null) == resource);
                var resourceName = assembly.GetManifestResourceNames().First(n => n.EndsWith("layout/" + name + ".xml"));
                using var stream = assembly.GetManifestResourceStream(resourceName);
                var view = Build(XDocument.Load(stream).Root, assembly);
                if (root == null || !attachToRoot) return view;
                root.AddView(view);
                return root;
            }

            View Build(XElement node, Assembly app)
            {
                var typeName = node.Name.LocalName.Contains('.') ? node.Name.LocalName : "Android.Widget." + node.Name.LocalName;
                var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null);
                var view = (View)Activator.CreateInstance(type, context);
                var id = (string)node.Attribute(AndroidNs + "id");
                if (id != null)
                    view.Id = (int)Find("Id", f => f.Name == id.Substring(id.IndexOf('/') + 1), app).field.GetValue(null);
                foreach (var child in node.Elements()) ((ViewGroup)view).AddView(Build(child, app));
                return view;
            }

            static (Assembly assembly, string name, FieldInfo field) Find(string kind, Func<FieldInfo, bool> match, Assembly only = null)
            {
                foreach (var assembly in only != null ? new[] { only } : AppDomain.CurrentDomain.GetAssemblies())
                    foreach (var type in assembly.GetTypes().Where(t => t.Name == kind && t.DeclaringType?.Name == "Resource"))
                        foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral))
                            if (match(field)) return (assembly, field.Name, field);
                throw new InvalidOperationException($"Resource {kind} not found");
            }
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public float TextSize { get; set; } = 14;
        public void SetTextColor(Android.Graphics.Color color) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }
}

namespace Android.Webkit
{
    public abstract class WebSettings : Java.Lang.Object
    {
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }

        internal sealed class Settings : WebSettings { }
    }

    public class WebView : Android.Views.ViewGroup
    {
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings.Settings();
        internal string Url;
        /// <summary>
        /// Only stores the URL; nothing is loaded or rendered, unlike Android's WebView.
        /// </summary>
        public void LoadUrl(string url) { Url = url; }
    }

    // The phone's table of file extensions (lower case, no dot) and their MIME types; null for one it doesn't know.
    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// Holds only ten extensions, where Android's table knows many more; others give null.
        /// </summary>
        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            ["pdf"] = "application/pdf", ["png"] = "image/png", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["gif"] = "image/gif",
            ["bmp"] = "image/bmp", ["csv"] = "text/csv", ["txt"] = "text/plain", ["doc"] = "application/msword",
            ["xls"] = "application/vnd.ms-excel",
        };
        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();
        public string GetMimeTypeFromExtension(string extension) => extension != null && types.TryGetValue(extension, out var type) ? type : null;
    }
}
