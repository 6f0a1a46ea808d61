using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace vApp2.Tests
{
    /// <summary>
    /// Runs the VNG stand-in (stubs/vng/vng.py) on a free port with a temporary config. The first use
    /// runs stubs/vng/make-cert.sh (idempotent), which makes the localhost certificate and imports it
    /// into Mono's user trust store. The stand-in prints each request it reads ("&lt;- INVITE user").
    /// </summary>
    sealed class VngStandIn : IDisposable
    {
        public static readonly string Root = FindRoot();
        static readonly Lazy<bool> cert = new Lazy<bool>(() => Run(Path.Combine(Root, "stubs/vng/make-cert.sh"), "") == 0);

        public const string Accounts = @"""realm"":""vpn.test"",""accounts"":[{""user"":""u1@vpn.test"",""secret"":""pass1234""},
            {""user"":""banned@vpn.test"",""secret"":""pass1234"",""forbidden"":true}]";
        public const string Tunnel = @"""description"":""Test%Net"",""address"":""127.0.0.1"",""port"":1701,""sip_uri"":""sips:vns@vpn.test"",""shared_key"":""psk42""";

        public int Port { get; private set; }
        readonly Process process;
        readonly string config = Path.GetTempFileName();
        readonly List<string> lines = new List<string>();

        public VngStandIn(string filters = "", bool busy = false, string accounts = Accounts, int delay = 0)
        {
            if (!cert.Value) throw new InvalidOperationException("make-cert.sh failed");
            File.WriteAllText(config, "{" + accounts + @",""tunnel"":{" + Tunnel + @",""filters"":[" + filters + "]}}");
            var psi = new ProcessStartInfo("python3", string.Format("\"{0}\" --port 0 --config \"{1}\"{2}",
                Path.Combine(Root, "stubs/vng/vng.py"), config, (busy ? " --busy" : "") + (delay > 0 ? " --delay " + delay : "")))
            { UseShellExecute = false, RedirectStandardOutput = true };
            process = Process.Start(psi);
            var started = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                lock (lines) lines.Add(e.Data);
                if (e.Data.StartsWith("listening on port ")) { Port = int.Parse(e.Data.Split(' ')[3]); started.Set(); }
            };
            process.BeginOutputReadLine();
            if (!started.Wait(TimeSpan.FromSeconds(10))) throw new TimeoutException("VNG stand-in did not start");
        }

        /// <summary>The methods of the requests read so far ("QUERY" for QUERY IP), waiting up to 3 s for count of them.</summary>
        public string[] Requests(int count)
        {
            for (int i = 0; i < 30 && Received().Length < count; i++) Thread.Sleep(100);
            return Received();
        }

        string[] Received()
        {
            lock (lines) return lines.Where(l => l.StartsWith("<- ")).Select(l => l.Split(' ')[1]).ToArray();
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
            File.Delete(config);
        }

        public static int Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return p.ExitCode;
        }

        public static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs/vng/vng.py"))) dir = dir.Parent;
            return dir.FullName;
        }
    }
}
