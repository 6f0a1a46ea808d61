/*
 * Modal dialog that edits the name and user ID of one account in place. The caller sets account,
 * addNew, index, setToDefault and isSingleUser before showing it, and Load copies them into the
 * controls. OK validates the input, writes it back into the same account object and setToDefault,
 * then closes with DialogResult.OK. The window position is restored on Load and saved to the
 * shared user preferences on closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace vApp2
{
    class frmVappAccountEditorWindow : Form
    {
        /// <summary>
        /// Written to on OK in both add and edit mode, so the caller must supply an object even
        /// when adding.
        /// </summary>
        public clsVappUserAccount account;
        public bool setToDefault;
        public bool addNew;
        /// <summary>
        /// Position of the edited account in the preferences' accounts list. It is used only in
        /// edit mode, to leave that account out of the duplicate checks.
        /// </summary>
        public int index;
        public bool isSingleUser;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblId;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.TextBox txtId;
        private System.Windows.Forms.CheckBox chkDefault;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;

        public frmVappAccountEditorWindow()
        {
            InitializeComponent();
        }

        private void frmVappAccountEditorWindow_Load(object sender, EventArgs e)
        {
            clsVappUtils.setWindowLocation(this, clsVappUserPreferences.GetInstance.AccountEditorWindowLocation);

            // In add mode the check box keeps its designer state instead of taking setToDefault.
            if (addNew == true)
            {
                txtName.Text = "";
                txtId.Text = "";
            }
            else
            {
                txtName.Text = account.name;
                txtId.Text = account.userID;
                chkDefault.Checked = setToDefault;
            }

            // With a single user, the account is forced to be the default and the box cannot be
            // cleared; this runs after the branches above, so it overrides setToDefault.
            if(isSingleUser == true)
            {
                chkDefault.Checked = true;
                chkDefault.Enabled = false;
            }
            
        }

        private void btnOk_Click(object sender, EventArgs e)
        {

            // On failure DialogResult stays unset, so the dialog remains open for the user to
            // correct the input.
            if (checkInput() == false)
            {
                return;
            }

            account.name = txtName.Text;
            account.userID = txtId.Text;
            setToDefault = chkDefault.Checked;

            clsAppLog.GetInstance.saveOpeLog("Account Success", String.Format("{0}, {1}, {2}", account.name, account.userID, setToDefault));

            // Setting DialogResult closes the modal dialog and hands OK back to the ShowDialog
            // caller.
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            clsAppLog.GetInstance.saveOpeLog("Account Cancel", "");
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Stops at the first failing check and shows its message, so at most one error appears per
        /// click.
        /// </summary>
        private bool checkInput()
        {

            if (txtName.TextLength == 0)
            {
                frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedPleaseSetName);
                return false;
            }

            if (txtId.TextLength == 0)
            {
                frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedPleaseSetUserID);
                return false;
            }

            if (clsVappValidationUtils.isValidUserId(txtId.Text) == false)
            {
                frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedInvalidUserID);
                return false;
            }

            if (isUserIDDuplication(txtId.Text) == true)
            {
                frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedIdAlreadyRegistered);
                return false;
            }

            if (isUserNameDuplication(txtName.Text) == true)
            {
                frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedNameAlreadyRegistered);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Counts positions in step with the foreach so that, when editing, the account at
        /// this.index is skipped and cannot clash with its own unchanged ID. Comparison is exact
        /// and case-sensitive. Example: editing index 1 of [A, B, C] compares only against A and C.
        /// </summary>
        private bool isUserIDDuplication(string userId)
        {

            bool isEditMode = addNew == false;
            int index = 0;

            foreach (var account in clsVappUserPreferences.GetInstance.accounts)
            {

                if (isEditMode == true && index == this.index)
                {
                    index++;
                    continue;
                }

                if (account.userID == userId)
                {
                    return true;
                }

                index++;

            }

            return false;
        }

        /// <summary>
        /// Uses the same skip rule as isUserIDDuplication, applied to names.
        /// </summary>
        private bool isUserNameDuplication(string userName)
        {

            bool isEditMode = addNew == false;
            int index = 0;

            foreach (var account in clsVappUserPreferences.GetInstance.accounts)
            {

                if (isEditMode == true && index == this.index)
                {
                    index++;
                    continue;
                }

                if (account.name == userName)
                {
                    return true;
                }

                index++;

            }

            return false;
        }

        private void frmVappAccountEditorWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            clsVappUserPreferences.GetInstance.AccountEditorWindowLocation = clsVappUtils.getWindowLocation(this);
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVappAccountEditorWindow));
            this.lblName = new System.Windows.Forms.Label();
            this.lblId = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.txtId = new System.Windows.Forms.TextBox();
            this.chkDefault = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.Name = "lblName";
            // 
            // lblId
            // 
            resources.ApplyResources(this.lblId, "lblId");
            this.lblId.Name = "lblId";
            // 
            // txtName
            // 
            resources.ApplyResources(this.txtName, "txtName");
            this.txtName.Name = "txtName";
            // 
            // txtId
            // 
            resources.ApplyResources(this.txtId, "txtId");
            this.txtId.Name = "txtId";
            // 
            // chkDefault
            // 
            resources.ApplyResources(this.chkDefault, "chkDefault");
            this.chkDefault.Name = "chkDefault";
            this.chkDefault.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // frmVappAccountEditorWindow
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.chkDefault);
            this.Controls.Add(this.txtId);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblId);
            this.Controls.Add(this.lblName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVappAccountEditorWindow";
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVappAccountEditorWindow_FormClosing);
            this.Load += new System.EventHandler(this.frmVappAccountEditorWindow_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
