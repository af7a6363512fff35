/*
 * Each test starts a fresh backend and device and signs in through the app's login screen. The
 * tests check the dashboard's news and charts, registration of the notification token with the
 * backend, handling of push messages, and the page help panel.
 */
using System.Linq;
using Xunit;

namespace Procure.Tests
{
    // The dashboard, push notifications and in-page help (issue: dashboard).
    public class DashboardTests
    {
        [Fact]
        public void DashboardShowsNewsAndMonthlyChartsOfInvoicesAndOrders()
        {
            using var backend = new Backend();
            using var device = new Device(backend);

            Assert.Contains("Welcome to Procure mobile!", device.Login());
            var invoices = device.Do("tap \"Invoice charts\"");
            var orders = device.Do("tap \"Order charts\"");

            Assert.Contains("Invoices  $", invoices);
            // The pattern needs at least two "N Orders  $amount" lines, with any lines between
            // them.
            Assert.Matches(@"\d+ Orders  \$[\d,.]+\n(.*\n)*.*\d+ Orders  \$", orders);
            // The "Approved" line has to appear twice: once as a money amount and once as a plain
            // count.
            Assert.Matches(@"Approved - \$[\d,.]+", orders);
            Assert.Matches(@"\nApproved - \d+\n", orders);
        }

        [Fact]
        public void LoginRegistersTheDeviceTokenAndANewTokenAtTheNextLogin()
        {
            using var backend = new Backend();
            using var device = new Device(backend);

            // The first login registers a generated "fcm-" token. The backend logs it in its
            // UserProfile "register os=… token=…" format, with os=1.
            Assert.Contains("notification hub AlriLix: registered fcm-", device.Login());
            Assert.Contains(backend.Log, l => l.StartsWith("UserProfile alice register os=1 token=fcm-"));

            // "token tok-42" replaces the device token, so the next login, even as another user,
            // must send the new value.
            device.Do("token tok-42", "menu", "tap Logout");
            device.Login("bob");
            Assert.Contains("UserProfile bob register os=1 token=tok-42", backend.Log);
        }

        [Fact]
        public void PushMessagesPostNotificationsThatBringTheAppBack()
        {
            using var backend = new Backend();
            using var device = new Device(backend);
            device.Login();

            // There are three push shapes here: a notification object, a data.message holding JSON
            // text, and a data.message that is not JSON. Only the first two post a notification,
            // which is why the count below is 2.
            device.Do("push {\"notification\":{\"title\":\"Order approved\",\"body\":\"PO-1001 was approved\"}}");
            device.Do("push {\"data\":{\"message\":\"{\\\"title\\\":\\\"Invoice held\\\",\\\"body\\\":\\\"INV-2003 is on hold\\\"}\"}}");
            var screen = device.Do("push {\"data\":{\"message\":\"not a notification\"}}");

            Assert.Contains("notification: Order approved - PO-1001 was approved", screen);
            Assert.Contains("notification: Invoice held - INV-2003 is on hold", screen);
            Assert.Equal(2, screen.Split('\n').Count(l => l.StartsWith("notification:")));
            // Tapping a notification reopens the main activity with that notification's body as
            // its message and removes the notification from the screen.
            screen = device.Do("tap \"Order approved\"");
            Assert.Contains("MainActivity came back with: message=PO-1001 was approved", screen);
            Assert.DoesNotContain("notification: Order approved", screen);
        }

        [Fact]
        public void InfoShowsThePageInstructionsUntilClosed()
        {
            using var backend = new Backend();
            using var device = new Device(backend);
            device.Login();
            device.Do("menu", "tap Orders");

            // Info shows the page's instructions, and Close hides them again.
            Assert.Contains("* To change the quantity click on Steppers", device.Do("tap Info"));
            Assert.DoesNotContain("Instructions", device.Do("tap Close"));
        }
    }
}
