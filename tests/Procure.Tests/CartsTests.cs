/*
 * Each test starts its own backend and device processes, drives the app with text commands, and
 * checks the printed screen and the backend's request log. Some tests also call the backend API
 * directly to confirm that a change reached the server and not only the screen. The backend starts
 * fresh for every test, so seeded ids and the next order number are the same in each test.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace Procure.Tests
{
    // Shopping carts, checkout and ordering; recurring orders (issue: carts).
    public class CartsTests
    {
        /// <summary>
        /// Keeps only lines beginning "- ", which are the list entries. Headings, prompts and
        /// alerts are dropped, so the counts below compare list entries only.
        /// </summary>
        static string[] Rows(string screen) => screen.Split('\n').Where(l => l.StartsWith("- ")).ToArray();

        /// <summary>
        /// Uses the token from alice's login line in the backend log, so alice must already be
        /// signed in on a device. Returns only the Result element of the reply; for example,
        /// Details[0] is the first line of the cart.
        /// </summary>
        static JsonElement Cart(Backend backend, long id)
            => backend.Post("Carts", ("AccessToken", backend.TokenOf("alice")), ("CartId", id.ToString()), ("Page", "1"), ("PageSize", "10")).GetProperty("Result");

        [Fact]
        public void CartsListFollowsTheMySwitchVendorAndFacility()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Shopping Carts");
            // The page first lists three carts, all owned by the signed-in user. Each later step
            // changes one filter under Setting and checks the rows that remain.
            Assert.Equal(new[] { "- Alice Johnson  US Foods | Lakeview Care Center  $177.06", "- Alice Johnson  Medline Industries | Northwind Hospital  $1,076.00",
                "- Alice Johnson  Sysco Foods | Northwind Hospital  $279.65" }, Rows(device.Screen));

            // Toggling the "My Carts" switch raises the list from three rows to five, and the rows
            // include carts of another user.
            Assert.Equal(5, Rows(device.Do("tap Setting", "toggle \"My Carts\"")).Length);
            // The filters add up: choosing a vendor narrows the five rows to two, and adding a
            // facility on the next line leaves one.
            Assert.Equal(2, Rows(device.Do("tap Setting", "tap \"All Vendors\"", "tap \"Medline Industries\"", "tap ok")).Length);
            Assert.Equal(new[] { "- Bob Martinez  Medline Industries | Lakeview Care Center  $215.25" },
                Rows(device.Do("tap Setting", "tap \"All Facilities\"", "tap \"Lakeview Care Center\"", "tap ok")));
        }

        [Fact]
        public void CartLineQuantityAndGlAreSaved()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Shopping Carts");
            // Cart 4002 is opened while the network is off, and the Ok taps dismiss the connection
            // alerts. The following asserts check that Setting shows the loading text and that
            // Save does not crash the app.
            device.Do("network off", "tap Ok", "tap Medline", "tap Ok", "network on");
            Assert.Contains("Loading shopping carts...", device.Do("tap Setting"));
            Assert.DoesNotContain("the app failed", device.Do("tap Save"));
            Assert.Contains("=== Checkout ===", device.Do("tap Checkout"));

            device.Do("back", "back", "tap Medline", "refresh");
            // The log must show exactly two detail requests for cart 4002 by this point, so any
            // extra or missing load makes the test fail.
            Assert.Equal(2, backend.Log.Count(l => l == "Carts alice detail 4002"));
            // Setting toggles the paging footer: the first tap shows "Page 1 of 1  Total :2", and
            // the second hides it again.
            Assert.Contains("Page 1 of 1  Total :2", device.Do("tap Setting"));
            Assert.DoesNotContain("Page 1 of 1", device.Do("tap Setting"));
            // The stepper adds one to the quantity. The line total on the next assert is 41 × 12.4
            // = 508.40, so the quantity was 40 before the step.
            var screen = device.Do("step \"Gauze/Qty\" up", "tap \"Gauze/Change GL\"", "tap 5300-01", "tap Save");

            Assert.Contains("- Gauze Sponge 4x4 (200/pk) | Item :  MED-NON2573 | Price/Unit :  12.4/PK | Total :  $508.40 | Qty :  41", screen);
            Assert.Contains("GL Code :  5300-01", screen);
            // Reading the cart straight from the backend proves that the quantity and the GL code
            // were saved on the server.
            var line = Cart(backend, 4002).GetProperty("Details")[0];
            Assert.Equal(41m, line.GetProperty("CartQuantity").GetDecimal());
            Assert.Equal("5300-01", line.GetProperty("Gl").GetString());
        }

        [Fact]
        public void CartIsDeletedAfterTheConfirmation()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Shopping Carts");

            // Delete first raises an alert, and the cart is removed only after the "tap Yes"
            // confirmation.
            Assert.Contains("--- alert: ", device.Do("tap \"US Foods\"", "tap Delete"));
            var screen = device.Do("tap Yes");

            Assert.Equal(2, Rows(screen).Length);
            Assert.DoesNotContain("US Foods", screen);
            // Status -1 is the backend's error status, so a lookup of the deleted cart 4003 must
            // now fail.
            Assert.Equal(-1, backend.Post("Carts", ("AccessToken", backend.TokenOf("alice")), ("CartId", "4003")).GetProperty("Status").GetInt32());
        }

        [Fact]
        public void CheckoutPlacesTheOrderWithTheChosenAccountDeliveryDateAndShipTo()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Shopping Carts");
            // Asks the backend directly for the delivery schedules of cart 4001; the Action value
            // 21 is the one that returns the Schedules list.
            var schedules = backend.Post("CartsAction", ("AccessToken", backend.TokenOf("alice")), ("CartId", "4001"), ("Action", "21"))
                .GetProperty("Result").GetProperty("Schedules");
            // Formats the second schedule date the way the picker shows it in en-US. Some .NET
            // globalization data puts a narrow no-break space (U+202F) before AM/PM, and it is
            // replaced by a plain space so the "pick" command text matches.
            var second = schedules[1].GetDateTime().ToString(CultureInfo.GetCultureInfo("en-US")).Replace('\u202F', ' ');

            var screen = device.Do("tap Sysco", "tap Checkout");
            Assert.Contains("Account :  SYS-NWH-4410", screen);
            Assert.Contains("Future Order Date :  {", screen);
            Assert.Contains("Cutoff Time :  ", screen);
            // Changes the account, the delivery date and the ship-to. The order note checked below
            // must carry all three choices.
            device.Do("tap SYS-NWH-4410", "tap SYS-NWH-4411", $"pick \"Delivery Date\" \"{second}\"", "pick \"Alt Ship To\" \"NWH-DOCK-Loading Dock B, 200 Harbor Rd\"");

            Assert.Contains("--- alert: Order PO-1013 submitted ---", device.Do("tap Order"));
            // The expected order date is the test process's current day in M/d/yyyy, so the
            // backend has to stamp the order with that same day.
            Assert.Contains("- PO-1013  $279.65 | " + DateTime.Today.ToString("M/d/yyyy") + "  Submitted | Sysco Foods", device.Do("tap Orders"));
            var note = device.Do("tap \"PO-1013/View\"");
            Assert.Contains($"Account SYS-NWH-4411, delivery {schedules[1].GetDateTime():M/d/yyyy}, ship to Loading Dock B, 200 Harbor Rd.", note);
        }

        [Fact]
        public void CartNeedingApprovalIsOrderedForApproval()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Shopping Carts");

            var screen = device.Do("tap Medline", "tap Checkout");
            // This cart is over budget, so checkout flags it. Tapping the flag explains the 95%
            // budget rule, and ordering then gives the "for approval" alert and the "Needs
            // Approval" status.
            Assert.Contains("<Cart Requires Approval>", screen);
            Assert.Contains("would exceed 95% of its budget", device.Do("tap \"Cart Requires Approval\""));

            // PO-1013 is expected again here because every test runs against a freshly seeded
            // backend.
            Assert.Contains("--- alert: Order PO-1013 submitted for approval ---", device.Do("back", "tap Order"));
            Assert.Contains("- PO-1013  $1,076.00 | " + DateTime.Today.ToString("M/d/yyyy") + "  Needs Approval | Medline Industries", device.Do("tap Orders"));
        }

        [Fact]
        public void RecurringOrdersListFollowsTheSwitchNameAndFacility()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Recurring Orders");
            // The recurring list holds three rows, and only one of them belongs to another user.
            Assert.Equal(3, Rows(device.Screen).Length);
            Assert.Contains("- Bob Martinez  Lakeview weekly | Lakeview Care Center  $177.06", device.Screen);

            // Text typed into the search field filters the list by name, so "weekly" matches a
            // single order.
            Assert.Equal(new[] { "- Bob Martinez  Lakeview weekly | Lakeview Care Center  $177.06" }, Rows(device.Do("tap Setting", "type \"All Recurring Orders\" weekly")));
            // With the "weekly" filter still applied, switching to the user's own orders finds
            // nothing, because that order belongs to someone else.
            Assert.Contains("Nothing found here.", device.Do("tap Setting", "toggle \"My Recurring Orders\""));
            Assert.Equal(new[] { "- Alice Johnson  Monday produce | Northwind Hospital  $407.30" }, Rows(device.Do("tap Setting", "type \"My Recurring Orders\" Monday")));
            // Clearing the search text shows both of the user's own orders; toggling the switch
            // back on the next line restores all three.
            Assert.Equal(2, Rows(device.Do("tap Setting", "type \"My Recurring Orders\" \"\"")).Length);
            Assert.Equal(3, Rows(device.Do("tap Setting", "toggle \"My Recurring Orders\"")).Length);
            Assert.Equal(new[] { "- Bob Martinez  Lakeview weekly | Lakeview Care Center  $177.06" },
                Rows(device.Do("tap Setting", "tap \"All Facilities\"", "tap \"Lakeview Care Center\"", "tap ok")));
        }

        [Fact]
        public void RecurringOrderIsSavedMadeIntoACartAndDeleted()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Recurring Orders");
            // With the network off, opening an order shows the connecting message and not the
            // loading text.
            device.Do("network off", "tap Ok");
            var screen = device.Do("tap \"Monday produce\"");
            Assert.Contains("Hang tight, Procure is trying to connect.", screen);
            Assert.DoesNotContain("Loading recurring orders...", screen);

            device.Do("tap Ok", "network on", "back", "tap \"Monday produce\"", "refresh");
            // Exactly two detail loads of order 5001 must be logged by now, one when it is
            // reopened and one for the refresh.
            Assert.Equal(2, backend.Log.Count(l => l == "RecurringCarts alice detail 5001"));
            screen = device.Do("step \"Romaine/Qty\" up", "tap Save");
            // The stepper added one: 5 × 31.25 = 156.25.
            Assert.Contains("Romaine Hearts 24 ct | Item :  SYS-22018 | Price/Unit :  31.25/CS | Total :  $156.25 | Qty :  5", screen);
            Assert.Contains("RecurringCartsAction alice save 5001", backend.Log);

            screen = device.Do("tap CreateCart");
            Assert.Contains("=== Shopping Carts ===", screen);
            // CreateCart opens Shopping Carts with four rows, which is the three seeded carts plus
            // the new one.
            Assert.Equal(4, Rows(screen).Length);

            device.Do("menu", "tap Orders", "menu", "tap \"Recurring Orders\"", "tap \"Monday produce\"", "tap Delete");
            screen = device.Do("tap Yes");
            // After the delete, only one of the user's recurring orders remains.
            Assert.Equal(new[] { "- Alice Johnson  Monthly med supplies | Northwind Hospital  $380.60" }, Rows(screen).Where(r => r.Contains("Alice")));
        }
    }
}
