using System;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows.Forms;

namespace vApp2
{
    /// <summary>
    /// Saves the state and counters of every network interface, and the IPv4, TCP and UDP totals,
    /// to the network log folder.
    /// </summary>
    public class clsVappNetworkStatusLogController
    {
        public string filePath;

        public void execute()
        {
            clsVappLogStore store = new clsVappLogStore();
            store.filePath = clsVappUtils.pathNetworkLog + clsVappUtils.networkLogFileNameWithDate(DateTime.Now);
            store.content = makeContent();
            store.execute();
            filePath = store.filePath;

            if (store.result == EnumVappLogStoreResult.Success)
            {
                MessageBox.Show(string.Format(Properties.Resources.Msg_SavedNetworkLog, store.filePath), Application.ProductName);
            }
            else
            {
                frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedSaveLog);
            }
        }

        private static string makeContent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Date: " + clsVappLog.getNowDate());
            sb.AppendLine("OS: " + clsVappUtils.systemVersionString);
            sb.AppendLine();

            foreach (NetworkInterface nif in NetworkInterface.GetAllNetworkInterfaces())
            {
                sb.AppendLine("Name: " + nif.Name);
                sb.AppendLine("  Description: " + nif.Description);
                sb.AppendLine("  Type: " + nif.NetworkInterfaceType);
                sb.AppendLine("  Status: " + nif.OperationalStatus);
                foreach (UnicastIPAddressInformation address in nif.GetIPProperties().UnicastAddresses)
                {
                    sb.AppendLine("  Address: " + address.Address);
                }
                IPv4InterfaceStatistics stat = nif.GetIPv4Statistics();
                sb.AppendLine(string.Format("  Bytes: received {0}, sent {1}", stat.BytesReceived, stat.BytesSent));
                sb.AppendLine(string.Format("  Unicast packets: received {0}, sent {1}", stat.UnicastPacketsReceived, stat.UnicastPacketsSent));
                sb.AppendLine(string.Format("  Errors: received {0}, sent {1}", stat.IncomingPacketsWithErrors, stat.OutgoingPacketsWithErrors));
                sb.AppendLine(string.Format("  Discarded: received {0}, sent {1}", stat.IncomingPacketsDiscarded, stat.OutgoingPacketsDiscarded));
                sb.AppendLine();
            }

            IPGlobalProperties global = IPGlobalProperties.GetIPGlobalProperties();
            IPGlobalStatistics ip = global.GetIPv4GlobalStatistics();
            sb.AppendLine(string.Format("IPv4: received {0}, delivered {1}, sent {2}, discarded {3}",
                ip.ReceivedPackets, ip.ReceivedPacketsDelivered, ip.OutputPacketRequests, ip.ReceivedPacketsDiscarded));
            TcpStatistics tcp = global.GetTcpIPv4Statistics();
            sb.AppendLine(string.Format("TCP: received {0}, sent {1}, resent {2}, current connections {3}",
                tcp.SegmentsReceived, tcp.SegmentsSent, tcp.SegmentsResent, tcp.CurrentConnections));
            UdpStatistics udp = global.GetUdpIPv4Statistics();
            sb.AppendLine(string.Format("UDP: received {0}, sent {1}, errors {2}",
                udp.DatagramsReceived, udp.DatagramsSent, udp.IncomingDatagramsWithErrors));
            return sb.ToString();
        }
    }
}
