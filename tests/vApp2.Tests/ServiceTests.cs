using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.ServiceProcess;
using System.Windows.Forms;
using vApp2.Properties;
using Xunit;

namespace vApp2.Tests
{
    /// <summary>
    /// The helper service (run under mono-service through the stand-in service manager) and the client paths that use
    /// it: the pipe commands, NAT traversal in Preferences, split-tunnel routes, the installer.
    /// </summary>
    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        readonly ServiceFixture env;

        public ServiceTests(ServiceFixture env)
        {
            this.env = env;
        }

        /// <summary>
        /// Asks the service manager for vApp2Service's state on every read, so no status is cached
        /// between checks.
        /// </summary>
        static ServiceControllerStatus ServiceStatus
        {
            get { return new ServiceController("vApp2Service").Status; }
        }

        /// <summary>The one command slot that clsService hands to the service.</summary>
        static clsServiceCmd ServiceCmd
        {
            // Reads clsService's private static serviceCmd field through reflection, so a test can
            // set a command and read its result directly.
            get { return (clsServiceCmd)typeof(clsService).GetField("serviceCmd", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); }
        }

        int KernelIndex
        {
            // The kernel's IPv4 index of the fixture's veth interface, which the logged route must
            // carry as ifindex.
            get { return NetworkInterface.GetAllNetworkInterfaces().First(n => n.Name == ServiceFixture.Interface).GetIPProperties().GetIPv4Properties().Index; }
        }

        [Fact]
        public void SetRegistryWritesTheValueAndStopsTheService()
        {
            // Starts from 0, so the 2 read back can only have come from this call.
            ServiceFixture.NatRule = 0;
            Assert.True(clsService.ServiceSetRegistry(2));
            Assert.Equal(ServiceControllerStatus.Stopped, ServiceStatus);
            Assert.Equal(2, clsVappRegistry.AssumeUDPEncapsulationContextOnSendRule);
        }

        [Fact]
        public void AddRoutingRecordsTheRouteOnTheInterfaceOrAnswersMinusOne()
        {
            // routes.log is shared with other tests, so only lines written after this count are
            // checked.
            int before = env.Log("routes.log").Length;
            Assert.Equal(0, clsService.ServiceAddRoute(ServiceFixture.Interface, "10.9.0.0", "255.255.0.0"));
            Assert.Equal(-1, clsService.ServiceAddRoute("no-such-if", "10.9.0.0", "255.255.0.0"));
            // No IPv4 address on the interface: the gateway still comes from its route.
            Assert.Equal(0, clsService.ServiceAddRoute(ServiceFixture.Ipv6OnlyInterface, "10.6.1.0", "255.255.255.0"));

            var added = env.Log("routes.log").Skip(before).ToArray();
            // The -1 call for no-such-if wrote nothing, so only the two successful routes appear.
            Assert.Equal(2, added.Length);
            // On-link: the interface's connected route gives the gateway 0.0.0.0.
            Assert.EndsWith(string.Format("dest=10.9.0.0 mask=255.255.0.0 nexthop=0.0.0.0 ifindex={0} ifname={1} metric=50",
                KernelIndex, ServiceFixture.Interface), added[0]);
            Assert.Contains("dest=10.6.1.0 mask=255.255.255.0 nexthop=0.0.0.0", added[1]);
            Assert.Equal(ServiceControllerStatus.Stopped, ServiceStatus);
        }

        [Fact]
        public void UnknownCommandAnswersCommandNG()
        {
            // The command slot is filled by hand, then the service is started and left running
            // while two clients misbehave.
            var cmd = ServiceCmd;
            cmd.command = "Reboot,now";
            cmd.result = "";
            clsService.serviceStart();
            // A client that sends nothing, and one that sends a command but never reads the answer, leave the service running.
            using (var silent = new NamedPipeClientStream(".", "vApp2Pipe", PipeDirection.InOut))
                silent.Connect(2000);
            using (var unread = new NamedPipeClientStream(".", "vApp2Pipe", PipeDirection.InOut))
            {
                unread.Connect(2000);
                var line = System.Text.Encoding.ASCII.GetBytes("Reboot,later\n");
                unread.Write(line, 0, line.Length);
            }
            // Gives the service time to deal with both stray clients before its state is checked.
            System.Threading.Thread.Sleep(1500);
            Assert.Equal(ServiceControllerStatus.Running, ServiceStatus);
            // Only now does the real command go over the pipe; Reboot is not a command the service
            // accepts, so the answer is Command NG.
            clsService.serviceRunCommand();
            clsService.serviceStop();
            Assert.Equal("Command NG", cmd.result);
        }

        [Fact]
        public void CommandWithoutAnAnswerEndsWithTheDefaultResult()
        {
            var cmd = ServiceCmd;
            // A known command, so an empty result can only mean that no answer arrived.
            cmd.command = "SetRegistry,2";
            // No service takes the command.
            cmd.result = "";
            // With no pipe server listening, the call returns and leaves the result as it was set.
            clsService.serviceRunCommand();
            Assert.Equal("", cmd.result);

            // A service takes the command and never answers.
            using (var service = new NamedPipeServerStream("vApp2Pipe", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            {
                // Not awaited: the server only accepts the client that serviceRunCommand opens,
                // and it never writes back.
                service.WaitForConnectionAsync();
                var run = System.Threading.Tasks.Task.Run(() => clsService.serviceRunCommand());
                // serviceRunCommand has to give up on its own; the 20-second limit only keeps the
                // test from hanging.
                Assert.True(run.Wait(20000), "serviceRunCommand did not return");
                Assert.Equal("", cmd.result);
            }
        }

        /// <summary>Opens Preferences, clicks the NAT box and hands each modal window to answer.</summary>
        static bool ClickNat(Action<Form> answer)
        {
            bool isChecked = false;
            Ui.Run(() =>
            {
                using (var prefs = new frmVappPreferencesWindow())
                {
                    prefs.Show();
                    var box = Ui.Get<CheckBox>(prefs, "chkNat");
                    // A user's click: toggles the box, then raises Click.
                    typeof(CheckBox).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
                    isChecked = box.Checked;
                    prefs.Close();
                }
            }, answer);
            // True when the box ends up checked after the click and after every answer given to
            // the modal windows.
            return isChecked;
        }

        static void SetUpPreferences(int natRule)
        {
            // One default account and no backed-up NAT value (-1), so each NAT test starts from
            // the same state whatever ran before it.
            clsVappUserPreferences.GetInstance.accounts = new List<clsVappUserAccount> { new clsVappUserAccount("Office", "u1@vpn.test") };
            clsVappUserPreferences.GetInstance.defaultAccountIndex = 0;
            clsVappUserPreferences.GetInstance.BackupAssumeUDPEncapsulationContextOnSendRule = -1;
            ServiceFixture.NatRule = natRule;
        }

        [Fact]
        public void NatOnKeepsTheOldValueOnceAndOffRestoresIt()
        {
            // Registry value 1 is the one expected to be backed up when NAT is turned on.
            SetUpPreferences(1);
            int restarts = env.Log("shutdown.log").Length;
            var seen = new List<string>();

            // On: the registry text, Agree, then the restart prompt's OK.
            Assert.True(ClickNat(f =>
            {
                seen.Add(f is frmVappRegistryConfirmationWindow ? Ui.Get<TextBox>(f, "txtAgreement").Text : Ui.Message(f));
                Ui.Click(f, f is frmVappRegistryConfirmationWindow ? "btnAgree" : "btnOk");
            }));
            Assert.Equal(new[] { Resources.registry, Resources.Msg_RestartWindows }, seen);
            // Turning NAT on stored the old value 1 as the backup and wrote 2, and exactly one
            // restart was logged.
            Assert.Equal(1, clsVappUserPreferences.GetInstance.BackupAssumeUDPEncapsulationContextOnSendRule);
            Assert.Equal(2, ServiceFixture.NatRule);
            Assert.EndsWith("shutdown.exe /r", env.Log("shutdown.log").Skip(restarts).Single());

            // Off: the saved value comes back; declining the restart runs nothing.
            Assert.False(ClickNat(f => Ui.Click(f, f is frmVappRegistryConfirmationWindow ? "btnAgree" : "btnCancel")));
            // Turning NAT off writes the backup 1 back, and the backup itself stays at 1.
            Assert.Equal(1, ServiceFixture.NatRule);
            Assert.Equal(1, clsVappUserPreferences.GetInstance.BackupAssumeUDPEncapsulationContextOnSendRule);
            // Cancel on the restart prompt: the shutdown log still has only the line from the
            // first click.
            Assert.Equal(restarts + 1, env.Log("shutdown.log").Length);
        }

        [Fact]
        public void NatDisagreeOrServiceFailureLeavesTheBoxAsItWas()
        {
            SetUpPreferences(0);
            // Disagree ends the click with no change: box off, registry still 0, no backup taken.
            Assert.False(ClickNat(f => Ui.Click(f, "btnDisagree")));
            Assert.Equal(0, ServiceFixture.NatRule);
            Assert.Equal(-1, clsVappUserPreferences.GetInstance.BackupAssumeUDPEncapsulationContextOnSendRule);

            // A service that cannot write (the key is gone) answers False: the failure message, the box back off.
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\PolicyAgent");
            var messages = new List<string>();
            try
            {
                Assert.False(ClickNat(f =>
                {
                    if (f is frmVappRegistryConfirmationWindow) { Ui.Click(f, "btnAgree"); return; }
                    messages.Add(Ui.Message(f));
                    Ui.Click(f, "btnOk");
                }));
            }
            finally
            {
                // The key is recreated even when an assertion fails, because NatRule and later
                // tests open it.
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\PolicyAgent").Close();
            }
            Assert.Equal(new[] { Resources.Msg_FailedNatTraversal }, messages);
        }

        [Fact]
        public void RoutingSkipsDeniedFiltersAndFailsOnAFailedRoute()
        {
            // Builds one filter in the shape setRouting reads: a Layer3 map with address and mask,
            // plus Accept only when one is given.
            Func<string, string, string, Dictionary<string, object>> filter = (ip, mask, accept) =>
            {
                var layer3 = new Dictionary<string, object> { { "IPv4", ip }, { "Netmask", mask } };
                if (accept != null) layer3["Accept"] = accept;
                return new Dictionary<string, object> { { "Layer3", layer3 } };
            };
            var controller = new clsVappConnectionController();
            // userId is the interface name that routes are added on, so here it names the
            // fixture's veth.
            controller.userId = ServiceFixture.Interface;
            controller.cplaneResult = new clsVappCplaneResult
            {
                filter = new List<Dictionary<string, object>>
                {
                    filter("10.9.0.0", "255.255.0.0", null),
                    filter("10.8.0.0", "255.255.0.0", "Deny"),
                    filter("10.7.1.0", "255.255.255.0", "Allow"),
                }
            };
            int before = env.Log("routes.log").Length;
            Assert.True((bool)Ui.Call(controller, "setRouting"));
            // Elements 2 and 3 of each space-split new line are the dest and mask entries. The
            // Deny filter is skipped, while the Allow filter and the one without Accept are both
            // routed.
            var added = env.Log("routes.log").Skip(before).Select(l => l.Split(' ')[2] + " " + l.Split(' ')[3]);
            Assert.Equal(new[] { "dest=10.9.0.0 mask=255.255.0.0", "dest=10.7.1.0 mask=255.255.255.0" }, added);

            controller.userId = "no-such-if";
            // On an interface that does not exist, the failed route makes setRouting return false.
            Assert.False((bool)Ui.Call(controller, "setRouting"));
        }

        [Fact]
        public void InstallerCommitAddsStartRightForAuthenticatedUsers()
        {
            // Runs a tool in the service executable's folder and fails the test with the tool's
            // output when the exit code is not zero.
            Func<string, string, string> run = (exe, args) =>
            {
                var psi = new ProcessStartInfo(exe, args)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    WorkingDirectory = Path.GetDirectoryName(env.ServiceExe)
                };
                using (var p = Process.Start(psi))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    Assert.True(p.ExitCode == 0, exe + " " + args + ": " + output);
                    return output;
                }
            };
            run("mono", "/usr/lib/mono/4.5/installutil.exe vApp2Service.exe");
            string sddl = run("sc", "sdshow vApp2Service").Trim();
            // The DACL must open with the Authenticated Users entry granting RP (start), WP (stop)
            // and CR, followed by the LocalSystem entry, and the descriptor must carry an audit
            // SACL.
            Assert.StartsWith("D:(A;;RPWPCR;;;AU)(A;;CCLCSWRPWPDTLOCRRC;;;SY)", sddl);
            Assert.Contains("S:(AU;FA;", sddl);

            // A second install finds the entry and leaves the descriptor alone.
            run("mono", "/usr/lib/mono/4.5/installutil.exe vApp2Service.exe");
            Assert.Equal(sddl, run("sc", "sdshow vApp2Service").Trim());
        }
    }
}
