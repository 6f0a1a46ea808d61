//------------------------------------------------------------------------------
// Settings of vApp2: user scope is written by the program, application scope comes from App.config.
//------------------------------------------------------------------------------

namespace vApp2.Properties {
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsUpgrade {
            get {
                return ((bool)(this["IsUpgrade"]));
            }
            set {
                this["IsUpgrade"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool enableHardwareAuth {
            get {
                return ((bool)(this["enableHardwareAuth"]));
            }
            set {
                this["enableHardwareAuth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string HardwareInformation {
            get {
                return ((string)(this["HardwareInformation"]));
            }
            set {
                this["HardwareInformation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool enableLogging {
            get {
                return ((bool)(this["enableLogging"]));
            }
            set {
                this["enableLogging"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int BackupAssumeUDPEncapsulationContextOnSendRule {
            get {
                return ((int)(this["BackupAssumeUDPEncapsulationContextOnSendRule"]));
            }
            set {
                this["BackupAssumeUDPEncapsulationContextOnSendRule"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SelectedUserID {
            get {
                return ((int)(this["SelectedUserID"]));
            }
            set {
                this["SelectedUserID"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CPlaneDataInsertion {
            get {
                return ((bool)(this["CPlaneDataInsertion"]));
            }
            set {
                this["CPlaneDataInsertion"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AgreementVersion {
            get {
                return ((string)(this["AgreementVersion"]));
            }
            set {
                this["AgreementVersion"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection Accounts {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["Accounts"]));
            }
            set {
                this["Accounts"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point MainWindowLocation {
            get {
                return ((global::System.Drawing.Point)(this["MainWindowLocation"]));
            }
            set {
                this["MainWindowLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point AboutWindowLocation {
            get {
                return ((global::System.Drawing.Point)(this["AboutWindowLocation"]));
            }
            set {
                this["AboutWindowLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point AgreementWindowLocation {
            get {
                return ((global::System.Drawing.Point)(this["AgreementWindowLocation"]));
            }
            set {
                this["AgreementWindowLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point ConnectionWindowLocation {
            get {
                return ((global::System.Drawing.Point)(this["ConnectionWindowLocation"]));
            }
            set {
                this["ConnectionWindowLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point AccountEditorWindowLocation {
            get {
                return ((global::System.Drawing.Point)(this["AccountEditorWindowLocation"]));
            }
            set {
                this["AccountEditorWindowLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point PreferencesWindowLocation {
            get {
                return ((global::System.Drawing.Point)(this["PreferencesWindowLocation"]));
            }
            set {
                this["PreferencesWindowLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point CommunicationTesterWindowLocation {
            get {
                return ((global::System.Drawing.Point)(this["CommunicationTesterWindowLocation"]));
            }
            set {
                this["CommunicationTesterWindowLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point HardwareInformationWindow {
            get {
                return ((global::System.Drawing.Point)(this["HardwareInformationWindow"]));
            }
            set {
                this["HardwareInformationWindow"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point AlertWindowLocation {
            get {
                return ((global::System.Drawing.Point)(this["AlertWindowLocation"]));
            }
            set {
                this["AlertWindowLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point ConfirmationWindowLocation {
            get {
                return ((global::System.Drawing.Point)(this["ConfirmationWindowLocation"]));
            }
            set {
                this["ConfirmationWindowLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point FileSaveCompleteWindowLocation {
            get {
                return ((global::System.Drawing.Point)(this["FileSaveCompleteWindowLocation"]));
            }
            set {
                this["FileSaveCompleteWindowLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point RegistryConfirmationWindowLocation {
            get {
                return ((global::System.Drawing.Point)(this["RegistryConfirmationWindowLocation"]));
            }
            set {
                this["RegistryConfirmationWindowLocation"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool enableCplaneDataInsertionDataExists {
            get {
                return ((bool)(this["enableCplaneDataInsertionDataExists"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5000")]
        public int NetworkChangeTimer {
            get {
                return ((int)(this["NetworkChangeTimer"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("NONAME")]
        public string CPLANE_DEFAULT_CUG_DESCRIPTION {
            get {
                return ((string)(this["CPLANE_DEFAULT_CUG_DESCRIPTION"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("vApp2 VPN")]
        public string CPLANE_SUBSTITUTE_CUG_DESCRIPTION {
            get {
                return ((string)(this["CPLANE_SUBSTITUTE_CUG_DESCRIPTION"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool VpnSplitTunneling {
            get {
                return ((bool)(this["VpnSplitTunneling"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("localhost")]
        public string CPLANE_VNG_HOST {
            get {
                return ((string)(this["CPLANE_VNG_HOST"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5061")]
        public int CPLANE_VNG_PORT {
            get {
                return ((int)(this["CPLANE_VNG_PORT"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowAddressInput {
            get {
                return ((bool)(this["ShowAddressInput"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.example.com/vapp2/faq/")]
        public string URL_FAQ {
            get {
                return ((string)(this["URL_FAQ"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public int PasswordMinimumLength {
            get {
                return ((int)(this["PasswordMinimumLength"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("32")]
        public int PasswordMaximumLength {
            get {
                return ((int)(this["PasswordMaximumLength"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("vApp2/")]
        public string CPlaneUserAgent {
            get {
                return ((string)(this["CPlaneUserAgent"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Log\\")]
        public string LogRootDirectoryRelativePath {
            get {
                return ((string)(this["LogRootDirectoryRelativePath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Log\\AppLog\\")]
        public string CommunicationLogDirectoryRelativePath {
            get {
                return ((string)(this["CommunicationLogDirectoryRelativePath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Log\\Network\\")]
        public string NetworkLogDirectoryRelativePath {
            get {
                return ((string)(this["NetworkLogDirectoryRelativePath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Log\\Test\\")]
        public string MaintenanceLogDirectoryRelativePath {
            get {
                return ((string)(this["MaintenanceLogDirectoryRelativePath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("HardwareInformation.txt")]
        public string HardwareInformationOutputFileName {
            get {
                return ((string)(this["HardwareInformationOutputFileName"]));
            }
        }
    }
}
