/*
 * Modal agreement dialog that shows the registry text resource read-only and returns
 * DialogResult.OK for Agree or Cancel for Disagree. ControlBox is off, so the title bar has no
 * close button and the two buttons are the intended way out. Its position is restored on Load and
 * saved to the shared user preferences on closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace vApp2
{
    public class frmVappRegistryConfirmationWindow : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnlAgreement;
        private System.Windows.Forms.Button btnDisagree;
        private System.Windows.Forms.Button btnAgree;
        private System.Windows.Forms.TextBox txtAgreement;

        public frmVappRegistryConfirmationWindow()
        {
            InitializeComponent();
        }

        private void frmVappRegistryConfirmationWindow_Load(object sender, EventArgs e)
        {

            clsVappUtils.setWindowLocation(this, clsVappUserPreferences.GetInstance.RegistryConfirmationWindowLocation);

            txtAgreement.Text = Properties.Resources.registry;
            // Collapses the selection to zero length so the loaded text does not appear
            // highlighted.
            txtAgreement.Select(txtAgreement.SelectionStart, 0);
    }

        private void btnDisagree_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void btnAgree_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Runs after either button sets DialogResult, so the position is saved whichever choice is
        /// made.
        /// </summary>
        private void frmVappRegistryConfirmationWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            clsVappUserPreferences.GetInstance.RegistryConfirmationWindowLocation = clsVappUtils.getWindowLocation(this);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVappRegistryConfirmationWindow));
            this.pnlAgreement = new System.Windows.Forms.Panel();
            this.btnDisagree = new System.Windows.Forms.Button();
            this.btnAgree = new System.Windows.Forms.Button();
            this.txtAgreement = new System.Windows.Forms.TextBox();
            this.pnlAgreement.SuspendLayout();
            this.SuspendLayout();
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
            this.btnDisagree.Click += new System.EventHandler(this.btnDisagree_Click);
            // 
            // btnAgree
            // 
            resources.ApplyResources(this.btnAgree, "btnAgree");
            this.btnAgree.Name = "btnAgree";
            this.btnAgree.UseVisualStyleBackColor = true;
            this.btnAgree.Click += new System.EventHandler(this.btnAgree_Click);
            // 
            // txtAgreement
            // 
            this.txtAgreement.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.txtAgreement, "txtAgreement");
            this.txtAgreement.Name = "txtAgreement";
            this.txtAgreement.ReadOnly = true;
            // 
            // frmVappRegistryConfirmationWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.txtAgreement);
            this.Controls.Add(this.pnlAgreement);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVappRegistryConfirmationWindow";
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVappRegistryConfirmationWindow_FormClosing);
            this.Load += new System.EventHandler(this.frmVappRegistryConfirmationWindow_Load);
            this.pnlAgreement.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
