namespace vApp2 {
    partial class frmVappMainView
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVappMainView));
            this.btnConnect = new System.Windows.Forms.Button();
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.txtIpaddress = new System.Windows.Forms.TextBox();
            this.cboAccount = new System.Windows.Forms.ComboBox();
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.mnuVapp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuPreferences = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuVpnSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSplit2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuQuit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConnectOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConnectClose = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSupport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSaveNetwork = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCommunicationTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHardwareInformation = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSupportSite = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.btnDisconnect = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            this.mnuMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnConnect
            // 
            this.btnConnect.BackColor = System.Drawing.Color.Transparent;
            this.btnConnect.BackgroundImage = global::vApp2.Properties.Resources.start;
            resources.ApplyResources(this.btnConnect, "btnConnect");
            this.btnConnect.FlatAppearance.BorderSize = 0;
            this.btnConnect.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnConnect.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.UseVisualStyleBackColor = false;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // picLogo
            // 
            this.picLogo.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.picLogo, "picLogo");
            this.picLogo.Image = global::vApp2.Properties.Resources.top_icon;
            this.picLogo.Name = "picLogo";
            this.picLogo.TabStop = false;
            // 
            // txtIpaddress
            // 
            resources.ApplyResources(this.txtIpaddress, "txtIpaddress");
            this.txtIpaddress.Name = "txtIpaddress";
            // 
            // cboAccount
            // 
            this.cboAccount.BackColor = System.Drawing.SystemColors.Window;
            this.cboAccount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAccount.FormattingEnabled = true;
            resources.ApplyResources(this.cboAccount, "cboAccount");
            this.cboAccount.Name = "cboAccount";
            // 
            // mnuMain
            // 
            this.mnuMain.BackColor = System.Drawing.Color.White;
            this.mnuMain.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuVapp,
            this.mnuConnect,
            this.mnuSupport});
            resources.ApplyResources(this.mnuMain, "mnuMain");
            this.mnuMain.Name = "mnuMain";
            // 
            // mnuVapp
            // 
            this.mnuVapp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuPreferences,
            this.mnuVpnSetting,
            this.mnuSplit2,
            this.mnuQuit});
            this.mnuVapp.Name = "mnuVapp";
            resources.ApplyResources(this.mnuVapp, "mnuVapp");
            // 
            // mnuPreferences
            // 
            this.mnuPreferences.Name = "mnuPreferences";
            resources.ApplyResources(this.mnuPreferences, "mnuPreferences");
            this.mnuPreferences.Click += new System.EventHandler(this.mnuPreferences_Click);
            // 
            // mnuVpnSetting
            // 
            this.mnuVpnSetting.Name = "mnuVpnSetting";
            resources.ApplyResources(this.mnuVpnSetting, "mnuVpnSetting");
            this.mnuVpnSetting.Click += new System.EventHandler(this.mnuVpnSetting_Click);
            // 
            // mnuSplit2
            // 
            this.mnuSplit2.Name = "mnuSplit2";
            resources.ApplyResources(this.mnuSplit2, "mnuSplit2");
            // 
            // mnuQuit
            // 
            this.mnuQuit.Name = "mnuQuit";
            resources.ApplyResources(this.mnuQuit, "mnuQuit");
            this.mnuQuit.Click += new System.EventHandler(this.mnuQuit_Click);
            // 
            // mnuConnect
            // 
            this.mnuConnect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuConnectOpen,
            this.mnuConnectClose});
            this.mnuConnect.Name = "mnuConnect";
            resources.ApplyResources(this.mnuConnect, "mnuConnect");
            // 
            // mnuConnectOpen
            // 
            this.mnuConnectOpen.Name = "mnuConnectOpen";
            resources.ApplyResources(this.mnuConnectOpen, "mnuConnectOpen");
            this.mnuConnectOpen.Click += new System.EventHandler(this.mnuConnectOpen_Click);
            // 
            // mnuConnectClose
            // 
            this.mnuConnectClose.Name = "mnuConnectClose";
            resources.ApplyResources(this.mnuConnectClose, "mnuConnectClose");
            this.mnuConnectClose.Click += new System.EventHandler(this.mnuConnectClose_Click);
            // 
            // mnuSupport
            // 
            this.mnuSupport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuSaveNetwork,
            this.mnuCommunicationTest,
            this.mnuHardwareInformation,
            this.mnuSupportSite,
            this.mnuAbout});
            this.mnuSupport.Name = "mnuSupport";
            resources.ApplyResources(this.mnuSupport, "mnuSupport");
            // 
            // mnuSaveNetwork
            // 
            this.mnuSaveNetwork.Name = "mnuSaveNetwork";
            resources.ApplyResources(this.mnuSaveNetwork, "mnuSaveNetwork");
            this.mnuSaveNetwork.Click += new System.EventHandler(this.mnuSaveNetwork_Click);
            // 
            // mnuCommunicationTest
            // 
            this.mnuCommunicationTest.Name = "mnuCommunicationTest";
            resources.ApplyResources(this.mnuCommunicationTest, "mnuCommunicationTest");
            this.mnuCommunicationTest.Click += new System.EventHandler(this.mnuCommunicationTest_Click);
            // 
            // mnuHardwareInformation
            // 
            this.mnuHardwareInformation.Name = "mnuHardwareInformation";
            resources.ApplyResources(this.mnuHardwareInformation, "mnuHardwareInformation");
            this.mnuHardwareInformation.Click += new System.EventHandler(this.mnuHardwareInformation_Click);
            // 
            // mnuSupportSite
            // 
            this.mnuSupportSite.Name = "mnuSupportSite";
            resources.ApplyResources(this.mnuSupportSite, "mnuSupportSite");
            this.mnuSupportSite.Click += new System.EventHandler(this.mnuSupportSite_Click);
            // 
            // mnuAbout
            // 
            this.mnuAbout.Name = "mnuAbout";
            resources.ApplyResources(this.mnuAbout, "mnuAbout");
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.BackColor = System.Drawing.Color.Transparent;
            this.btnDisconnect.BackgroundImage = global::vApp2.Properties.Resources.end;
            resources.ApplyResources(this.btnDisconnect, "btnDisconnect");
            this.btnDisconnect.FlatAppearance.BorderSize = 0;
            this.btnDisconnect.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnDisconnect.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.UseVisualStyleBackColor = false;
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // frmVappMainView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::vApp2.Properties.Resources.main_bg;
            this.Controls.Add(this.cboAccount);
            this.Controls.Add(this.txtIpaddress);
            this.Controls.Add(this.picLogo);
            this.Controls.Add(this.mnuMain);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.btnDisconnect);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MainMenuStrip = this.mnuMain;
            this.MaximizeBox = false;
            this.Name = "frmVappMainView";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVappMainView_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmVappMainView_KeyPress);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.TextBox txtIpaddress;
        private System.Windows.Forms.ComboBox cboAccount;
        private System.Windows.Forms.MenuStrip mnuMain;
        private System.Windows.Forms.ToolStripMenuItem mnuVapp;
        private System.Windows.Forms.ToolStripMenuItem mnuPreferences;
        private System.Windows.Forms.ToolStripSeparator mnuSplit2;
        private System.Windows.Forms.ToolStripMenuItem mnuQuit;
        private System.Windows.Forms.ToolStripMenuItem mnuConnect;
        private System.Windows.Forms.ToolStripMenuItem mnuConnectOpen;
        private System.Windows.Forms.ToolStripMenuItem mnuConnectClose;
        private System.Windows.Forms.ToolStripMenuItem mnuSupport;
        private System.Windows.Forms.ToolStripMenuItem mnuSupportSite;
        private System.Windows.Forms.ToolStripMenuItem mnuSaveNetwork;
        private System.Windows.Forms.ToolStripMenuItem mnuCommunicationTest;
        private System.Windows.Forms.ToolStripMenuItem mnuHardwareInformation;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.ToolStripMenuItem mnuVpnSetting;
        private System.Windows.Forms.ToolStripMenuItem mnuAbout;
    }
}
