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
        readonly string log = Path.GetTempFileName();

        public VngStandIn(string filters = "", bool busy = false, string accounts = Accounts, int delay = 0, bool hangUpOnBye = false)
        {
            if (!cert.Value) throw new InvalidOperationException("make-cert.sh failed");
            File.WriteAllText(config, "{" + accounts + @",""tunnel"":{" + Tunnel + @",""filters"":[" + filters + "]}}");
            // The stand-in's output goes to a file: pipes to child processes are best avoided in Mono's test host.
            process = Process.Start(new ProcessStartInfo("sh", string.Format("-c 'exec python3 \"{0}\" --port 0 --config \"{1}\"{2} > \"{3}\"'",
                Path.Combine(Root, "stubs/vng/vng.py"), config, (busy ? " --busy" : "") + (delay > 0 ? " --delay " + delay : "") + (hangUpOnBye ? " --hang-up-on-bye" : ""), log))
            { UseShellExecute = false });
            for (int i = 0; i < 100 && Port == 0; i++)
            {
                Thread.Sleep(100);
                var line = Lines().FirstOrDefault(l => l.StartsWith("listening on port "));
                if (line != null) Port = int.Parse(line.Split(' ')[3]);
            }
            if (Port == 0) throw new TimeoutException("VNG stand-in did not start");
        }

        string[] Lines()
        {
            using (var f = new FileStream(log, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(f).ReadToEnd().Split('\n');
        }

        /// <summary>The methods of the requests read so far ("QUERY" for QUERY IP), waiting up to 3 s for count of them.</summary>
        public string[] Requests(int count)
        {
            for (int i = 0; i < 30 && Received().Length < count; i++) Thread.Sleep(100);
            return Received();
        }

        string[] Received()
        {
            return Lines().Where(l => l.StartsWith("<- ")).Select(l => l.Split(' ')[1]).ToArray();
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
            process.Dispose();
            File.Delete(config);
            File.Delete(log);
        }

        public static int Run(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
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

    /// <summary>
    /// What a dial needs around it: stubs/bin (rasdial.exe) first on PATH and a fresh stand-in state folder; afterwards
    /// both are restored and the dialled interface u1@vpn.test is removed.
    /// </summary>
    sealed class DialEnvironment : IDisposable
    {
        public readonly string StubDir = Path.Combine(Path.GetTempPath(), "vapp2-dial-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        readonly string path = Environment.GetEnvironmentVariable("PATH");
        readonly string stubDir = Environment.GetEnvironmentVariable("VAPP2_STUB_DIR");

        public DialEnvironment()
        {
            Environment.SetEnvironmentVariable("VAPP2_STUB_DIR", StubDir);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(VngStandIn.Root, "stubs/bin") + ":" + path);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", path);
            Environment.SetEnvironmentVariable("VAPP2_STUB_DIR", stubDir);
            VngStandIn.Run("ip", "link del u1@vpn.test");
            if (Directory.Exists(StubDir)) Directory.Delete(StubDir, true);
        }
    }
}
