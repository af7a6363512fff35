/*
 * Shows alerts through the main page's DisplayAlert and popups through Rg.Plugins.Popup's
 * PopupNavigation. ShowActivity pushes a busy popup on the main thread and records it on a static
 * stack that every instance shares. HideActivity pops that stack, so each call removes the most
 * recent busy popup, and CloseOpendDialogsAsync empties the stack and pops all popups at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Procure.Controls.CustomDialogs.Services.Imp
{
    public class DialogService : IDialogService
    {
        static readonly Stack<ProcureBusyPage> busyPages = new Stack<ProcureBusyPage>();

        public Task ShowDialogAsync(string title, string message, string buttonText)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, null, buttonText);
        }

        public Task ShowInformationDialogAsync(string message)
        {
            return ShowOkDialogAsync(message, null);
        }

        public Task ShowOkDialogAsync(string message, Action action)
        {
            // The push is only queued for the main thread, so the returned task is already
            // complete and does not wait for the dialog to show or close.
            Device.BeginInvokeOnMainThread(() => PopupNavigation.Instance.PushAsync(new OkDialog(message, action)));
            return Task.CompletedTask;
        }

        public Task<bool> ShowConfirmationDialogAsync(string message, string yesButtonText = "Yes", string noButtonText = "No")
        {
            return Application.Current.MainPage.DisplayAlert(string.Empty, message, yesButtonText, noButtonText);
        }

        public Task CloseOpendDialogsAsync()
        {
            busyPages.Clear();
            return PopupNavigation.Instance.PopAllAsync();
        }

        public Task ShowActivity(string text, Action action)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var busyPage = new ProcureBusyPage(PopupNavigation.Instance);
                busyPage.SetText(text);
                busyPages.Push(busyPage);
                PopupNavigation.Instance.PushAsync(busyPage);
            });
            // The action runs on a thread-pool thread and the returned task ends with it; the busy
            // popup stays until HideActivity is called.
            return Task.Run(action);
        }

        public Task HideActivity()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (busyPages.Count > 0)
                {
                    PopupNavigation.Instance.RemovePageAsync(busyPages.Pop());
                }
            });
            return Task.CompletedTask;
        }
    }
}
