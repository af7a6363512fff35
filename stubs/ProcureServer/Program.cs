// Stand-in for the Procure backend (REST API at /api/...): host, routing, form reading, token check, reply envelope.
// Start: dotnet run --project stubs/ProcureServer -- --urls http://127.0.0.1:5080 [--ProcureVersion 4.0] [--Seed path/to/seed.json]
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using ProcureServer;

CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = Db.US;
var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
var app = builder.Build();
Api.Version = app.Configuration["ProcureVersion"] ?? "5.0";
Api.Data = Db.Load(app.Configuration["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
app.MapPost("/api/{name}", Api.Handle);
app.Run();

namespace ProcureServer
{
    public record Reply(int Status, object Result, string Error = null, string Log = null, string Token = null);

    // The request's form fields, read with en-US culture as the client writes them.
    public class Req(IFormCollection form)
    {
        public User U;
        public string S(string k) => form != null && form.TryGetValue(k, out var v) ? v.ToString() : null;
        public long L(string k) => long.TryParse(S(k), NumberStyles.Any, Db.US, out var x) ? x : 0;
        public int I(string k) => (int)L(k);
        public bool B(string k) => bool.TryParse(S(k), out var b) && b;
        public decimal D(string k) => Api.Dec(S(k));
        public DateTime? T(string k) => DateTime.TryParse(S(k), Db.US, DateTimeStyles.None, out var d) && d.Year > 1 ? d : null;
        public string[] A(string k) => S(k) is { Length: > 0 } s && s != "System.String[]" ? s.Split(',') : [];
    }

    public static partial class Api
    {
        public static string Version = "5.0";
        public static Db Data;
        static Db Db => Data;
        static readonly Dictionary<string, User> Sessions = new();
        static readonly JsonSerializerOptions Out = new() { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly Dictionary<string, (string Name, Func<Req, Reply> Fn)> Handlers = new(StringComparer.OrdinalIgnoreCase);

        static Api()
        {
            void Add(string n, Func<Req, Reply> f) => Handlers[n] = (n, f);
            Add("login", Login); Add("Logout", Logout); Add("UserProfile", UserProfile);
            Add("Orders", Orders); Add("OrderUpdate", OrderUpdate); Add("StatusHistory", StatusHistory);
            Add("Invoices", Invoices); Add("InvoiceUpdate", InvoiceUpdate); Add("InvoiceDetailUpdate", InvoiceDetailUpdate);
            Add("GL", GL); Add("GLSum", GLSum); Add("Facilities", Facilities); Add("Vendors", Vendors); Add("UOM", UOM);
            Add("Attachments", Attachments); Add("FileUpload", null);
            Add("InvoiceOfflineSearch", InvoiceOfflineSearch); Add("InvoiceOfflineDetail", InvoiceOfflineDetail);
            Add("InvoiceOfflineUpdate", InvoiceOfflineUpdate);
            Add("Carts", Carts); Add("CartsAction", CartsAction); Add("RecurringCarts", RecurringCarts);
            Add("RecurringCartsAction", RecurringCartsAction);
        }

        public static decimal Dec(string s) => decimal.TryParse(s, NumberStyles.Any, Db.US, out var x) ? x : 0;
        public static string Money(decimal d) => d.ToString("C2", Db.US);
        public static string Day(DateTime d) => d.ToString("M/d/yyyy", Db.US);
        static Reply Ok(object result, string log = null) => new(0, result, null, log);
        static Reply Err(int status, string msg, object result = null, string log = null) => new(status, result, msg, log);
        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        static bool Has(string text, string part) => string.IsNullOrWhiteSpace(part) || (text ?? "").Contains(part.Trim(), StringComparison.OrdinalIgnoreCase);

        // One generic pager: ResultList {Total, Items} from the request's Page / PageSize (defaults 1 / 10; no request = all).
        static object Page<T>(IEnumerable<T> src, Req r, Func<T, object> map)
        {
            var list = src.ToList();
            return new { Total = list.Count, Items = Slice(list, r, map) };
        }
        static List<object> Slice<T>(List<T> list, Req r, Func<T, object> map)
        {
            if (r == null) return list.Select(map).ToList();
            int size = r.I("PageSize"), page = Math.Max(1, r.I("Page"));
            if (size < 1) size = 10;
            return list.Skip((int)Math.Min(int.MaxValue, (long)(page - 1) * size)).Take(size).Select(map).ToList();
        }

        static void Log(string api, string user, string outcome)
        {
            lock (Console.Out) { Console.Out.WriteLine($"{api} {user ?? "-"} {outcome}".ReplaceLineEndings(" / ")); Console.Out.Flush(); }
        }

        public static async Task Handle(HttpContext ctx, string name)
        {
            if (!Handlers.TryGetValue(name, out var h))
            {
                Log(name, "-", "unknown api");
                ctx.Response.StatusCode = 404;
                await Write(ctx, new Reply(-1, null, $"Unknown API '{name}'."), null);
                return;
            }
            if (h.Fn == null) { await Upload(ctx); return; }
            var r = new Req(ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null);
            var token = r.S("AccessToken");
            Reply rep;
            lock (Db)
            {
                bool open = h.Name is "login" or "Logout";
                if (!open && (token == null || !Sessions.TryGetValue(token, out r.U)))
                    rep = Err(-1, "Your session has expired. Please log in again.", null, "expired");
                else
                    try { rep = h.Fn(r); }
                    catch (Exception e) { rep = Err(-1, "Server error: " + e.Message, null, "error " + e.GetType().Name); }
            }
            var outcome = rep.Log ?? "ok";
            if (rep.Status < 0 && rep.Log is not ("denied" or "expired")) outcome += " failed: " + rep.Error;
            Log(h.Name, r.U?.Name ?? (h.Name == "login" ? NullIfEmpty(r.S("UserName")) : null), outcome);
            await Write(ctx, rep, h.Name == "login" ? rep.Token : token);
        }

        static string NullIfEmpty(string s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();

        static Task Write(HttpContext ctx, Reply rep, string token)
        {
            var body = new { rep.Status, ErrorMessage = rep.Error, rep.Result, AccessToken = token, Version, InstallUrl = "https://downloads.example/procure.apk" };
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(JsonSerializer.Serialize(body, Out));
        }

        // ---- login / logout / user profile ----
        static Reply Login(Req r)
        {
            bool sso = r.B("IsSSO");
            string user = r.S("UserName"), pw = r.S("Pasword");
            if (sso && string.IsNullOrEmpty(pw)) pw = r.S("SSOKey");
            User u = null;
            string err;
            if (!Same(r.S("PortalId"), Db.Portal)) err = "Invalid portal.";
            else if (sso)
            {
                err = "Invalid single sign-on key.";
                u = string.IsNullOrEmpty(pw) ? null : Db.Users.FirstOrDefault(x => x.SSOKey == pw.Trim());
            }
            else
            {
                err = "Invalid user name or password.";
                u = string.IsNullOrWhiteSpace(user) ? null : Db.Users.FirstOrDefault(x => Same(x.Name, user) && x.Password == pw);
            }
            if (u == null) return Err(-1, err, new { }, "denied");
            r.U = u;
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20));
            Sessions[token] = u;
            var month = new DateTime(Db.Today.Year, Db.Today.Month, 1);
            var result = new
            {
                Job = "",
                Facility = Db.Facilities.FirstOrDefault()?.Name,
                MenuItems = Db.Menu.Select(g => new
                {
                    g.Name, ViewOnly = false,
                    Children = g.Children.Where(c => !u.Hide.Contains(c)).Select(c => new { Name = c, ViewOnly = u.ViewOnly.Contains(c) }).ToList()
                }).ToList(),
                Dashboard = new { NewsMessages = Db.News.OrderByDescending(n => n.Days).Select(n => new { Date = Day(Db.Today.AddDays(n.Days)), n.Message }).ToList() },
                GraphResult = Db.Graph.Select(g => new { g.S, g.C, D = Day(month.AddMonths(-g.Months)), N = g.N.ToString(), g.T }).ToList()
            };
            return new Reply(0, result, null, "ok token=" + token, token);
        }

        static Reply Logout(Req r)
        {
            var token = r.S("AccessToken");
            if (token != null && Sessions.Remove(token, out var u)) r.U = u;
            return Ok(true);
        }

        static Reply UserProfile(Req r)
        {
            r.U.AuthId = r.S("AuthId");
            return Ok(new { Success = true }, $"register os={r.I("OS")} token={r.U.AuthId}");
        }

        static bool ViewOnly(Req r, string menu) => r.U.ViewOnly.Contains(menu);
    }
}
