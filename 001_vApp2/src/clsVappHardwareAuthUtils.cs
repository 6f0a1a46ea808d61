/*
 * Reads two hardware identifiers through WMI, the system product UUID and the serial number of the
 * disk that holds the system drive, judges whether they are usable, and turns them into a
 * 16-hex-digit MD5-based ID. Get queries both values into a new instance. HasEnoughInformation,
 * GetErrorCode and ShowErrorMessage report on those values, while ComputeHash, GeneratePassword
 * and WriteTo throw InvalidOperationException unless at least one identifier is usable. The disk
 * serial is found by walking WMI association classes from the drive root to its logical disk, then
 * its partition, then its physical drive.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using System;
using System.Linq;
using System.Management;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace vApp2
{
    class clsVappHardwareAuthUtils
    {
        private const int MINIMUM_DISK_SERIAL_NUMBER_LENGTH = 6;

        /// <summary>
        /// The low nibble flags BIOS UUID problems and the high nibble flags disk serial problems;
        /// for example, no UUID (1) plus a 4-character serial (32) gives 33.
        /// </summary>
        [Flags]
        enum Error
        {
            None = 0, // NOTE: zero is not one of the flags.
            NoBiosUuid = 1,
            BiosUuidInBlackList = 2,
            NoDiskSerialNumber = 16,
            DiskSerialNumberTooShort = 32,
            BiosUuidMask = 0x0F,
            DiskSerialNumberMask = 0xF0
        }

        ////////////////////////////////////////////////////////////////////////////////////////////
        // Marks the end of hardware ID information.
        private const char HARDWARE_ID_AUTH_MARKER = '\x000B';

        /// <summary>
        /// A UUID equal to either of these GUIDs is treated as unusable.
        /// </summary>
        private static readonly Guid[] BIOS_GUID_BLACKLIST =
        {
            Guid.Empty,
            new Guid("{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}")
        };

        private clsVappHardwareAuthUtils() { }

        public string BiosUuid { get; private set; }

        public string DiskSerialNumber { get; private set; }

        public static clsVappHardwareAuthUtils Get()
        {
            return new clsVappHardwareAuthUtils
            {
                BiosUuid = GetBiosUuid(),
                DiskSerialNumber = GetDiskSerialNumber()
            };
        }

        /// <summary>
        /// Passes when either identifier is usable: error 33 fails both masks, while error 32 alone
        /// still passes because the BIOS nibble is 0.
        /// </summary>
        public bool HasEnoughInformation()
        {
            Error e = GetError();
            bool hasBiosUuid = (e & Error.BiosUuidMask) == 0; // NOTE: TRUE if BIOS UUID is fine.
            bool hasDiskSerialNumber = (e & Error.DiskSerialNumberMask) == 0;

            // BIOS GUID か DISK SerialNumber のどちらかが取れていればOK とする
            return hasBiosUuid || hasDiskSerialNumber;
        }

        private Error GetError()
        {
            Error error = Error.None;

            // A non-null BiosUuid must parse as a GUID here; a null UUID and a blacklisted UUID
            // set different flags.
            if (BiosUuid == null)
            {
                error |= Error.NoBiosUuid;
            }
            else if (BIOS_GUID_BLACKLIST.Contains(new Guid(BiosUuid)))
            {
                error |= Error.BiosUuidInBlackList;
            }

            // Serials shorter than MINIMUM_DISK_SERIAL_NUMBER_LENGTH (6) are flagged as too short.
            if (DiskSerialNumber == null)
            {
                error |= Error.NoDiskSerialNumber;
            }
            else if (DiskSerialNumber.Length < MINIMUM_DISK_SERIAL_NUMBER_LENGTH)
            {
                error |= Error.DiskSerialNumberTooShort;
            }

            return error;
        }

        public int GetErrorCode()
        {
            return (int)GetError();
        }

        /// <summary>
        /// Each non-null input is written as its 1-based position byte, a 4-byte little-endian
        /// UTF-8 length and then the UTF-8 bytes. Null inputs write nothing but still use up their
        /// position, so (null, "ABC") hashes 02 03 00 00 00 41 42 43, which differs from ("ABC",
        /// null).
        /// </summary>
        private static string Hash(params string[] inputs)
        {
            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
            Encoding saveEncodeType = Encoding.UTF8;

            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            int index = 1;
            foreach (string input in inputs)
            {
                if (input != null)
                {
                    writer.Write((byte)index); // Field index
                    writer.Write(saveEncodeType.GetByteCount(input));
                    writer.Write(saveEncodeType.GetBytes(input));
                }
                ++index;
            }
            writer.Flush();
            stream.Position = 0;

            // The 8 kept bytes become 16 lowercase hex characters.
            byte[] hash = md5Provider.ComputeHash(stream);

            // Return the first 8 bytes of the MD5 hash.
            return string.Join("", hash.Take(8).Select(x => string.Format("{0:x2}", x)).ToArray());
        }

        public string ComputeHash()
        {
            if (!HasEnoughInformation())
            {
                throw new System.InvalidOperationException("Not enough information.");
            }

            return Hash(BiosUuid, DiskSerialNumber);
        }

        public string GeneratePassword(string password)
        {
            // The result is the password, then the 16-character hash, then the marker character.
            return password + ComputeHash() + HARDWARE_ID_AUTH_MARKER;
        }

        public void ShowErrorMessage(IWin32Window window)
        {
            if (!HasEnoughInformation())
            {
                MessageBox.Show(window,
                    Properties.Resources.Msg_FailedCouldNotGetHardwareIdentifier + string.Format(" ({0})", GetErrorCode()),
                    Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void WriteTo(string filename)
        {
            // FileMode.Create creates or truncates the file before ComputeHash runs, so with too
            // little information the call throws and leaves an empty file; otherwise the file
            // holds one line, "ID: " followed by the hash.
            using (FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                StreamWriter writer = new StreamWriter(stream);
                writer.Write("ID: ");
                writer.Write(ComputeHash());
                writer.WriteLine();
                writer.Flush();
            }
        }

        // Windows Management Instrumentation utilities
        private static IEnumerable<ManagementObject> Typed(ManagementObjectCollection moc)
        {
            return moc.Cast<ManagementObject>();
        }

        /// <summary>
        /// Enumerable.Single throws unless the WMI class has exactly one instance.
        /// </summary>
        private static ManagementObject Single(string className)
        {
            using (ManagementClass mc = new ManagementClass(className))
            using (ManagementObjectCollection moc = mc.GetInstances())
            {
                return Typed(moc).Single();
            }
        }

        /// <summary>
        /// Returns the UUID property of the single Win32_ComputerSystemProduct instance, or null
        /// when that property is null.
        /// </summary>
        private static string GetBiosUuid()
        {
            //////////////////////////////////////////////////////
            // NOTE: Win32_BIOS.SerialNumber == Win32_ComputerSystemProduct.UUID
            // Win32_BIOS.SerialNumber はサードパーティベンダーが値を入力しないと使用できないため、
            //////////////////////////////////////////////////////

            // NOTE: Win32_ComputerSystemProduct.UUID == acpidump | sed -n '/DMI_SUBTABLE/,/^[^ ]/p' | tail -n+2 | cut -f 3 -d ' '
            using (ManagementObject mo = Single("Win32_ComputerSystemProduct"))
            {
                return (string)mo["UUID"];
            }
        }
        private static string GetSystemDrive()
        {
            using (ManagementObject mo = Single("Win32_OperatingSystem"))
            {
                return (string)mo["SystemDrive"];
            }
        }

        /// <summary>
        /// Reads condKey from condObject and searches with that value; a null condObject returns
        /// null, which lets a failed step pass through the chain in GetDiskSerialNumber.
        /// </summary>
        private static ManagementObject SearchFor(
            string className, string condPathKey, string condKey, ManagementObject condObject, string resultPathKey, StringComparison comparison = StringComparison.Ordinal)
        {
            if (condObject == null)
            {
                return null;
            }

            return SearchFor(className, condPathKey, condKey, (string)condObject[condKey], resultPathKey, comparison);
        }

        /// <summary>
        /// Scans every instance of the association class, opens the object whose path is in
        /// condPathKey and compares its condKey property with condValue. The first match returns a
        /// new object built from the path in resultPathKey; no match, or a null condValue, returns
        /// null.
        /// </summary>
        private static ManagementObject SearchFor(
            string className, string condPathKey, string condKey, string condValue, string resultPathKey, StringComparison comparison = StringComparison.Ordinal)
        {
            if (condValue == null)
            {
                return null;
            }

            using (ManagementClass mc = new ManagementClass(className))
            using (ManagementObjectCollection moc = mc.GetInstances())
            {
                foreach (var mo in Typed(moc))
                {
                    using (mo)
                    using (var cond = new ManagementObject((string)mo[condPathKey]))
                    {
                        if (string.Equals(condValue, (string)cond[condKey], comparison))
                        {
                            return new ManagementObject((string)mo[resultPathKey]);
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// For C: the root directory "C:\" leads to its logical disk, the logical disk's DeviceID
        /// leads to its partition, and the partition's DeviceID leads to its physical drive; a null
        /// at any step makes the result null through ddtdp?.
        /// </summary>
        private static string GetDiskSerialNumber()
        {
            //////////////////////////////////////////////////////
            // NOTE: Win32_DiskDrive has no property that suits our purpose...
            //////////////////////////////////////////////////////

            // System drive name (NOTE: returns "X:" without a trailing backslash)
            var systemDrive = GetSystemDrive() + "\\";  // ==> C:\

            // Find Win32_LogicalDisk object for the system drive.
            using (var ldrd = SearchFor("Win32_LogicalDiskRootDirectory", "PartComponent", "Name", systemDrive, "GroupComponent", StringComparison.OrdinalIgnoreCase))
            // Find Win32_DiskPartition object for the Win32_LogicalDisk object.
            using (var ltop = SearchFor("Win32_LogicalDiskToPartition", "Dependent", "DeviceID", ldrd, "Antecedent", StringComparison.OrdinalIgnoreCase))
            // Find Win32_DiskDrive object for the Win32_DiskPartition object.
            using (var ddtdp = SearchFor("Win32_DiskDriveToDiskPartition", "Dependent", "DeviceID", ltop, "Antecedent", StringComparison.OrdinalIgnoreCase))
            {
                return (string)ddtdp?["SerialNumber"];
            }
        }
    }
}
