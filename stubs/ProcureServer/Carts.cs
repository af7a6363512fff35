// Stand-in for the Procure backend (REST API at /api/...): shopping carts, checkout / order placing, recurring orders.
using System.Text.Json;

namespace ProcureServer;

public static partial class Api
{
    const int CartSave = 19, CartDelete = 20, CartCheckout = 21, CartOrder = 22, RcSave = 14, RcOrder = 15, RcDelete = 16;

    static object CartLineJson(Cart c, Line l) => new
    {
        ID = l.Id, ProductCode = l.ItemNo, ProductPrice = l.Price, UnitMeasureCode = l.Uom, ProductName = l.ItemName,
        Total = (double)(l.Quantity * l.Price), MinQuantity = l.MinQty, CartID = c.ID, CartQuantity = l.Quantity, IncQuantity = l.IncQty,
        l.IsSplitGL, PriceExpDate = Db.Today.AddDays(30), Gl = Db.Gl(l.GlId)?.Gl ?? "", l.GlId, l.ProductId, GlGroupId = 0, OgId = 0,
        c.FacilityID, BudgetPercent = Db.Pct(c.Lines, l.GlId)
    };

    // details: null = none (list rows), otherwise the request whose Page/PageSize pages them (Req with no paging = all).
    static object CartJson(Cart c, Req details, bool all = false)
    {
        var f = Db.Fac(c.FacilityID);
        return new
        {
            c.ID, c.Code, c.Name,
            Details = details == null && !all ? null : Slice(c.Lines, all ? null : details, l => CartLineJson(c, l)),
            UserName = Db.FullName(c.User), Facility = new { ID = f?.ID ?? 0, Code = f?.Code ?? "", Name = f?.Name ?? "" },
            Vendor = MasterJson(Db.Ven(c.VendorID)), c.Total, Reference1 = c.R1, Reference2 = c.R2,
            VendorFacilityCode = c.Account, c.DeliveryDate, DetailsCount = (long)c.Lines.Count
        };
    }

    static Reply Carts(Req r)
    {
        long id = r.L("CartId"), fac = r.L("FacilityId"), ven = r.L("VendorId");
        bool my = r.B("My");
        if (id <= 0)
            return new Reply(17, Page(Db.Carts.Where(c => (!my || Same(c.User, r.U.Name)) && (fac == 0 || c.FacilityID == fac) && (ven == 0 || c.VendorID == ven))
                .OrderByDescending(c => c.ID), r, c => CartJson(c, null)), null, my ? "list mine" : "list all");
        var cart = Db.Carts.FirstOrDefault(c => c.ID == id);
        return cart == null ? Err(-1, "Cart not found.") : new Reply(18, CartJson(cart, r), null, $"detail {id}");
    }

    // Applies the changed lines `[{"CartDetailID"|"ID", "GLID", "Quantity"}]`; quantity 0 removes the line.
    static string ApplyDetails(List<Line> lines, string json, long facility)
    {
        if (string.IsNullOrWhiteSpace(json)) return null;
        JsonElement arr;
        try { arr = JsonDocument.Parse(json).RootElement; } catch (JsonException) { return "Details could not be read."; }
        if (arr.ValueKind != JsonValueKind.Array) return "Details must be a list.";
        foreach (var e in arr.EnumerateArray())
        {
            decimal Num(params string[] names)
            {
                foreach (var p in e.EnumerateObject())
                    if (names.Any(n => n.Equals(p.Name, StringComparison.OrdinalIgnoreCase)))
                        return p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetDecimal() : Dec(p.Value.ToString());
                return -1;
            }
            var l = lines.FirstOrDefault(x => x.Id == (long)Num("CartDetailID", "ID"));
            if (l == null) continue;
            decimal q = Num("Quantity"), gl = Num("GLID", "GlId");
            if (q == 0) { lines.Remove(l); continue; }
            if (q > 0) l.Quantity = q;
            var g = Db.Gl((long)gl);
            if (g != null && (facility == 0 || g.FacilityID == facility)) l.GlId = g.Id;
            else if (gl > 0) return $"GL {(long)gl} is not valid for this facility.";
        }
        return null;
    }

    static object Checkout(Cart c)
    {
        var v = Db.Ven(c.VendorID) ?? new Vendor();
        var f = Db.Fac(c.FacilityID) ?? new Facility();
        var sched = Db.Schedules(v);
        bool alt = v.AltShipping && f.AltShip.Count > 0;
        return new
        {
            CartViewModel = CartJson(c, null, true), GLCodeHidden = false, Job = (object)null, IsValidQuantity = true, HasDiscontinuedProduct = false,
            AllowsAlternateShipping = alt, c.NeedsApproval, AltShip = alt ? f.AltShip.Select(MasterJson).ToList() : new List<object>(),
            ShipMethods = new List<object>(), IsRtiVpt = false, Schedules = sched,
            VendorDeliveryScheduleASAP = sched.FirstOrDefault(), VendorDeliveryCutoffTime = sched.Count > 0 ? Db.Cutoff(v, sched[0]) : default,
            ApprovalText = c.NeedsApproval ? c.ApprovalText ?? "" : "", Messages = new List<string>(),
            MaxFutureOrderDate = Db.Today.AddDays(v.AllowFutureOrder ? v.MaxFutureDays : 0), v.AllowFutureOrder, CartItemsEmpty = c.Lines.Count == 0,
            VendorFacilityCodes = Db.Accounts(c.VendorID, c.FacilityID).Select(MasterJson).ToList(),
            CartDetailWithInvlaidGls = c.Lines.Where(l => Db.Gl(l.GlId)?.FacilityID != c.FacilityID).Select(l => l.Id).ToList()
        };
    }

    // Places the order: checks account, future date, delivery date, alt ship-to; the cart becomes an order.
    static Reply PlaceOrder(Cart c, Req r, string act)
    {
        var v = Db.Ven(c.VendorID);
        var f = Db.Fac(c.FacilityID);
        if (c.Lines.Count == 0) return Err(-1, "The cart is empty.", null, act);
        if (v == null || f == null) return Err(-1, "The cart has no vendor or facility.", null, act);
        var accounts = Db.Accounts(v.ID, f.ID).ToList();
        var acct = r.S("VendorFacilityCode");
        if (string.IsNullOrWhiteSpace(acct)) acct = accounts.FirstOrDefault()?.Code;
        else if (!accounts.Any(a => Same(a.Code, acct))) return Err(-1, $"Account {acct} is not an account of {f.Name} with {v.Name}.", null, act);
        var date = r.T("FutureDate")?.Date ?? Db.Today;
        if (date < Db.Today) date = Db.Today;
        if (date > Db.Today && !v.AllowFutureOrder) return Err(-1, $"{v.Name} does not accept future orders.", null, act);
        if (date > Db.Today.AddDays(v.MaxFutureDays)) return Err(-1, $"Future order date must be on or before {Day(Db.Today.AddDays(v.MaxFutureDays))}.", null, act);
        var sched = Db.Schedules(v);
        var del = r.T("DeliveryDate")?.Date ?? sched.FirstOrDefault();
        if (del < Db.Today) return Err(-1, "The delivery date is in the past.", null, act);
        if (sched.Any(d => d >= del)) del = sched.First(d => d >= del);   // a cutoff time means the delivery day that follows it
        long altId = r.L("AltShipID");
        var alt = f.AltShip.FirstOrDefault(a => a.ID == altId);
        if (altId > 0 && (alt == null || !v.AltShipping)) return Err(-1, "Unknown alternate ship-to address.", null, act);
        var approver = c.NeedsApproval ? r.U.Approver ?? Db.Users.FirstOrDefault(u => u != r.U)?.Name : null;
        var o = new Doc
        {
            Id = Db.Orders.Select(x => x.Id).DefaultIfEmpty(1000).Max() + 1, FacilityID = f.ID, VendorID = v.ID, Date = date, By = r.U.Name,
            Status = approver != null ? NeedsApproval : "Submitted", ApprovalText = c.NeedsApproval ? c.ApprovalText : null,
            Account = acct, DeliveryDate = del, AltShipID = alt?.ID ?? 0, R1 = c.R1, R2 = c.R2,
            Lines = c.Lines.Select(l => { var n = l.Clone(); n.Id = Db.NextId(); n.IsDecimalQuantity = l.IncQty % 1 != 0; return n; }).ToList()
        };
        if (approver != null) o.Approvers.Add(approver);
        o.Code = "PO-" + o.Id;
        o.History.Add(NewHist(r, "Created", $"From cart {c.Code}. Account {acct}, delivery {Day(del)}" + (alt != null ? $", ship to {alt.Name}" : "")
            + (date > Db.Today ? $", future order for {Day(date)}" : "") + "."));
        if (approver != null) o.History.Add(NewHist(r, NeedsApproval, $"Waiting for {Db.FullName(approver)}."));
        Db.Orders.Add(o);
        Db.Carts.Remove(c);
        return new Reply(CartOrder, OrderJson(o), null, $"{act} -> {o.Code} {o.Status}");
    }

    static Reply CartsAction(Req r)
    {
        int action = r.I("Action");
        var c = Db.Carts.FirstOrDefault(x => x.ID == r.L("CartId"));
        var act = action switch { CartSave => "save", CartDelete => "delete", CartCheckout => "checkout", CartOrder => "order", _ => "action " + action } + " " + r.L("CartId");
        if (c == null) return Err(-1, "Cart not found.", null, act);
        if (action == CartDelete)
        {
            Db.Carts.Remove(c);
            Db.Attachments.RemoveAll(a => a.Type == 4 && a.Owner == c.ID);
            return new Reply(CartDelete, $"Cart {c.Code} deleted.", null, act);
        }
        if (action is not (CartSave or CartCheckout or CartOrder)) return Err(-1, $"Unknown cart action {action}.", null, act);
        var err = ApplyDetails(c.Lines, r.S("Details"), c.FacilityID);
        if (err != null) return Err(-1, err, null, act);
        if (r.S("R1") != null) c.R1 = r.S("R1");
        if (r.S("R2") != null) c.R2 = r.S("R2");
        return action switch
        {
            CartSave => new Reply(CartSave, CartJson(c, r), null, act),
            CartCheckout => new Reply(CartCheckout, Checkout(c), null, act),
            _ => PlaceOrder(c, r, act)
        };
    }

    // ---- recurring orders ----
    static object RecurringJson(Cart c, Req page) => new
    {
        c.ID, c.Name, c.Shared,
        Items = Page(c.Lines, page, l => new
        {
            ID = l.Id, ProductCode = l.ItemNo, ProductName = l.ItemName, VendorName = Db.Ven(l.VendorID)?.Name ?? "", MFGBrandFormat = l.Brand ?? "",
            CategoryFormat = l.Category ?? "", UnitMeasureCode = l.Uom, ProductPrice = l.Price, MinQuantity = l.MinQty, CartID = c.ID,
            CartQuantity = l.Quantity, IncQuantity = l.IncQty, Gl = Db.Gl(l.GlId)?.Gl ?? "", l.GlId, l.ProductId, GlGroupId = 0, OgId = 0, c.FacilityID
        })
    };

    static Reply RecurringCarts(Req r)
    {
        long id = r.L("RecurringCartId"), fac = r.L("Facility");
        bool my = r.B("My");
        if (id <= 0)
            return Ok(Page(Db.RecurringCarts.Where(c => (!my || Same(c.User, r.U.Name)) && (fac == 0 || c.FacilityID == fac) && (Has(c.Name, r.S("Name")) || Has(c.Code, r.S("Name"))))
                .OrderBy(c => c.Name), r, c => new { c.ID, c.Code, c.Name, SelectedBy = Db.FullName(c.User), Facility = FacilityJson(Db.Fac(c.FacilityID)), CartTotal = c.Total }),
                my ? "list mine" : "list all");
        var rc = Db.RecurringCarts.FirstOrDefault(c => c.ID == id);
        return rc == null ? Err(-1, "Recurring order not found.") : Ok(RecurringJson(rc, r), $"detail {id}");
    }

    static Reply RecurringCartsAction(Req r)
    {
        int action = r.I("Action");
        long id = r.L("RecurringCartId");
        var act = action switch { RcSave => "save", RcOrder => "create cart from", RcDelete => "delete", _ => "action " + action } + " " + id;
        var rc = Db.RecurringCarts.FirstOrDefault(c => c.ID == id);
        if (rc == null) return Err(-1, "Recurring order not found.", null, act);
        switch (action)
        {
            case RcSave:
                var err = ApplyDetails(rc.Lines, r.S("Details"), rc.FacilityID);
                if (err != null) return Err(-1, err, null, act);
                if (!string.IsNullOrWhiteSpace(r.S("Name"))) rc.Name = r.S("Name").Trim();
                return new Reply(RcSave, RecurringJson(rc, null), null, act);
            case RcDelete:
                Db.RecurringCarts.Remove(rc);
                return new Reply(RcDelete, $"Recurring order {rc.Name} deleted.", null, act);
            case RcOrder:
                var lines = rc.Lines.Select(l => l.Clone()).ToList();   // changes apply to the new cart only
                err = ApplyDetails(lines, r.S("Details"), rc.FacilityID);
                if (err != null) return Err(-1, err, null, act);
                if (lines.Count == 0) return Err(-1, "The recurring order has no lines.", null, act);
                var ids = new List<long>();
                foreach (var g in lines.GroupBy(l => l.VendorID))   // one cart per vendor
                {
                    var cart = new Cart
                    {
                        ID = Db.Carts.Select(x => x.ID).DefaultIfEmpty(4000).Max() + 1, Name = rc.Name, User = r.U.Name, FacilityID = rc.FacilityID,
                        VendorID = g.Key, R1 = rc.Code, Lines = g.Select(l => { l.Id = Db.NextId(); return l; }).ToList()
                    };
                    cart.Code = "C-" + cart.ID;
                    Db.Prepare(cart);
                    Db.Carts.Add(cart);
                    ids.Add(cart.ID);
                }
                return new Reply(RcOrder, string.Join(",", ids), null, $"{act} -> cart {string.Join(",", ids)}");
        }
        return Err(-1, $"Unknown recurring order action {action}.", null, act);
    }
}
