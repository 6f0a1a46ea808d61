/*
 * Two modal dialogs. The preferences window reads the account list and default index from the
 * shared preferences object and shows the accounts with the default marked by image 0. After each
 * add, edit (through the account editor dialog) or delete, it writes both back and rebuilds the
 * list. Its advanced tab stores the logging and hardware-authentication flags in preferences and
 * switches a registry value through clsService, saving the prior value once so that disabling can
 * restore it, then offers a Windows restart. The agreement window shows license or privacy text
 * and, unless display-only, steps between them with its two buttons; both windows restore their
 * position on load and save it on closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace vApp2
{
    using Properties;
    // PreferencesWindow
    public class frmVappPreferencesWindow : Form
    {
        /// <summary>
        /// Registry value that counts as on: setupNatTraversal checks the box only when the
        /// registry holds exactly this value, and the enable path writes it through the service.
        /// </summary>
        const int EnableNatTraversal = 2;
        /// <summary>
        /// Means no backup has been taken yet. While the preferences' backup still equals it, the
        /// first confirmed change saves the current registry value, and disabling writes
        /// NatTraversalInitValue instead of restoring a backup.
        /// </summary>
        const int BackupRegistryInit = -1;
        const int NatTraversalInitValue = 0;

        /// <summary>
        /// Account list taken from preferences on load; every add, edit or delete assigns it back
        /// to preferences together with defaultAccountIndex.
        /// </summary>
        List<clsVappUserAccount> accounts;

        /// <summary>
        /// Position of the default account in accounts, -1 until load. It can be out of range,
        /// which is why each read of accounts[defaultAccountIndex] sits in a try block that falls
        /// back to the first account.
        /// </summary>
        int defaultAccountIndex = -1;

        /// <summary>
        /// Last NAT state that was confirmed and applied. The click handler compares the checkbox
        /// with it to detect a real change, and puts the box back to it on cancel or failure.
        /// </summary>
        bool NatStatus;

        public frmVappPreferencesWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edit needs any selection. Delete needs exactly one selected row that doesn't carry image
        /// 0, the icon reloadAccountList gives the default account, so the marked default can't be
        /// deleted from the button.
        /// </summary>
        void updateButtonStates()
        {
            this.btnEdit.Enabled = (this.lstAccounts.SelectedItems.Count > 0);
            this.btnDelete.Enabled = ((this.lstAccounts.Items.Count > 0) &&
                                      (this.lstAccounts.SelectedItems.Count == 1) &&
                                      (this.lstAccounts.SelectedItems[0].ImageIndex != 0));
        }

        /// <summary>
        /// With no accounts, the editor opens at once in add mode. Otherwise the list is built with
        /// the default marked; if the default index is out of range (for example -1), the list
        /// indexer throws and the first account is marked instead.
        /// </summary>
        private void frmVappPreferencesWindow_Load(object sender, EventArgs e)
        {
            clsVappUtils.setWindowLocation(
                this, clsVappUserPreferences.GetInstance.PreferencesWindowLocation);

            this.accounts = clsVappUserPreferences.GetInstance.accounts;
            this.defaultAccountIndex = clsVappUserPreferences.GetInstance.defaultAccountIndex;

            this.tabSetting.SelectedIndex = 0;

            if (this.accounts.Count() == 0)
            {
                // Start up a very 1st time
                this.showAccountEditorForAddNew(true);
            }
            else
            {
                try
                {
                    reloadAccountList(this.accounts[this.defaultAccountIndex].userID);
                }
                catch
                {
                    reloadAccountList(this.accounts[0].userID);
                }
            }

            updateButtonStates();

            setupLogPreferencesView();
            setupHardwareAuthView();
            setupNatTraversal();
        }

        private void setupLogPreferencesView()
        {
            bool enabled = clsVappUserPreferences.GetInstance.enableLogging;
            clsVappLog.VappLog(string.Format("{0} enabled: {1}", clsVappLog.__func(1), enabled));
            this.chkSaveLog.Checked = enabled;
        }

        private void setupHardwareAuthView()
        {
            // The stored flag stays on only when hardware information is also stored; otherwise it
            // is forced off. The result is written back to preferences, and both the checkbox and
            // the button follow it.
            bool enabled = clsVappUserPreferences.GetInstance.hardwareAuthenticationIsEnabled;
            clsVappLog.VappLog(string.Format("{0} enabled: {1}", clsVappLog.__func(1), enabled));

            // if enabled is true and userPreferences has no info, then fix inconsistency by checking user preference setting
            if (enabled && 
                clsVappUserPreferences.GetInstance.hardwareInformation != "")
            {
                enabled = true;
            }
            else
            {
                enabled = false;
            }

            clsVappUserPreferences.GetInstance.hardwareAuthenticationIsEnabled = enabled;

            this.chkHardware.Checked = enabled;
            this.btnHardware.Enabled = enabled;
        }

        private void setupNatTraversal()
        {
            // Any registry value other than EnableNatTraversal, 0 included, shows as off. Because
            // chkNat's handler is wired to Click, setting Checked here opens no confirmation.
            if ((clsVappRegistry.AssumeUDPEncapsulationContextOnSendRule == EnableNatTraversal) == true)
            {
                NatStatus = true;
                this.chkNat.Checked = true;
            }
            else
            {
                NatStatus = false;
                this.chkNat.Checked = false;
            }
        }

        /// <summary>
        /// Add mode uses a blank account and index 0. Edit mode uses the selected row's index,
        /// which equals the account's position because reloadAccountList adds rows in list order.
        /// It returns silently when editing with nothing selected.
        /// </summary>
        void showAccountEditorForAddNew(bool addNew)
        {
            int index = 0;
            if (!addNew && this.lstAccounts.SelectedItems.Count == 0)
            {
                return;
            }

            clsVappUserAccount account;
            if (addNew)
            {
                index = 0;
                account = new clsVappUserAccount("", "");
            }
            else
            {
                index = this.lstAccounts.SelectedItems[0].Index;
                account = this.accounts[index];
            }

            frmVappAccountEditorWindow accountEditor = new frmVappAccountEditorWindow();
            accountEditor.account = account;
            // On add, index is 0, so the default box starts checked exactly when the current
            // default is the first account.
            accountEditor.setToDefault = (index == this.defaultAccountIndex);
            accountEditor.addNew = addNew;

            accountEditor.index = index;

            // True when the result holds a single account: adding to an empty list, or editing the
            // only entry.
            accountEditor.isSingleUser = ((addNew) ? (this.accounts.Count == 0) : (this.accounts.Count == 1));

            if(accounts.Count != 0)
            {
                clsAppLog.GetInstance.saveOpeLog("Edit Account", string.Format("{0}, {1}", accounts[index].name, accounts[index].userID));
            }

            // Nothing changes unless the editor returns OK; the same account object handed to the
            // editor is the one added or kept.
            if (accountEditor.ShowDialog() == DialogResult.OK)
            {
                // accountEditor.account var is updated. Read it, and reload its display
                int newIndex = 0;
                if (addNew)
                {
                    // Add
                    newIndex = this.accounts.Count;
                    // The new index is the count before Add. For example, with three accounts the
                    // new one lands at 3 and becomes the default if the editor left setToDefault
                    // set.
                    this.accounts.Add(account);
                }
                else
                {
                    // Edit
                    newIndex = index;
                }

                if (accountEditor.setToDefault)
                {
                    // Set default
                    this.defaultAccountIndex = newIndex;
                }

                // Both are written back before the reload, so preferences hold the new list and
                // default even when the reload falls back to the first account.
                clsVappUserPreferences.GetInstance.accounts = this.accounts;
                clsVappUserPreferences.GetInstance.defaultAccountIndex = this.defaultAccountIndex;
                try
                {
                    reloadAccountList(this.accounts[this.defaultAccountIndex].userID);
                }
                catch
                {
                    reloadAccountList(this.accounts[0].userID);
                }

                updateButtonStates();
            }
        }

        /// <summary>
        /// Rows follow accounts order. Every account whose userID equals the argument gets image 0,
        /// and the last such row is selected: for IDs a, b, a and argument a, rows 0 and 2 are
        /// marked and row 2 is selected. With no match, index_found stays 0 and the first row is
        /// selected. A single row is always selected, and an empty list selects nothing.
        /// BeginUpdate and EndUpdate hold off repainting while rows are rebuilt.
        /// </summary>
        void reloadAccountList(string defaultUserID)
        {
            string userIDOfSelectedIndex = defaultUserID;

            // List up available account records and make 'default' account item bold
            this.lstAccounts.BeginUpdate();
            this.lstAccounts.Items.Clear();

            int index_found = 0;
            int index = 0;

            foreach (var account in this.accounts)
            {
                ListViewItem lvItem = new ListViewItem(new string[] { account.name, account.userID });
                this.lstAccounts.Items.Add(lvItem);
                if (account.userID == userIDOfSelectedIndex)
                {
                    // Set icon and Re select
                    lvItem.ImageIndex = 0;
                    index_found = index;
                }

                ++index;
            }

            if (this.lstAccounts.Items.Count == 1)
            {
                this.lstAccounts.Items[0].Selected= true;
                index_found = 0;
            }
            else if (this.lstAccounts.Items.Count > 1)
            {
                this.lstAccounts.Items[index_found].Selected = true;
            }

            this.lstAccounts.Focus();
            this.lstAccounts.EndUpdate();
        }

        private void lstAccounts_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateButtonStates();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            //Create new VPN account
            clsAppLog.GetInstance.saveOpeLog("Add Account", "");

            this.showAccountEditorForAddNew(true);
            updateButtonStates();
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            this.showAccountEditorForAddNew(false);
            updateButtonStates();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            confirmRemoveItemOfIndex(this.lstAccounts.SelectedItems[0].Index);
        }

        /// <summary>
        /// The user ID to mark is chosen before removal, because positions shift afterwards. When
        /// the deleted row isn't the default, it is the default account's ID taken from the
        /// preferences' index; otherwise, or when that index is out of range, it is the ID of the
        /// first account before removal.
        /// </summary>
        void confirmRemoveItemOfIndex(int index)
        {
            string defaultUserID = this.accounts[0].userID;
            try
            {
                if (index != this.defaultAccountIndex)
                {
                    defaultUserID = this.accounts[clsVappUserPreferences.GetInstance.defaultAccountIndex].userID;
                }
            }
            catch { }

            clsAppLog.GetInstance.saveOpeLog("Delete Account", string.Format("{0}, {1}", accounts[index].name, accounts[index].userID));

            this.accounts.RemoveAt(index);
            // When the default itself was removed, the first remaining account takes the default
            // index.
            if (index == this.defaultAccountIndex)
            {
                // Deleted default account
                this.defaultAccountIndex = 0;
                index = 0;
            }
            else if (index < this.defaultAccountIndex)
            {
                // Removing an entry above the default shifts it down by one. With the default at
                // 3, deleting 1 gives 2, which is still the same account; deleting below the
                // default leaves it unchanged.
                this.defaultAccountIndex--;
            }

            clsVappUserPreferences.GetInstance.accounts = this.accounts;
            clsVappUserPreferences.GetInstance.defaultAccountIndex = this.defaultAccountIndex;

            reloadAccountList(defaultUserID);
        }

        private void lstAccounts_DoubleClick(object sender, EventArgs e)
        {
            if (this.lstAccounts.SelectedItems[0].Index != -1)
            {
                this.showAccountEditorForAddNew(false);
                updateButtonStates();
            }
        }

        private void btnHardware_Click(object sender, EventArgs e)
        {
            frmVappHardwareInformationWindow.getHardInfo.ShowDialog();
            return ;
        }

        private void chkSaveLog_Click(object sender, EventArgs e)
        {
            // Click fires after Checked has toggled, so the new box state is stored as it is.
            clsVappUserPreferences.GetInstance.enableLogging = this.chkSaveLog.Checked;
        }

        private void chkHardware_Click(object sender, EventArgs e)
        {
            // Turning on goes through a confirmation; turning off takes effect at once and
            // disables the hardware button.
            bool enabled = this.chkHardware.Checked;
            if (enabled)
            {
                confirmHardwareAuthenticationWillSet();
            }
            else
            {
                clsVappUserPreferences.GetInstance.hardwareAuthenticationIsEnabled = enabled;
                this.btnHardware.Enabled = enabled;
            }
        }

        /// <summary>
        /// After OK, enabled stays true, and a hash of the hardware data is stored only when enough
        /// information is available; otherwise the earlier stored information stays. On cancel, the
        /// preference and the checkbox both go back to off.
        /// </summary>
        void confirmHardwareAuthenticationWillSet()
        {
            bool enabled = true;
            if (frmVappConfirmationWindow.showConfirmMessage(Resources.HardwareAuthConfirmationText) == DialogResult.OK)
            {
                clsVappHardwareAuthUtils hardware = clsVappHardwareAuthUtils.Get();
                if (hardware.HasEnoughInformation())
                {
                    clsVappUserPreferences.GetInstance.hardwareInformation = hardware.ComputeHash();
                }
            }
            else
            {
                enabled = false;
            }

            clsVappUserPreferences.GetInstance.hardwareAuthenticationIsEnabled = enabled;

            this.chkHardware.Checked = enabled;
            this.btnHardware.Enabled = enabled;
        }

        private void btnSaveLog_Click(object sender, EventArgs e)
        {
            launchLogFolder();
        }

        void launchLogFolder()
        {
            // The folder is handed to the shell only if it exists; otherwise an error message is
            // shown and nothing is launched.
            string loggingDirPath = clsVappUtils.pathCommunicationLog;
            if (!clsVappUtils.IsDirectory(loggingDirPath))
            {
                frmVappAlertWindow.showErrorMessage(Resources.Msg_FailedCreateDir);
                return;
            }
            System.Diagnostics.Process.Start(loggingDirPath);
        }

        private void frmVappPreferencesWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Every close reports OK to the caller, however the window was closed; the position
            // saved here is the one setWindowLocation restores next time.
            this.DialogResult = DialogResult.OK;
            clsVappUserPreferences.GetInstance.PreferencesWindowLocation = clsVappUtils.getWindowLocation(this);
        }

        /// <summary>
        /// Runs on Click, after Checked has toggled. A confirmed change backs up the original
        /// registry value once, writes the new value through the service, reverts the box and
        /// NatStatus on failure, and then offers a restart. A cancelled change only reverts the
        /// box.
        /// </summary>
        private void chkNat_CheckedChanged(object sender, EventArgs e)
        {
            if (NatStatus != this.chkNat.Checked)
            {
                frmVappRegistryConfirmationWindow window = new frmVappRegistryConfirmationWindow();

                if (window.ShowDialog() == DialogResult.OK)
                {
                    NatStatus = this.chkNat.Checked;

                    // The backup is taken only the first time (backup still -1), and only when the
                    // registry doesn't already hold the enabled value. A later disable then writes
                    // back the value that was there before enabling.
                    if ((clsVappUserPreferences.GetInstance.BackupAssumeUDPEncapsulationContextOnSendRule == BackupRegistryInit) &&
                        (clsVappRegistry.AssumeUDPEncapsulationContextOnSendRule != EnableNatTraversal))
                    {
                        clsAppLog.GetInstance.saveOpeLog("NAT Traversal Backup", clsVappRegistry.AssumeUDPEncapsulationContextOnSendRule.ToString());
                        clsVappUserPreferences.GetInstance.BackupAssumeUDPEncapsulationContextOnSendRule = clsVappRegistry.AssumeUDPEncapsulationContextOnSendRule;
                    }

                    if (NatStatus == true)
                    {
                        // Enable NatTraversal
                        if(clsService.ServiceSetRegistry(EnableNatTraversal))
                        {
                            clsAppLog.GetInstance.saveOpeLog("NAT Traversal Setting", EnableNatTraversal.ToString());
                        }
                        else
                        {
                            clsAppLog.GetInstance.saveOpeLog("NAT Traversal Setting", "ServiceError");
                            frmVappAlertWindow.showErrorMessage(Resources.Msg_FailedNatTraversal);
                            // On failure, the box and NatStatus return to their state before the
                            // click, and the restart prompt is skipped.
                            this.chkNat.Checked = NatStatus = false;
                            return;
                        }
                    }
                    else
                    {
                        // Disable NatTraversal
                        bool written;
                        // Without a backup, disabling writes 0; with one, the backed-up value is
                        // written.
                        if (clsVappUserPreferences.GetInstance.BackupAssumeUDPEncapsulationContextOnSendRule == BackupRegistryInit)
                        {
                            written = clsService.ServiceSetRegistry(NatTraversalInitValue);
                            clsAppLog.GetInstance.saveOpeLog("NAT Traversal Setting", written ? NatTraversalInitValue.ToString() : "ServiceError");
                        }
                        else
                        {
                            written = clsService.ServiceSetRegistry(clsVappUserPreferences.GetInstance.BackupAssumeUDPEncapsulationContextOnSendRule);
                            clsAppLog.GetInstance.saveOpeLog("NAT Traversal Setting", written ? clsVappUserPreferences.GetInstance.BackupAssumeUDPEncapsulationContextOnSendRule.ToString() : "ServiceError");
                        }
                        if (!written)
                        {
                            frmVappAlertWindow.showErrorMessage(Resources.Msg_FailedNatTraversal);
                            this.chkNat.Checked = NatStatus = true;
                            return;
                        }
                    }

                    // A restart is offered only after a successful write; accepting runs
                    // shutdown.exe /r, which restarts Windows.
                    if(frmVappConfirmationWindow.showConfirmMessage(Resources.Msg_RestartWindows) == DialogResult.OK)
                    {
                        clsAppLog.GetInstance.saveOpeLog("Windows Restart Start","");
                        clsVappUtils.runShellCommand(new shellCmdContext("shutdown.exe", "/r"));
                    }

                    return;
                }
                else
                {
                    // Cancelling the confirmation puts the box back to the applied state.
                    this.chkNat.Checked = NatStatus;
                }
            }
        }

        /// <summary>
        /// True when the current Windows identity is in the built-in Administrators role.
        /// </summary>
        public static bool IsAdministrator()
        {
            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);

        }

        public void ServiceResult(int funcType, int result)
        {
        }

        private System.ComponentModel.IContainer components;
        private ImageList imgStatus;
        private TabControl tabSetting;
        private TabPage tabPage1;
        private Panel pnlAccounts;
        private ListView lstAccounts;
        private ColumnHeader ColumnHeader;
        private ColumnHeader colId;
        private Button btnEdit;
        private Button btnDelete;
        private Button btnAdd;
        private Label lblComment;
        private TabPage tabPage2;
        private Panel pnlAdvanced;
        private Label lblNatComment;
        private CheckBox chkNat;
        private Button btnHardware;
        private Button btnSaveLog;
        private CheckBox chkHardware;
        private CheckBox chkSaveLog;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Control texts and layout come from the form's resources through ApplyResources. chkNat
        /// is wired to Click rather than CheckedChanged, so code that sets Checked never re-enters
        /// its handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVappPreferencesWindow));
            this.imgStatus = new ImageList(this.components);
            this.tabSetting = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.pnlAccounts = new Panel();
            this.lstAccounts = new ListView();
            this.ColumnHeader = new ColumnHeader();
            this.colId = new ColumnHeader();
            this.btnEdit = new Button();
            this.btnDelete = new Button();
            this.btnAdd = new Button();
            this.lblComment = new Label();
            this.pnlAdvanced = new Panel();
            this.lblNatComment = new Label();
            this.chkNat = new CheckBox();
            this.btnHardware = new Button();
            this.btnSaveLog = new Button();
            this.chkHardware = new CheckBox();
            this.chkSaveLog = new CheckBox();
            this.tabSetting.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.pnlAccounts.SuspendLayout();
            this.pnlAdvanced.SuspendLayout();
            this.SuspendLayout();
            // 
            // imgStatus
            // 
            this.imgStatus.ImageStream = ((ImageListStreamer)(resources.GetObject("imgStatus.ImageStream")));
            this.imgStatus.TransparentColor = System.Drawing.Color.Transparent;
            this.imgStatus.Images.SetKeyName(0, "default_account.tiff");
            // 
            // tabSetting
            // 
            this.tabSetting.Controls.Add(this.tabPage1);
            this.tabSetting.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tabSetting, "tabSetting");
            this.tabSetting.Name = "tabSetting";
            this.tabSetting.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.pnlAccounts);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.pnlAdvanced);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // pnlAccounts
            // 
            this.pnlAccounts.Controls.Add(this.lstAccounts);
            this.pnlAccounts.Controls.Add(this.btnEdit);
            this.pnlAccounts.Controls.Add(this.btnDelete);
            this.pnlAccounts.Controls.Add(this.btnAdd);
            this.pnlAccounts.Controls.Add(this.lblComment);
            resources.ApplyResources(this.pnlAccounts, "pnlAccounts");
            this.pnlAccounts.Name = "pnlAccounts";
            // 
            // lstAccounts
            // 
            this.lstAccounts.Columns.AddRange(new ColumnHeader[] {
            this.ColumnHeader,
            this.colId});
            this.lstAccounts.FullRowSelect = true;
            resources.ApplyResources(this.lstAccounts, "lstAccounts");
            this.lstAccounts.MultiSelect = false;
            this.lstAccounts.Name = "lstAccounts";
            this.lstAccounts.SmallImageList = this.imgStatus;
            this.lstAccounts.UseCompatibleStateImageBehavior = false;
            this.lstAccounts.View = View.Details;
            this.lstAccounts.SelectedIndexChanged += new EventHandler(this.lstAccounts_SelectedIndexChanged);
            this.lstAccounts.DoubleClick += new EventHandler(this.lstAccounts_DoubleClick);
            // 
            // ColumnHeader
            // 
            resources.ApplyResources(this.ColumnHeader, "ColumnHeader");
            // 
            // colId
            // 
            resources.ApplyResources(this.colId, "colId");
            // 
            // btnEdit
            // 
            this.btnEdit.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.Cursor = Cursors.Default;
            this.btnEdit.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnEdit.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnEdit.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.UseVisualStyleBackColor = false;
            this.btnEdit.Click += new EventHandler(this.btnEdit_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = false;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = false;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // lblComment
            // 
            resources.ApplyResources(this.lblComment, "lblComment");
            this.lblComment.Name = "lblComment";
            // 
            // pnlAdvanced
            // 
            this.pnlAdvanced.Controls.Add(this.lblNatComment);
            this.pnlAdvanced.Controls.Add(this.chkNat);
            this.pnlAdvanced.Controls.Add(this.btnHardware);
            this.pnlAdvanced.Controls.Add(this.btnSaveLog);
            this.pnlAdvanced.Controls.Add(this.chkHardware);
            this.pnlAdvanced.Controls.Add(this.chkSaveLog);
            resources.ApplyResources(this.pnlAdvanced, "pnlAdvanced");
            this.pnlAdvanced.Name = "pnlAdvanced";
            // 
            // lblNatComment
            // 
            resources.ApplyResources(this.lblNatComment, "lblNatComment");
            this.lblNatComment.Name = "lblNatComment";
            // 
            // chkNat
            // 
            resources.ApplyResources(this.chkNat, "chkNat");
            this.chkNat.Name = "chkNat";
            this.chkNat.UseVisualStyleBackColor = true;
            this.chkNat.Click += new EventHandler(this.chkNat_CheckedChanged);
            // 
            // btnHardware
            // 
            resources.ApplyResources(this.btnHardware, "btnHardware");
            this.btnHardware.Name = "btnHardware";
            this.btnHardware.UseVisualStyleBackColor = true;
            this.btnHardware.Click += new EventHandler(this.btnHardware_Click);
            // 
            // btnSaveLog
            // 
            resources.ApplyResources(this.btnSaveLog, "btnSaveLog");
            this.btnSaveLog.Name = "btnSaveLog";
            this.btnSaveLog.UseVisualStyleBackColor = true;
            this.btnSaveLog.Click += new EventHandler(this.btnSaveLog_Click);
            // 
            // chkHardware
            // 
            resources.ApplyResources(this.chkHardware, "chkHardware");
            this.chkHardware.Name = "chkHardware";
            this.chkHardware.UseVisualStyleBackColor = true;
            this.chkHardware.Click += new EventHandler(this.chkHardware_Click);
            // 
            // chkSaveLog
            // 
            resources.ApplyResources(this.chkSaveLog, "chkSaveLog");
            this.chkSaveLog.Name = "chkSaveLog";
            this.chkSaveLog.UseVisualStyleBackColor = true;
            this.chkSaveLog.Click += new EventHandler(this.chkSaveLog_Click);
            // 
            // frmVappPreferencesWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabSetting);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVappPreferencesWindow";
            this.ShowIcon = false;
            this.FormClosing += new FormClosingEventHandler(this.frmVappPreferencesWindow_FormClosing);
            this.Load += new EventHandler(this.frmVappPreferencesWindow_Load);
            this.tabSetting.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.pnlAccounts.ResumeLayout(false);
            this.pnlAccounts.PerformLayout();
            this.pnlAdvanced.ResumeLayout(false);
            this.pnlAdvanced.PerformLayout();
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Load sets no text, so the caller supplies the text and type, for example through
    /// setLicenseInfo or setPolicyInfo, before showing the window. In interactive mode, Agree on
    /// the license moves on to the privacy text and Agree on the privacy text closes with OK.
    /// Disagree on the privacy text goes back to the license, and Disagree on the license closes
    /// with Cancel.
    /// </summary>
    public class frmVappAgreementWindow : Form
    {
        public bool displayOnly;
        public string agreementTitle;
        public string agreementText;
        public EnumVappAgreementType agreementType;

        public frmVappAgreementWindow()
        {
            InitializeComponent();
        }

        private void frmVappAgreementWindow_Load(object sender, EventArgs e)
        {
            clsVappUtils.setWindowLocation(
                this, clsVappUserPreferences.GetInstance.AgreementWindowLocation);

            // Display-only mode hides the button panel and grows the text box by the panel's
            // height to fill the space.
            if (this.displayOnly)
            {
                this.txtAgreement.Height += this.pnlAgreement.Height;
                this.pnlAgreement.Visible = false;
            }
        }

        private void btnDisagree_Click(object sender, EventArgs e)
        {
            if (this.displayOnly || this.agreementType != EnumVappAgreementType.Privacy)
            {
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                this.setLicenseInfo();
            }
        }

        private void btnAgree_Click(object sender, EventArgs e)
        {
            if (this.displayOnly || this.agreementType != EnumVappAgreementType.License)
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                this.setPolicyInfo();
            }
        }

        public void setLicenseInfo()
        {
            this.Text = Resources.AboutLicenseAgreement;
            this.txtAgreement.Text = Resources.license;
            this.agreementType = EnumVappAgreementType.License;
            // A zero-length Select at the current SelectionStart leaves no text highlighted after
            // the text is replaced.
            this.txtAgreement.Select(txtAgreement.SelectionStart, 0);
        }

        public void setPolicyInfo()
        {
            this.Text = Resources.AboutPrivacyPolicy;
            this.txtAgreement.Text = Resources.privacy_policy;
            this.agreementType = EnumVappAgreementType.Privacy;
            // Same steps as setLicenseInfo, for the privacy text.
            this.txtAgreement.Select(txtAgreement.SelectionStart, 0);
        }

        private void frmVappAgreementWindow_FormClosing(
            object sender, FormClosingEventArgs e)
        {
            // Saved here and restored by setWindowLocation on the next load.
            clsVappUserPreferences.GetInstance.AgreementWindowLocation = 
                clsVappUtils.getWindowLocation(this);
        }

        private System.ComponentModel.IContainer components;
        private Panel pnlAgreement;
        private Button btnDisagree;
        private Button btnAgree;
        private TextBox txtAgreement;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVappAgreementWindow));
            this.txtAgreement = new TextBox();
            this.pnlAgreement = new Panel();
            this.btnDisagree = new Button();
            this.btnAgree = new Button();
            this.pnlAgreement.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtAgreement
            // 
            this.txtAgreement.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.txtAgreement, "txtAgreement");
            this.txtAgreement.Name = "txtAgreement";
            this.txtAgreement.ReadOnly = true;
            // 
            // pnlAgreement
            // 
            this.pnlAgreement.BackColor = System.Drawing.SystemColors.Control;
            this.pnlAgreement.Controls.Add(this.btnDisagree);
            this.pnlAgreement.Controls.Add(this.btnAgree);
            resources.ApplyResources(this.pnlAgreement, "pnlAgreement");
            this.pnlAgreement.Name = "pnlAgreement";
            // 
            // btnDisagree
            // 
            resources.ApplyResources(this.btnDisagree, "btnDisagree");
            this.btnDisagree.Name = "btnDisagree";
            this.btnDisagree.UseVisualStyleBackColor = true;
            this.btnDisagree.Click += new EventHandler(this.btnDisagree_Click);
            // 
            // btnAgree
            // 
            resources.ApplyResources(this.btnAgree, "btnAgree");
            this.btnAgree.Name = "btnAgree";
            this.btnAgree.UseVisualStyleBackColor = true;
            this.btnAgree.Click += new EventHandler(this.btnAgree_Click);
            // 
            // frmVappAgreementWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pnlAgreement);
            this.Controls.Add(this.txtAgreement);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVappAgreementWindow";
            this.ShowIcon = false;
            this.FormClosing += new FormClosingEventHandler(this.frmVappAgreementWindow_FormClosing);
            this.Load += new EventHandler(this.frmVappAgreementWindow_Load);
            this.pnlAgreement.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
