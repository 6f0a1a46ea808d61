/*
 * Provides three kinds of helper: one runs a console command and captures its output and exit
 * code, one writes a DWORD under the 64-bit HKLM view, and one works with the IPv4 routing table
 * through iphlpapi P/Invoke. GetNicInfo finds an adapter by name and resolves its gateway, which
 * AddRoute uses as the next hop of a new route. GetRouteTable sizes a native buffer, has
 * ReadIPForwardTable copy the rows out, then builds Ip4RouteEntry objects.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Windows.Forms;

namespace vApp2
{
    /// <summary>
    /// Carries a command in and its results out: runShellCommand reads command and parameter and
    /// overwrites standardOutput, standardError and exitCode.
    /// </summary>
    public class shellCmdContext
    {
        public string command = "";
        public int exitCode = 0;
        public string parameter = "";
        public string standardError = "";
        public string standardOutput = "";

        public shellCmdContext()
        {
        }

        public shellCmdContext(string command)
        {
            this.command = command;
        }

        public shellCmdContext(string command, string parameter)
        {
            this.command = command;
            this.parameter = parameter;
        }
    }

    internal class clsInstaller
    {
        /// <summary>
        /// Blocks until the child exits: stdout is read to its end first, then stderr, and ExitCode
        /// is read only after WaitForExit, since it is available only then.
        /// </summary>
        public static void runShellCommand(shellCmdContext ctx)
        {
            ProcessStartInfo i;
            if (ctx.parameter != "")
            {
                i = new ProcessStartInfo(ctx.command, ctx.parameter);
            }
            else
            {
                i = new ProcessStartInfo(ctx.command);
            }
            i.CreateNoWindow = true;
            // Redirecting stdout and stderr requires UseShellExecute to be false, so the child is
            // started directly, not through the shell.
            i.UseShellExecute = false;
            i.RedirectStandardOutput = true;
            i.RedirectStandardError = true;
            i.Verb = "RunAs";

            var proc = System.Diagnostics.Process.Start(i);

            ctx.standardOutput = proc.StandardOutput.ReadToEnd();
            ctx.standardError = proc.StandardError.ReadToEnd();
            proc.WaitForExit();
            ctx.exitCode = proc.ExitCode;

            proc.Close();
        }
    }

    internal class clsVappRegistry
    {

        //レジストリを開く
        static Microsoft.Win32.RegistryKey OpenRegistry(string RegPath, bool writable = false)
        {
            // The 64-bit view of HKLM is requested explicitly, so a 32-bit build of the process
            // reaches the same key as a 64-bit one.
            Microsoft.Win32.RegistryKey regkey =
                Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                    Microsoft.Win32.RegistryView.Registry64);
            // OpenSubKey returns null for a missing path; the subkey is a separate handle, so
            // closing the base key leaves it open for the caller to close.
            Microsoft.Win32.RegistryKey registry = regkey.OpenSubKey(RegPath, writable);
            regkey.Close();
            return registry;
        }

        /// <summary>
        /// An int is stored by SetValue as REG_DWORD; a missing key leaves key null, so SetValue
        /// throws, which vApp2Service.SetRegistry turns into false.
        /// </summary>
        public static void SetAssumeUDPEncapsulationContextOnSendRule(int value)
        {
            var key = OpenRegistry(@"SYSTEM\CurrentControlSet\Services\PolicyAgent", true);
            key.SetValue("AssumeUDPEncapsulationContextOnSendRule", value);
            key.Close();
        }
    }

    /// <summary>
    /// Filled by GetNicInfo; InterfaceId is the IPv4 interface index that route rows carry in
    /// dwForwardIfIndex, and Gateway is AddRoute's next hop.
    /// </summary>
    public class clsVappNetworkAdaptor
    {
        public string Name;
        public string Description;
        public string MACAddress;
        public int InterfaceId;
        public System.Net.IPAddress IpAddress;
        public System.Net.IPAddress SubnetMask;
        public System.Net.IPAddress Gateway;
    }

    public class Ip4RouteEntry
    {
        /// <summary>
        /// 宛先IPアドレス
        /// </summary>
        public System.Net.IPAddress DestinationIP;
        /// <summary>
        /// サブネットマスク
        /// </summary>
        public System.Net.IPAddress SubnetMask;
        /// <summary>
        /// ゲートウェイアドレス
        /// </summary>
        public System.Net.IPAddress GatewayIP;
        /// <summary>
        /// インターフェースのインデックス
        /// </summary>
        public int InterfaceId;
        /// <summary>
        /// 経路制御プロトコルから通知されたルーティング経路
        /// </summary>
        public int ForwardType;
        /// <summary>
        /// 経路を知ったプロトコル
        /// </summary>
        public int ForwardProtocol;
        /// <summary>
        /// ホストがこのルートを起動してからの現在までの時間（秒単位）
        /// </summary>
        public int ForwardAge;
        /// <summary>
        /// 経路の距離
        /// </summary>
        public int Metric;
    }

    internal class clsVappRoute
    {
        /// <summary>
        /// Field order and sequential layout must match the native route row, since it is
        /// marshalled to and from unmanaged memory; fourteen uints give 56 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [ComVisibleAttribute(false)]
        public struct MIB_IPFORWARDROW
        {
            internal uint dwForwardDest;
            internal uint dwForwardMask;
            internal uint dwForwardPolicy;
            internal uint dwForwardNextHop;
            internal uint dwForwardIfIndex;
            internal uint dwForwardType;
            internal uint dwForwardProto;
            internal uint dwForwardAge;
            internal uint dwForwardNextHopAS;
            internal uint dwForwardMetric1;
            internal uint dwForwardMetric2;
            internal uint dwForwardMetric3;
            internal uint dwForwardMetric4;
            internal uint dwForwardMetric5;
        };

        /// <summary>
        /// ルーティングプロトコルを表す列挙型
        /// </summary>
        public enum MIB_IPFORWARD_PROTO : uint
        {
            MIB_IPPROTO_OTHER = 1,
            MIB_IPPROTO_LOCAL = 2,
            MIB_IPPROTO_NETMGMT = 3,
            MIB_IPPROTO_ICMP = 4,
            MIB_IPPROTO_EGP = 5,
            MIB_IPPROTO_GGP = 6,
            MIB_IPPROTO_HELLO = 7,
            MIB_IPPROTO_RIP = 8,
            MIB_IPPROTO_IS_IS = 9,
            MIB_IPPROTO_ES_IS = 10,
            MIB_IPPROTO_CISCO = 11,
            MIB_IPPROTO_BBN = 12,
            MIB_IPPROTO_OSPF = 13,
            MIB_IPPROTO_BGP = 14,
            MIB_IPPROTO_NT_AUTOSTATIC = 10002,
            MIB_IPPROTO_NT_STATIC = 10006,
            MIB_IPPROTO_NT_STATIC_NON_DOD = 10007
        };

        /// <summary>
        /// IPルートの転送方法を表す列挙型
        /// </summary>
        public enum MIB_IPFORWARD_TYPE : uint
        {
            MIB_IPROUTE_TYPE_OTHER = 1, //その他
            MIB_IPROUTE_TYPE_INVALID = 2, //無効なルート
            MIB_IPROUTE_TYPE_DIRECT = 3, //直接接続している宛先
            MIB_IPROUTE_TYPE_INDIRECT = 4 //ゲートウェイ経由で接続する宛先
        };


        /// <summary>
        /// Size is the row count; Table is declared with one element only so PtrToStructure can
        /// read the header, and ReadIPForwardTable replaces it with all rows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        [ComVisibleAttribute(false)]
        public struct IPForwardTable
        {
            public uint Size;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public MIB_IPFORWARDROW[] Table;
        };

        /// <summary>
        /// Returns 0 on success; with a too-small buffer it writes the needed byte count to
        /// pdwSize, and bOrder true asks for sorted rows.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("iphlpapi", CharSet = CharSet.Auto)]
        public static extern int GetIpForwardTable(IntPtr pIpForwardTable, ref int pdwSize, bool bOrder);

        /// <summary>
        /// Takes a pointer to one marshalled MIB_IPFORWARDROW; returns 0 on success or a Win32
        /// error code.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("iphlpapi", CharSet = CharSet.Auto)]
        public static extern int CreateIpForwardEntry(IntPtr pRoute);

        [System.Runtime.InteropServices.DllImport("iphlpapi", CharSet = CharSet.Auto)]
        public static extern int DeleteIpForwardEntry(IntPtr pRoute);

        [System.Runtime.InteropServices.DllImport("iphlpapi", CharSet = CharSet.Auto)]
        public static extern int SetIpForwardEntry(IntPtr pRoute);


        /// <summary>
        /// Returns null when no adapter has this exact name or its IPv4 properties cannot be read.
        /// The gateway is chosen in order: the first IPv4 entry of GatewayAddresses; if that list
        /// is empty, the first route row on the adapter's interface index; finally, the first DHCP
        /// server address.
        /// </summary>
        public static clsVappNetworkAdaptor GetNicInfo(string name)
        {
            var nifs = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (var nif in nifs)
            {
                if (nif.Name == name)
                {
                    var prop = nif.GetIPProperties();
                    var propEx = GetIp4Properties(nif);
                    if (propEx == null) break;  // ユニキャストアドレスが存在しない場合、nullとなる

                    var nd = new clsVappNetworkAdaptor()
                    {
                        Name = nif.Name,
                        Description = nif.Description,
                        MACAddress = nif.GetPhysicalAddress().ToString(),
                        InterfaceId = propEx != null ? propEx.Index : 0
                    };
                    nd.IpAddress = prop.UnicastAddresses.Where(i => i.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.FirstOrDefault()?.Address;
                    nd.SubnetMask = prop.UnicastAddresses.Where(i => i.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.FirstOrDefault()?.IPv4Mask;
                    // GatewayAddressesは0.0.0.0を返す場合がある
                    if (prop.GatewayAddresses.Count > 0)
                    {
                        nd.Gateway = null;
                        // If the list holds only non-IPv4 entries, Gateway stays null here and the
                        // route table branch is not tried.
                        foreach (var address in prop.GatewayAddresses)
                        {
                            if (address.Address != null && address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                nd.Gateway = address.Address;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Rows come back sorted, so the row taken is the first one in that order
                        // for this interface index.
                        var nochForwards = GetRouteTable();
                        if (nochForwards.Where(i => i.InterfaceId == nd.InterfaceId).Count() > 0)
                        {
                            nd.Gateway = nochForwards.Where(i => i.InterfaceId == nd.InterfaceId)?.First()?.GatewayIP;
                        }
                    }
                    if (nd.Gateway == null && prop.DhcpServerAddresses.Count > 0)
                    {
                        nd.Gateway = prop.DhcpServerAddresses.First();
                    }
                    return nd;
                }
            }
            return null;
        }

        /// <summary>
        /// Any exception, such as one for an interface without IPv4, becomes null, which GetNicInfo
        /// treats as no usable adapter.
        /// </summary>
        private static System.Net.NetworkInformation.IPv4InterfaceProperties GetIp4Properties(System.Net.NetworkInformation.NetworkInterface nic)
        {
            try
            {
                return nic.GetIPProperties().GetIPv4Properties();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// ルート情報テーブルを取得する
        /// </summary>
        /// <returns></returns>
        public static List<Ip4RouteEntry> GetRouteTable()
        {
            // This first call passes no buffer and size 0 only to learn the required size in
            // bufferSize.
            IntPtr tablePtr = IntPtr.Zero;
            int bufferSize = 0;
            var ret = GetIpForwardTable(tablePtr, ref bufferSize, true);
            // The buffer has exactly the reported size; if the second call still fails, it is
            // freed and an empty list is returned.
            tablePtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(bufferSize);
            ret = GetIpForwardTable(tablePtr, ref bufferSize, true);
            if (ret != 0)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(tablePtr);
                return new List<Ip4RouteEntry>();
            }
            // ReadIPForwardTable copies every row into managed structs, so the native buffer is no
            // longer needed after this line.
            var forwardTable = ReadIPForwardTable(tablePtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(tablePtr);
            var route4Entries = new List<Ip4RouteEntry>();
            for (int i = 0; i < forwardTable.Table.Length; i++)
            {
                var entry = new Ip4RouteEntry();
                entry.DestinationIP = new System.Net.IPAddress(forwardTable.Table[i].dwForwardDest);
                entry.SubnetMask = new System.Net.IPAddress(forwardTable.Table[i].dwForwardMask);
                entry.GatewayIP = new System.Net.IPAddress(forwardTable.Table[i].dwForwardNextHop);
                entry.InterfaceId = Convert.ToInt32(forwardTable.Table[i].dwForwardIfIndex);
                entry.ForwardType = Convert.ToInt32(forwardTable.Table[i].dwForwardType);
                entry.ForwardProtocol = Convert.ToInt32(forwardTable.Table[i].dwForwardProto);
                entry.ForwardAge = Convert.ToInt32(forwardTable.Table[i].dwForwardAge);
                entry.Metric = Convert.ToInt32(forwardTable.Table[i].dwForwardMetric1);
                route4Entries.Add(entry);
            }
            return route4Entries;
        }

        /// <summary>
        /// Returns -1 when the adapter or its gateway is missing or marshalling throws, else
        /// CreateIpForwardEntry's code, 0 on success. Parse and ToUInt32 errors arise before the
        /// try and reach the caller.
        /// </summary>
        public static int AddRoute(string name, string ipadr, string mask, string metric)
        {
            var info = GetNicInfo(name);
            if (info == null || info.Gateway == null) return -1;

            var forward = new MIB_IPFORWARDROW();
            forward.dwForwardDest = BitConverter.ToUInt32(System.Net.IPAddress.Parse(ipadr).GetAddressBytes(), 0);
            forward.dwForwardMask = BitConverter.ToUInt32(System.Net.IPAddress.Parse(mask).GetAddressBytes(), 0);
            forward.dwForwardNextHop = BitConverter.ToUInt32(System.Net.IPAddress.Parse(info.Gateway.ToString()).GetAddressBytes(), 0);
            forward.dwForwardMetric1 = Convert.ToUInt32(metric);
            // The route is recorded as directly connected and set by network management, with age
            // 0.
            forward.dwForwardType = Convert.ToUInt32(MIB_IPFORWARD_TYPE.MIB_IPROUTE_TYPE_DIRECT);
            forward.dwForwardProto = Convert.ToUInt32(MIB_IPFORWARD_PROTO.MIB_IPPROTO_NETMGMT);
            forward.dwForwardAge = 0;
            forward.dwForwardIfIndex = Convert.ToUInt32(info.InterfaceId);
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(
                System.Runtime.InteropServices.Marshal.SizeOf(typeof(MIB_IPFORWARDROW)));
            try
            {
                System.Runtime.InteropServices.Marshal.StructureToPtr(forward, ptr, false);
                return CreateIpForwardEntry(ptr);
            }
            catch
            {
                return -1;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Rows follow the uint count, so they start 4 bytes after tablePtr (Marshal.SizeOf of the
        /// boxed Size) and lie 56 bytes apart: with Size 3 they sit at offsets 4, 60 and 116.
        /// </summary>
        public static IPForwardTable ReadIPForwardTable(IntPtr tablePtr)
        {
            IPForwardTable table =
                (IPForwardTable)System.Runtime.InteropServices.Marshal.PtrToStructure(tablePtr, typeof(IPForwardTable));
            MIB_IPFORWARDROW[] rows = new MIB_IPFORWARDROW[table.Size];
            IntPtr p = new IntPtr(tablePtr.ToInt64() + System.Runtime.InteropServices.Marshal.SizeOf(table.Size));
            for (int n = 0; n < table.Size; n++)
            {
                rows[n] = (MIB_IPFORWARDROW)System.Runtime.InteropServices.Marshal.PtrToStructure(p, typeof(MIB_IPFORWARDROW));
                p = new IntPtr(p.ToInt64() + System.Runtime.InteropServices.Marshal.SizeOf(typeof(MIB_IPFORWARDROW)));
            }
            table.Table = rows;
            return table;
        }
    }
}
