/*
 * Reads one DWORD from the 64-bit view of HKLM, falling back to 0 whenever the key is missing or
 * the read fails.
 */
using Microsoft.Win32;

namespace vApp2
{
    class clsVappRegistry
    {
        static RegistryKey OpenRegistry(string RegPath, bool writable = false)
        {
            RegistryKey bkey;
            RegistryKey key;
            // Registry64 selects the 64-bit view even from a 32-bit process.
            bkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            key = bkey.OpenSubKey(RegPath, writable);
            return key;
        }

        static int GetRegistryDwordValue(RegistryKey key, string name, int defaultValue)
        {
            // The cast throws if the value exists but is not a DWORD, and the getter's empty catch
            // turns that into the default.
            return (int)key.GetValue(name, defaultValue);
        }

        public static int AssumeUDPEncapsulationContextOnSendRule
        {
            get
            {
                int defaultValue = 0;
                RegistryKey key = null;
                int num = defaultValue;
                try
                {
                    key = OpenRegistry(@"SYSTEM\CurrentControlSet\Services\PolicyAgent");
                    if (key == null)
                    {
                        return defaultValue;
                    }
                    num = GetRegistryDwordValue(key, "AssumeUDPEncapsulationContextOnSendRule", defaultValue);
                }
                catch
                {
                }
                // Closed on every path that opened it, including after a swallowed exception.
                if (key != null)
                {
                    key.Close();
                }
                return num;
            }
        }
    }
}
