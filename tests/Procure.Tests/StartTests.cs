/*
 * Covers getting into and out of the app: password and single sign-on login, wrong credentials,
 * the Remember Me choice across restarts, the side menu, logout, the screen for an outdated app
 * version, and losing the network. Each test drives a Device over its own Backend. The Remember Me
 * test uses two homes from Device.NewHome, so a new Device on a home sees what an earlier device
 * there kept.
 */
using System.IO;
using Xunit;

namespace Procure.Tests
{
    // Signing in and out, the side menu, the old-version screen and connectivity (issue: start).
    public class StartTests
    {
        [Fact]
        public void LoginWithPasswordOpensDashboardAndMenuShowsImplementedItems()
        {
            using var backend = new Backend();
            using var device = new Device(backend);

            Assert.Contains("=== Dashboard ===", device.Login());
            // The menu lists the transaction pages that exist and leaves out the others.
            var menu = device.Do("menu");

            Assert.Contains("# Transactions", menu);
            Assert.Contains("- Offline Invoice Entry", menu);
            Assert.Contains("- Recurring Orders", menu);
            Assert.DoesNotContain("Receiving Log", menu);
            Assert.DoesNotContain("Reports", menu);
        }

        [Fact]
        public void LoginWithSsoKey()
        {
            using var backend = new Backend();
            using var device = new Device(backend);

            // Switches to the single sign-on tab and logs in with a portal and key. The backend
            // log then records a successful login for the key's user.
            var screen = device.Do("tap \"tab:Single Sign on\"", "type Portal fabrikam", "type \"SSO Key\" SSO-BOB-2Q9D", "tap Login");

            Assert.Contains("=== Dashboard ===", screen);
            Assert.Contains("login bob ok", string.Join("\n", backend.Log));
        }

        [Fact]
        public void WrongPasswordOrSsoKeyShowTheServersMessageAndTheLoginTabStillSendsItsPassword()
        {
            using var backend = new Backend();
            using var device = new Device(backend);

            // A wrong password keeps the login screen and shows the server's message.
            var screen = device.Login("alice", "wrong");
            Assert.Contains("Invalid user name or password.", screen);
            Assert.Contains("=== Login ===", screen);

            // The password is typed on the login tab before switching tabs. After the SSO failure,
            // going back and tapping Login must still send it and reach the dashboard.
            device.Do("tap Ok", "type Password alice123", "tap \"tab:Single Sign on\"", "type \"SSO Key\" SSO-WRONG");
            Assert.Contains("Invalid single sign-on key.", device.Do("tap Login"));
            Assert.Contains("=== Dashboard ===", device.Do("tap Ok", "tap \"tab:Login\"", "tap Login"));
        }

        [Fact]
        public void RememberMeKeepsPortalAndUserForTheNextStartOnlyWhenOn()
        {
            using var backend = new Backend();
            var remembered = Device.NewHome();
            var forgotten = Device.NewHome();
            // The first home logs in with Remember Me as it starts. The second turns it off before
            // logging in.
            using (var device = new Device(backend, remembered)) device.Login();
            using (var device = new Device(backend, forgotten)) device.Do("toggle \"Remember Me\"", "type Portal fabrikam", "type \"User Name\" bob", "type Password bob123", "tap Login");

            // A new device on the remembered home fills in portal and user name. The other home
            // shows an empty user name.
            using (var device = new Device(backend, remembered))
            {
                Assert.Contains("[Portal: fabrikam]", device.Screen);
                Assert.Contains("[User Name: alice]", device.Screen);
            }
            using (var device = new Device(backend, forgotten))
                Assert.Contains("[User Name: ]", device.Screen);
        }

        [Fact]
        public void SideMenuItemOpensItsPage()
        {
            using var backend = new Backend();
            using var device = new Device(backend);
            device.Login();

            var screen = device.Do("menu", "tap \"Invoice Approvals\"");

            Assert.Contains("=== Invoice Approvals ===", screen);
        }

        [Fact]
        public void LogoutTellsTheBackendAndEndsTheToken()
        {
            using var backend = new Backend();
            using var device = new Device(backend);
            device.Login();
            // Reads the token before logging out so it can be tried afterwards, when the backend
            // answers with a negative Status.
            var token = backend.TokenOf("alice");

            var screen = device.Do("menu", "tap Logout");

            Assert.Contains("=== Login ===", screen);
            Assert.Contains("Logout alice ok", string.Join("\n", backend.Log));
            var reply = backend.Post("Orders", ("AccessToken", token), ("Page", "1"), ("PageSize", "10"));
            Assert.True(reply.GetProperty("Status").GetInt32() < 0);
        }

        [Fact]
        public void OldVersionScreenAsksTheDeviceToOpenTheDownloadAndItsMenuLeadsBackToLogin()
        {
            // The backend starts with a version argument that makes login land on the download
            // screen.
            using var backend = new Backend("--ProcureVersion 4.0");
            using var device = new Device(backend);

            Assert.Contains("<Please Download New Version>", device.Login());
            // Tapping the download text asks the device to open the download address in the
            // browser. The menu then leads back to login.
            Assert.Contains("open in the browser: https://downloads.example/procure.apk", device.Do("tap \"Please Download New Version\""));
            Assert.Contains("=== Login ===", device.Do("menu", "tap Login"));
        }

        [Fact]
        public void NetworkOffWarnsAndFailsRequestsUntilItIsBackOn()
        {
            using var backend = new Backend();
            using var device = new Device(backend);
            // Turning the network off shows a warning at once. A login attempt then fails on the
            // device and never reaches the backend log.
            Assert.Contains("You aren't connected to the internet!", device.Do("network off"));

            device.Do("tap Ok");
            var screen = device.Login();
            Assert.Contains("Hang tight, Procure is trying to connect.", screen);
            Assert.Contains("=== Login ===", screen);
            Assert.DoesNotContain(backend.Log, l => l.StartsWith("login"));

            // Once the network is back, the same Login reaches the dashboard.
            Assert.Contains("=== Dashboard ===", device.Do("tap Ok", "network on", "tap Login"));
        }
    }
}
