/*
 * A popup dialog with one OK button. Clicking it completes the dialog's pending result with true,
 * pops the popup and then runs the optional callback.
 */
using Procure.Controls.CustomDialogs.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Procure.Controls.CustomDialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OkDialog : DialogBase
    {
        public OkDialog(string message, Action action)
        {
            InitializeComponent();
            _message = message;
           
            btnOk.Clicked += (sender, arg) =>
            {
                // The result is completed before the pop is started and the callback runs, so the
                // code awaiting the dialog gets true whether or not a callback was given.
                Proccess.SetResult(true);
                _popupNavigation.PopAsync(true);

                if (action != null)
                {
                    action();
                }
            };
        }
    }
}
