// Stand-in for Rg.Plugins.Popup (1.x): a stack of popup pages shown over the current page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : Xamarin.Forms.ContentPage { }
}

namespace Rg.Plugins.Popup.Contracts
{
    using Rg.Plugins.Popup.Pages;

    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Contracts;
    using Rg.Plugins.Popup.Pages;

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStack();
    }

    internal sealed class PopupStack : IPopupNavigation
    {
        internal static readonly List<PopupPage> Pages = new List<PopupPage>();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (Pages) Pages.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true) => RemovePageAsync(Pages.LastOrDefault(), animate);

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            bool removed;
            lock (Pages) removed = page != null && Pages.Remove(page);
            if (removed) page.SendDisappearing();
            return Task.CompletedTask;
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (Pages.Count > 0) await PopAsync(animate);
        }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Context context, Bundle bundle) { }

        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            if (Services.PopupStack.Pages.Count > 0)
            {
                // The library first lets the top popup handle the back press and may leave it
                // open; this stub always pops it.
                Services.PopupNavigation.Instance.PopAsync();
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    // Imported by the app; nothing of it is used.
    internal static class Namespace { }
}
