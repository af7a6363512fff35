// Stand-in for the Procure backend (REST API at /api/...): orders, invoices, their approvals and status history.
namespace ProcureServer;

public static partial class Api
{
    const string NeedsApproval = "Needs Approval", OnHold = "On Hold";

    static Hist NewHist(Req r, string status, string note) =>
        new() { At = Db.Now, T = Db.Now.ToString("h:mm tt", Db.US), S = status, By = r.U.FullName ?? r.U.Name, N = note ?? "" };

    static bool AwaitsMe(Doc d, Req r) => d.Status == NeedsApproval && Same(d.Approvers.FirstOrDefault(), r.U.Name);

    // Approval chain: the first approver signs off; the next one (if any) is then asked.
    static void SignOff(Doc d, Req r)
    {
        d.Approvers.RemoveAt(0);
        d.Status = d.Approvers.Count > 0 ? NeedsApproval : "Approved";
        d.History.Add(NewHist(r, "Approved", r.S("Note") ?? (d.Approvers.Count > 0 ? $"Forwarded to {Db.FullName(d.Approvers[0])}" : "")));
    }

    // ---- Orders: list / detail / approve / deny ----
    static object OrderJson(Doc o) => new
    {
        o.Id, o.Code, Location = Db.Fac(o.FacilityID)?.Name, o.FacilityID, Vendor = Db.Ven(o.VendorID)?.Name,
        Date = Day(o.Date), Cost = Money(o.Amount), StatusDef = o.Status,
        // not read by the app; shown so the stored checkout choices can be checked
        VendorFacilityCode = o.Account, DeliveryDate = o.DeliveryDate == default ? null : Day(o.DeliveryDate), o.AltShipID, Reference1 = o.R1, Reference2 = o.R2
    };

    static object OrderList(Req r, bool approvals) => Page(Db.Orders
        .Where(o => (!approvals || AwaitsMe(o, r)) && Has(o.Code, r.S("SearchCode")))
        .OrderByDescending(o => o.Date).ThenByDescending(o => o.Id), r, OrderJson);

    static object OrderDetail(Doc o) => new
    {
        ApprovalText = o.ApprovalText ?? "",
        OrderDetails = o.Lines.Select(l => new
        {
            l.Id, l.ItemNo, l.ItemName, l.Quantity, Cost = Money(l.Quantity * l.Price), Price = Money(l.Price),
            l.IsDecimalQuantity, l.IsSplitGL, GLAssignmentID = 0, Gl = Db.Gl(l.GlId)?.Gl ?? "", l.GlId, l.ProductId,
            GlGroupId = 0, OgId = 0, o.FacilityID, BudgetPercent = Db.Pct(o.Lines, l.GlId)
        }).ToList()
    };

    static Reply Orders(Req r)
    {
        long id = r.L("OrderId");
        bool approve = r.B("IsApproval"), deny = r.B("IsDeny");
        if (id <= 0) return Ok(OrderList(r, approve), approve ? "approvals" : "list");
        var o = Db.Orders.FirstOrDefault(x => x.Id == id);
        if (!approve && !deny)
            return o == null ? Err(-1, "Order not found.", new { ApprovalText = "", OrderDetails = Array.Empty<object>() }) : Ok(OrderDetail(o), $"detail {id}");
        var act = (approve ? "approve " : "deny ") + id;
        var err = o == null ? "Order not found."
            : ViewOnly(r, "Order Approvals") ? "You have view-only access to order approvals."
            : !AwaitsMe(o, r) ? $"Order {o.Code} is not awaiting your approval." : null;
        if (err != null) return Err(-1, err, OrderList(r, true), act);
        if (approve) SignOff(o, r);
        else
        {
            o.Status = "Denied";
            o.Approvers.Clear();
            o.History.Add(NewHist(r, "Denied", r.S("Note")));
        }
        return Ok(OrderList(r, true), act);
    }

    static Reply OrderUpdate(Req r)
    {
        var o = Db.Orders.FirstOrDefault(x => x.Id == r.L("OrderId"));
        if (o == null) return Err(-1, "Order not found.", new { ApprovalText = "", OrderDetails = Array.Empty<object>() });
        if (ViewOnly(r, "Order Approvals") || !AwaitsMe(o, r))
            return Err(-1, $"Order {o.Code} cannot be changed by you now.", OrderDetail(o), $"save {o.Id}");
        string[] ids = r.A("Ids"), gls = r.A("Gls"), qty = r.A("Quantities");
        int changed = 0;
        for (int i = 0; i < ids.Length; i++)
        {
            var l = o.Lines.FirstOrDefault(x => x.Id.ToString() == ids[i].Trim());
            if (l == null) continue;
            var notes = new List<string>();
            if (i < qty.Length && Dec(qty[i]) is var q && q > 0 && q != l.Quantity) { notes.Add($"Quantity {l.Quantity:0.##} -> {q:0.##}"); l.Quantity = q; }
            if (i < gls.Length && Db.Gl(long.TryParse(gls[i], out var g) ? g : 0) is { } gl && gl.FacilityID == o.FacilityID && gl.Id != l.GlId) { notes.Add($"GL {gl.Gl}"); l.GlId = gl.Id; }
            if (notes.Count == 0) continue;
            changed++;
            l.History.Add(NewHist(r, "Changed", string.Join("; ", notes)));
        }
        return Ok(OrderDetail(o), $"save {o.Id} ({changed} changed)");
    }

    // ---- Invoices: list / detail / approve / hold / release ----
    static object InvoiceJson(Doc i) => new
    {
        i.Id, i.Code, i.Order, Location = Db.Fac(i.FacilityID)?.Name, i.FacilityID, Vendor = Db.Ven(i.VendorID)?.Name,
        Date = Day(i.Date), RecievingDate = Day(i.RecvDate), Total = Money(i.Amount + i.Lines.Sum(l => l.Tax) + i.Sac),
        Sac = Money(i.Sac), Status = i.Recv, StatusDef = i.Status ?? ""
    };

    static object InvoiceList(Req r, bool approvals, bool holds) => Page(Db.Invoices
        .Where(i => (!approvals || AwaitsMe(i, r)) && (!holds || i.Status == OnHold)
            && Has(r.I("SearchType") == 1 ? i.Order : i.Code, r.S("SearchCode")))
        .OrderByDescending(i => i.Date).ThenByDescending(i => i.Id), r, InvoiceJson);

    // The last invoice list each session asked for: an approve, hold or release answers with it, as the page it came from shows it.
    static readonly Dictionary<string, Req> LastInvoiceList = new();

    static Reply ParentList(Req r, string log)
        => LastInvoiceList.TryGetValue(r.S("AccessToken"), out var list) ? new Reply(5, InvoiceList(list, list.B("IsApproval"), list.B("IsHold")), null, log) : Ok(true, log);

    static Reply Invoices(Req r)
    {
        long id = r.L("InvoiceId");
        bool approve = r.B("IsApproval"), hold = r.B("IsHold"), release = r.B("IsRelease");
        if (id <= 0)
        {
            LastInvoiceList[r.S("AccessToken")] = r;
            return new Reply(5, InvoiceList(r, approve, hold), null, approve ? "approvals" : hold ? "holds" : "list");
        }
        var inv = Db.Invoices.FirstOrDefault(x => x.Id == id);
        if (inv == null) return Err(-1, "Invoice not found.");
        if (!approve && !hold && !release)
            return Ok(new
            {
                ApprovalText = inv.ApprovalText ?? "",
                Attachments = AttachmentList(1, inv.Id),
                InvoiceDetails = Page(inv.Lines, r, l => new
                {
                    l.Id, l.ItemNo, l.ItemName, l.Quantity, Price = Money(l.Price), Cost = Money(l.Quantity * l.Price), Tax = Money(l.Tax),
                    l.IsSplitGL, GlAssignmentID = 0, Gl = Db.Gl(l.GlId)?.Gl ?? "", l.GlId, l.ProductId, GlGroupId = 0, OgId = 0, inv.FacilityID
                })
            }, $"detail {id}");
        if (approve)
        {
            if (!AwaitsMe(inv, r)) return Err(-200, $"Invoice {inv.Code} is not awaiting your approval.", null, $"approve {id}");
            SignOff(inv, r);
            return ParentList(r, $"approve {id}");
        }
        if (hold)
        {
            if (inv.Status == OnHold) return Err(-300, $"Invoice {inv.Code} is already on hold.", null, $"hold {id}");
            inv.PrevStatus = inv.Status;
            inv.Status = OnHold;
            inv.History.Add(NewHist(r, OnHold, r.S("Note")));
            return ParentList(r, $"hold {id}");
        }
        if (inv.Status != OnHold) return Err(-400, $"Invoice {inv.Code} is not on hold.", null, $"release {id}");
        inv.Status = inv.PrevStatus ?? (inv.Approvers.Count > 0 ? NeedsApproval : "Approved");
        inv.PrevStatus = null;
        inv.History.Add(NewHist(r, "Released", r.S("Note")));
        return ParentList(r, $"release {id}");
    }

    // Receiving date / receiving status of the changed rows (parallel arrays).
    static Reply InvoiceUpdate(Req r)
    {
        string[] ids = r.A("Ids"), dates = r.A("Dates"), statuses = r.A("Statuses");
        var missing = new List<string>();
        for (int i = 0; i < ids.Length; i++)
        {
            var inv = Db.Invoices.FirstOrDefault(x => x.Id.ToString() == ids[i].Trim());
            if (inv == null) { missing.Add(ids[i]); continue; }
            var notes = new List<string>();
            if (i < dates.Length && DateTime.TryParse(dates[i], Db.US, System.Globalization.DateTimeStyles.None, out var d) && d.Date != inv.RecvDate)
            { inv.RecvDate = d.Date; notes.Add("Receiving date " + Day(d)); }
            if (i < statuses.Length && short.TryParse(statuses[i], out var s) && s is >= 0 and <= 4 && s != inv.Recv)
            { inv.Recv = s; notes.Add("Receiving status " + new[] { "NA", "Not Received", "Partially Received", "Fully Received", "Received Coded" }[s]); }
            if (notes.Count > 0) inv.History.Add(NewHist(r, "Receiving updated", string.Join("; ", notes)));
        }
        var log = "save " + string.Join(",", ids);
        return missing.Count == 0 ? Ok(true, log) : Err(-1, "Invoice not found: " + string.Join(",", missing), false, log);
    }

    // GL codes of all lines of one invoice.
    static Reply InvoiceDetailUpdate(Req r)
    {
        var inv = Db.Invoices.FirstOrDefault(x => x.Id == r.L("InvoiceId"));
        if (inv == null) return Err(-1, "Invoice not found.", false);
        string[] ids = r.A("Ids"), gls = r.A("Gls");
        int changed = 0;
        for (int i = 0; i < ids.Length && i < gls.Length; i++)
        {
            var l = inv.Lines.FirstOrDefault(x => x.Id.ToString() == ids[i].Trim());
            var gl = Db.Gl(long.TryParse(gls[i], out var g) ? g : 0);
            if (l == null || gl == null || gl.FacilityID != inv.FacilityID || gl.Id == l.GlId) continue;
            l.GlId = gl.Id;
            l.History.Add(NewHist(r, "GL changed", $"GL {gl.Gl} {gl.Name}"));
            changed++;
        }
        return Ok(true, $"save {inv.Id} ({changed} changed)");
    }

    // ---- StatusHistory: history (all entries) or notes (entries with a note) ----
    static Reply StatusHistory(Req r)
    {
        long id = r.L("Id"), det = r.L("DetailId"), line = det > 0 ? det : id;
        var type = r.S("Type");
        List<Hist> h = type switch
        {
            "Order" or "0" => Db.Orders.FirstOrDefault(o => o.Id == id)?.History,
            "OrderDetail" or "1" => Db.Orders.SelectMany(o => o.Lines).FirstOrDefault(l => l.Id == line)?.History,
            "Invoice" or "2" => Db.Invoices.FirstOrDefault(o => o.Id == id)?.History,
            "InvoiceDetail" or "3" => Db.Invoices.SelectMany(o => o.Lines).FirstOrDefault(l => l.Id == line)?.History,
            _ => null
        };
        bool notes = r.B("IsNote");
        var list = (h ?? new()).Where(x => !notes || !string.IsNullOrWhiteSpace(x.N)).OrderBy(x => x.At)
            .Select(x => new { D = Day(x.At), x.T, StatusDef = x.S, StatusBy = x.By, Note = x.N ?? "", ParentId = id }).ToList();
        var log = $"{(notes ? "notes" : "history")} {type} {id}{(det > 0 ? "/" + det : "")}";
        return h == null ? Err(-1, $"No {type} with id {line}.", list, log) : Ok(list, log);
    }
}
