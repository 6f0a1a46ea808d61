using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace vApp2.Tests
{
    /// <summary>
    /// What the service tests need around them: the built vApp2Service.exe for the stand-in service manager
    /// (VAPP2_SERVICE_EXE, unless already set), a fresh stand-in state folder (VAPP2_STUB_DIR), stubs/bin on PATH, the
    /// PolicyAgent key that every Windows has, and a veth interface standing for a dialled VPN (root only).
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public const string Interface = "u9@svc.test";
        /// <summary>An interface with no IPv4 address, only an IPv6 one and an IPv4 route through it.</summary>
        public const string Ipv6OnlyInterface = "u9@v6.test";
        public readonly string Root, ServiceExe, StubDir;
        readonly string[] saved = { "VAPP2_SERVICE_EXE", "VAPP2_STUB_DIR", "PATH" };
        readonly string[] savedValues;

        public ServiceFixture()
        {
            savedValues = saved.Select(Environment.GetEnvironmentVariable).ToArray();
            Root = VngStandIn.Root;

            ServiceExe = savedValues[0] ?? Path.Combine(Root, "002_vApp2/bin/Debug/net48/vApp2Service.exe");
            if (!File.Exists(ServiceExe)) throw new FileNotFoundException("build the service first (dotnet build vApp2.slnx)", ServiceExe);
            StubDir = Path.Combine(Path.GetTempPath(), "vapp2-service-tests-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(StubDir);
            Environment.SetEnvironmentVariable("VAPP2_SERVICE_EXE", ServiceExe);
            Environment.SetEnvironmentVariable("VAPP2_STUB_DIR", StubDir);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs/bin") + ":" + savedValues[2]);

            Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\PolicyAgent").Close();

            Ip("link del " + Interface, false);
            Ip("link add " + Interface + " type veth peer name u9@svc.peer", true);
            Ip("addr add 169.254.77.1/16 dev " + Interface, true);
            Ip("link set " + Interface + " up", true);

            Ip("link del " + Ipv6OnlyInterface, false);
            Ip("link add " + Ipv6OnlyInterface + " type veth peer name u9@v6.peer", true);
            Ip("-6 addr add fd00:9::1/64 dev " + Ipv6OnlyInterface, true);
            Ip("link set " + Ipv6OnlyInterface + " up", true);
            Ip("route add 10.6.0.0/16 dev " + Ipv6OnlyInterface, true);
        }

        static void Ip(string args, bool mustWork)
        {
            var psi = new ProcessStartInfo("ip", args) { UseShellExecute = false, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (mustWork && p.ExitCode != 0) throw new InvalidOperationException("ip " + args + ": " + error);
            }
        }

        /// <summary>The HKLM value the service writes, as the registry holds it now.</summary>
        public static object NatRule
        {
            get
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\PolicyAgent"))
                    return key.GetValue("AssumeUDPEncapsulationContextOnSendRule");
            }
            set
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\PolicyAgent", true))
                    key.SetValue("AssumeUDPEncapsulationContextOnSendRule", value);
            }
        }

        public string[] Log(string name)
        {
            string path = Path.Combine(StubDir, name);
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        public void Dispose()
        {
            Ip("link del " + Interface, false);
            Ip("link del " + Ipv6OnlyInterface, false);
            for (int i = 0; i < saved.Length; i++) Environment.SetEnvironmentVariable(saved[i], savedValues[i]);
            Directory.Delete(StubDir, true);
        }
    }
}
