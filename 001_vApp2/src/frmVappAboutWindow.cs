/*
 * About dialog that shows the app version and offers license and privacy-policy buttons, which
 * forward to appDelegate. On load it restores its saved position and fills in the version label.
 * On closing it stores its position back into user preferences, whose setter saves it at once.
 */
using System;
using System.Windows.Forms;

namespace vApp2
{
    public class frmVappAboutWindow : Form
    {
        /// <summary>
        /// Must be assigned before either button is clicked, because the click handlers call it
        /// without a null check.
        /// </summary>
        public clsAppDelegate appDelegate;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblCopyright;
        private System.Windows.Forms.Label lblAllrights;
        private System.Windows.Forms.Button btnLicense;
        private System.Windows.Forms.Button btnPolicy;

        public frmVappAboutWindow()
        {
            InitializeComponent();
        }

        private void frmVappAboutWindow_Load(object sender, EventArgs e)
        {
            // Restore window pisition.
            clsVappUtils.setWindowLocation(this, clsVappUserPreferences.GetInstance.AboutWindowLocation);

            // The version format string comes from resources, with the file version inserted at
            // its {0} placeholder.
            this.lblVersion.Text = string.Format(global::vApp2.Properties.Resources.AboutVersionFormat, clsVappUtils.applicationFileVersion);

        }

        private void btnLicense_Click(object sender, EventArgs e)
        {
            this.appDelegate.showAgreementLicense();
        }

        private void btnPolicy_Click(object sender, EventArgs e)
        {
            this.appDelegate.showAgreementPrivacy();
        }

        private void frmVappAboutWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Save window pisition.
            clsVappUserPreferences.GetInstance.AboutWindowLocation =
                clsVappUtils.getWindowLocation(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts and layout come from the form's localized resources, and the Load and FormClosing
        /// handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVappAboutWindow));
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.lblAllrights = new System.Windows.Forms.Label();
            this.btnLicense = new System.Windows.Forms.Button();
            this.btnPolicy = new System.Windows.Forms.Button();
            this.picLogo = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.Name = "lblTitle";
            // 
            // lblVersion
            // 
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblVersion.Name = "lblVersion";
            // 
            // lblCopyright
            // 
            resources.ApplyResources(this.lblCopyright, "lblCopyright");
            this.lblCopyright.Name = "lblCopyright";
            // 
            // lblAllrights
            // 
            resources.ApplyResources(this.lblAllrights, "lblAllrights");
            this.lblAllrights.Name = "lblAllrights";
            // 
            // btnLicense
            // 
            resources.ApplyResources(this.btnLicense, "btnLicense");
            this.btnLicense.Name = "btnLicense";
            this.btnLicense.UseVisualStyleBackColor = true;
            this.btnLicense.Click += new System.EventHandler(this.btnLicense_Click);
            // 
            // btnPolicy
            // 
            resources.ApplyResources(this.btnPolicy, "btnPolicy");
            this.btnPolicy.Name = "btnPolicy";
            this.btnPolicy.UseVisualStyleBackColor = true;
            this.btnPolicy.Click += new System.EventHandler(this.btnPolicy_Click);
            // 
            // picLogo
            // 
            this.picLogo.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.picLogo, "picLogo");
            this.picLogo.Image = global::vApp2.Properties.Resources.top_icon;
            this.picLogo.Name = "picLogo";
            this.picLogo.TabStop = false;
            // 
            // frmVappAboutWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnPolicy);
            this.Controls.Add(this.btnLicense);
            this.Controls.Add(this.lblAllrights);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.picLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVappAboutWindow";
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVappAboutWindow_FormClosing);
            this.Load += new System.EventHandler(this.frmVappAboutWindow_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
