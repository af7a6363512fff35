// The device stand-in: does Android's part for the app. It creates the [Application] class and the MainLauncher
// activity as Android does, runs the main (UI) loop, prints the screen as text, and takes a user's commands from
// standard input, one a line (see README). The device's storage is $HOME/Documents.
using System;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Diagnostics.Metrics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Firebase.Messaging;
using Xamarin.Forms;

namespace AndroidHost
{
    static class Program
    {
        static Activity activity;
        static FirebaseMessagingService pushService;
        static int activeRequests;
        static volatile bool offline;

        static int Main()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
            SynchronizationContext.SetSynchronizationContext(new MainLoopSynchronizationContext());
            WatchHttp();
            CutHttpWhileOffline();
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create));

            var app = typeof(Procure.App).Assembly;
            var appClass = app.GetTypes().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var application = (Android.App.Application)Activator.CreateInstance(appClass, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            activity = (Activity)Activator.CreateInstance(app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            activity.PerformCreate(null);
            pushService = (FirebaseMessagingService)Activator.CreateInstance(app.GetTypes()
                .First(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && t.GetCustomAttribute<ServiceAttribute>() != null));
            // Here the first token is made up locally and saved to .fcm_token, so OnNewToken runs
            // only on a first start or on the token command. On a phone, FCM itself issues the
            // token and may replace it later.
            if (!File.Exists(TokenFile)) NewToken("fcm-" + Guid.NewGuid().ToString("N").Substring(0, 12));
            RunUntilIdle();
            Print(Screen.Capture(activity));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var args = line.StartsWith("push ") ? new List<string> { "push", line.Substring(5) } : Split(line);
                if (args.Count == 0) continue;
                if (args[0] == "quit") break;
                string error = null;
                try { error = Execute(args); }
                catch (Exception e) { error = "the app failed: " + e; }
                RunUntilIdle();
                if (error != null) Console.WriteLine("! " + error);
                Print(Screen.Capture(activity));
            }
            return 0;
        }

        static string TokenFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ".fcm_token");

        static void NewToken(string token)
        {
            File.WriteAllText(TokenFile, token);
            Task.Run(() => pushService.OnNewToken(token));
        }

        static string Execute(List<string> args)
        {
            string Arg(int i) => i < args.Count ? args[i] : throw new ArgumentException($"'{args[0]}' needs {i} argument(s)");
            var screen = Screen.Capture(activity);
            switch (args[0])
            {
                case "show":
                    return null;
                case "tap":
                    return Tap(screen, Arg(1));
                case "type":
                    return Field(screen, Arg(1), "entry", t =>
                    {
                        ((InputView)t.Element).Text = Arg(2);
                        if (Arg(2).Length > 0) (t.Element as SearchBar)?.SendSearch();
                    });
                case "pick":
                    return Field(screen, Arg(1), "picker", t =>
                    {
                        var picker = (Picker)t.Element;
                        var index = picker.Items.ToList().FindIndex(i => string.Equals(Plain(i)?.Trim(), Arg(2), StringComparison.OrdinalIgnoreCase));
                        if (index < 0) throw new ArgumentException($"no item '{Arg(2)}' in the picker: {string.Join(", ", picker.Items)}");
                        picker.SelectedIndex = index;
                    });
                case "date":
                    return Field(screen, Arg(1), "date", t => ((DatePicker)t.Element).Date = DateTime.ParseExact(Arg(2), "yyyy-MM-dd", CultureInfo.InvariantCulture));
                case "toggle":
                    return Field(screen, Arg(1), "switch", t => ((Switch)t.Element).IsToggled = !((Switch)t.Element).IsToggled);
                case "step":
                    return Field(screen, Arg(1), "stepper", t =>
                    {
                        var stepper = (Stepper)t.Element;
                        stepper.Value += Arg(2) == "down" ? -stepper.Increment : stepper.Increment;
                    });
                case "menu":
                    ((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).IsPresented = true;
                    return null;
                case "back":
                    activity.OnBackPressed();
                    return null;
                case "refresh":
                    var list = screen.Targets.FirstOrDefault(t => t.Kind == "refresh");
                    if (list == null) return "nothing here refreshes";
                    list.Tap();
                    return null;
                case "network":
                    offline = Arg(1) != "on";
                    Xamarin.Essentials.Connectivity.Change(!offline);
                    return null;
                case "token":
                    NewToken(Arg(1));
                    return null;
                case "push":
                    var message = Push(Arg(1));
                    // Every push, with or without a notification part, goes to OnMessageReceived
                    // here. On a phone, FCM delivers a notification message that way only while
                    // the app is in the foreground; for a background app it shows the notification
                    // in the tray itself.
                    Task.Run(() => pushService.OnMessageReceived(message));
                    return null;
                default:
                    return $"unknown command '{args[0]}'";
            }
        }

        // A push message as FCM delivers it: {"notification": {"title", "body", ...}, "data": {"key": "value", ...}}.
        static RemoteMessage Push(string json)
        {
            var root = JsonDocument.Parse(json).RootElement;
            var message = new RemoteMessage();
            if (root.TryGetProperty("notification", out var part))
            {
                string Get(string name) => part.TryGetProperty(name, out var v) ? v.ToString() : null;
                message.Part = new RemoteMessage.Notification { Title = Get("title"), Body = Get("body"), Sound = Get("sound"), Tag = Get("tag") };
            }
            if (root.TryGetProperty("data", out var data))
                message.Data = data.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.ToString());
            return message;
        }

        static string Tap(Screen screen, string text)
        {
            // What a page shows comes before the bars around it; "KIND:TEXT" (e.g. tab:Login) asks for one kind only.
            string[] order = { "alert", "button", "label", "view", "row", "toolbar", "satellite", "tab", "notification" };
            var kind = order.FirstOrDefault(k => text.StartsWith(k + ":", StringComparison.OrdinalIgnoreCase));
            if (kind != null) text = text.Substring(kind.Length + 1);
            var target = Find(screen.Targets.Where(t => t.Tap != null && (kind == null || t.Kind == kind)).OrderBy(t => Array.IndexOf(order, t.Kind)), text,
                t => new[] { t.Text }.Concat(t.Lines), t => t.Kind == "label" && t.Row == null ? t.Names : new string[0]);
            if (target == null) return $"nothing to tap shows '{text}'";
            target.Tap();
            return null;
        }

        static string Field(Screen screen, string name, string kind, Action<Target> set)
        {
            var target = Find(screen.Targets.Where(t => t.Kind == kind), name, t => t.Names, t => new string[0]);
            if (target == null) return $"no {kind} '{name}' on the screen";
            set(target);
            return null;
        }

        // The first target whose text (else the label beside it) matches exactly, else one containing it;
        // "ROW/TEXT" looks only in the list row showing ROW.
        static Target Find(IEnumerable<Target> targets, string text, Func<Target, IEnumerable<string>> names, Func<Target, IEnumerable<string>> besides)
        {
            var all = targets.ToList();
            Target Match(IEnumerable<Target> within, string wanted)
            {
                bool Exact(IEnumerable<string> n) => n.Any(s => string.Equals(Plain(s)?.Trim(), wanted, StringComparison.OrdinalIgnoreCase));
                bool Contains(IEnumerable<string> n) => n.Any(s => s != null && Plain(s).IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0);
                return within.FirstOrDefault(t => Exact(names(t))) ?? within.FirstOrDefault(t => Exact(besides(t)))
                    ?? within.FirstOrDefault(t => Contains(names(t))) ?? within.FirstOrDefault(t => Contains(besides(t)));
            }
            var found = Match(all, text);
            int slash = text.LastIndexOf('/');
            if (found == null && slash > 0)
            {
                var rowText = text.Substring(0, slash);
                found = Match(all.Where(t => t.Row != null && t.Row.IndexOf(rowText, StringComparison.OrdinalIgnoreCase) >= 0 && t.Kind != "row"), text.Substring(slash + 1));
            }
            return found;
        }

        static List<string> Split(string line)
        {
            var parts = new List<string>();
            var current = new System.Text.StringBuilder();
            bool quoted = false, any = false;
            foreach (var c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted) { if (any) parts.Add(current.ToString()); current.Clear(); any = false; }
                else { current.Append(c); any = true; }
            }
            if (any) parts.Add(current.ToString());
            return parts;
        }

        // Text as typed on a keyboard: the culture's narrow and no-break spaces as plain spaces.
        static string Plain(string text) => text?.Replace('\u202F', ' ').Replace('\u00A0', ' ');

        static void Print(Screen screen)
        {
            Console.WriteLine(Plain(string.Join(Environment.NewLine, screen.Lines)));
            Console.WriteLine("> ");
            Console.Out.Flush();
        }

        // Runs the main loop until the app is idle: no queued work, no HTTP request in flight, no busy worker thread.
        static void RunUntilIdle()
        {
            var clock = Stopwatch.StartNew();
            int quiet = 0;
            // Unlike a phone's UI thread, which runs all the time, the main loop here runs only
            // between reading a command and printing the screen. It stops after ten polls in a row
            // find nothing to do, or after 30 seconds.
            while (clock.ElapsedMilliseconds < 30000 && quiet < 10)
            {
                bool ran;
                try { ran = MainLoop.RunOnce(10); }
                catch (Exception e) { Console.WriteLine("! the app failed: " + e); ran = true; }
                ThreadPool.GetMaxThreads(out var maxWorkers, out _);
                ThreadPool.GetAvailableThreads(out var freeWorkers, out _);
                quiet = ran || Volatile.Read(ref activeRequests) > 0 || maxWorkers > freeWorkers || MainLoop.Pending > 0 ? 0 : quiet + 1;
            }
        }

        static void WatchHttp()
        {
            var listener = new MeterListener
            {
                InstrumentPublished = (instrument, l) =>
                {
                    if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests") l.EnableMeasurementEvents(instrument);
                }
            };
            listener.SetMeasurementEventCallback<long>((instrument, value, tags, state) => Interlocked.Add(ref activeRequests, (int)value));
            listener.Start();
        }

        // While the network is off, each HTTP request the app starts fails as on a phone with no connection.
        static void CutHttpWhileOffline()
        {
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(source =>
            {
                if (source.Name == "HttpHandlerDiagnosticListener")
                    source.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (offline && e.Key.EndsWith(".Start"))
                            throw new HttpRequestException("Network is unreachable", new SocketException((int)SocketError.NetworkUnreachable));
                    }));
            }));
        }
    }

    sealed class Observer<T> : IObserver<T>
    {
        readonly Action<T> next;
        public Observer(Action<T> next) { this.next = next; }
        public void OnNext(T value) => next(value);
        public void OnError(Exception error) { }
        public void OnCompleted() { }
    }
}
