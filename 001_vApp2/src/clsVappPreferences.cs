/*
 * Exposes read-only application settings as static properties: the support site address, password
 * length limits, the CPlane user agent, log folder relative paths and the hardware-information
 * output file name. Each getter reads the current setting on every call, with nothing cached.
 */
using System;

namespace vApp2
{
    internal static class clsVappPreferences
    {
        public static Uri supportSiteURL
        {
            get
            {
                // A new Uri is built on every call; a value that is not an absolute URI makes the
                // constructor throw UriFormatException.
                return new Uri(global::vApp2.Properties.Settings.Default.URL_FAQ);

            }
        }
        public static int passwordMinimumLength
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.PasswordMinimumLength;
            }
        }
        public static int passwordMaximumLength
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.PasswordMaximumLength;
            }
        }
        public static string cplaneUserAgent
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.CPlaneUserAgent;
            }
        }
        /// <summary>
        /// These paths are relative; the folder they are joined to is chosen by the caller.
        /// </summary>
        public static string logRootDirectoryRelativePath
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.LogRootDirectoryRelativePath;
            }
        }

        public static string networkLogDirectoryRelativePath
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.NetworkLogDirectoryRelativePath;
            }
        }
        public static string communicationLogDirectoryRelativePath
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.CommunicationLogDirectoryRelativePath;
            }
        }
        public static string maintenanceLogDirectoryRelativePath
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.MaintenanceLogDirectoryRelativePath;
            }
        }
        public static string hardwareInformationOutputFileName
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.HardwareInformationOutputFileName;
            }
        }
    }
}
