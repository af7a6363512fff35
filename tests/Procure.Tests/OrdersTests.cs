/*
 * Checks the order pages: the full list with its pager and search, the approvals queue, details
 * with line edits and GL changes, approve and deny, failure handling, status history, and an
 * account that can only view. Tests drive a Device over a fresh Backend. They confirm effects
 * through the Log and through Order and Status, which query the backend directly as a given user.
 * Every test owns its backend and device and disposes both.
 */
using System.Linq;
using System.Text.Json;
using Xunit;

namespace Procure.Tests
{
    // Orders and order approvals: browse, details, approve or deny, edit lines, GL codes, status history (issue: orders).
    public class OrdersTests
    {
        /// <summary>
        /// Loads one order by id as the given user and returns the whole Result, including its
        /// OrderDetails lines.
        /// </summary>
        static JsonElement Order(Backend backend, string user, long id)
            => backend.Post("Orders", ("AccessToken", backend.TokenOf(user)), ("OrderId", id.ToString()), ("Page", "1"), ("PageSize", "10")).GetProperty("Result");

        /// <summary>
        /// Searches with OrderId 0 by code and returns the StatusDef text of the first hit. Callers
        /// pass the code without the PO- prefix.
        /// </summary>
        static string Status(Backend backend, string user, string code)
            => backend.Post("Orders", ("AccessToken", backend.TokenOf(user)), ("OrderId", "0"), ("SearchCode", code), ("Page", "1"), ("PageSize", "10"))
                .GetProperty("Result").GetProperty("Items")[0].GetProperty("StatusDef").GetString();

        [Fact]
        public void OrdersListSearchesAndPages()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Orders");

            Assert.Contains("- PO-1001  $554.13 | ", device.Screen);
            Assert.Contains("Needs Approval | Sysco Foods | Northwind Hospital |", device.Screen);
            // Twelve orders over two pages.
            Assert.Contains("Page 1 of 2  Total :12", device.Do("tap Setting"));

            // Stepping the page number up and confirming shows PO-1012 and no longer PO-1001.
            var screen = device.Do("step \"Page 1 of 2\" up", "tap ok");
            Assert.Contains("- PO-1012", screen);
            Assert.DoesNotContain("- PO-1001", screen);

            // A page size of 25 fits all twelve orders, so the first and last are both listed.
            screen = device.Do("pick \"Page Size\" 25", "tap ok");
            Assert.Contains("- PO-1001", screen);
            Assert.Contains("- PO-1012", screen);

            screen = device.Do("type \"Order No\" 1002");
            Assert.Contains("- PO-1002", screen);
            // Exactly one order row remains after typing the number.
            Assert.Single(screen.Split('\n'), l => l.StartsWith("- PO-"));
        }

        [Fact]
        public void OrderApprovalsListsOnlyMyQueueAndPullToRefreshReloads()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Order Approvals");

            var rows = device.Screen.Split('\n').Where(l => l.StartsWith("- PO-")).ToList();
            // The queue is not sorted by number: rows come as 1003, 1001, 1002. Substring(2, 7)
            // cuts the seven-character PO code after the bullet.
            Assert.Equal(new[] { "PO-1003", "PO-1001", "PO-1002" }, rows.Select(r => r.Substring(2, 7)));
            Assert.DoesNotContain("Needs Approval", device.Screen);

            device.Do("refresh");
            // Opening the page and the refresh each log one approvals request.
            Assert.Equal(2, backend.Log.Count(l => l == "Orders alice approvals"));
        }

        [Fact]
        public void OrderDetailsListLinesAndApprovalText()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Order Approvals");

            var screen = device.Do("tap PO-1001");
            // An editable line shows a quantity stepper and a Change GL link.
            Assert.Contains("- Romaine Hearts 24 ct | Item :  SYS-22018 | Price/Unit :  $31.25 | Total :  $187.50 | Qty :  6  {- 6 +} | GL Code :  5100-01  <Change GL>", screen);
            Assert.Matches(@"pie chart: [\d.]+%", screen);
            device.Do("refresh");
            // Details load once on opening and once on refresh.
            Assert.Equal(2, backend.Log.Count(l => l == "Orders alice detail 1001"));
            Assert.Contains("exceeds the weekly food limit of $500.00", device.Do("tap \"PO-1001 Requires Approval\""));
        }

        [Fact]
        public void ApproveAndDenyLeaveTheQueue()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Order Approvals");

            // Approving shows a toast and returns to the queue without that order.
            var screen = device.Do("tap PO-1001", "tap Approve");
            Assert.Contains("toast: Order Approved!", screen);
            Assert.Contains("=== Order Approvals ===", screen);
            Assert.DoesNotContain("PO-1001", screen);

            screen = device.Do("tap PO-1003", "tap Deny");
            Assert.Contains("toast: Order Approval Denied!", screen);
            Assert.DoesNotContain("PO-1003", screen);

            // The backend keeps both outcomes: searching by number reads Approved and Denied.
            Assert.Equal("Approved", Status(backend, "alice", "1001"));
            Assert.Equal("Denied", Status(backend, "alice", "1003"));
        }

        [Fact]
        public void FailedRequestsShowTheirMessageAndLeaveTheDetailsUsable()
        {
            using var backend = new Backend();
            using var device = new Device(backend);
            // Starts at login rather than on a page so that the Orders page itself opens while
            // offline. After reconnecting, a search must not leave the busy overlay.
            device.Login();
            device.Do("network off", "tap Ok", "menu", "tap Orders", "tap Ok", "network on");
            Assert.DoesNotContain("(busy)", device.Do("tap Setting", "type \"Order No\" 1002"));

            device.Do("menu", "tap \"Order Approvals\"", "network off", "tap Ok");
            // Opening details offline shows the connect message. Once back online, the approval
            // text link still opens the details panel.
            Assert.Contains("Hang tight, Procure is trying to connect.", device.Do("tap PO-1001"));
            Assert.Contains("=== Details ===", device.Do("tap Ok", "network on", "tap \"PO-1001 Requires Approval\""));

            device.Do("back", "back", "tap PO-1001");
            // Approves the order directly on the backend, so the device's later Approve gets the
            // server's message and no success toast.
            backend.Post("Orders", ("AccessToken", backend.TokenOf("alice")), ("OrderId", "1001"), ("IsApproval", "True"));
            var screen = device.Do("tap Approve");
            Assert.Contains("Order PO-1001 is not awaiting your approval.", screen);
            Assert.DoesNotContain("Order Approved!", screen);

            backend.Post("Logout", ("AccessToken", backend.TokenOf("alice")));
            // With the token ended on the backend, the refresh reports the expired session instead
            // of the app's failure text.
            screen = device.Do("tap Ok", "refresh");
            Assert.Contains("Your session has expired. Please log in again.", screen);
            Assert.DoesNotContain("the app failed", screen);
        }

        [Fact]
        public void SavingSendsOnlyChangedLinesWithNewQuantityAndGl()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Order Approvals");
            // One step up turns quantity 6 into 7, so the line total becomes 7 × 31.25 = 218.75.
            device.Do("tap PO-1001", "step \"Romaine/Qty\" up");
            Assert.Contains("- 5200-01 | Medical Supplies", device.Do("tap \"Romaine/Change GL\""));
            device.Do("tap 5200-01");

            var screen = device.Do("tap Save");

            // Only the edited line is sent: the log reports one changed line for order 1001.
            Assert.Contains("OrderUpdate alice save 1001 (1 changed)", backend.Log);
            Assert.Contains("- Romaine Hearts 24 ct | Item :  SYS-22018 | Price/Unit :  $31.25 | Total :  $218.75 | Qty :  7", screen);
            // Finds the line by item number rather than by position, then checks its stored GL and
            // quantity.
            var line = Order(backend, "alice", 1001).GetProperty("OrderDetails").EnumerateArray().First(l => l.GetProperty("ItemNo").GetString() == "SYS-22018");
            Assert.Equal("5200-01", line.GetProperty("Gl").GetString());
            Assert.Equal(7m, line.GetProperty("Quantity").GetDecimal());
        }

        [Fact]
        public void StatusHistoryAndNotesOfAnOrderAndALine()
        {
            using var backend = new Backend();
            using var device = Device.OnPage(backend, "Order Approvals");

            // An order's View shows history starting with Created. A line's View shows Added, and
            // each Notes tab shows its own note.
            Assert.Contains("Created  ", device.Do("tap \"PO-1001/View\""));
            Assert.Contains("Over the weekly food limit.", device.Do("tap Notes"));

            var screen = device.Do("back", "tap PO-1001", "tap \"Chicken Breast/View\"");
            Assert.Contains("Added  ", screen);
            Assert.Contains("Contract price per case.", device.Do("tap Notes"));
        }

        [Fact]
        public void ViewOnlyOrdersHideSaveApproveAndDeny()
        {
            using var backend = new Backend();
            using var device = new Device(backend);
            // Logs in as another account, for which the chosen order is view only.
            device.Login("carol");

            var screen = device.Do("menu", "tap \"Order Approvals\"", "tap PO-1008");

            // A view-only line ends with a plain GL code: no stepper, no Change GL link and no
            // Approve button, and the satellite menu offers only Info.
            Assert.Contains("- Whole Milk 1 gal | Item :  USF-3312 | Price/Unit :  $3.89 | Total :  $46.68 | Qty :  12 | GL Code :  5100-02 |", screen);
            Assert.Contains("satellite menu: (Info)\n", screen + "\n");
            Assert.DoesNotContain("Approve)", screen);
            Assert.DoesNotContain("<Change GL>", screen);
            Assert.DoesNotContain("{- 12 +}", screen);
        }
    }
}
