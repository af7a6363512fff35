// Stand-in for Telerik UI for Xamarin: pie chart, accordion, expander and PDF viewer controls that hold their
// series, items and content for the device to show. Nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Telerik.Windows.Documents.Fixed.Model
{
    public class RadFixedDocument
    {
        internal int Pages;
        internal string Text;
    }
}

namespace Telerik.XamarinForms.Chart
{
    public class PaletteEntry
    {
        public PaletteEntry(Color fillColor) { FillColor = fillColor; }
        internal Color FillColor { get; }
    }

    public class ChartPalette
    {
        public List<PaletteEntry> Entries { get; } = new List<PaletteEntry>();
    }

    public abstract class DataPointBinding
    {
        internal abstract object GetValue(object item);
    }

    public class PropertyNameDataPointBinding : DataPointBinding
    {
        public string PropertyName { get; set; }
        internal override object GetValue(object item) => item?.GetType().GetProperty(PropertyName)?.GetValue(item);
    }

    public abstract class ChartSeries : Element
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ChartSeries));
        internal IEnumerable ItemsSource => (IEnumerable)GetValue(ItemsSourceProperty);
        public bool ShowLabels { get; set; }
    }

    public class PieSeries : ChartSeries
    {
        public DataPointBinding LabelBinding { get; set; }
        public DataPointBinding ValueBinding { get; set; }
        public double RadiusFactor { get; set; }

        // What the slices show: their labels, or their values when labels are off.
        internal IEnumerable<string> Slices => (ItemsSource ?? new object[0]).Cast<object>()
            .Select(item => $"{(ShowLabels ? LabelBinding : ValueBinding)?.GetValue(item)}".Trim()).Where(s => s.Length > 0);
    }

    public abstract class RadChartBase : View
    {
        public static readonly BindableProperty PaletteProperty = BindableProperty.Create("Palette", typeof(ChartPalette), typeof(RadChartBase));
    }

    public class RadPieChart : RadChartBase
    {
        readonly ObservableCollection<PieSeries> series = new ObservableCollection<PieSeries>();

        public RadPieChart()
        {
            series.CollectionChanged += (s, e) => { foreach (PieSeries item in e.NewItems ?? new PieSeries[0]) Adopt(item); };
        }

        public ObservableCollection<PieSeries> Series => series;
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(series);
    }
}

namespace Telerik.XamarinForms.ChartView { internal static class Namespace { } }
namespace Telerik.XamarinForms.Common { internal static class Namespace { } }
namespace Telerik.XamarinForms.DataControls { internal static class Namespace { } }
namespace Telerik.XamarinForms.DataControls.ListView { internal static class Namespace { } }
namespace Telerik.XamarinForms.DataControls.ListView.Commands { internal static class Namespace { } }
namespace Telerik.XamarinForms.Input { internal static class Namespace { } }

namespace Telerik.XamarinForms.PdfViewer
{
    using Telerik.Windows.Documents.Fixed.Model;

    public abstract class DocumentSource
    {
        internal byte[] Bytes;
        public static implicit operator DocumentSource(byte[] bytes) => new ByteArraySource { Bytes = bytes };
        sealed class ByteArraySource : DocumentSource { }
    }

    public class RadPdfViewer : View
    {
        DocumentSource source;

        public DocumentSource Source
        {
            get => source;
            set { source = value; Document = Import(value.Bytes); OnPropertyChanged(nameof(Document)); }
        }

        public RadFixedDocument Document { get; private set; }

        // Reads the page count and the shown text of an uncompressed PDF.
        static RadFixedDocument Import(byte[] bytes)
        {
            var pdf = Encoding.Latin1.GetString(bytes);
            var text = string.Join(" ", Regex.Matches(pdf, @"\((.*?)\)\s*Tj").Select(m => m.Groups[1].Value));
            // Finds only literal strings drawn with Tj and pages marked /Type /Page, so text in
            // compressed streams is missed, unlike the library's full PDF import.
            return new RadFixedDocument { Pages = Regex.Matches(pdf, @"/Type\s*/Page\b").Count, Text = text };
        }
    }
}

namespace Telerik.XamarinForms.Primitives
{
    public class AccordionItemHeader : View { }

    public class AccordionItem : View
    {
        View header, content;
        public View Header { get => header; set => Replace(ref header, value); }
        public View Content { get => content; set => Replace(ref content, value); }
        public string HeaderText { get; set; }
        /// <summary>
        /// Has no effect here: nothing is drawn, and no code in this stub reads it.
        /// </summary>
        public bool IsExpanded { get; set; }
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(header).Append(content);
    }

    public class RadAccordion : View
    {
        readonly ObservableCollection<AccordionItem> children = new ObservableCollection<AccordionItem>();
        public RadAccordion() { children.CollectionChanged += (s, e) => { foreach (AccordionItem item in e.NewItems ?? new AccordionItem[0]) Adopt(item); }; }
        public IList<AccordionItem> Children => children;
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(children);
    }

    // The expander's header: a tap on it opens or closes the expander that holds it.
    public class ExpanderHeader : ContentView
    {
        public ExpanderHeader()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => { if (Parent is RadExpander expander) expander.IsExpanded = !expander.IsExpanded; };
            GestureRecognizers.Add(tap);
        }
    }

    // Starts collapsed; its content shows only while it is expanded.
    public class RadExpander : View
    {
        ExpanderHeader header;
        View content;
        public ExpanderHeader Header { get => header; set => Replace(ref header, value); }
        public View Content { get => content; set => Replace(ref content, value); }
        /// <summary>
        /// Internal here, unlike Telerik's RadExpander, where IsExpanded is public and can be set
        /// or bound by the app.
        /// </summary>
        internal bool IsExpanded { get; set; }
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(header).Append(content);
    }
}
