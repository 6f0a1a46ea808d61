//------------------------------------------------------------------------------
// Strongly typed access to Properties/Resources.resx.
//------------------------------------------------------------------------------

namespace vApp2.Properties {
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("vApp2.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ErrorTitle {
            get {
                return ResourceManager.GetString("ErrorTitle", resourceCulture);
            }
        }
        
        internal static string AboutVersionFormat {
            get {
                return ResourceManager.GetString("AboutVersionFormat", resourceCulture);
            }
        }
        
        internal static string AboutLicenseAgreement {
            get {
                return ResourceManager.GetString("AboutLicenseAgreement", resourceCulture);
            }
        }
        
        internal static string AboutPrivacyPolicy {
            get {
                return ResourceManager.GetString("AboutPrivacyPolicy", resourceCulture);
            }
        }
        
        internal static string HardwareAuthConfirmationText {
            get {
                return ResourceManager.GetString("HardwareAuthConfirmationText", resourceCulture);
            }
        }
        
        internal static string Msg_Connecting {
            get {
                return ResourceManager.GetString("Msg_Connecting", resourceCulture);
            }
        }
        
        internal static string Msg_ExeClose {
            get {
                return ResourceManager.GetString("Msg_ExeClose", resourceCulture);
            }
        }
        
        internal static string Msg_FailedConnect {
            get {
                return ResourceManager.GetString("Msg_FailedConnect", resourceCulture);
            }
        }
        
        internal static string Msg_FailedCouldNotGetHardwareIdentifier {
            get {
                return ResourceManager.GetString("Msg_FailedCouldNotGetHardwareIdentifier", resourceCulture);
            }
        }
        
        internal static string Msg_FailedCreateDir {
            get {
                return ResourceManager.GetString("Msg_FailedCreateDir", resourceCulture);
            }
        }
        
        internal static string Msg_FailedF2_403 {
            get {
                return ResourceManager.GetString("Msg_FailedF2_403", resourceCulture);
            }
        }
        
        internal static string Msg_FailedF5_404 {
            get {
                return ResourceManager.GetString("Msg_FailedF5_404", resourceCulture);
            }
        }
        
        internal static string Msg_FailedF5_407 {
            get {
                return ResourceManager.GetString("Msg_FailedF5_407", resourceCulture);
            }
        }
        
        internal static string Msg_FailedF5_486 {
            get {
                return ResourceManager.GetString("Msg_FailedF5_486", resourceCulture);
            }
        }
        
        internal static string Msg_FailedIdAlreadyRegistered {
            get {
                return ResourceManager.GetString("Msg_FailedIdAlreadyRegistered", resourceCulture);
            }
        }
        
        internal static string Msg_FailedInvalidUserID {
            get {
                return ResourceManager.GetString("Msg_FailedInvalidUserID", resourceCulture);
            }
        }
        
        internal static string Msg_FailedNameAlreadyRegistered {
            get {
                return ResourceManager.GetString("Msg_FailedNameAlreadyRegistered", resourceCulture);
            }
        }
        
        internal static string Msg_FailedNatTraversal {
            get {
                return ResourceManager.GetString("Msg_FailedNatTraversal", resourceCulture);
            }
        }
        
        internal static string Msg_FailedNetDisconnect {
            get {
                return ResourceManager.GetString("Msg_FailedNetDisconnect", resourceCulture);
            }
        }
        
        internal static string Msg_FailedNetworkConfiguration {
            get {
                return ResourceManager.GetString("Msg_FailedNetworkConfiguration", resourceCulture);
            }
        }
        
        internal static string Msg_FailedPasswdIsIncorrect {
            get {
                return ResourceManager.GetString("Msg_FailedPasswdIsIncorrect", resourceCulture);
            }
        }
        
        internal static string Msg_FailedPleaseCreateAccount {
            get {
                return ResourceManager.GetString("Msg_FailedPleaseCreateAccount", resourceCulture);
            }
        }
        
        internal static string Msg_FailedPleaseSetName {
            get {
                return ResourceManager.GetString("Msg_FailedPleaseSetName", resourceCulture);
            }
        }
        
        internal static string Msg_FailedPleaseSetUserID {
            get {
                return ResourceManager.GetString("Msg_FailedPleaseSetUserID", resourceCulture);
            }
        }
        
        internal static string Msg_FailedTimeout {
            get {
                return ResourceManager.GetString("Msg_FailedTimeout", resourceCulture);
            }
        }
        
        internal static string Msg_FailedVpnConnect {
            get {
                return ResourceManager.GetString("Msg_FailedVpnConnect", resourceCulture);
            }
        }
        
        internal static string Msg_FailedVpnSecurity {
            get {
                return ResourceManager.GetString("Msg_FailedVpnSecurity", resourceCulture);
            }
        }
        
        internal static string Msg_RestartWindows {
            get {
                return ResourceManager.GetString("Msg_RestartWindows", resourceCulture);
            }
        }
        
        internal static string license {
            get {
                return ResourceManager.GetString("license", resourceCulture);
            }
        }
        
        internal static string privacy_policy {
            get {
                return ResourceManager.GetString("privacy_policy", resourceCulture);
            }
        }
        
        internal static string registry {
            get {
                return ResourceManager.GetString("registry", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap top_icon {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("top_icon", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap main_bg {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("main_bg", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap start {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("start", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap end {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("end", resourceCulture)));
            }
        }
        
        internal static string Msg_FailedHostNotFound {
            get {
                return ResourceManager.GetString("Msg_FailedHostNotFound", resourceCulture);
            }
        }
        
        internal static string Msg_FailedSaveLog {
            get {
                return ResourceManager.GetString("Msg_FailedSaveLog", resourceCulture);
            }
        }
        
        internal static string Msg_SavedNetworkLog {
            get {
                return ResourceManager.GetString("Msg_SavedNetworkLog", resourceCulture);
            }
        }
    }
}
