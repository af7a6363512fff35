// Stand-in for the Procure backend (REST API at /api/...): offline invoices, attachments and the multipart FileUpload.
using System.Text.Json;

namespace ProcureServer;

public static partial class Api
{
    static object AttachmentJson(Att a, bool withFile) => new
    {
        a.ID, Code = "", a.Name,
        CartID = a.Type == 4 ? a.Owner : 0, OrderID = a.Type == 0 ? a.Owner : 0, OffLineOrderID = a.Type == 2 ? a.Owner : 0,
        InvoiceID = a.Type == 1 ? a.Owner : 0, OffLineInvoiceID = a.Type == 3 ? a.Owner : 0,
        FilePath = (string)null, File = withFile ? a.Bytes : null
    };

    static List<object> AttachmentList(int type, long owner) =>
        Db.Attachments.Where(a => a.Type == type && a.Owner == owner).Select(a => AttachmentJson(a, false)).ToList();

    static Reply Attachments(Req r)
    {
        var a = Db.Attachments.FirstOrDefault(x => x.ID == r.L("ID"));
        return a == null ? Err(-1, "Attachment not found.", null, $"get {r.L("ID")}") : Ok(AttachmentJson(a, true), $"get {a.ID} {a.Name}");
    }

    // multipart/form-data, part "file"; headers (or form fields) AccessToken, SourceID, SourceType, FileName. Replies "<id>_success".
    static async Task Upload(HttpContext ctx)
    {
        var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
        string H(string k) => ctx.Request.Headers.TryGetValue(k, out var v) && v.Count > 0 ? v.ToString() : form?[k].ToString();
        var file = form?.Files["file"] ?? form?.Files.FirstOrDefault();
        byte[] bytes = null;
        if (file != null) { using var ms = new MemoryStream(); await file.CopyToAsync(ms); bytes = ms.ToArray(); }
        long.TryParse(H("SourceID"), out var owner);
        int.TryParse(H("SourceType"), out var type);
        string reply, log, user = null;
        lock (Db)
        {
            var token = H("AccessToken");
            if (string.IsNullOrEmpty(token) || !Sessions.TryGetValue(token, out var u)) (reply, log) = ("0_expired", "expired");
            else
            {
                user = u.Name;
                bool exists = type switch
                {
                    0 => Db.Orders.Any(o => o.Id == owner), 1 => Db.Invoices.Any(o => o.Id == owner),
                    3 => Db.OfflineInvoices.Any(o => o.ID == owner), 4 => Db.Carts.Any(o => o.ID == owner), _ => owner > 0
                };
                if (!exists) (reply, log) = ("0_notfound", $"upload type {type} {owner} failed: owner not found");
                else if (bytes == null || bytes.Length == 0) (reply, log) = ("0_nofile", $"upload type {type} {owner} failed: no file");
                else
                {
                    var ext = Path.GetExtension(Path.GetFileName(file.FileName ?? "").Replace('\\', '/').Split('/').Last());
                    var name = H("FileName");
                    name = string.IsNullOrWhiteSpace(name) ? Path.GetFileName(file.FileName) : name.Trim();
                    if (Path.GetExtension(name) == "") name += ext;
                    var a = new Att { ID = Db.NextId(), Owner = owner, Type = type, Name = name, Bytes = bytes };
                    Db.Attachments.Add(a);
                    (reply, log) = ($"{a.ID}_success", $"upload type {type} {owner} {a.ID} {name} ({bytes.Length} bytes)");
                }
            }
        }
        Log("FileUpload", user, log);
        ctx.Response.ContentType = "text/plain; charset=utf-8";
        await ctx.Response.WriteAsync($"\"{reply}\"");
    }

    // ---- offline invoices ----
    static object OfflineJson(OInv o) => new
    {
        o.ID, o.Code, o.Name, o.InvoiceDate, o.FacilityID, FacilityName = Db.Fac(o.FacilityID)?.Name ?? "", o.VendorID,
        VendorName = Db.Ven(o.VendorID)?.Name ?? "", o.Ref1, o.Ref2, o.TotalTax, o.Sac, o.Total, o.Status,
        Attachments = AttachmentList(3, o.ID),
        Items = o.Items.Select(i => new
        {
            i.ID, i.InvoiceOfflineID, i.ItemCode, i.ItemName, i.UmID, i.UmCode, i.Price, i.Qty, i.IsSplitGL,
            i.Gl, i.GlId, ProductId = 0, GlGroupId = 0, OgId = 0, o.FacilityID
        }).ToList()
    };

    static Reply InvoiceOfflineSearch(Req r)
    {
        DateTime? from = r.T("InvoiceStartDate"), to = r.T("InvoiceEndDate");
        long fac = r.L("FacilityID"), ven = r.L("VendorID"), st = r.L("StatusID");
        var q = Db.OfflineInvoices.Where(o => Has(o.Code, r.S("Code")) && Has(o.Ref1, r.S("Ref1"))
                && (from == null || o.InvoiceDate.Date >= from.Value.Date) && (to == null || o.InvoiceDate.Date <= to.Value.Date)
                && (fac == 0 || o.FacilityID == fac) && (ven == 0 || o.VendorID == ven)
                && (st == 0 || o.Status == (st == 2 ? "Submitted" : "Entry")))
            .OrderByDescending(o => o.InvoiceDate).ThenByDescending(o => o.ID);
        return new Reply(10, Page(q, r, o => new
        {
            o.ID, o.Code, o.Name, User = Db.FullName(o.User), FacilityName = Db.Fac(o.FacilityID)?.Name ?? "",
            VendorName = Db.Ven(o.VendorID)?.Name ?? "", o.InvoiceDate, o.Total, o.Status
        }), null, $"search {(from.HasValue ? Day(from.Value) : "*")}..{(to.HasValue ? Day(to.Value) : "*")}");
    }

    static Reply InvoiceOfflineDetail(Req r)
    {
        var o = Db.OfflineInvoices.FirstOrDefault(x => x.ID == r.L("InvoiceOfflineId"));
        return o == null ? Err(-1, "Offline invoice not found.") : Ok(OfflineJson(o), $"detail {o.ID}");
    }

    // Save (ID 0 = new), submit (IsSubmit) or delete (IsDelete); replies the invoice as stored (the deleted one for delete).
    static Reply InvoiceOfflineUpdate(Req r)
    {
        long id = r.L("ID");
        bool submit = r.B("IsSubmit"), delete = r.B("IsDelete");
        int fail = submit ? -500 : -1;
        var act = (delete ? "delete " : submit ? "submit " : "save ") + id;
        var o = id > 0 ? Db.OfflineInvoices.FirstOrDefault(x => x.ID == id) : null;
        if (id > 0 && o == null) return Err(fail, "Offline invoice not found.", new { Attachments = new List<object>() }, act);
        if (o?.Status == "Submitted") return Err(fail, $"Invoice {o.Code} is already submitted and cannot be changed.", OfflineJson(o), act);
        if (delete)
        {
            if (o == null) return Err(-1, "Nothing to delete.", new { Attachments = new List<object>() }, act);
            var json = OfflineJson(o);
            Db.OfflineInvoices.Remove(o);
            Db.Attachments.RemoveAll(a => a.Type == 3 && a.Owner == o.ID);
            return Ok(json, act);
        }
        List<OItem> items;
        try { items = string.IsNullOrWhiteSpace(r.S("Items")) ? new() : JsonSerializer.Deserialize<List<OItem>>(r.S("Items"), Db.In) ?? new(); }
        catch (JsonException e) { return Err(fail, "Items could not be read: " + e.Message, null, act); }
        string code = r.S("Code")?.Trim();
        long fac = r.L("FacilityID"), ven = r.L("VendorID");
        var errors = new List<string>();
        if (string.IsNullOrEmpty(code)) errors.Add("Invoice Number can not be empty");
        if (Db.Fac(fac) == null) errors.Add("Please select facility");
        if (Db.Ven(ven) == null) errors.Add("Please select vendor");
        else if (!Db.Ven(ven).Facilities.Contains(fac)) errors.Add("The vendor does not serve this facility");
        if (Db.OfflineInvoices.Any(x => x != o && x.VendorID == ven && Same(x.Code, code))) errors.Add($"Invoice number {code} already exists for this vendor");
        if (submit && items.Count == 0) errors.Add("Please add atleast one line item");
        if (submit && items.Any(i => string.IsNullOrEmpty(i.ItemCode) || Db.Uoms.All(u => u.ID != i.UmID) || Db.Gl(i.GlId) == null || i.Price == 0))
            errors.Add("Every item needs an item code, unit of measure, GL code and price");
        if (errors.Count > 0) return Err(fail, string.Join("\n", errors), o == null ? new { Attachments = new List<object>() } : OfflineJson(o), act);
        if (o == null)
        {
            o = new OInv { ID = Db.OfflineInvoices.Select(x => x.ID).DefaultIfEmpty(3000).Max() + 1, User = r.U.Name };
            Db.OfflineInvoices.Add(o);
            act = (submit ? "submit " : "save ") + o.ID + " (new)";
        }
        o.Code = code; o.Name = r.S("Name"); o.FacilityID = fac; o.VendorID = ven;
        o.InvoiceDate = r.T("InvoiceDate") ?? Db.Today;
        o.Ref1 = r.S("Ref1"); o.Ref2 = r.S("Ref2");
        o.TotalTax = r.D("TotalTax"); o.Sac = r.D("Sac"); o.Total = r.D("Total");
        foreach (var i in items) Db.FixItem(i, o.ID);
        o.Items = items;
        if (submit) o.Status = "Submitted";
        return Ok(OfflineJson(o), act);
    }
}
