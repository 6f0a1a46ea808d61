/*
 * Displays a hash computed from this machine's hardware and lets the user save the hardware data
 * to a file. Load places the window and gets the hardware object once. Only when that object
 * reports enough information does Load fill the read-only box and enable Save. Otherwise the box
 * stays empty and the hardware object shows its own error, with this window as owner. Save writes
 * through the same object and logs the chosen path.
 */
using System;
using System.Windows.Forms;

namespace vApp2
{
    /// <summary>
    /// Shows this machine's hardware ID and saves it to a file. Without enough hardware
    /// information it shows the error message and offers no save.
    /// </summary>
    public class frmVappHardwareInformationWindow : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblId;
        private System.Windows.Forms.TextBox txtId;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnClose;

        /// <summary>
        /// Set in Load and reused by Save; Save is enabled only when this object holds enough
        /// information.
        /// </summary>
        private clsVappHardwareAuthUtils hardware;

        public frmVappHardwareInformationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A new window each time, to be shown with ShowDialog.
        /// </summary>
        public static frmVappHardwareInformationWindow getHardInfo
        {
            // The caller owns the returned window and should dispose it after ShowDialog.
            get { return new frmVappHardwareInformationWindow(); }
        }

        private void frmVappHardwareInformationWindow_Load(object sender, EventArgs e)
        {
            clsVappUtils.setWindowLocation(this, clsVappUserPreferences.GetInstance.HardwareInformationWindow);

            hardware = clsVappHardwareAuthUtils.Get();
            if (hardware.HasEnoughInformation())
            {
                txtId.Text = hardware.ComputeHash();
                btnSave.Enabled = true;
            }
            else
            {
                txtId.Text = "";
                btnSave.Enabled = false;
                hardware.ShowErrorMessage(this);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.FileName = clsVappPreferences.hardwareInformationOutputFileName;
                dialog.Filter = "Text (*.txt)|*.txt|All files (*.*)|*.*";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The operation log is written only after WriteTo returns, and not at all when
                    // the dialog is cancelled.
                    hardware.WriteTo(dialog.FileName);
                    clsAppLog.GetInstance.saveOpeLog("Hardware Information Save", dialog.FileName);
                }
            }
        }

        private void frmVappHardwareInformationWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            clsVappUserPreferences.GetInstance.HardwareInformationWindow = clsVappUtils.getWindowLocation(this);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVappHardwareInformationWindow));
            this.lblId = new System.Windows.Forms.Label();
            this.txtId = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblId
            // 
            resources.ApplyResources(this.lblId, "lblId");
            this.lblId.Name = "lblId";
            // 
            // txtId
            // 
            resources.ApplyResources(this.txtId, "txtId");
            this.txtId.Name = "txtId";
            this.txtId.ReadOnly = true;
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // frmVappHardwareInformationWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtId);
            this.Controls.Add(this.lblId);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVappHardwareInformationWindow";
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVappHardwareInformationWindow_FormClosing);
            this.Load += new System.EventHandler(this.frmVappHardwareInformationWindow_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
