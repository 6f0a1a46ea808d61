/*
 * Checks how clsVappHardwareAuthUtils turns a BIOS UUID and a disk serial into a hardware ID and
 * an error code. It also checks how the preferences window, the hardware information window and
 * clsCPlaneManager act on that ID. Read passes each case in through the two environment variables
 * and then puts the old values back. The window tests go through the Ui helper, whose second
 * argument answers any modal form. Tests that change Settings.Default or the
 * clsVappUserPreferences singleton restore it in a finally block, so later tests start from the
 * same state.
 */
using System;
using System.Collections.Specialized;
using vApp2.Properties;
using Xunit;

namespace vApp2.Tests
{
    // The hardware ID rules of clsVappHardwareAuthUtils, with this machine's hardware described to the WMI stand-in
    // by VAPP2_BIOS_UUID and VAPP2_DISK_SERIAL.
    public class HardwareTests
    {
        /// <summary>
        /// Fixed inputs that pass every check; Read(Uuid, Serial) is the reference good machine in
        /// several tests.
        /// </summary>
        const string Uuid = "4C4C4544-0042-3510-8051-B4C04F564433";
        const string Serial = "WD-WCC4N0123456";

        /// <summary>
        /// Sets both variables, reads the hardware through Get, then restores the previous values
        /// even when Get throws; a null argument removes the variable, so the reader finds nothing
        /// there.
        /// </summary>
        static clsVappHardwareAuthUtils Read(string uuid, string serial)
        {
            string oldUuid = Environment.GetEnvironmentVariable("VAPP2_BIOS_UUID");
            string oldSerial = Environment.GetEnvironmentVariable("VAPP2_DISK_SERIAL");
            Environment.SetEnvironmentVariable("VAPP2_BIOS_UUID", uuid);
            Environment.SetEnvironmentVariable("VAPP2_DISK_SERIAL", serial);
            try
            {
                return clsVappHardwareAuthUtils.Get();
            }
            finally
            {
                Environment.SetEnvironmentVariable("VAPP2_BIOS_UUID", oldUuid);
                Environment.SetEnvironmentVariable("VAPP2_DISK_SERIAL", oldSerial);
            }
        }

        [Fact]
        public void ValidHardwareGivesSixteenHexIdThatFollowsTheSerial()
        {
            clsVappHardwareAuthUtils hardware = Read(Uuid, Serial);

            Assert.Equal(Serial, hardware.DiskSerialNumber);
            Assert.True(hardware.HasEnoughInformation());
            Assert.Matches("^[0-9a-f]{16}$", hardware.ComputeHash());
            // Only the serial differs here, so a different hash shows that the serial feeds the
            // ID.
            Assert.NotEqual(hardware.ComputeHash(), Read(Uuid, Serial + "7").ComputeHash());
        }

        [Fact]
        public void BlacklistedUuidWithoutSerialIsCode18AndNoId()
        {
            // Guid.Empty as the UUID and no serial leave nothing usable, so ComputeHash throws
            // InvalidOperationException instead of producing an ID.
            clsVappHardwareAuthUtils hardware = Read(Guid.Empty.ToString(), null);

            Assert.Equal(18, hardware.GetErrorCode());
            Assert.False(hardware.HasEnoughInformation());
            Assert.Throws<InvalidOperationException>(() => hardware.ComputeHash());
        }

        [Fact]
        public void BlacklistedUuidWithGoodSerialIsEnoughAndStillHashed()
        {
            // This blacklisted UUID alone gives code 2, but the good serial is still enough; the
            // hash also differs from the one with no UUID at all, so the rejected UUID still
            // enters the hash.
            clsVappHardwareAuthUtils hardware = Read("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF", Serial);

            Assert.Equal(2, hardware.GetErrorCode());
            Assert.True(hardware.HasEnoughInformation());
            Assert.NotEqual(Read(null, Serial).ComputeHash(), hardware.ComputeHash());
        }

        [Fact]
        public void ShortSerialIsCode32()
        {
            Assert.Equal(32, Read(Uuid, "12345").GetErrorCode());
        }

        [Fact]
        public void MissingUuidIsCode1()
        {
            Assert.Equal(1, Read(null, Serial).GetErrorCode());
        }

        [Fact]
        public void PreferencesTurnHardwareAuthOffWhenNoIdIsStored()
        {
            // Each setting the test touches is captured first, then written back and saved in
            // finally, because Save persists these settings past the test run.
            Settings settings = Settings.Default;
            bool enabled = settings.enableHardwareAuth;
            string id = settings.HardwareInformation;
            StringCollection accounts = settings.Accounts;
            var location = settings.PreferencesWindowLocation;
            try
            {
                settings.enableHardwareAuth = true;
                settings.HardwareInformation = "";
                settings.Accounts = new StringCollection { "Test\tu1@vpn.test\t" };

                // Opening and closing the window is all it takes: with hardware auth on but no
                // stored ID, the window turns the preference off.
                Ui.Run(() =>
                {
                    using (var window = new frmVappPreferencesWindow())
                    {
                        window.Show();
                        window.Close();
                    }
                });
                Assert.False(clsVappUserPreferences.GetInstance.hardwareAuthenticationIsEnabled);
            }
            finally
            {
                settings.enableHardwareAuth = enabled;
                settings.HardwareInformation = id;
                settings.Accounts = accounts;
                settings.PreferencesWindowLocation = location;
                settings.Save();
            }
        }

        [Fact]
        public void HardwareBoundAccountConnectsOnlyWithThisMachinesId()
        {
            string id = Read(Uuid, Serial).ComputeHash();
            var prefs = clsVappUserPreferences.GetInstance;
            string accounts = @"""realm"":""vpn.test"",""accounts"":[{""user"":""hw@vpn.test"",""secret"":""pass1234"",""hardware_id"":""" + id + @"""}]";
            using (var vng = new VngStandIn(accounts: accounts))
            {
                var results = new System.Collections.Generic.List<EnumCPlaneManagerResult>();
                try
                {
                    foreach (var (enabled, stored) in new[] { (true, id), (true, "0123456789abcdef"), (false, id) })
                    {
                        prefs.hardwareAuthenticationIsEnabled = enabled;
                        prefs.hardwareInformation = stored;
                        // A new manager is built for each run, so each result reflects only the
                        // preferences set just above.
                        var m = new clsCPlaneManager("hw@vpn.test", "pass1234") { userAgent = "vApp2/test" };
                        m.startCPlane("localhost", vng.Port);
                        results.Add(m.result);
                    }
                }
                finally
                {
                    // The preferences object is a shared singleton, so auth is switched off and
                    // the ID cleared for the tests that follow.
                    prefs.hardwareAuthenticationIsEnabled = false;
                    prefs.hardwareInformation = "";
                }
                Assert.Equal(new[] { EnumCPlaneManagerResult.Success, EnumCPlaneManagerResult.UserAuthFailure, EnumCPlaneManagerResult.UserAuthFailure }, results.ToArray());
            }
        }

        [Fact]
        public void HardwareInformationWindowShowsTheIdOrTheErrorCode()
        {
            string oldUuid = Environment.GetEnvironmentVariable("VAPP2_BIOS_UUID");
            string oldSerial = Environment.GetEnvironmentVariable("VAPP2_DISK_SERIAL");
            // Computed before the loop, because Read restores the variables, and the loop then
            // sets them itself for the window to read.
            string id = Read(Uuid, Serial).ComputeHash();
            var shown = new System.Collections.Generic.List<string>();
            var messages = new System.Collections.Generic.List<string>();
            try
            {
                // First case: good hardware shows its ID with Save enabled. Second case:
                // Guid.Empty and no serial leave the box empty, Save disabled, and one message
                // ending in code 18.
                foreach (var (uuid, serial) in new[] { (Uuid, Serial), (Guid.Empty.ToString(), (string)null) })
                {
                    Environment.SetEnvironmentVariable("VAPP2_BIOS_UUID", uuid);
                    Environment.SetEnvironmentVariable("VAPP2_DISK_SERIAL", serial);
                    // The second argument receives each modal form; it records the message text
                    // and closes the form so the window code can carry on.
                    Ui.Run(() =>
                    {
                        using (var window = frmVappHardwareInformationWindow.getHardInfo)
                        {
                            window.Show();
                            shown.Add(Ui.Get<System.Windows.Forms.TextBox>(window, "txtId").Text + " " + Ui.Get<System.Windows.Forms.Button>(window, "btnSave").Enabled);
                            window.Close();
                        }
                    }, f => { messages.Add(Ui.Message(f)); f.Close(); });
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("VAPP2_BIOS_UUID", oldUuid);
                Environment.SetEnvironmentVariable("VAPP2_DISK_SERIAL", oldSerial);
            }
            Assert.Equal(new[] { id + " True", " False" }, shown);
            Assert.Equal(new[] { Properties.Resources.Msg_FailedCouldNotGetHardwareIdentifier + " (18)" }, messages);
        }
    }
}
