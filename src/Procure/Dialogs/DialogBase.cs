/*
 * Gives popup dialogs a shared frame: a centred white box with a message label above a slot for
 * action views. Subclasses set _message and fill ActionsPlaceHolder. The label takes _message only
 * in OnAppearing, so a change made after the dialog appears shows only when it appears again.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Procure.Controls.CustomDialogs.Base
{
    public class DialogBase : PopupPage
    {
        protected string _message;
        /// <summary>
        /// Created once per dialog, so it can complete only once; a dialog instance that is shown
        /// again still carries its first result.
        /// </summary>
        protected TaskCompletionSource<bool> Proccess = new TaskCompletionSource<bool>();
        protected IPopupNavigation _popupNavigation = PopupNavigation.Instance;

        Label messageLabel;
        ContentView actionsView;

        public View ActionsPlaceHolder
        {
            get { return actionsView.Content; }
            set { actionsView.Content = value; }
        }

        public DialogBase()
        {
            messageLabel = new Label
            {
                TextColor = UIStyles.Blue,
                FontSize = UIStyles.DefaultText.FontSize,
                FontFamily = UIStyles.DefaultText.FontFamily,
                HorizontalTextAlignment = TextAlignment.Center
            };
            actionsView = new ContentView { HorizontalOptions = LayoutOptions.Center };

            Content = new Frame
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout { Children = { messageLabel, actionsView } }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            messageLabel.Text = _message;
        }
    }
}
