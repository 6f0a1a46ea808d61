/*
 * Asks a question in a fixed-size modal dialog and reduces the outcome to OK or Cancel, with Enter
 * pressing OK and Esc pressing Cancel. Its screen position is shared through the user-preferences
 * instance, so each confirmation reopens where the last one was closed.
 */
using System;
using System.Windows.Forms;

namespace vApp2
{
    /// <summary>
    /// Modal question with OK and Cancel. Its position is restored on Load and saved on
    /// FormClosing.
    /// </summary>
    public class frmVappConfirmationWindow : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public frmVappConfirmationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns OK or Cancel; closing the window any other way gives Cancel.
        /// </summary>
        public static DialogResult showConfirmMessage(string message)
        {
            // The using block disposes the window after ShowDialog returns, because ShowDialog
            // itself does not.
            using (var window = new frmVappConfirmationWindow())
            {
                window.lblMessage.Text = message;
                // Any result other than OK, including closing from the title bar, is mapped to
                // Cancel, so callers need to test only for OK.
                return window.ShowDialog() == DialogResult.OK ? DialogResult.OK : DialogResult.Cancel;
            }
        }

        private void frmVappConfirmationWindow_Load(object sender, EventArgs e)
        {
            clsVappUtils.setWindowLocation(this, clsVappUserPreferences.GetInstance.ConfirmationWindowLocation);
        }

        private void frmVappConfirmationWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            clsVappUserPreferences.GetInstance.ConfirmationWindowLocation = clsVappUtils.getWindowLocation(this);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVappConfirmationWindow));
            this.lblMessage = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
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
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmVappConfirmationWindow
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVappConfirmationWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVappConfirmationWindow_FormClosing);
            this.Load += new System.EventHandler(this.frmVappConfirmationWindow_Load);
            this.ResumeLayout(false);
        }
    }
}
