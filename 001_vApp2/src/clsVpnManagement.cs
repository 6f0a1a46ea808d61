/*
 * Manages per-user L2TP VPN profiles on Windows. PowerShell's Get-VpnConnection and
 * Add-VpnConnection check for and create a profile, and the user's rasphone.pbk phonebook is then
 * edited. rasdial.exe connects and disconnects by profile name, and the network interface list
 * shows whether the link is up. The profile name and server address together identify a profile,
 * and isVpnConnect uses the same account name as the interface name.
 */
using System;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Management.Automation;
using System.Text;
using System.Text.RegularExpressions;

namespace vApp2
{
    public static class clsVpnManagement
    {
        /// <summary>
        /// A profile matches only when both the name and the server address are equal, compared
        /// case-sensitively; each non-matching profile is logged.
        /// </summary>
        public static bool IsVpnConnection(string accountName, string ServerAddress)
        {
            bool isExist = false;
            clsAppLog.GetInstance.saveComLog("check VPN Connetion", "");
            using (PowerShell powerShell = PowerShell.Create())
            {
                powerShell.AddCommand("Get-VpnConnection"); // powershell command
                foreach (PSObject obj in powerShell.Invoke())
                {
                    string name = obj.Properties["Name"].Value.ToString();
                    string ip = obj.Properties["ServerAddress"].Value.ToString();
                    if ((accountName == name) && (ServerAddress == ip))
                    {
                        clsAppLog.GetInstance.saveComLog(String.Format("match : {0}/{1}", accountName, ServerAddress),"");
                        isExist = true;
                        break;
                    }
                    else
                    {
                        clsVappLog.VappLog(String.Format("VPN Info : {0} {1}", name, ip));
                    }
                }
                if (!isExist)
                {
                    clsAppLog.GetInstance.saveComLog(String.Format("unmatch : {0}/{1}", accountName, ServerAddress), "");
                }
                return isExist;
            }
        }

        public static void createVpnConnection(string accountName, string ServerAddress, string sharedKey)
        {
            using (PowerShell powerShell = PowerShell.Create())
            {
                PSCommand command = new PSCommand();
                command.AddCommand("Add-VpnConnection");
                command.AddParameter("Name", accountName);
                command.AddParameter("ServerAddress", ServerAddress);
                command.AddParameter("TunnelType", "L2tp");
                command.AddParameter("EncryptionLevel", "Required");
                command.AddParameter("AuthenticationMethod",new string[]{"Chap","MsChapv2"});
                command.AddParameter("SplitTunneling", Properties.Settings.Default.VpnSplitTunneling);
                command.AddParameter("L2tpPsk", sharedKey);
                // Creates a per-user profile, which matches the per-user phonebook under roaming
                // AppData that is edited below.
                command.AddParameter("AllUserConnection", false);
                command.AddParameter("RememberCredential", true);
                command.AddParameter("PassThru", true);
                // Force suppresses confirmation prompts; PassThru makes the cmdlet return the
                // created profile, which is discarded here.
                command.AddParameter("Force", true);
                powerShell.Commands = command;
                powerShell.Invoke();
                // A rejected profile is reported as an error record, not as an exception.
                if (powerShell.HadErrors) throw new RuntimeException("Add-VpnConnection failed: " + accountName);

            }

            // The profile already exists at this point, so a failed phonebook edit is only logged;
            // it neither undoes the profile nor throws.
            try
            {
                string RoamingAppData = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // Sets DisableClassBasedDefaultRoute=1 and UseRasCredentials=0 in the profile's
                // section of the per-user phonebook; both writes always run, and a false result
                // from either one logs the failure line.
                bool ret1 = PbkControl.WritePrivateProfileString(accountName, "DisableClassBasedDefaultRoute", "1", RoamingAppData + "\\Microsoft\\Network\\Connections\\Pbk\\rasphone.pbk");
                bool ret2 = PbkControl.WritePrivateProfileString(accountName, "UseRasCredentials", "0", RoamingAppData + "\\Microsoft\\Network\\Connections\\Pbk\\rasphone.pbk");
                if (ret1 && ret2)
                {
                    clsAppLog.GetInstance.saveComLog("create VPN Connetion", String.Format("Success : {0}/{1}", accountName, ServerAddress));
                }
                else
                {
                    clsAppLog.GetInstance.saveComLog("set DisableClassBasedDefaultRoute", String.Format("Failed : {0}/{1}", accountName, ServerAddress));
                }
            }
            catch
            {
                clsAppLog.GetInstance.saveComLog("set DisableClassBasedDefaultRoute error (permission)", String.Format("Failed : {0}/{1}", accountName, ServerAddress));
            }
        }

        public static int connectVpn(string accountName, string authID, string authKey)
        {
            clsAppLog.GetInstance.saveComLog("Vpn Connect", String.Format("account : {0}", accountName));
            // Passes the profile name, user and key, each quoted, while only the account is
            // logged; the exit code is read back from the context that runShellCommand filled.
            var cmdCtx = new shellCmdContext("rasdial.exe", String.Format("{0} {1} {2}", QuoteArgument(accountName), QuoteArgument(authID), QuoteArgument(authKey)));
            clsVappUtils.runShellCommand(cmdCtx);
            return cmdCtx.exitCode;
        }

        public static int disconnectVpn(string accountName)
        {
            clsAppLog.GetInstance.saveComLog("Vpn Disonnect", String.Format("account : {0}", accountName));
            clsAppLog.GetInstance.FlushAppLog();

            var cmdCtx = new shellCmdContext("rasdial.exe", String.Format("{0} /DISCONNECT", QuoteArgument(accountName)));
            clsVappUtils.runShellCommand(cmdCtx);
            return cmdCtx.exitCode;
        }

        /// <summary>
        /// Quotes one argument for the Windows command line. Backslashes before a quote are doubled
        /// and the quote is escaped, and trailing backslashes are doubled so they cannot escape the
        /// closing quote. For example, a"b becomes "a\"b" and dir\ becomes "dir\\"; null or empty
        /// is returned as is, so an empty value drops out of the command line.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            string escaped = Regex.Replace(value, @"(\\*)""", "$1$1\\\"");
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        public static StringBuilder VpnLog = new StringBuilder();

        public static void showSystemNetworkConfiguration()
        {
            try
            {
                // Opens the VPN page of the Windows Settings app through its URI; if that fails,
                // an error dialog is shown instead.
                Process.Start("ms-settings:network-vpn");
            }
            catch
            {
                frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedNetworkConfiguration);
            }
        }
        
        /// <summary>
        /// True only for an Up, non-loopback, non-tunnel interface whose name equals the account
        /// name exactly; any exception while listing interfaces yields false.
        /// </summary>
        public static bool isVpnConnect(string accountName)
        {
            // check L2tp Connection
            bool isUp = false;
            try
            {
                foreach (NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if ((network.Name == accountName) && (network.OperationalStatus == OperationalStatus.Up) && 
                        (network.NetworkInterfaceType != NetworkInterfaceType.Loopback) &&
                        (network.NetworkInterfaceType != NetworkInterfaceType.Tunnel))
                    {
                        isUp = true;
                        break;
                    }
                }
            }
            catch { }
            return isUp;
        }

        public static bool IsNetowrkAvailable()
        {
            if(NetworkInterface.GetIsNetworkAvailable())
            {
                //ネットワーク接続で利用可能なインターフェイスが存在する
                return true;
            }
            return false;
        }
    }
}
