// Stand-in for Xamarin.Forms.Xaml (4.x): builds a view's element tree from its embedded .xaml at run time.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public static class Extensions
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var assembly = callingType.Assembly;
            var root = assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Select(n => { using (var s = assembly.GetManifestResourceStream(n)) return XDocument.Load(s).Root; })
                .First(r => (string)r.Attribute(XName.Get("Class", XNs)) == callingType.FullName);
            var element = (Element)(object)view;
            element.NameScope = new System.Collections.Generic.Dictionary<string, object>();
            Fill(element, root, element);
            return view;
        }

        static void Fill(object target, XElement node, Element scope)
        {
            foreach (var attribute in node.Attributes())
            {
                if (attribute.IsNamespaceDeclaration) continue;
                if (attribute.Name.Namespace == XNs)
                {
                    if (attribute.Name.LocalName == "Name") scope.NameScope[attribute.Value] = target;
                    continue;
                }
                // Attribute text is converted literally. Markup extensions such as {Binding} and
                // event handler attributes are not handled, though Xamarin.Forms supports both. A
                // name that is not a property throws NullReferenceException here instead of
                // XamlParseException.
                var property = target.GetType().GetProperty(attribute.Name.LocalName);
                property.SetValue(target, Parse(attribute.Value, property.PropertyType));
            }
            foreach (var child in node.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                {
                    var property = target.GetType().GetProperty(child.Name.LocalName.Split('.')[1]);
                    property.SetValue(target, Build(child.Elements().Single(), scope));
                }
                else if (target is Layout<View> layout) layout.Children.Add((View)Build(child, scope));
                else target.GetType().GetProperty("Content").SetValue(target, Build(child, scope));
            }
        }

        static object Build(XElement node, Element scope)
        {
            var ns = node.Name.NamespaceName;
            var typeName = ns == FormsNs ? "Xamarin.Forms." + node.Name.LocalName
                : ns.Split(';')[0].Replace("clr-namespace:", "") + "." + node.Name.LocalName;
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null);
            var instance = Activator.CreateInstance(type);
            Fill(instance, node, scope);
            return instance;
        }

        static object Parse(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Color)) return text.StartsWith("#") ? Color.FromHex(text) : typeof(Color).GetProperty(text).GetValue(null);
            if (type == typeof(LayoutOptions)) return typeof(LayoutOptions).GetProperty(text).GetValue(null);
            if (type == typeof(Thickness))
            {
                var v = text.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return v.Length == 1 ? new Thickness(v[0]) : new Thickness(v[0], v[1], v[2], v[3]);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
