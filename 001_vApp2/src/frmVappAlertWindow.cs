/*
 * Shows an error text in a fixed-size modal dialog whose single OK button answers both Enter and
 * Esc. The static entry point moves onto the UI thread when it is called from another thread. The
 * position is kept in the shared user-preferences instance, so each alert reopens where the
 * previous one was closed.
 */
using System;
using System.Windows.Forms;

namespace vApp2
{
    /// <summary>
    /// Modal error message with an OK button, titled ErrorTitle. Its position is restored on Load
    /// and saved on FormClosing.
    /// </summary>
    public class frmVappAlertWindow : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Button btnOk;

        public frmVappAlertWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the message modally. Called from a worker thread, it is shown on the thread of the
        /// program's first open window.
        /// </summary>
        public static void showErrorMessage(string message)
        {
            // The first open form is used only to reach the UI thread; with no form open, the
            // dialog is shown on the calling thread with no owner.
            Form owner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (owner != null && owner.InvokeRequired)
            {
                // Invoke blocks this thread until the repeated call, running on the UI thread
                // where InvokeRequired is false, has shown and closed the dialog.
                owner.Invoke(new MethodInvoker(() => showErrorMessage(message)));
                return;
            }
            // ShowDialog does not dispose the window, so the using block does it once the dialog
            // returns.
            using (var window = new frmVappAlertWindow())
            {
                window.lblMessage.Text = message;
                window.ShowDialog();
            }
        }

        private void frmVappAlertWindow_Load(object sender, EventArgs e)
        {
            this.Text = Properties.Resources.ErrorTitle;
            clsVappUtils.setWindowLocation(this, clsVappUserPreferences.GetInstance.AlertWindowLocation);
        }

        private void frmVappAlertWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            clsVappUserPreferences.GetInstance.AlertWindowLocation = clsVappUtils.getWindowLocation(this);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVappAlertWindow));
            this.lblMessage = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.Name = "lblMessage";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // frmVappAlertWindow
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOk;
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVappAlertWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVappAlertWindow_FormClosing);
            this.Load += new System.EventHandler(this.frmVappAlertWindow_Load);
            this.ResumeLayout(false);
        }
    }
}
