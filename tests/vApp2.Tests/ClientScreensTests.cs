/*
 * Checks the client's own windows and the helpers behind them: the licence and privacy agreement
 * flow, the main window's account list and address box, account editing and deletion, the
 * application and network logs, the communication tester, About and Quit. Every test works on the
 * clsVappUserPreferences singleton or Settings.Default, so each first sets the accounts or flags
 * it relies on, and settings it changes are reset in finally. Dialogs the code opens are answered
 * by lambdas that click a button or set DialogResult on the form they receive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using vApp2.Properties;
using Xunit;

namespace vApp2.Tests
{
    /// <summary>
    /// The client's own screens: licence, main window, accounts, logs, support tools, About.
    /// </summary>
    public class ClientScreensTests
    {
        static clsVappUserPreferences Prefs { get { return clsVappUserPreferences.GetInstance; } }

        static void SetAccounts(int defaultIndex, params string[] nameAndIds)
        {
            var list = new List<clsVappUserAccount>();
            for (int i = 0; i < nameAndIds.Length; i += 2) list.Add(new clsVappUserAccount(nameAndIds[i], nameAndIds[i + 1]));
            Prefs.accounts = list;
            Prefs.defaultAccountIndex = defaultIndex;
        }

        [Fact]
        public void LicenceThenPrivacyAcceptedOnceAndRemembered()
        {
            // An empty accepted version makes checkAgreement show both agreements.
            Prefs.AgreementVersion = "";
            bool first = false, second = false;
            var titles = new List<string>();
            Ui.Run(() => first = new clsAppDelegate().checkAgreement(), f =>
            {
                // The same form is clicked twice and its title is read before each click: one
                // window shows the licence and, after Agree, the privacy policy.
                titles.Add(f.Text);
                Ui.Click(f, "btnAgree");
                titles.Add(f.Text);
                Ui.Click(f, "btnAgree");
            });
            Assert.True(first);
            Assert.Equal(new[] { Resources.AboutLicenseAgreement, Resources.AboutPrivacyPolicy }, titles);
            // Acceptance stores the running application version.
            Assert.Equal(clsVappUtils.applicationVersion, Prefs.AgreementVersion);

            // The next start asks nothing (any window would fail the run).
            Ui.Run(() => second = new clsAppDelegate().checkAgreement());
            // With that version stored, checkAgreement returns true without opening a window.
            Assert.True(second);
            // An older accepted version asks again.
            Assert.True(new clsVappAgreementController().isNotLatestVersion("0.9.0.0"));
        }

        [Fact]
        public void DisagreeOnPrivacyGoesBackAndDisagreeOnLicenceRefuses()
        {
            Prefs.AgreementVersion = "";
            bool result = true;
            string afterPrivacyDisagree = null;
            Ui.Run(() => result = new clsAppDelegate().checkAgreement(), f =>
            {
                // Agree on the licence, Disagree on the privacy policy, then Disagree on the
                // licence page it went back to.
                Ui.Click(f, "btnAgree");
                Ui.Click(f, "btnDisagree");
                afterPrivacyDisagree = f.Text;
                Ui.Click(f, "btnDisagree");
            });
            Assert.False(result);
            Assert.Equal(Resources.AboutLicenseAgreement, afterPrivacyDisagree);
            // Refusing leaves the accepted version empty, so the agreements are asked again.
            Assert.Equal("", Prefs.AgreementVersion);
        }

        [Fact]
        public void MainWindowListsAccountsWithDefaultSelected()
        {
            // Default index 1 makes Home the selected account.
            SetAccounts(1, "Office", "a@example.com", "Home", "b@example.com");
            Ui.Run(() =>
            {
                using (var main = new frmVappMainView())
                {
                    main.Show();
                    var combo = Ui.Get<ComboBox>(main, "cboAccount");
                    Assert.Equal(new object[] { "Office", "Home" }, combo.Items.Cast<object>().ToArray());
                    Assert.Equal(1, combo.SelectedIndex);
                    // Without ShowAddressInput the address box is hidden; before connecting only
                    // Connect is visible.
                    Assert.False(Ui.Get<TextBox>(main, "txtIpaddress").Visible);
                    Assert.True(Ui.Get<Button>(main, "btnConnect").Visible);
                    Assert.False(Ui.Get<Button>(main, "btnDisconnect").Visible);

                    // A saved default beyond the list falls back to the first account and is saved.
                    Prefs.defaultAccountIndex = 5;
                    Ui.Call(main, "setupAccountSelector", true);
                    Assert.Equal(0, combo.SelectedIndex);
                    // The fallback index is written back to the preferences, not only shown in the
                    // combo box.
                    Assert.Equal(0, Prefs.defaultAccountIndex);
                    main.Close();
                }
            });
        }

        [Fact]
        public void AddressBoxShownOnlyWhenSettingAsksForIt()
        {
            SetAccounts(0);
            // The setting goes back to false in finally, even when an assertion in the window
            // fails.
            Settings.Default["ShowAddressInput"] = true;
            try
            {
                Ui.Run(() =>
                {
                    using (var main = new frmVappMainView())
                    {
                        main.Show();
                        Assert.True(Ui.Get<TextBox>(main, "txtIpaddress").Visible);
                        main.Close();
                    }
                });
            }
            finally { Settings.Default["ShowAddressInput"] = false; }
        }

        [Fact]
        public void FirstPreferencesOpeningAddsTheFirstAccountAsDefault()
        {
            // With no accounts, opening the preferences window opens an account form, which the
            // handler below fills in and confirms.
            SetAccounts(0);
            Ui.Run(() =>
            {
                using (var prefs = new frmVappPreferencesWindow())
                {
                    prefs.Show();
                    prefs.Close();
                }
            }, f =>
            {
                Ui.Get<TextBox>(f, "txtName").Text = "Office";
                Ui.Get<TextBox>(f, "txtId").Text = "u1@vpn.test";
                // The default box cannot be changed for the first account, which becomes the
                // selected one as getSelectedUserID shows.
                Assert.False(Ui.Get<CheckBox>(f, "chkDefault").Enabled);
                Ui.Click(f, "btnOk");
            });
            Assert.Equal("Office", Prefs.accounts.Single().name);
            Assert.Equal("u1@vpn.test", clsVappUtils.getSelectedUserID());
        }

        [Fact]
        public void AccountEditorRejectsEachBadEntryWithItsMessage()
        {
            // Two existing accounts give the duplicate ID and name checks something to hit.
            SetAccounts(0, "Office", "u1@vpn.test", "Home", "u2@vpn.test");
            var messages = new List<string>();
            DialogResult editResult = DialogResult.None;
            Ui.Run(() =>
            {
                using (var editor = new frmVappAccountEditorWindow { account = new clsVappUserAccount("", ""), addNew = true })
                {
                    editor.Show();
                    var name = Ui.Get<TextBox>(editor, "txtName");
                    var id = Ui.Get<TextBox>(editor, "txtId");
                    // Each pair fails one check in turn: empty name, empty ID, malformed ID "bad",
                    // ID already used by Home, name already used by Home; every click yields
                    // exactly one alert.
                    foreach (var (n, i) in new[] { ("", ""), ("Lab", ""), ("Lab", "bad"), ("Lab", "u2@vpn.test"), ("Home", "u3@vpn.test") })
                    {
                        name.Text = n;
                        id.Text = i;
                        Ui.Click(editor, "btnOk");
                    }
                    // Nothing was accepted, so the new account's name is still empty.
                    Assert.Equal("", editor.account.name);
                    editor.Close();
                }
                // Editing an account may keep its own name and ID: it is skipped in the duplicate checks.
                using (var editor = new frmVappAccountEditorWindow { account = new clsVappUserAccount("Home", "u2@vpn.test"), index = 1 })
                {
                    editor.Show();
                    // Saving index 1 unchanged closes with OK and raises no alert, since the five
                    // messages below are all the run collects.
                    Ui.Click(editor, "btnOk");
                    editResult = editor.DialogResult;
                    editor.Close();
                }
            }, f => { messages.Add(Ui.Message(f)); f.DialogResult = DialogResult.OK; });
            Assert.Equal(new[] {
                Resources.Msg_FailedPleaseSetName, Resources.Msg_FailedPleaseSetUserID, Resources.Msg_FailedInvalidUserID,
                Resources.Msg_FailedIdAlreadyRegistered, Resources.Msg_FailedNameAlreadyRegistered }, messages);
            Assert.Equal(DialogResult.OK, editResult);
        }

        [Fact]
        public void DeletingAnAccountKeepsTheDefaultAccount()
        {
            // Three accounts A, B and C, with C as default.
            SetAccounts(2, "A", "a@vpn.test", "B", "b@vpn.test", "C", "c@vpn.test");
            Ui.Run(() =>
            {
                using (var prefs = new frmVappPreferencesWindow())
                {
                    prefs.Show();
                    var list = Ui.Get<ListView>(prefs, "lstAccounts");
                    Assert.True(list.Items[2].Selected);
                    // With the default row selected, Delete is disabled.
                    Assert.False(Ui.Get<Button>(prefs, "btnDelete").Enabled);

                    // Removing A shifts C to index 1, but it stays the selected account.
                    Ui.Call(prefs, "confirmRemoveItemOfIndex", 0);
                    Assert.Equal("c@vpn.test", clsVappUtils.getSelectedUserID());

                    // Deleting the default makes the first remaining account the default.
                    Ui.Call(prefs, "confirmRemoveItemOfIndex", 1);
                    // The list is now B, C with C at index 1; removing it leaves B, the first
                    // account, as default.
                    Assert.Equal("b@vpn.test", clsVappUtils.getSelectedUserID());
                    prefs.Close();
                }
            });
        }

        [Fact]
        public void ApplicationLogIsWrittenOnlyWhileLoggingIsOn()
        {
            // The log file name carries the date and ends in _AppLog_windowOS.txt.
            string path = clsVappUtils.pathCommunicationLog + clsVappUtils.communicationLogFileNameWithDate(DateTime.Now);
            Assert.EndsWith("_AppLog_windowOS.txt", path);
            try
            {
                Prefs.enableLogging = true;
                // Only entries made while enableLogging is true reach the file.
                clsAppLog.GetInstance.saveOpeLog("logged step", "detail");
                Prefs.enableLogging = false;
                clsAppLog.GetInstance.saveOpeLog("silent step", "");
                string text = File.ReadAllText(path);
                Assert.Contains("logged step", text);
                Assert.Contains("detail", text);
                Assert.DoesNotContain("silent step", text);
            }
            finally { Prefs.enableLogging = true; }
        }

        [Fact]
        public void NetworkStatisticsAreSavedAndReported()
        {
            string shown = null;
            var controller = new clsVappNetworkStatusLogController();
            // execute writes the statistics file and shows one message, which the handler records
            // and closes.
            Ui.Run(() => controller.execute(), f => { shown = Ui.Message(f); f.Close(); });
            string text = File.ReadAllText(controller.filePath);
            Assert.Contains("Name: lo", text);
            Assert.Contains("TCP:", text);
            // The message names the written file through Msg_SavedNetworkLog.
            Assert.Equal(string.Format(Resources.Msg_SavedNetworkLog, controller.filePath), shown);
        }

        [Fact]
        public void CommunicationTestPingsTheHostAndLogsTheStatistics()
        {
            // For this account the tester's host box starts as vng.example.com, as the assertion
            // below checks.
            SetAccounts(0, "Office", "x@a.example.com");
            var messages = new List<string>();
            string result = null, host = null;
            Ui.Run(() =>
            {
                using (var tester = new frmVappCommunicationTesterWindow())
                {
                    tester.Show();
                    var box = Ui.Get<TextBox>(tester, "txtHost");
                    host = box.Text;
                    box.Text = "127.0.0.1";
                    Ui.Click(tester, "btnStart");
                    result = Ui.Get<TextBox>(tester, "txtResult").Text;
                    box.Text = "";
                    Ui.Click(tester, "btnStart");
                    box.Text = "no-such-host.invalid";
                    Ui.Click(tester, "btnStart");
                    tester.Close();
                }
            }, f => { messages.Add(Ui.Message(f)); f.DialogResult = DialogResult.OK; });
            Assert.Equal("vng.example.com", host);
            Assert.Contains("Sent = 4, Received = 4, Lost = 0", result);
            Assert.Contains("Average = ", result);
            // The statistics are also saved to a file in the maintenance log folder.
            Assert.Contains(Directory.GetFiles(clsVappUtils.pathMainteLog), f => File.ReadAllText(f).Contains("Received = 4"));
            Assert.Equal(new[] { Resources.Msg_FailedHostNotFound, Resources.Msg_FailedHostNotFound }, messages);
        }

        [Fact]
        public void AboutShowsTheVersionAndOpensLicenceAndPrivacy()
        {
            Ui.Run(() =>
            {
                var app = new clsAppDelegate();
                // showAboutWindow opens the window that aboutWindow then holds.
                app.showAboutWindow();
                Assert.Equal("Version 1.0.0.0", Ui.Get<Label>(app.aboutWindow, "lblVersion").Text);
                Ui.Click(app.aboutWindow, "btnLicense");
                var viewer = app.agreementController.agreement;
                // The licence opens in the agreement viewer in display-only mode.
                Assert.True(viewer.displayOnly);
                Assert.Equal(Resources.license, Ui.Get<TextBox>(viewer, "txtAgreement").Text);
                Ui.Click(app.aboutWindow, "btnPolicy");
                // The policy button reuses the same viewer and replaces its text.
                Assert.Same(viewer, app.agreementController.agreement);
                Assert.Equal(Resources.privacy_policy, Ui.Get<TextBox>(viewer, "txtAgreement").Text);
                viewer.Close();
                app.aboutWindow.Close();
            });
        }

        [Fact]
        public void QuitClosesTheMainWindowAndKeepsItsPlace()
        {
            SetAccounts(0);
            // (-1, -1) marks the stored location, so a save by Quit is visible.
            Prefs.MainWindowLocation = new System.Drawing.Point(-1, -1);
            Ui.Run(() =>
            {
                var main = new frmVappMainView();
                main.Show();
                Ui.Get<ToolStripMenuItem>(main, "mnuQuit").PerformClick();
                // The Quit menu item closes and disposes the main window.
                Assert.True(main.IsDisposed);
            });
            Assert.NotEqual(new System.Drawing.Point(-1, -1), Prefs.MainWindowLocation);
        }
    }
}
