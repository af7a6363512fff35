// The device stand-in's screen: what the phone shows, as text, and the things on it a user can touch.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.App;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.Chart;
using Telerik.XamarinForms.PdfViewer;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    // Something on the screen a command can reach: its kind, what it shows, the names of its field, and its list row.
    sealed class Target
    {
        public string Kind, Text, Row;
        public string[] Names = new string[0];
        public string[] Lines = new string[0];
        public Element Element;
        public Action Tap;
    }

    sealed class Screen
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<Target> Targets = new List<Target>();
        public bool Modal;
        string row;

        public static Screen Capture(Activity activity)
        {
            var screen = new Screen();
            var app = Xamarin.Forms.Application.Current;
            var page = app?.MainPage?.Shown;
            if (page != null) screen.ShowPage(page);

            List<Rg.Plugins.Popup.Pages.PopupPage> popups;
            lock (PopupStack.Pages) popups = PopupStack.Pages.ToList();
            if (popups.Count > 0)
            {
                screen.Modal = true;
                // While a popup is open, only the popup's own controls can be touched, so there is
                // no background tap. Rg popup pages close on a background tap by default.
                screen.Targets.Clear();
                foreach (var popup in popups)
                {
                    screen.Lines.Add("--- popup ---");
                    screen.Render(popup.Content, 0);
                }
            }

            List<Alert> alerts;
            lock (Alert.Open) alerts = Alert.Open.ToList();
            foreach (var alert in alerts)
            {
                screen.Modal = true;
                screen.Targets.RemoveAll(t => t.Kind != "alert");
                screen.Lines.Add($"--- alert: {alert.Title} ---");
                if (!string.IsNullOrEmpty(alert.Message)) screen.Lines.Add(alert.Message);
                foreach (var button in alert.Buttons)
                {
                    screen.Lines.Add($"<{button}>");
                    screen.Targets.Add(new Target { Kind = "alert", Text = button, Tap = () => { lock (Alert.Open) Alert.Open.Remove(alert); alert.Answer.TrySetResult(button); } });
                }
            }

            if (!screen.Modal) screen.ShowSatelliteMenu(activity);
            screen.ShowPhone(activity);
            return screen;
        }

        void ShowPage(Page page)
        {
            var shown = page is TabbedPage tabs ? tabs.CurrentPage : page;
            Lines.Add($"=== {page.Title ?? shown?.Title} ===");
            if (page is TabbedPage tabbed)
            {
                Lines.Add("tabs: " + string.Join("  ", tabbed.Children.Select(c => c == tabbed.CurrentPage ? $"[{c.Title}]" : c.Title)));
                foreach (var child in tabbed.Children)
                    Targets.Add(new Target { Kind = "tab", Text = child.Title, Tap = () => tabbed.CurrentPage = child });
            }
            var toolbar = page.ToolbarItems.Concat(shown != page && shown != null ? shown.ToolbarItems : Enumerable.Empty<ToolbarItem>()).ToList();
            if (toolbar.Count > 0) Lines.Add("toolbar: " + string.Join("  ", toolbar.Select(t => $"({t.Text})")));
            foreach (var item in toolbar)
                Targets.Add(new Target { Kind = "toolbar", Text = item.Text, Tap = item.Activated });
            if (shown is ContentPage content) Render(content.Content, 0);
        }

        void ShowSatelliteMenu(Activity activity)
        {
            foreach (var button in activity.Decor.FindAll<SatelliteMenu.SatelliteMenuButton>())
            {
                var names = button.Items.Select(i => (item: i, name: Enum.GetName(typeof(Procure.ContextMenuItem), i.Tag)?.Replace('_', ' '))).ToList();
                Lines.Add("satellite menu: " + string.Join("  ", names.Select(n => $"({n.name})")));
                foreach (var (item, name) in names)
                    Targets.Add(new Target { Kind = "satellite", Text = name, Tap = () => button.Click(item) });
            }
        }

        void ShowPhone(Activity activity)
        {
            lock (Phone.Gate)
            {
                Lines.AddRange(Phone.Messages);
                Phone.Messages.Clear();
                foreach (var pair in Phone.Notifications)
                {
                    var (id, notification) = (pair.Key, pair.Value);
                    Lines.Add($"notification: {notification.Title} - {notification.Text}");
                    Targets.Add(new Target
                    {
                        Kind = "notification", Text = notification.Title,
                        Tap = () =>
                        {
                            lock (Phone.Gate) if (notification.AutoCancel) Phone.Notifications.Remove(id);
                            var intent = notification.ContentIntent?.Intent;
                            // A notification whose intent names a component other than the running
                            // activity is only removed here (when AutoCancel is set). A phone
                            // would start that component.
                            if (intent?.Component?.IsInstanceOfType(activity) != true) return;
                            Phone.Show($"{intent.Component.Name} came back with: " + string.Join(", ", intent.Extras?.Values.Select(e => $"{e.Key}={e.Value}") ?? new string[0]));
                            activity.PerformNewIntent(intent);
                        }
                    });
                }
            }
        }

        string Add(int indent, string text)
        {
            if (!string.IsNullOrWhiteSpace(text)) Lines.Add(new string(' ', indent) + text.Trim());
            return text?.Trim();
        }

        Target Touch(string kind, Element element, string text, Action tap = null)
        {
            var target = new Target { Kind = kind, Element = element, Text = text, Row = row, Tap = tap };
            if (element is View view) target.Names = FieldNames(view).ToArray();
            Targets.Add(target);
            return target;
        }

        void Render(View view, int indent)
        {
            if (view == null || !view.IsVisible || view.Opacity == 0) return;
            Platform.GetRenderer(view);
            var tappable = view.Taps.Any();
            switch (view)
            {
                case Label label:
                    // An empty label that takes taps is a blank box, known by the label beside it.
                    bool blank = string.IsNullOrWhiteSpace(label.Text);
                    if (!tappable && !Ancestors(label).Any(a => a.Taps.Any())) Add(indent, label.Text);
                    else if (!blank || tappable)
                    {
                        Touch("label", label, Add(indent, blank ? "[ ]" : label.Text), () => SendTap(label));
                    }
                    return;
                case Xamarin.Forms.Button button:
                    var caption = button.Text ?? System.IO.Path.GetFileNameWithoutExtension(button.ImageSource?.ToString() ?? "button");
                    Add(indent, $"<{caption}>");
                    Touch("button", button, caption, button.SendClicked);
                    return;
                case SearchBar search:
                    Add(indent, $"[search {search.Placeholder}: {search.Text}]");
                    Touch("entry", search, search.Text);
                    return;
                case Entry entry:
                    // A typed password prints as four asterisks whatever its length, where a phone
                    // shows one dot per character.
                    var text = entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "****" : entry.Text;
                    Add(indent, (entry.Placeholder == null ? $"[{text}]" : $"[{entry.Placeholder}: {text}]") + (entry.IsEnabled ? "" : " (read-only)"));
                    if (entry.IsEnabled) Touch("entry", entry, entry.Text);
                    return;
                case Switch toggle:
                    Add(indent, toggle.IsToggled ? "(on)" : "(off)");
                    Touch("switch", toggle, null);
                    return;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    Add(indent, picker.Title == null ? $"{{{selected}}}" : $"{{{picker.Title}: {selected}}}");
                    Touch("picker", picker, selected);
                    return;
                case DatePicker date:
                    // A date picker with the default format "d" prints as yyyy-MM-dd, the form the
                    // date command takes, where a phone shows the culture's short date.
                    Add(indent, $"{{{date.Date.ToString(date.Format == "d" ? "yyyy-MM-dd" : date.Format)}}}");
                    Touch("date", date, null);
                    return;
                case Stepper stepper:
                    Add(indent, $"{{- {stepper.Value} +}}");
                    Touch("stepper", stepper, null);
                    return;
                case WebView web:
                    Add(indent, web.Source is HtmlWebViewSource html ? HtmlText(html.Html) : (web.Source as UrlWebViewSource)?.Url);
                    return;
                // Only images with a stream source print. Images from files, resources or URIs,
                // such as a string source like "logo2.png", show nothing here although a phone
                // draws them.
                case Image image when image.Source is StreamImageSource:
                    Add(indent, $"(image: {image.Source})");
                    return;
                case ActivityIndicator busy when busy.IsRunning:
                    Add(indent, "(busy)");
                    return;
                case ListView list:
                    RenderList(list, indent);
                    return;
                case RadPieChart chart:
                    Add(indent, "pie chart: " + string.Join(", ", chart.Series.SelectMany(s => s.Slices)));
                    return;
                case RadPdfViewer pdf:
                    if (pdf.Document != null) Add(indent, $"(pdf, {pdf.Document.Pages} page(s): {pdf.Document.Text})");
                    return;
                case RadAccordion accordion:
                    foreach (var item in accordion.Children)
                    {
                        Add(indent, (item.IsExpanded ? "v " : "> ") + item.HeaderText);
                        Touch("label", item, item.HeaderText, () => item.IsExpanded = !item.IsExpanded);
                        Render(item.Header, indent + 2);
                        if (item.IsExpanded) Render(item.Content, indent + 2);
                    }
                    return;
                case RadExpander expander:
                    Render(expander.Header, indent);
                    if (expander.IsExpanded) Render(expander.Content, indent);
                    return;
                case TemplatedView holder:
                    Render(holder.ContentView, indent);
                    break;
                case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
                    RenderRow(stack, indent);
                    break;
                case Layout<View> layout:
                    foreach (var child in layout.Children.ToList()) Render(child, indent);
                    break;
            }
            if (tappable && view is Layout)
                Touch("view", view, null, () => SendTap(view));
        }

        // A horizontal stack shows its children side by side on one line, unless it holds a list.
        void RenderRow(StackLayout stack, int indent)
        {
            int start = Lines.Count;
            foreach (var child in stack.Children.ToList()) Render(child, indent);
            if (HoldsList(stack)) return;
            var parts = Lines.Skip(start).ToList();
            Lines.RemoveRange(start, parts.Count);
            if (parts.Count > 0) Add(indent, string.Join("  ", parts.Select(p => p.Trim())));
        }

        void RenderList(ListView list, int indent)
        {
            foreach (var (cell, item, group) in list.Rows())
            {
                int start = Lines.Count, targets = Targets.Count;
                row = null;
                Render((cell as ViewCell)?.View, 0);
                var parts = Lines.Skip(start).Select(l => l.Trim()).ToList();
                Lines.RemoveRange(start, parts.Count);
                var text = string.Join(" | ", parts);
                foreach (var inner in Targets.Skip(targets)) inner.Row = text;
                Add(indent, (item == null ? "# " : "- ") + text);
                if (item != null)
                    Targets.Add(new Target { Kind = "row", Text = text, Lines = parts.ToArray(), Row = text, Element = list, Tap = () => list.TapRow(item, group) });
            }
            row = null;
            if (list.IsPullToRefreshEnabled) Targets.Add(new Target { Kind = "refresh", Element = list, Tap = list.BeginRefresh });
        }

        static bool HoldsList(View view)
            => view is ListView || view is Layout<View> layout && layout.Children.Any(HoldsList) || view is TemplatedView holder && HoldsList(holder.ContentView);

        static IEnumerable<View> Ancestors(Element element)
        {
            for (var e = element.Parent; e is View v; e = e.Parent) yield return v;
        }

        static void SendTap(View view)
        {
            var owner = new[] { view }.Concat(Ancestors(view)).First(v => v.Taps.Any());
            foreach (var tap in owner.Taps.ToList()) tap.SendTapped(owner);
        }

        // A field is known by its placeholder or title and by the label beside it.
        static IEnumerable<string> FieldNames(View view)
        {
            if (view is InputView input && input.Placeholder != null) yield return input.Placeholder;
            if (view is Picker picker && picker.Title != null) yield return picker.Title;
            View child = view;
            for (int level = 0; level < 3 && child.Parent is Layout<View> parent; level++, child = parent)
            {
                var siblings = parent.Children.ToList();
                int index = siblings.IndexOf(child);
                var labels = siblings.Take(index).Reverse().SelectMany(s => LabelsIn(s).Reverse())
                    .Concat(siblings.Skip(index + 1).SelectMany(LabelsIn)).ToList();
                foreach (var label in labels) yield return label;
                if (labels.Count > 0) yield break;
            }
        }

        static IEnumerable<string> LabelsIn(View view)
            => view is Label label && label.Text != null ? new[] { label.Text.Trim().TrimEnd(':').Trim() }
             : view is Layout<View> layout ? layout.Children.SelectMany(LabelsIn) : Enumerable.Empty<string>();

        static string HtmlText(string html)
        {
            if (html == null) return null;
            html = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<br\s*/?>|</p>|</div>|</li>|</h\d>", "\n", RegexOptions.IgnoreCase);
            var text = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", " "));
            return string.Join(" / ", text.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0));
        }
    }

    static class ViewTreeExtensions
    {
        public static IEnumerable<T> FindAll<T>(this Android.Views.ViewGroup group) where T : Android.Views.View
            => group.Children.ToList().SelectMany(c => c is T t ? new[] { t } : c is Android.Views.ViewGroup g ? g.FindAll<T>() : Enumerable.Empty<T>());
    }
}
