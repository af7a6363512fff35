/*
 * A popup page that shows an orange spinner above a status label, which SetText updates. The
 * isTaskRunning flag is set when the page appears. It is cleared when the page disappears or when
 * ChangeStatusAsync(false) dismisses it. A one-shot timer started in OnAppearing removes the page
 * after 60 seconds if the flag is still set.
 */
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Procure
{
    public class ProcureBusyPage : PopupPage
    {
        private Label runningStatusLabel;
        private ActivityIndicator styledActivityIndicator;
        /// <summary>
        /// The one-shot timer reads this to decide whether the page still needs removing.
        /// </summary>
        private bool isTaskRunning;
        IPopupNavigation PopupNavigation;

        public ProcureBusyPage(IPopupNavigation popupNavigation)
        {
            Title = "";
            PopupNavigation = popupNavigation;
            runningStatusLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            styledActivityIndicator = new ActivityIndicator
            {
                Color = Color.Orange,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                IsRunning = true
            };

            var stackLayout = new StackLayout
            {
                Margin = 0,
                Children =
                {
                     styledActivityIndicator,
                     runningStatusLabel
                }
            };

            this.Content = stackLayout;
        }


        /// <summary>
        /// Passing true only sets the flag; passing false also removes this page from the popup
        /// stack with animation.
        /// </summary>
        public async Task ChangeStatusAsync(bool running)
        {
            isTaskRunning = running;

            if (!running)
            {
                await PopupNavigation.RemovePageAsync(this, true);
            }
        }

        public void SetText(string text)
        {
            runningStatusLabel.Text = text;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            isTaskRunning = true;

            // Returning false makes the timer fire once, after 60 seconds. If the page has already
            // disappeared or been dismissed, the callback does nothing.
            Device.StartTimer(TimeSpan.FromSeconds(60), () =>
            {
                if (!isTaskRunning) return false;
                Task.Run(async () =>
                {
                    await ChangeStatusAsync(false);
                });

                return false;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isTaskRunning = false;
        }
    }
}
