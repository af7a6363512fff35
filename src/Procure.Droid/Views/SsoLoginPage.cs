/*
 * Shows a single sign-on form with portal ID, SSO key and a remember-me switch, all bound to
 * loginData.LoginData. Pressing Login marks the request as SSO, caches it, and saves it through
 * the Repository if remember-me is on. It then calls LoginController. On a non-null result it
 * either sends the user to the OldVersion screen when the server version differs from
 * Constants.CurrentVersion, or registers for push notifications and opens the Dashboard.
 */
using System;
using Xamarin.Forms;
using Procure.Controllers;
using Procure.ViewModels;
using Procure.Requests;

namespace Procure.Views
{
    public class SsoLoginPage : ProcureContentPage
    {
		public SsoLoginPage(LoginViewModel loginData)
		{
			// The two entries and the switch bind to properties of this object, so typed values
			// flow into loginData.LoginData.
			this.BindingContext = loginData.LoginData;
			this.IconImageSource = "sso.png";
			this.BackgroundImageSource = "background.png";

			int inputWidth = 200;
			int inputHeight = 30;

			var mainImage = new Image { Source = "logo2.png" };
			var portalIdEntry = new Entry { Placeholder = "Portal", Text = loginData.LoginData.PortalId, TextColor = UIStyles.Blue, BackgroundColor = Color.White, WidthRequest = inputWidth, HeightRequest = inputHeight };
			var ssoKeyEntry = new Entry { Placeholder = "SSO Key", Text = loginData.LoginData.SSOKey, BackgroundColor = Color.White, TextColor = UIStyles.Blue, WidthRequest = inputWidth, HeightRequest = inputHeight };
            var ok = new Button()
			{
                Text = "Login",
                TextColor = Color.White,
                Font = UIStyles.DefaultBoldText,
				BackgroundColor = UIStyles.Blue,
				WidthRequest = inputWidth/2,
				HeightRequest = 40,
				CornerRadius = 0,
				BorderColor = Color.Transparent,
				BorderWidth = 1,
			};
			var rememberMeSwitch = new SwitchLabel("Remember Me", false) { WidthRequest = 200 };
            rememberMeSwitch.SetBinding(SwitchLabel.ValueProperty, "RememberMe");

			portalIdEntry.SetBinding(Entry.TextProperty, "PortalId");
			ssoKeyEntry.SetBinding(Entry.TextProperty, "SSOKey");

			Title = "Single Sign on";
            this.Content =
            new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 10,
				Children = {
                new Frame {
					Content = new StackLayout{ 
    					Padding = 0,
						Orientation = StackOrientation.Vertical, 
						Spacing = 10, 
						BackgroundColor = Color.White, 
						VerticalOptions = LayoutOptions.Center, 
						HorizontalOptions = LayoutOptions.Center, 
						WidthRequest = 220, 
						HeightRequest = 270,
						Children = {
						   mainImage,
                           new BorderedView<Entry>(portalIdEntry),
						   new BorderedView<Entry>(ssoKeyEntry),
						   rememberMeSwitch,
						   ok,

						}
					}
				}}
            };

			ok.Clicked += (sender, e) =>
			{
				var controller = new LoginController();
				ShowLoading("Logging in..", () =>
				{
					loginData.LoginData.IsSSO = true;
					// Read straight from the switch so the saved flag matches what is on screen
					// when Login is pressed.
					loginData.LoginData.RememberMe = rememberMeSwitch.Value;
					Cache.Instance.Request = loginData.LoginData;
					// The request is saved before the login call, so the stored values don't
					// depend on whether the login succeeds.
					if (Cache.Instance.Request.RememberMe)
					{
						using (var repo = new Repository())
						{
							repo.Modify<LoginRequest>(Cache.Instance.Request);
						}
					}
					// Runs inside the ShowLoading callback. UI changes after it are marshalled to
					// the main thread.
					LoginResult login =  controller.GetResult(loginData.LoginData);
					Device.BeginInvokeOnMainThread(() =>
					{
						HideLoading();

                        // The version check comes before the normal path, so a successful login
                        // against a different server version goes only to OldVersion and skips
                        // notification registration.
                        if (login != null && Cache.Instance.ServerVersion != Constants.CurrentVersion)
                        {
							OnMenuSelect("OldVersion");
							return;
						}

                        // A null result only hides the loading overlay, and the user stays on this
                        // page.
                        if (login != null)
						{
							Cache.Instance.Request = loginData.LoginData;
							DependencyService.Get<IRegisterNotification>().RegisterForRemoteNotifications();
							OnMenuSelect("Dashboard");
						}
					});
				});
			};
		}
    }
}
