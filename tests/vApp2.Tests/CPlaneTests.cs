/*
 * Runs the client's C-Plane handshake against a VngStandIn server process started per test, checks
 * the SIP response and Proxy-Authenticate parsers and how tunnel XML becomes a result, and drives
 * a whole dial and hang-up inside a DialEnvironment. Outcomes are collected by callbacks that
 * append short strings to a calls list, and the server's logged requests are read back with
 * Requests, so most assertions compare ordered sequences. The main-window test also rewrites the
 * shared preferences singleton and two settings, writing the settings back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace vApp2.Tests
{
    /// <summary>
    /// C-Plane against the VNG stand-in (CPlaneStandIn.cs), the readers' parsing rules, and a dial
    /// through the PowerShell and rasdial stand-ins (needs root for the veth interface).
    /// </summary>
    public class CPlaneTests
    {
        /// <summary>
        /// Two JSON filter objects that VngStandIn splices into the tunnel's filters array; only
        /// the second carries accept Deny, which the handshake test reads back as the second Filter
        /// entry.
        /// </summary>
        const string Filters = @"{""ipv4"":""10.9.0.0"",""netmask"":""255.255.0.0""},{""ipv4"":""10.8.0.0"",""netmask"":""255.255.0.0"",""accept"":""Deny""}";

        /// <summary>
        /// Wires the success and failure callbacks to calls and then appends startCPlane's return
        /// value, so callbacks raised during the call come before "True" or "False"; a failure is
        /// recorded as "failure " plus the result name.
        /// </summary>
        static clsCPlaneManager Start(int port, string user, string password, List<string> calls)
        {
            var m = new clsCPlaneManager(user, password) { userAgent = "vApp2/test" };
            m.cPlaneManagerDidSuccess = x => calls.Add("success");
            m.cPlaneManagerDidFailure = x => calls.Add("failure " + x.result);
            calls.Add(m.startCPlane("localhost", port).ToString());
            return m;
        }

        /// <summary>A controller for u1@vpn.test on the stand-in's port that records finish, failure and cancel in calls.</summary>
        static clsVappConnectionController Controller(int port, List<string> calls)
        {
            var c = new clsVappConnectionController { userId = "u1@vpn.test", password = "pass1234", host = "localhost", port = port };
            c.connectionControllerDidFinishCPlane = x => calls.Add("finish");
            c.connectionControllerFailed = (x, r) => calls.Add("failed " + r);
            c.connectionControllerDidCancel = x => calls.Add("cancel");
            return c;
        }

        [Fact]
        public void Handshake_GivesTunnelAndFilters()
        {
            using (var vng = new VngStandIn(Filters))
            {
                var calls = new List<string>();
                var m = Start(vng.Port, "u1@vpn.test", "pass1234", calls);
                Assert.Equal(new[] { "success", "True" }, calls);
                // Requests(6) polls the server's log for up to 3 s until six methods appear; the
                // sequence shows the handshake takes two INVITE/ACK rounds and ends with a BYE.
                Assert.Equal(new[] { "QUERY", "INVITE", "ACK", "INVITE", "ACK", "BYE" }, vng.Requests(6));
                Assert.Equal("127.0.0.1", clsXMLReader.retrieveForPath(m.uplaneDic, "VNAP.Node.VNCInfo.Tunnel.DstVNS.IPv4"));
                // With two Filter elements the path yields a list holding one dictionary per
                // element in document order, so index 1 is the Deny entry.
                var filters = (List<Dictionary<string, object>>)clsXMLReader.retrieveForPath(m.uplaneDic, "VNAP.Node.VNCInfo.Filter");
                Assert.Equal("Deny", clsXMLReader.retrieveForPath(filters[1], "Layer3.Accept"));
            }
        }

        /// <summary>
        /// Each row gives the user, the password, whether the server runs with --busy, the expected
        /// result and the requests after the QUERY; only the forbidden user is refused after one
        /// INVITE/ACK round.
        /// </summary>
        [Theory]
        [InlineData("banned@vpn.test", "pass1234", false, EnumCPlaneManagerResult.UserForbidden, "INVITE,ACK")]
        [InlineData("nobody@vpn.test", "pass1234", false, EnumCPlaneManagerResult.UserNotFound, "INVITE,ACK,INVITE,ACK")]
        [InlineData("u1@vpn.test", "wrong999", false, EnumCPlaneManagerResult.UserAuthFailure, "INVITE,ACK,INVITE,ACK")]
        [InlineData("u1@vpn.test", "pass1234", true, EnumCPlaneManagerResult.ServerIsBusy, "INVITE,ACK,INVITE,ACK")]
        public void Refusal_GivesItsResult_AfterTheAck(string user, string password, bool busy, EnumCPlaneManagerResult result, string requests)
        {
            using (var vng = new VngStandIn(busy: busy))
            {
                var calls = new List<string>();
                Start(vng.Port, user, password, calls);
                Assert.Equal(new[] { "failure " + result, "False" }, calls);
                // For the banned row this is QUERY,INVITE,ACK, so Requests waits for three; exact
                // equality also means no BYE had been logged when the log was read.
                var expected = ("QUERY," + requests).Split(',');
                Assert.Equal(expected, vng.Requests(expected.Length));
            }
        }

        [Fact]
        public void NoAnswerToBye_IsConnectionFailure()
        {
            // With --hang-up-on-bye passed to the server, the run ends in ConnectionFailure and
            // false instead of success.
            using (var vng = new VngStandIn(hangUpOnBye: true))
            {
                var calls = new List<string>();
                Start(vng.Port, "u1@vpn.test", "pass1234", calls);
                Assert.Equal(new[] { "failure ConnectionFailure", "False" }, calls);
            }
        }

        [Fact]
        public void NoServer_IsTimeout()
        {
            var calls = new List<string>();
            // FreePort binds loopback port 0, reads the port the system assigned and stops
            // listening, so normally no server answers there and the attempt ends as Timeout.
            Start(VngStandIn.FreePort(), "u1@vpn.test", "pass1234", calls);
            Assert.Equal(new[] { "failure Timeout", "False" }, calls);
        }

        [Fact]
        public void Response_SplitsStatusHeadersAndBody()
        {
            var r = new clsVappCPlaneResponseReader();
            // Sample response: status line, a To header, a line without a colon, a CSeq header, a
            // blank line and a body.
            r.parseResponse("SIP/2.0 407 Proxy Authentication Required\r\nTo: <sip:vns@a>;tag=1\r\nno colon\r\nCSeq: 1 INVITE\r\n\r\n<a>1</a>");
            Assert.Equal("407", r.statusCode);
            // The colonless line is dropped, and header keys keep their order of appearance.
            Assert.Equal(new[] { "To", "CSeq" }, r.headerDic.Keys);
            // Each header is split at its first colon and the value is not trimmed, so the colon
            // inside the URI and the leading space both stay.
            Assert.Equal(" <sip:vns@a>;tag=1", r.headerDic["To"]);
            Assert.Equal("<a>1</a>", r.body);
            // Parsing again on the same reader with no blank line leaves body null, so no body
            // carries over from the previous response.
            r.parseResponse("SIP/2.0 200 OK\r\nTo: x");
            Assert.Null(r.body);
        }

        [Fact]
        public void ProxyAuthenticate_KeepsKeyValuePairs()
        {
            var r = new clsVappCPlaneF2ResponseReader();
            // The value starts with a space and the Digest scheme; the bare token stale has no '='
            // and is left out, and quotes are removed from each value.
            Ui.Call(r, "setAuthenticateValue", @" Digest realm=""vpn.test"", nonce=""ab12"", stale, qop=""auth""");
            Assert.Equal(new Dictionary<string, string> { { "realm", "vpn.test" }, { "nonce", "ab12" }, { "qop", "auth" } }, r.authenticate);
            // A base64 nonce keeps its padding.
            Ui.Call(r, "setAuthenticateValue", @" Digest realm=""vpn.test"", nonce=""q80a+Q=="", qop=""auth""");
            Assert.Equal("q80a+Q==", r.authenticate["nonce"]);
        }

        [Fact]
        public void TunnelXml_OneFilterIsWrapped_DefaultNameReplaced()
        {
            var m = new clsCPlaneManager("u1@vpn.test", "pass1234");
            // uplaneDic is built straight from XML with the default CUG description and a single
            // Filter element, so no server is needed.
            m.uplaneDic = clsXMLReader.dictionaryForXMLString("<VNAP><Node><VNCInfo><Tunnel><Cug><Description>" +
                Properties.Settings.Default.CPLANE_DEFAULT_CUG_DESCRIPTION + "</Description></Cug><DstVNS><IPv4>127.0.0.1</IPv4><Port>1701</Port></DstVNS>" +
                "<Auth><ID>i</ID><Key>k</Key></Auth><Crypt><SharedKey>s</SharedKey></Crypt></Tunnel>" +
                "<Filter><Layer3><IPv4>10.9.0.0</IPv4><Netmask>255.255.0.0</Netmask></Layer3></Filter></VNCInfo></Node></VNAP>");
            var c = new clsVappConnectionController();
            // Calling the success callback directly runs the controller's conversion of uplaneDic
            // into cplaneResult, where the default description gives way to the substitute
            // setting.
            c.cPlaneManagerDidSuccess(m);
            Assert.Equal(Properties.Settings.Default.CPLANE_SUBSTITUTE_CUG_DESCRIPTION, c.cplaneResult.name);
            // A lone Filter element still ends up as a one-item filter list, which Single()
            // requires.
            Assert.Equal("255.255.0.0", clsXMLReader.retrieveForPath(c.cplaneResult.filter.Single(), "Layer3.Netmask"));
        }

        [Fact]
        public void Connect_StoresProfileDialsAndHangsUp()
        {
            using (var vng = new VngStandIn())
            using (var dial = new DialEnvironment())
            {
                var calls = new List<string>();
                var c = Controller(vng.Port, calls);
                c.startConnection();
                Assert.Equal(new[] { "finish" }, calls);
                // The dialled profile is written under the test's state folder and carries the
                // shared key psk42 from VngStandIn.Tunnel.
                Assert.Contains("L2tpPsk=psk42", File.ReadAllLines(Path.Combine(dial.StubDir, "vpn/u1@vpn.test.conf")));
                Assert.True(clsVpnManagement.isVpnConnect("u1@vpn.test"));
                c.closeVpnConnection(true);
                Assert.False(clsVpnManagement.isVpnConnect("u1@vpn.test"));
            }
        }

        [Fact]
        public void ShellCommandReadsAChildThatFillsStandardError()
        {
            // The child writes 300000 bytes to standard error before printing done, more than a
            // pipe buffer commonly holds, so runShellCommand returns only if it keeps reading
            // standard error while the child runs.
            var ctx = new shellCmdContext("sh", "-c \"head -c 300000 /dev/zero >&2; echo done\"");
            var run = System.Threading.Tasks.Task.Run(() => clsVappUtils.runShellCommand(ctx));
            Assert.True(run.Wait(20000), "runShellCommand did not return");
            Assert.Equal("done", ctx.standardOutput.Trim());
            Assert.Equal(300000, ctx.standardError.Length);
        }

        [Fact]
        public void Cancel_StopsTheHandshake()
        {
            // The server is started with --delay 2, and cancel is called 1 s after startCPlane
            // begins on a task.
            using (var vng = new VngStandIn(delay: 2))
            {
                var calls = new List<string>();
                var m = new clsCPlaneManager("u1@vpn.test", "pass1234") { userAgent = "vApp2/test" };
                m.cPlaneManagerDidCancel = x => calls.Add("cancel");
                m.cPlaneManagerDidFailure = x => calls.Add("failure " + x.result);
                var run = System.Threading.Tasks.Task.Run(() => m.startCPlane("localhost", vng.Port));
                System.Threading.Thread.Sleep(1000);
                m.cancel();
                Assert.False(run.Result);
                Assert.Equal(new[] { "cancel" }, calls);
                // Requests(1) waits up to 3 s for a first request; none of what arrives may be an
                // INVITE.
                Assert.DoesNotContain("INVITE", vng.Requests(1));
            }

            // A Cancel as the last C-Plane step (F8) ends: nothing is dialled and only the cancel is reported.
            using (var vng = new VngStandIn())
            using (var dial = new DialEnvironment())
            {
                var calls = new List<string>();
                var c = Controller(vng.Port, calls);
                // The progress handler calls chancel when progress equals 8f / 9f; afterwards only
                // the cancel callback may have fired, no profile file may exist and
                // ConnectedStatus stays false.
                c.connectionControllerProgress = (x, p) => { if (p == 8f / 9f) x.chancel(); };
                c.startConnection();
                Assert.Equal(new[] { "cancel" }, calls);
                Assert.False(File.Exists(Path.Combine(dial.StubDir, "vpn/u1@vpn.test.conf")));
                Assert.False(c.ConnectedStatus);
            }
        }

        /// <summary>Connect, Disconnect and a lost connection from the main window, as the user runs them.</summary>
        [Fact]
        public void MainWindow_ConnectsDisconnectsAndNoticesALostConnection()
        {
            var settings = Properties.Settings.Default;
            var prefs = clsVappUserPreferences.GetInstance;
            prefs.accounts = new List<clsVappUserAccount> { new clsVappUserAccount("Office", "u1@vpn.test") };
            prefs.defaultAccountIndex = 0;
            var windows = new List<string>();
            using (var vng = new VngStandIn())
            using (new DialEnvironment())
            {
                // Both settings are written back in finally, since Settings.Default is shared with
                // the other tests.
                settings["CPLANE_VNG_PORT"] = vng.Port;
                settings["NetworkChangeTimer"] = 300;
                try
                {
                    Ui.Run(() =>
                    {
                        using (var main = new frmVappMainView())
                        {
                            main.Show();
                            var connect = Ui.Get<System.Windows.Forms.Button>(main, "btnConnect");
                            // The first connect gets the wrong password from the handler below, so
                            // it fails with the 407 alert and Connect stays visible; the second
                            // connect succeeds.
                            Ui.Call(main, "connect");
                            Assert.True(connect.Visible);
                            Ui.Call(main, "connect");
                            Assert.False(connect.Visible);
                            Assert.True(clsVpnManagement.isVpnConnect("u1@vpn.test"));
                            var old = Ui.Get<clsVappConnectionController>(main, "controller");
                            Ui.Click(main, "btnDisconnect");
                            Assert.True(connect.Visible);
                            Assert.False(clsVpnManagement.isVpnConnect("u1@vpn.test"));
                            // A drop reported late by the disconnected controller changes nothing, also after a reconnect.
                            old.connectionNetworkDisconnect(old);

                            Ui.Call(main, "connect");
                            old.connectionNetworkDisconnect(old);
                            Assert.False(connect.Visible);
                            Assert.True(clsVpnManagement.isVpnConnect("u1@vpn.test"));
                            // Deleting the interface from outside drops the connection; the loop
                            // pumps window messages for up to 100 × 50 ms = 5 s until Connect
                            // shows again.
                            VngStandIn.Run("ip", "link del u1@vpn.test");
                            for (int i = 0; i < 100 && !connect.Visible; i++)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                System.Threading.Thread.Sleep(50);
                            }
                            Assert.True(connect.Visible);
                            main.Close();
                        }
                    }, f =>
                    {
                        windows.Add(f.Name);
                        // windows.Count is 1 only for the very first form, so only the first
                        // password prompt gets wrong999.
                        if (f is frmVappPasswordWindow)
                        {
                            // The first attempt has a wrong password.
                            Ui.Get<System.Windows.Forms.TextBox>(f, "txtPassword").Text = windows.Count == 1 ? "wrong999" : "pass1234";
                            Ui.Click(f, "btnOk");
                        }
                        else if (f is frmVappAlertWindow)
                        {
                            windows.Add(Ui.Message(f));
                            f.DialogResult = System.Windows.Forms.DialogResult.OK;
                        }
                    });
                }
                finally
                {
                    settings["CPLANE_VNG_PORT"] = 5061;
                    settings["NetworkChangeTimer"] = 5000;
                }
            }
            // Expected order: wrong password, connection window, 407 alert; retry with the right
            // password; after Disconnect a reconnect asks for the password again; the lost
            // connection ends in the network-disconnect alert.
            Assert.Equal(new[] { "frmVappPasswordWindow", "frmVappConnectionWindow", "frmVappAlertWindow", Properties.Resources.Msg_FailedF5_407,
                "frmVappPasswordWindow", "frmVappConnectionWindow", "frmVappPasswordWindow", "frmVappConnectionWindow",
                "frmVappAlertWindow", Properties.Resources.Msg_FailedNetDisconnect }, windows);
        }
    }
}
