/*
 * StandIn runs a project's built DLL with dotnet and collects its standard output lines on a
 * background thread. Backend reads the port from the host's startup log and exposes the
 * request-log lines that follow it. Device writes one command to standard input and reads the
 * lines up to the next "> " prompt as the screen. The assembly attribute makes tests run one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Procure.Tests
{
    // Starts a built program of the repository (the backend or the device stand-in) and reads its output lines.
    abstract class StandIn : IDisposable
    {
        protected readonly Process Process;
        /// <summary>
        /// This list is filled by the reader thread and read under its lock. A null added at the
        /// end of the stream marks that the process has ended.
        /// </summary>
        readonly List<string> output = new List<string>();

        protected StandIn(string project, string arguments, Action<ProcessStartInfo> setUp = null)
        {
            // The test output folder has the form
            // repo/tests/Procure.Tests/bin/<configuration>/<framework>. Its last two names give
            // the framework and the configuration, and five levels up is the repository root.
            var testDir = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            var framework = Path.GetFileName(testDir);
            var configuration = Path.GetFileName(Path.GetDirectoryName(testDir));
            var root = Path.GetFullPath(Path.Combine(testDir, "../../../../.."));
            // The project must already be built with the same configuration and framework as the
            // tests, because the DLL path is taken from those folder names.
            var dll = Path.Combine(root, "stubs", project, "bin", configuration, framework, project + ".dll");
            var info = new ProcessStartInfo("dotnet", $"\"{dll}\" {arguments}")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            // Device uses this hook to set environment variables before the process starts.
            setUp?.Invoke(info);
            Process = Process.Start(info);
            // Standard error is read and thrown away, so a full error pipe cannot block the child
            // process.
            Process.ErrorDataReceived += (s, e) => { };
            Process.BeginErrorReadLine();
            new Thread(() =>
            {
                string line;
                while ((line = Process.StandardOutput.ReadLine()) != null)
                    lock (output) { output.Add(line); Monitor.PulseAll(output); }
                // Marks the end of output so that WaitFor stops waiting and reports that the
                // program ended.
                lock (output) { output.Add(null); Monitor.PulseAll(output); }
            }) { IsBackground = true }.Start();
        }

        // Waits for a line matching the condition after the first `from` lines; returns its index.
        protected int WaitFor(Func<string, bool> match, int from = 0, int seconds = 60)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            lock (output)
                while (true)
                {
                    for (int i = from; i < output.Count; i++)
                    {
                        // Reaching the end marker before any match throws, and the message
                        // includes the output up to that point.
                        if (output[i] == null) throw new InvalidOperationException("The program ended:\n" + string.Join("\n", output.Take(i)));
                        if (match(output[i])) return i;
                    }
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) throw new TimeoutException("No answer:\n" + string.Join("\n", output.Skip(from)));
                    // Wait releases the lock until the reader pulses or the remaining time runs
                    // out, and the loop then rescans from `from`.
                    Monitor.Wait(output, left);
                }
        }

        protected List<string> Lines(int from, int to) { lock (output) return output.Skip(from).Take(to - from).ToList(); }

        protected int Count { get { lock (output) return output.Count; } }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree. An InvalidOperationException, such as when
            // there is no process left to check, is ignored.
            try { if (!Process.HasExited) { Process.Kill(true); Process.WaitForExit(); } } catch (InvalidOperationException) { }
        }
    }

    // The backend stand-in on a free port of this machine; Log holds one line per request it handled.
    sealed class Backend : StandIn
    {
        /// <summary>
        /// Index of the first line after host startup, so Log leaves out the startup lines.
        /// </summary>
        readonly int started;
        public string Url { get; }

        /// <summary>
        /// Port 0 lets the operating system choose a free port. The actual URL is read back from
        /// the "Now listening on:" line.
        /// </summary>
        public Backend(string arguments = "") : base("ProcureServer", "--urls http://127.0.0.1:0 " + arguments)
        {
            var line = Lines(0, WaitFor(l => l.Contains("Now listening on:")) + 1).Last();
            Url = line.Substring(line.IndexOf("http")).Trim() + "/api/";
            started = WaitFor(l => l.Contains("Content root path")) + 1;
        }

        /// <summary>
        /// Drops "info:" lines and indented continuation lines, leaving the server's one line per
        /// request in the form "api user outcome".
        /// </summary>
        public List<string> Log => Lines(started, Count).Where(l => !l.StartsWith(" ") && !l.StartsWith("info:")).ToList();

        // Calls the backend as the app does: a form post to an apiName; returns the reply.
        public JsonElement Post(string api, params (string name, string value)[] fields)
        {
            using var client = new HttpClient();
            // .Result blocks until the reply arrives, so each call is synchronous.
            var reply = client.PostAsync(Url + api, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.name, f.value)))).Result;
            return JsonDocument.Parse(reply.Content.ReadAsStringAsync().Result).RootElement;
        }

        /// <summary>
        /// Takes the token from the user's last successful login line. Last throws if that user has
        /// not logged in.
        /// </summary>
        public string TokenOf(string user)
            => Log.Last(l => l.StartsWith($"login {user} ok token=")).Split("token=")[1];
    }

    // The device stand-in running the app; each command returns the screen it printed afterwards.
    sealed class Device : StandIn
    {
        public string Screen { get; private set; }
        public string Home { get; }

        /// <summary>
        /// Unless a folder is given, each device gets a new empty temporary folder as its HOME.
        /// </summary>
        public Device(Backend backend, string home = null) : this(backend.Url, home ?? NewHome()) { }

        public Device(string url, string home = null) : base("AndroidHost", "", info =>
        {
            info.Environment["PROCURE_SERVER_URL"] = url;
            info.Environment["HOME"] = home;
        })
        {
            Home = home;
            // Captures the startup screen up to the first prompt before any command is sent.
            Screen = Read(0);
        }

        public static string NewHome()
        {
            var home = Path.Combine(Path.GetTempPath(), "procure-device-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            return home;
        }

        string Read(int from)
        {
            // The prompt line "> " ends a screen. The screen is the lines from `from` up to the
            // prompt, and the prompt itself is left out.
            int end = WaitFor(l => l == "> ", from);
            return Screen = string.Join("\n", Lines(from, end));
        }

        public string Do(string command)
        {
            // The output count is taken before writing, so only lines printed in reply to this
            // command are read.
            int from = Count;
            Process.StandardInput.WriteLine(command);
            Process.StandardInput.Flush();
            return Read(from);
        }

        public string Do(params string[] commands)
        {
            // Runs the commands in order, each waiting for its own prompt, and returns the screen
            // after the last one.
            foreach (var command in commands) Do(command);
            return Screen;
        }

        // A device signed in as the user, on the page the side menu opens under that name.
        public static Device OnPage(Backend backend, string page, string user = "alice")
        {
            var device = new Device(backend);
            device.Login(user);
            device.Do("menu", $"tap \"{page}\"");
            return device;
        }

        /// <summary>
        /// When no password is given, the password is the user name with a fixed suffix added.
        /// </summary>
        public string Login(string user = "alice", string password = null)
            => Do("type Portal fabrikam", $"type \"User Name\" {user}", $"type Password {password ?? user + "123"}", "tap Login");
    }
}
