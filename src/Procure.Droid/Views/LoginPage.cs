/*
 * Builds a two-tab login screen: a portal, user name and password form, and an SSO page, both
 * sharing one LoginViewModel made from the cached request. The form's entries and switch bind to
 * loginData.LoginData. Pressing Login fills that object from the controls, makes it the cached
 * request, saves it when Remember Me is on, and calls LoginController. The result is handled back
 * on the main thread: a null result does nothing, a server version other than
 * Constants.CurrentVersion opens OldVersion, and otherwise push notifications are registered
 * before Dashboard opens.
 */
using Xamarin.Forms;
using Procure.Controllers;
using Procure.ViewModels;
using Procure.Requests;

namespace Procure.Views
{
    public class LoginPage : TabbedPage
    {
        public LoginPage()
        {
            Title = "Login";
            // Both tabs receive this one instance, so whatever it holds is shared between the user
            // login form and the SSO page.
            var loginData = new LoginViewModel(Cache.Instance.Request);
            Children.Add(GetUserLoginPage(loginData));
            Children.Add(new SsoLoginPage(loginData));
        }

        static ProcureContentPage GetUserLoginPage(LoginViewModel loginData)
        {
            var page = new ProcureContentPage { Title = "Login", BindingContext = loginData.LoginData, BackgroundImageSource = "background.png" };

            // Entries are 200 wide and the button is 100 (inputWidth / 2). The white stack inside
            // the frame is 220 wide, which leaves 20 beside the entries.
            int inputWidth = 200;
            int inputHeight = 30;

            var portalIdEntry = new Entry { Placeholder = "Portal", TextColor = UIStyles.Blue, BackgroundColor = Color.White, WidthRequest = inputWidth, HeightRequest = inputHeight };
            var userNameEntry = new Entry { Placeholder = "User Name", TextColor = UIStyles.Blue, BackgroundColor = Color.White, WidthRequest = inputWidth, HeightRequest = inputHeight };
            var passwordEntry = new Entry { Placeholder = "Password", IsPassword = true, TextColor = UIStyles.Blue, BackgroundColor = Color.White, WidthRequest = inputWidth, HeightRequest = inputHeight };
            var ok = new Button
            {
                Text = "Login",
                TextColor = Color.White,
                Font = UIStyles.DefaultBoldText,
                BackgroundColor = UIStyles.Blue,
                WidthRequest = inputWidth / 2,
                HeightRequest = 40,
                CornerRadius = 0,
                BorderColor = Color.Transparent,
                BorderWidth = 1,
            };
            var rememberMeSwitch = new SwitchLabel("Remember Me", false) { WidthRequest = 200 };
            rememberMeSwitch.SetBinding(SwitchLabel.ValueProperty, "RememberMe");
            portalIdEntry.SetBinding(Entry.TextProperty, "PortalId");
            userNameEntry.SetBinding(Entry.TextProperty, "UserName");
            passwordEntry.SetBinding(Entry.TextProperty, "Pasword");

            page.Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Frame
                    {
                        Content = new StackLayout
                        {
                            Spacing = 10,
                            BackgroundColor = Color.White,
                            WidthRequest = 220,
                            Children =
                            {
                                new Image { Source = "logo2.png" },
                                new BorderedView<Entry>(portalIdEntry),
                                new BorderedView<Entry>(userNameEntry),
                                new BorderedView<Entry>(passwordEntry),
                                rememberMeSwitch,
                                ok,
                            }
                        }
                    }
                }
            };

            ok.Clicked += (sender, e) =>
            {
                page.ShowLoading("Logging in..", () =>
                {
                    // The password text and the switch value are read straight from the controls
                    // rather than through their bindings. IsSSO is cleared because the same
                    // LoginData object is shared with the SSO tab.
                    loginData.LoginData.IsSSO = false;
                    loginData.LoginData.Pasword = passwordEntry.Text;
                    loginData.LoginData.RememberMe = rememberMeSwitch.Value;
                    Cache.Instance.Request = loginData.LoginData;
                    // The request is saved before the login call, so with Remember Me on it is
                    // stored whether or not the login then succeeds.
                    if (Cache.Instance.Request.RememberMe)
                    {
                        using (var repo = new Repository())
                        {
                            repo.Modify<LoginRequest>(Cache.Instance.Request);
                        }
                    }
                    LoginResult login = new LoginController().GetResult(loginData.LoginData);
                    // The controller's result is acted on through BeginInvokeOnMainThread, because
                    // HideLoading and the menu navigation both change the UI.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        page.HideLoading();
                        if (login == null)
                        {
                            return;
                        }
                        // ServerVersion is checked only after GetResult returns. A mismatch sends
                        // the user to OldVersion and skips notification registration.
                        if (Cache.Instance.ServerVersion != Constants.CurrentVersion)
                        {
                            page.OnMenuSelect("OldVersion");
                            return;
                        }
                        DependencyService.Get<IRegisterNotification>().RegisterForRemoteNotifications();
                        page.OnMenuSelect("Dashboard");
                    });
                });
            };
            return page;
        }
    }
}
