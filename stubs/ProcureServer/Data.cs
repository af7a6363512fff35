// Stand-in for the Procure backend (REST API at /api/...): the in-memory data, seeded from seed.json.
// Dates in the seed are day offsets ("Days") from the day the server starts, so the data always looks recent.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ProcureServer;

public class Named { public long ID; public string Code, Name; }
public class Hist { public int Days; public string T = "9:00 AM", S, By, N = ""; [JsonIgnore] public DateTime At; }
public class User { public string Name, FullName, Password, SSOKey, Approver; public List<string> ViewOnly = new(), Hide = new(); [JsonIgnore] public string AuthId; }
public class MenuGroup { public string Name; public List<string> Children = new(); }
public class News { public int Days; public string Message; }
public class Graph { public string S, C; public int Months; public long N; public decimal T; }
public class Facility : Named { public List<Named> AltShip = new(); }
public class Account : Named { public long FacilityID; }
public class Vendor : Named
{
    public bool IsOffline, AltShipping, AllowFutureOrder;
    public int MaxFutureDays, CutoffHour = 15;
    public List<long> Facilities = new();
    public List<Account> Accounts = new();
    public List<int> DeliveryDays = new();   // DayOfWeek numbers (0 = Sunday)
}
public class GlAcct { public long Id, FacilityID; public string Gl, Name, Group; public decimal Budget, Spent; }

// One line class for order, invoice, cart and recurring-order lines.
public class Line
{
    public long Id, GlId, ProductId, VendorID;
    public string ItemNo, ItemName, Uom, Brand, Category;
    public decimal Quantity, Price, Tax, MinQty, IncQty = 1;
    public bool IsDecimalQuantity, IsSplitGL;
    public List<Hist> History = new();
    public Line Clone() { var l = (Line)MemberwiseClone(); l.History = new(); return l; }
}

// Orders and invoices. Status = StatusDef; Recv = invoice receiving status (0..4).
public class Doc
{
    public long Id, FacilityID, VendorID, AltShipID;
    public string Code, Order, Status, PrevStatus, By, ApprovalText, Account, R1, R2;
    public int Days, RecvDays;
    public short Recv;
    public decimal Sac;
    public List<string> Approvers = new();
    public List<Line> Lines = new();
    public List<Hist> History = new();
    [JsonIgnore] public DateTime Date, RecvDate, DeliveryDate;
    public decimal Amount => Lines.Sum(l => l.Quantity * l.Price);
}

// Shopping carts and recurring orders (recurring lines carry their own VendorID).
public class Cart : Named
{
    public string User, R1, R2, ApprovalText, Account;
    public long FacilityID, VendorID;
    public bool NeedsApproval, Shared;
    public List<Line> Lines = new();
    [JsonIgnore] public DateTime DeliveryDate;
    public decimal Total => Lines.Sum(l => l.Quantity * l.Price);
}

public class OItem { public long ID, InvoiceOfflineID, UmID, GlId; public string ItemCode, ItemName, UmCode, Gl; public decimal Price, Qty; public bool IsSplitGL; }
public class OInv : Named
{
    public int Days;
    public long FacilityID, VendorID;
    public string Ref1, Ref2, Status = "Entry", User;
    public decimal TotalTax, Sac, Total;
    public List<OItem> Items = new();
    [JsonIgnore] public DateTime InvoiceDate;
}

// Type: 0 Order, 1 Invoice, 2 OfflineOrder, 3 OfflineInvoice, 4 Cart (AttachmentsType). Content from Blobs[Blob] (base64) or Text.
public class Att { public long ID, Owner; public int Type; public string Name, Blob, Text; [JsonIgnore] public byte[] Bytes; }

public class Db
{
    public string Portal;
    public List<User> Users = new();
    public List<MenuGroup> Menu = new();
    public List<News> News = new();
    public List<Graph> Graph = new();
    public List<Facility> Facilities = new();
    public List<Vendor> Vendors = new();
    public List<Named> Uoms = new();
    public List<GlAcct> Gls = new();
    public List<Doc> Orders = new(), Invoices = new();
    public List<OInv> OfflineInvoices = new();
    public List<Cart> Carts = new(), RecurringCarts = new();
    public List<Att> Attachments = new();
    public Dictionary<string, string> Blobs = new();

    public static readonly CultureInfo US = CultureInfo.GetCultureInfo("en-US");
    public static readonly JsonSerializerOptions In = new()
    {
        IncludeFields = true, PropertyNameCaseInsensitive = true, AllowTrailingCommas = true,
        ReadCommentHandling = JsonCommentHandling.Skip, NumberHandling = JsonNumberHandling.AllowReadingFromString
    };
    public static DateTime Today => DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
    public static DateTime Now => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);
    long seq = 900000;
    public long NextId() => ++seq;

    public static Db Load(string path)
    {
        var db = JsonSerializer.Deserialize<Db>(File.ReadAllText(path), In);
        var today = Today;
        void H(List<Hist> hs) => hs.ForEach(h => h.At = today.AddDays(h.Days));
        foreach (var d in db.Orders.Concat(db.Invoices))
        {
            d.Date = today.AddDays(d.Days);
            d.RecvDate = today.AddDays(d.RecvDays);
            H(d.History);
            d.Lines.ForEach(l => H(l.History));
            if (d.Account == null && d.VendorID > 0) d.Account = db.Accounts(d.VendorID, d.FacilityID).FirstOrDefault()?.Code;
        }
        foreach (var o in db.OfflineInvoices)
        {
            o.InvoiceDate = today.AddDays(o.Days);
            foreach (var i in o.Items) db.FixItem(i, o.ID);
            if (o.Total == 0) o.Total = o.Items.Sum(i => i.Qty * Math.Round(i.Price, 2)) + o.TotalTax + o.Sac;
        }
        db.Carts.ForEach(db.Prepare);
        foreach (var a in db.Attachments)
            a.Bytes = a.Blob != null ? Convert.FromBase64String(db.Blobs[a.Blob]) : Encoding.UTF8.GetBytes(a.Text ?? "");
        return db;
    }

    public User UserBy(string name) => Users.FirstOrDefault(u => u.Name.Equals(name ?? "", StringComparison.OrdinalIgnoreCase));
    public string FullName(string name) => UserBy(name)?.FullName ?? name;
    public Facility Fac(long id) => Facilities.FirstOrDefault(f => f.ID == id);
    public Vendor Ven(long id) => Vendors.FirstOrDefault(v => v.ID == id);
    public GlAcct Gl(long id) => Gls.FirstOrDefault(g => g.Id == id);
    public IEnumerable<Account> Accounts(long vendor, long facility) => Ven(vendor)?.Accounts.Where(a => a.FacilityID == facility) ?? [];

    // Fills the derived parts of a cart: default account (VendorFacilityCode) and next delivery date.
    public void Prepare(Cart c)
    {
        c.Account ??= Accounts(c.VendorID, c.FacilityID).FirstOrDefault()?.Code;
        var v = Ven(c.VendorID);
        if (v != null) c.DeliveryDate = Schedules(v).FirstOrDefault();
    }

    public void FixItem(OItem i, long invoiceId)
    {
        if (i.ID == 0) i.ID = NextId();
        i.InvoiceOfflineID = invoiceId;
        var g = Gl(i.GlId);
        if (g != null) i.Gl = g.Gl;
        var um = Uoms.FirstOrDefault(u => u.ID == i.UmID);
        if (um != null) i.UmCode = um.Code;
    }

    // Next four delivery days whose order cutoff (the day before, at CutoffHour) is still ahead.
    public static List<DateTime> Schedules(Vendor v)
    {
        var list = new List<DateTime>();
        for (int i = 1; list.Count < 4 && i < 60; i++)
        {
            var d = Today.AddDays(i);
            if ((v.DeliveryDays.Count == 0 || v.DeliveryDays.Contains((int)d.DayOfWeek)) && Cutoff(v, d) > Now) list.Add(d);
        }
        return list;
    }
    public static DateTime Cutoff(Vendor v, DateTime delivery) => delivery.AddDays(-1).AddHours(v.CutoffHour);

    // Budget use in percent of a GL this period if `add` more is spent on it (0 when the GL has no budget).
    public decimal Pct(long glId, decimal add)
    {
        var g = Gl(glId);
        return g == null || g.Budget <= 0 ? 0 : Math.Round((g.Spent + add) / g.Budget * 100, 1);
    }
    public decimal Pct(IEnumerable<Line> lines, long glId) => Pct(glId, lines.Where(l => l.GlId == glId).Sum(l => l.Quantity * l.Price));
}
