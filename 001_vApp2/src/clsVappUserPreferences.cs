/*
 * Single shared object that reads and writes per-user settings through the application's
 * Settings.Default store. It covers the hardware-authentication and logging flags, hardware
 * information, the selected account index, CPlane data insertion flags, the agreement version,
 * window positions and the account list. Getters read the stored value directly. Setters assign
 * under a lock and call Save at once, so each assignment is persisted on its own. Accounts are
 * kept as a string collection of tab-separated entries and converted to and from
 * clsVappUserAccount objects on every access.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;

namespace vApp2
{
    sealed class clsVappUserPreferences
    {

        /// <summary>
        /// Created eagerly when the class is first touched. Together with the private constructor,
        /// this makes GetInstance the only way to reach an instance.
        /// </summary>
        private static clsVappUserPreferences _UserPreferences = new clsVappUserPreferences();

        /// <summary>
        /// Serializes the assign-and-Save pairs of all setters and of removeHardwareInformation.
        /// Since only one instance exists, every writer through this class shares this lock;
        /// getters don't take it.
        /// </summary>
        private readonly object oLock = new object();

        // Accessor of _UserPreferences
        public static clsVappUserPreferences GetInstance
        {
            get
            {
                // Returns the same object on every call; nothing resets or replaces it.
                return _UserPreferences;
            }
        }


        /// <summary>
        /// Private and empty: all state lives in Settings.Default, none in fields.
        /// </summary>
        private clsVappUserPreferences()
        {
            
        }

        public bool hardwareAuthenticationIsEnabled { 
            get{
                // Read without locking, so a getter may run while a setter on another thread is
                // partway through Save.
                return global::vApp2.Properties.Settings.Default.enableHardwareAuth;
            }
            set {
                // Save writes every user setting, not just this one, so any other in-memory
                // changes to Settings.Default are persisted here too.
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.enableHardwareAuth = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }

        }

        public string hardwareInformation
        {
            get
            {
                // After removeHardwareInformation this returns an empty string, not null.
                return global::vApp2.Properties.Settings.Default.HardwareInformation;
            }
            set {
                lock (this.oLock)
                {
                    // Any string is accepted; this class does not validate it.
                    global::vApp2.Properties.Settings.Default.HardwareInformation = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Clears the value by storing an empty string rather than null, under the same lock and
        /// with an immediate Save, as the setters do.
        /// </summary>
        private void removeHardwareInformation() {
            lock (this.oLock)
            {
                global::vApp2.Properties.Settings.Default.HardwareInformation = "";
                // Saving at once means the cleared value survives a restart.
                global::vApp2.Properties.Settings.Default.Save();
            }
        }


        /// <summary>
        /// Get/Set log saving flag.
        /// </summary>
        public bool enableLogging {
            get
            {
                return global::vApp2.Properties.Settings.Default.enableLogging;
            }
            set
            {
                lock (this.oLock)
                {
                    // Getters see the new value as soon as it is assigned, before Save has
                    // finished.
                    global::vApp2.Properties.Settings.Default.enableLogging = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Get/Set UDP encapsulation insertion flag.
        /// </summary>
        public int BackupAssumeUDPEncapsulationContextOnSendRule
        {
            get
            {
                // An int setting passed through unchanged; this class gives it no range or
                // meaning.
                return global::vApp2.Properties.Settings.Default.BackupAssumeUDPEncapsulationContextOnSendRule;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.BackupAssumeUDPEncapsulationContextOnSendRule = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Index of account selected by user.
        /// </summary>
        public int defaultAccountIndex
        {
            get
            {
                // Backed by the setting named SelectedUserID, though it holds an index. Nothing
                // here checks it against the number of stored accounts.
                return global::vApp2.Properties.Settings.Default.SelectedUserID;
            }
            set
            {
                lock (this.oLock)
                {
                    // Storing the index does not reorder or touch the Accounts collection.
                    global::vApp2.Properties.Settings.Default.SelectedUserID = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Get CPlane data insertion data existence flag.
        /// </summary>
        public bool enableCplaneDataInsertionDataExists
        {
            get
            {
                // Read-only: there is no setter, so this class never changes it.
                return Properties.Settings.Default.enableCplaneDataInsertionDataExists;
            }
        }

        /// <summary>
        /// Get/Set CPlane data insertion flag.
        /// </summary>
        public bool enableCplaneDataInsertion
        {
            get
            {
                // Backed by the CPlaneDataInsertion setting, separate from the DataExists flag
                // above; each flag is read on its own.
                return global::vApp2.Properties.Settings.Default.CPlaneDataInsertion;
            }
            set
            {
                lock (this.oLock)
                {
                    // Turning this on does not consult the DataExists flag.
                    global::vApp2.Properties.Settings.Default.CPlaneDataInsertion = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }
        /// <summary>
        /// Get/Set Agreement Version.
        /// </summary>
        public string AgreementVersion
        {
            get
            {
                // Stored as plain text; this class does no version comparison.
                return global::vApp2.Properties.Settings.Default.AgreementVersion;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.AgreementVersion = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }
        /// <summary>
        /// Get/Set Main Window Location.
        /// </summary>
        public Point MainWindowLocation
        {
            get
            {
                // Window positions are stored as Point values. A form reads its own on load and
                // writes it on closing, as the About window does, so each close triggers one Save.
                return global::vApp2.Properties.Settings.Default.MainWindowLocation;
            }
            set
            {
                lock (this.oLock)
                {
                    // Assigning the same point again still runs Save.
                    global::vApp2.Properties.Settings.Default.MainWindowLocation = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }
        /// <summary>
        /// Get/Set Main About Window Location.
        /// </summary>
        public Point AboutWindowLocation
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.AboutWindowLocation;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.AboutWindowLocation = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Get/Set Main Agreement Window Location.
        /// </summary>
        public Point AgreementWindowLocation
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.AgreementWindowLocation;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.AgreementWindowLocation = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Get/Set Main Connection Window Location.
        /// </summary>
        public Point ConnectionWindowLocation
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.ConnectionWindowLocation;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.ConnectionWindowLocation = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Get/Set Main Account Editor Window Location.
        /// </summary>
        public Point AccountEditorWindowLocation
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.AccountEditorWindowLocation;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.AccountEditorWindowLocation = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }
        /// <summary>
        /// Get/Set Main Preferences Window Location.
        /// </summary>
        public Point PreferencesWindowLocation
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.PreferencesWindowLocation;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.PreferencesWindowLocation = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }
        /// <summary>
        /// Get/Set Main Communication Tester Window Location.
        /// </summary>
        public Point CommunicationTesterWindowLocation
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.CommunicationTesterWindowLocation;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.CommunicationTesterWindowLocation = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }
        /// <summary>
        /// Get/Set Main Hardware Information Window Location.
        /// </summary>
        public Point HardwareInformationWindow
        {
            get
            {
                // Backed by the HardwareInformationWindow setting; unlike its neighbours, the
                // property name has no Location suffix.
                return global::vApp2.Properties.Settings.Default.HardwareInformationWindow;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.HardwareInformationWindow = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Get/Set Main Alert Window Location.
        /// </summary>
        public Point AlertWindowLocation
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.AlertWindowLocation;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.AlertWindowLocation = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }
        /// <summary>
        /// Get/Set Main Confirmation Window Location.
        /// </summary>
        public Point ConfirmationWindowLocation
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.ConfirmationWindowLocation;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.ConfirmationWindowLocation = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }
        /// <summary>
        /// Get/Set Main File Save Complete Window Location.
        /// </summary>
        public Point FileSaveCompleteWindowLocation
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.FileSaveCompleteWindowLocation;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.FileSaveCompleteWindowLocation = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }
        /// <summary>
        /// Get/Set Main Registry Copy Window Location.
        /// </summary>
        public Point RegistryConfirmationWindowLocation
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.RegistryConfirmationWindowLocation;
            }
            set
            {
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.RegistryConfirmationWindowLocation = value;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Get/Set user information(name, ID collection).
        /// </summary>
        public List<clsVappUserAccount> accounts
        {
            get
            {
                // Builds a new list from storage on each read, so editing the returned list
                // changes nothing until it is assigned back through the setter.
                List<clsVappUserAccount> arrayAccount = new List<clsVappUserAccount>();

                // The collection is null when it has never been stored, giving an empty list.
                if (global::vApp2.Properties.Settings.Default.Accounts != null)
                {
                    foreach (String str in global::vApp2.Properties.Settings.Default.Accounts)
                    {
                        // The setter writes "name\tid\t", so "n1\tid1\t" splits into "n1", "id1"
                        // and a trailing empty string, which is ignored.
                        String[] accountObj = str.Split('\t');

                        // An entry with no tab splits into one element, and reading index 1 then
                        // throws IndexOutOfRangeException.
                        arrayAccount.Add(new clsVappUserAccount(accountObj[0], accountObj[1]));
                    }
                }

                return arrayAccount;
            }
            set
            {
                // The whole stored collection is replaced, so accounts left out of value are
                // dropped.
                StringCollection arrayAccount = new StringCollection();

                // A null list and an empty list both store an empty collection rather than null.
                if (value != null && value.Count != 0)
                {

                    foreach (clsVappUserAccount tmpAccount in value)
                    {
                        // Each account becomes name, tab, userID, tab; the trailing tab is what
                        // produces the empty third element on read.
                        arrayAccount.Add(tmpAccount.name + "\t" + tmpAccount.userID + "\t");
                    }
                }
                // Only the assignment and Save are locked; the collection is built before the lock
                // is taken.
                lock (this.oLock)
                {
                    global::vApp2.Properties.Settings.Default.Accounts = arrayAccount;
                    global::vApp2.Properties.Settings.Default.Save();
                }
            }
        }
    }
}
