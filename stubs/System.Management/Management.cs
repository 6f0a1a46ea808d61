// Stand-in for WMI's System.Management, used off Windows (the client references it instead of the framework's).
// A device stand-in: it describes this machine as WMI's root\cimv2 would, with only the classes the client queries:
// Win32_ComputerSystemProduct (UUID), Win32_OperatingSystem (SystemDrive), Win32_LogicalDisk, Win32_Directory,
// Win32_DiskPartition and Win32_DiskDrive (SerialNumber), and the associations between them
// (Win32_LogicalDiskRootDirectory, Win32_LogicalDiskToPartition, Win32_DiskDriveToDiskPartition), whose references are
// object paths like \\HOST\root\cimv2:Win32_LogicalDisk.DeviceID="C:".
// The hardware is read from the environment at each query: VAPP2_BIOS_UUID is the BIOS UUID, VAPP2_DISK_SERIAL the
// system disk's serial number; an unset one makes that property null, as on a machine that lacks it. The system drive
// is %SystemDrive% (C: when unset), on disk 0, partition 0.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    // The instances of root\cimv2 on this machine.
    static class Cimv2
    {
        class Instance : Dictionary<string, object>
        {
            public Instance() : base(StringComparer.OrdinalIgnoreCase) { }
        }

        static readonly Regex ObjectPath = new Regex(
            @"^(?:\\\\[^\\]+\\root\\cimv2:)?(?<class>\w+)\.(?<key>\w+)=""(?<value>(?:[^""\\]|\\.)*)""$",
            RegexOptions.IgnoreCase);

        static string PathOf(string className, string key, string value)
        {
            return string.Format(@"\\{0}\root\cimv2:{1}.{2}=""{3}""", Environment.MachineName, className, key,
                value.Replace(@"\", @"\\").Replace(@"""", @"\"""));
        }

        static Dictionary<string, List<Instance>> Classes()
        {
            string drive = Environment.GetEnvironmentVariable("SystemDrive") ?? "C:";
            string directory = drive + @"\";
            string partition = "Disk #0, Partition #0";
            string disk = @"\\.\PHYSICALDRIVE0";
            string logicalDiskPath = PathOf("Win32_LogicalDisk", "DeviceID", drive);
            string partitionPath = PathOf("Win32_DiskPartition", "DeviceID", partition);
            string diskPath = PathOf("Win32_DiskDrive", "DeviceID", disk);

            return new Dictionary<string, List<Instance>>(StringComparer.OrdinalIgnoreCase)
            {
                ["Win32_ComputerSystemProduct"] = new List<Instance> {
                    new Instance { ["UUID"] = Environment.GetEnvironmentVariable("VAPP2_BIOS_UUID") } },
                ["Win32_OperatingSystem"] = new List<Instance> { new Instance { ["SystemDrive"] = drive } },
                ["Win32_LogicalDisk"] = new List<Instance> { new Instance { ["DeviceID"] = drive } },
                ["Win32_Directory"] = new List<Instance> { new Instance { ["Name"] = directory } },
                ["Win32_DiskPartition"] = new List<Instance> { new Instance { ["DeviceID"] = partition } },
                ["Win32_DiskDrive"] = new List<Instance> { new Instance {
                    ["DeviceID"] = disk, ["SerialNumber"] = Environment.GetEnvironmentVariable("VAPP2_DISK_SERIAL") } },
                ["Win32_LogicalDiskRootDirectory"] = new List<Instance> { new Instance {
                    ["GroupComponent"] = logicalDiskPath, ["PartComponent"] = PathOf("Win32_Directory", "Name", directory) } },
                ["Win32_LogicalDiskToPartition"] = new List<Instance> { new Instance {
                    ["Antecedent"] = partitionPath, ["Dependent"] = logicalDiskPath } },
                ["Win32_DiskDriveToDiskPartition"] = new List<Instance> { new Instance {
                    ["Antecedent"] = diskPath, ["Dependent"] = partitionPath } },
            };
        }

        internal static IEnumerable<Dictionary<string, object>> InstancesOf(string classPath)
        {
            List<Instance> instances;
            if (!Classes().TryGetValue(classPath.Substring(classPath.LastIndexOf(':') + 1), out instances))
            {
                throw new InvalidOperationException("Invalid class");
            }
            return instances;
        }

        // The instance an object path names, found by its key as WMI binds a path.
        internal static Dictionary<string, object> Resolve(string path)
        {
            Match m = path == null ? Match.Empty : ObjectPath.Match(path);
            if (!m.Success)
            {
                throw new ArgumentException("Invalid object path", "path");
            }
            string value = Regex.Replace(m.Groups["value"].Value, @"\\(.)", "$1");
            List<Instance> instances;
            Classes().TryGetValue(m.Groups["class"].Value, out instances);
            Instance found = instances?.FirstOrDefault(i =>
                i.ContainsKey(m.Groups["key"].Value) &&
                string.Equals((string)i[m.Groups["key"].Value], value, StringComparison.OrdinalIgnoreCase));
            if (found == null)
            {
                throw new InvalidOperationException("Not found");
            }
            return found;
        }
    }

    public class ManagementObject : IDisposable
    {
        private readonly string path;
        private Dictionary<string, object> properties;

        public ManagementObject(string path) { this.path = path; }

        internal ManagementObject(Dictionary<string, object> properties) { this.properties = properties; }

        // Binds to the instance on first use, as WMI does.
        public object this[string propertyName]
        {
            get
            {
                if (properties == null)
                {
                    properties = Cimv2.Resolve(path);
                }
                object value;
                if (!properties.TryGetValue(propertyName, out value))
                {
                    throw new InvalidOperationException("Not found");
                }
                return value;
            }
        }

        public void Dispose() { }
    }

    public class ManagementClass : IDisposable
    {
        private readonly string path;

        public ManagementClass(string path) { this.path = path; }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(Cimv2.InstancesOf(path).Select(p => new ManagementObject(p)).ToList());
        }

        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects) { this.objects = objects; }

        public IEnumerator GetEnumerator() { return objects.GetEnumerator(); }

        public void Dispose() { }
    }
}
