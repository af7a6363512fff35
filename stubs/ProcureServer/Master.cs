// Stand-in for the Procure backend (REST API at /api/...): master data (GLs, facilities, vendors, units) and GL budget summary.
namespace ProcureServer;

public static partial class Api
{
    static object FacilityJson(Facility f) => f == null ? new { ID = 0L, Code = "", Name = "", IsActive = false } : new { f.ID, f.Code, f.Name, IsActive = true };
    static object MasterJson(Named n) => n == null ? null : new { n.ID, n.Code, n.Name };

    // GLs of the line's facility (FacilityID), or of every facility when All=True or no facility is known.
    static Reply GL(Req r)
    {
        long fac = r.L("FacilityID");
        bool all = r.B("All") || fac == 0;
        return Ok(Db.Gls.Where(g => all || g.FacilityID == fac).OrderBy(g => g.Gl)
            .Select(g => new { g.Id, g.Gl, g.Name }).ToList(), all ? "all" : $"facility {fac}");
    }

    static Reply Facilities(Req r)
    {
        long vendor = r.L("VendorID"), id = r.L("ID");
        var v = Db.Ven(vendor);
        return Ok(Db.Facilities.Where(f => (vendor == 0 || v != null && v.Facilities.Contains(f.ID)) && (id == 0 || f.ID == id)
                && Has(f.Code, r.S("Code")) && Has(f.Name, r.S("Name")))
            .OrderBy(f => f.Name).Select(FacilityJson).ToList(), vendor > 0 ? $"vendor {vendor}" : "all");
    }

    // Vendors with the requested IsOffline flag (carts: online vendors, offline invoice entry: offline vendors).
    static Reply Vendors(Req r)
    {
        long fac = r.L("FacilityID"), id = r.L("ID");
        bool offline = r.B("IsOffline");
        return Ok(Db.Vendors.Where(v => v.IsOffline == offline && (fac == 0 || v.Facilities.Contains(fac)) && (id == 0 || v.ID == id) && Has(v.Name, r.S("Name")))
            .OrderBy(v => v.Name).Select(v => new { v.ID, v.Code, v.Name, v.IsOffline }).ToList(), offline ? "offline" : "online");
    }

    static Reply UOM(Req r)
    {
        long id = r.L("ID");
        return Ok(Db.Uoms.Where(u => (id == 0 || u.ID == id) && Has(u.Code, r.S("Code")) && Has(u.Name, r.S("Name"))).Select(MasterJson).ToList());
    }

    // GLSum: the document's amounts per GL, one tab per GL group, with the GL's budget and purchases this period.
    static Reply GLSum(Req r)
    {
        int type = r.I("GlSumType");
        long id = r.L("ID");
        // (GL id, item amount, tax, share of the document-level charges) per line
        List<(long Gl, decimal Amt, decimal Tax)> rows = null;
        decimal sac = 0, docTax = 0;
        switch (type)
        {
            case 1:
                rows = Db.Carts.FirstOrDefault(c => c.ID == id)?.Lines.Select(l => (l.GlId, l.Quantity * l.Price, 0m)).ToList();
                break;
            case 2:
                rows = Db.Orders.FirstOrDefault(o => o.Id == id)?.Lines.Select(l => (l.GlId, l.Quantity * l.Price, 0m)).ToList();
                break;
            case 3:
                var inv = Db.Invoices.FirstOrDefault(o => o.Id == id);
                rows = inv?.Lines.Select(l => (l.GlId, l.Quantity * l.Price, l.Tax)).ToList();
                sac = inv?.Sac ?? 0;
                break;
            case 4:
                var oi = Db.OfflineInvoices.FirstOrDefault(o => o.ID == id);
                rows = oi?.Items.Select(i => (i.GlId, i.Qty * Math.Round(i.Price, 2), 0m)).ToList();
                (sac, docTax) = (oi?.Sac ?? 0, oi?.TotalTax ?? 0);
                break;
        }
        var log = $"type {type} {id}";
        if (rows == null) return Err(-1, "Document not found.", new { Tabs = new List<object>() }, log);
        decimal itemsTotal = rows.Sum(x => x.Amt);
        decimal Share(decimal amount, decimal part) => itemsTotal == 0 ? 0 : Math.Round(amount * part / itemsTotal, 2);
        var items = rows.GroupBy(x => x.Gl).Select(g =>
        {
            var gl = Db.Gl(g.Key);
            decimal amt = g.Sum(x => x.Amt), tax = g.Sum(x => x.Tax) + Share(docTax, g.Sum(x => x.Amt)), sacAmt = Share(sac, amt);
            return new
            {
                Group = gl?.Group ?? "Unassigned",
                Item = new
                {
                    Code = gl?.Gl ?? "", Name = gl?.Name ?? "No GL", Facility = Db.Fac(gl?.FacilityID ?? 0)?.Name ?? "",
                    Total = Money(amt + tax + sacAmt), ItemAmt = Money(amt), Tax = Money(tax), SacAmt = Money(sacAmt), SacTax = Money(0),
                    BudgetThisPeriod = Money(gl?.Budget ?? 0), PurchasesThisPeriod = Money((gl?.Spent ?? 0) + amt), BudgetPercent = Db.Pct(g.Key, amt),
                    Gl = gl?.Gl ?? "", GlId = g.Key, ProductId = 0, GlGroupId = 0, OgId = 0, FacilityID = gl?.FacilityID ?? 0
                }
            };
        });
        var tabs = items.GroupBy(x => x.Group).OrderBy(g => g.Key)
            .Select(g => new { ItemName = g.Key, GLItems = g.Select(x => x.Item).OrderBy(x => x.Code).ToList() }).ToList();
        return Ok(new { Tabs = tabs }, log);
    }
}
