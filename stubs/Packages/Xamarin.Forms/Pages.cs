// Stand-in for Xamarin.Forms (4.x): the application, pages, navigation and alerts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Holds the page tree. The application, navigation, master-detail and tabbed pages pass
    /// appearing and disappearing on to the children they show, and each page's appeared flag stops
    /// it from raising either event twice in a row. Back presses reach the shown page before a
    /// navigation page pops or a presented master closes. Alerts and action sheets wait in
    /// Alert.Open until something sets their Answer.
    /// </summary>
    public class Application : Element
    {
        Page mainPage;
        internal bool Running;

        public Application() { Current = this; }

        public static Application Current { get; internal set; }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (Running) mainPage?.SendDisappearing();
                Replace(ref mainPage, value);
                if (Running) value?.SendAppearing();
            }
        }

        internal override IEnumerable<Element> LogicalChildren => new Element[] { mainPage };

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        internal void SendStart()
        {
            Running = true;
            OnStart();
            mainPage?.SendAppearing();
        }
    }

    public interface IConfigPlatform { }

    public interface IPlatformElementConfiguration<out TPlatform, out TElement> where TPlatform : IConfigPlatform where TElement : Element { }

    sealed class PlatformElementConfiguration<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement>
        where TPlatform : IConfigPlatform where TElement : Element { }

    // An alert or action sheet the device shows until the user answers it.
    internal sealed class Alert
    {
        public string Title, Message;
        public string[] Buttons;
        public TaskCompletionSource<string> Answer = new TaskCompletionSource<string>();
        public static readonly List<Alert> Open = new List<Alert>();
    }

    public class Page : VisualElement
    {
        bool appeared;
        readonly ElementCollection<ToolbarItem> toolbarItems;
        string title;

        public Page() { toolbarItems = new ElementCollection<ToolbarItem>(this); }

        public string Title { get => title; set { title = value; OnPropertyChanged(); } }
        public ImageSource IconImageSource { get; set; }
        public ImageSource BackgroundImageSource { get; set; }
        public Thickness Padding { get; set; }
        public IList<ToolbarItem> ToolbarItems => toolbarItems;

        internal override IEnumerable<Element> LogicalChildren => toolbarItems;

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => Show(title, message, new[] { accept, cancel }).ContinueWith(t => t.Result == accept, TaskScheduler.Default);

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
            => Show(title, null, buttons.Append(destruction).Append(cancel).Where(b => b != null).ToArray());

        static Task<string> Show(string title, string message, string[] buttons)
        {
            var alert = new Alert { Title = title, Message = message, Buttons = buttons };
            lock (Alert.Open) Alert.Open.Add(alert);
            return alert.Answer.Task;
        }

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, Page>();

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        internal virtual Page Shown => this;

        internal virtual void SendAppearing()
        {
            if (appeared) return;
            appeared = true;
            OnAppearing();
        }

        internal virtual void SendDisappearing()
        {
            if (!appeared) return;
            appeared = false;
            OnDisappearing();
        }

        internal bool HasAppeared => appeared;

        internal virtual bool SendBackButtonPressed() => OnBackButtonPressed();
    }

    public class TemplatedPage : Page { }

    public class ContentPage : TemplatedPage
    {
        View content;
        public View Content
        {
            get => content;
            set => Replace(ref content, value);
        }
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(content);
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
    }

    // Navigation of an element: that of the navigation page holding it.
    sealed class NavigationProxy : INavigation
    {
        readonly Element element;
        public NavigationProxy(Element element) { this.element = element; }

        NavigationPage Host
        {
            get
            {
                for (var e = element; e != null; e = e.Parent)
                    if (e is NavigationPage nav) return nav;
                throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            }
        }

        public Task PushAsync(Page page) => Host.Push(page);
        public Task<Page> PopAsync() => Host.Pop();
    }

    public class NavigationPage : Page
    {
        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root) { stack.Add(root); Adopt(root); }

        internal Page CurrentPage => stack.Last();
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(stack);
        internal override Page Shown => CurrentPage.Shown;

        /// <summary>
        /// Empty here; Xamarin.Forms stores the flag on the page to show or hide its navigation
        /// bar.
        /// </summary>
        public static void SetHasNavigationBar(BindableObject page, bool value) { }

        internal Task Push(Page page)
        {
            if (HasAppeared) CurrentPage.SendDisappearing();
            stack.Add(page);
            Adopt(page);
            if (HasAppeared) page.SendAppearing();
            return Task.CompletedTask;
        }

        internal Task<Page> Pop()
        {
            if (stack.Count < 2) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            page.SendDisappearing();
            stack.Remove(page);
            Release(page);
            if (HasAppeared) CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }

        internal override void SendAppearing() { base.SendAppearing(); CurrentPage.SendAppearing(); }
        internal override void SendDisappearing() { CurrentPage.SendDisappearing(); base.SendDisappearing(); }

        internal override bool SendBackButtonPressed()
        {
            if (CurrentPage.SendBackButtonPressed()) return true;
            if (stack.Count < 2) return false;
            Pop();
            return true;
        }
    }

    public class MasterDetailPage : Page
    {
        Page master, detail;
        bool presented;

        public Page Master
        {
            get => master;
            // Any page is accepted here, whereas Xamarin.Forms throws when the master page has no
            // Title.
            set { SwapPage(ref master, value); }
        }

        public Page Detail
        {
            get => detail;
            set { SwapPage(ref detail, value); }
        }

        public bool IsPresented
        {
            get => presented;
            set { presented = value; OnPropertyChanged(); }
        }

        void SwapPage(ref Page field, Page value)
        {
            if (HasAppeared) field?.SendDisappearing();
            Replace(ref field, value);
            if (HasAppeared) value?.SendAppearing();
        }

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(master).Append(detail);
        internal override Page Shown => presented ? master : detail.Shown;

        internal override void SendAppearing() { base.SendAppearing(); master?.SendAppearing(); detail?.SendAppearing(); }
        internal override void SendDisappearing() { master?.SendDisappearing(); detail?.SendDisappearing(); base.SendDisappearing(); }

        internal override bool SendBackButtonPressed()
        {
            if (presented) { IsPresented = false; return true; }
            return detail?.SendBackButtonPressed() ?? false;
        }
    }

    public abstract class MultiPage<T> : Page where T : Page
    {
        readonly ElementCollection<T> children;
        T current;

        protected MultiPage()
        {
            children = new ElementCollection<T>(this);
            children.CollectionChanged += (s, e) => { if (current == null || !children.Contains(current)) CurrentPage = children.FirstOrDefault(); };
        }

        public IList<T> Children => children;

        internal T CurrentPage
        {
            get => current;
            set
            {
                if (HasAppeared) current?.SendDisappearing();
                current = value;
                if (HasAppeared) current?.SendAppearing();
            }
        }

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(children);
        internal override void SendAppearing() { base.SendAppearing(); current?.SendAppearing(); }
        internal override void SendDisappearing() { current?.SendDisappearing(); base.SendDisappearing(); }
        internal override bool SendBackButtonPressed() => current?.SendBackButtonPressed() ?? false;
    }

    public class TabbedPage : MultiPage<Page> { }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    using FormsElement = Xamarin.Forms.Page;

    public static class Page
    {
        /// <summary>
        /// Returns the configuration unchanged and records nothing, where Xamarin.Forms sets the
        /// page's safe-area flag for iOS.
        /// </summary>
        public static IPlatformElementConfiguration<iOS, FormsElement> SetUseSafeArea(this IPlatformElementConfiguration<iOS, FormsElement> config, bool value)
            => config;
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    // Imported by the app; nothing of it is used.
    internal static class Application { }
}
