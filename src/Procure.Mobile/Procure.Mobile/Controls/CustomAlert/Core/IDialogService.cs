/*
 * Awaitable dialog contract. The confirmation form resolves to a bool and labels its buttons "Yes"
 * and "No" unless told otherwise. The other methods complete without a value.
 */
using System;
using System.Threading.Tasks;

namespace Procure.Controls.CustomDialogs.Services.Imp
{
    public interface IDialogService
    {
        Task ShowDialogAsync(string title, string message, string buttonText);
        Task ShowInformationDialogAsync(string message);
        Task ShowOkDialogAsync(string message, Action action);
        Task<bool> ShowConfirmationDialogAsync(string message, string yesButtonText = "Yes", string noButtonText = "No");
        Task CloseOpendDialogsAsync();
        Task ShowActivity(string text, Action action);
        Task HideActivity();
    }
}
