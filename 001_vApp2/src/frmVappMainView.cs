/*
 * Main window: the user picks an account, connects, disconnects, and opens the settings and
 * support windows. connect checks that an account is selected and asks for a password. It then
 * builds a fresh controller, fills it from the selected account and host settings, and shows the
 * modal connection window. Only an OK result switches the UI to its connected state. disconnect
 * closes the VPN and clears the controller. A network drop reported by the current controller
 * closes the VPN, resets the UI and shows an alert. The accounts list and the combo box stay
 * index-aligned because the box is filled from the list in order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;

namespace vApp2 {
    public partial class frmVappMainView:Form {
        /// <summary>
        /// Assigned by Main before the message loop starts. Here it is used only to show the About
        /// window.
        /// </summary>
        public clsAppDelegate appDelegate;
        /// <summary>
        /// Replaced with a new logger each time network statistics are saved.
        /// </summary>
        public clsVappNetworkStatusLogController networkStatusLogger;
        /// <summary>
        /// Created anew on each connect attempt and cleared only by disconnect, so after a failed
        /// attempt it still holds that attempt's controller.
        /// </summary>
        public clsVappConnectionController controller;
        /// <summary>
        /// Refreshed from preferences by setupAccountSelector. Combo box entry i shows
        /// accounts[i].name.
        /// </summary>
        private List<clsVappUserAccount> accounts;
        /// <summary>
        /// The last password accepted in the password window. It is kept between attempts and
        /// copied into each new controller.
        /// </summary>
        private String password="";

        public frmVappMainView() {
            InitializeComponent();
        }

        //
        #region "method"
        //

        #region "window"
        //

        private void frmMain_Load(object sender,EventArgs e) {
            clsVappLog.LOG_METHOD();
            // Passing true always applies the saved default account on first load.
            setupAccountSelector(true);
            clsVappUtils.setWindowLocation(this, clsVappUserPreferences.GetInstance.MainWindowLocation);
            // Host設定
            txtIpaddress.Visible=clsVappHostsReader.showAddressInput();
            // Connect/Disconnect
            SetConnectedStatus(true);
            // ハードウェア認証
            SetHardwareStatus();
        }

        /// <summary>
        /// Network 切断
        /// </summary>
        /// <param name="controller"></param>
        /// 通信中は通信遮断・キャンセルメッセージを表示する必要があるがデザインがないので実装していない。
        /// 切断ボタンを有効にした方が良さそうだが・・・。
        private void connectionNetworkDisconnect(clsVappConnectionController controller) {
            // The controller calls this when the network drops, possibly off the UI thread, so it
            // re-invokes itself there. If Invoke fails, the event is dropped.
            try {
                if(InvokeRequired) {
                    this.Invoke(new MethodInvoker(() => connectionNetworkDisconnect(controller)));
                    return;
                }
            }
            catch {
                return;
            }
            // A drop reported by a controller that is no longer the live one (after Disconnect or a
            // reconnect) is ignored.
            if(controller!=this.controller) return;
            //通信遮断
            this.controller.closeVpnConnection(false);
            SetConnectedStatus(true);
            frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedNetDisconnect);
        }

        /// <summary>
        /// Called on load and again after preferences are saved with OK.
        /// </summary>
        private void SetHardwareStatus() {
            mnuHardwareInformation.Enabled = clsVappUserPreferences.GetInstance.hardwareAuthenticationIsEnabled;
        }

        /// <summary>
        /// true means ready to connect: Connect is shown, Disconnect is hidden, and account choice
        /// and preferences are unlocked. false is the exact reverse, used while connected.
        /// </summary>
        private void SetConnectedStatus(bool status) {
            try {
                if(InvokeRequired) {
                    this.Invoke(new MethodInvoker(() => SetConnectedStatus(status)));
                    return;
                }
            }
            catch {
                return;
            }
            btnConnect.Visible=status;
            btnDisconnect.Visible=!status;
            mnuConnectOpen.Enabled=status;
            mnuConnectClose.Enabled=!status;
            if(status) {
                // Connect
                cboAccount.Enabled=true;
                mnuPreferences.Enabled=true;
            }
            else {
                // Disconnect
                cboAccount.Enabled=false;
                mnuPreferences.Enabled=false;
            }
        }

        /// <summary>
        /// Rebuilds the combo box from the stored accounts. With defaultSelected, or when nothing
        /// was selected, it applies the stored default. Otherwise it keeps the previous index. An
        /// empty or null list leaves the box with no selection, and connect then sends the user to
        /// preferences.
        /// </summary>
        private void setupAccountSelector(Boolean defaultSelected) {
            accounts=clsVappUserPreferences.GetInstance.accounts;
            cboAccount.BeginUpdate();
            // Read before Clear, which resets the selection to -1.
            var selectedIndex=cboAccount.SelectedIndex;
            cboAccount.Items.Clear();
            if(accounts!=null&&accounts.Count!=0) {
                cboAccount.Items.AddRange(accounts.Select(x => x.name).ToArray());
                if(defaultSelected||selectedIndex==-1) {
                    var id = clsVappUserPreferences.GetInstance.defaultAccountIndex;
                    // A stored default past the end is reset to 0 and written back to preferences.
                    // For example, 3 with two accounts becomes 0.
                    if(id>=cboAccount.Items.Count) {
                        clsVappUserPreferences.GetInstance.defaultAccountIndex = 0;
                        id=0;
                    }
                    cboAccount.SelectedIndex=id;
                }
                else {
                    // Clamps to the last entry. For example, index 4 becomes 2 when the list has
                    // shrunk to three accounts.
                    if(selectedIndex>accounts.Count-1) {
                        selectedIndex=accounts.Count-1;
                    }
                    cboAccount.SelectedIndex=selectedIndex;
                }
            }
            cboAccount.EndUpdate();
        }

        /// <summary>
        /// Returns false for any result other than OK, and the password field changes only on OK.
        /// The window is disposed when the method returns.
        /// </summary>
        private Boolean inputPassword() {
            using var p = new frmVappPasswordWindow();
            var r = p.ShowDialog();
            if(r!=System.Windows.Forms.DialogResult.OK)
                return false;
            password=p.password;
            return true;
        }
        /// <summary>
        /// Must run after connect has assigned controller and while an account is selected, because
        /// both helpers index accounts by SelectedIndex.
        /// </summary>
        private clsVappConnectionController SetController() {
            controller.accountName=selectedAccountName();
            controller.userId=selectedUserId();
            controller.password=password;
            // A typed address is used only when the box is shown and not empty. Otherwise the host
            // comes from the hosts reader for the user ID.
            if(txtIpaddress.Visible&&txtIpaddress.Text!="") {
                controller.host=txtIpaddress.Text;
            }
            else {
                controller.host=clsVappHostsReader.addressForDomain(controller.userId);
            }
            controller.port=clsVappHostsReader.vngPortNumber;
            return controller;
        }

        private void connect() {
            // ログ 接続開始
            clsAppLog.GetInstance.saveOpeLog("Connect Start", "");
            // 設定ファイルのチェック
            if(cboAccount.SelectedIndex==-1) {
                frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedPleaseCreateAccount);
                // Profile設定ウィンドウを開く
                this.startProfileWindow();
                return;
            }
            if(inputPassword()==false) {
                return;
            }
            // Each attempt gets a new controller. The drop handler is bound to it so
            // connectionNetworkDisconnect can compare against the current field.
            controller=new clsVappConnectionController();
            // イベントの定義
            controller.connectionNetworkDisconnect=new delegateDidNetworkDisconnect(connectionNetworkDisconnect);
            //フォーム作ると、途中で抜け出た段階でControllerのメンバーが空になり認証できない状態になる。
            using(var p=new frmVappConnectionWindow()) {
                p.controller=SetController();
                // Blocks until the connection window closes: OK after a finished C-Plane, or
                // Cancel after a failure or a cancel.
                p.ShowDialog();
                clsVappLog.VappLog(String.Format("Result = {0}",p.DialogResult));
                if(p.DialogResult!=DialogResult.OK)
                    return;
            }
            // Success
            SetConnectedStatus(false);
        }

        /// <summary>
        /// Reached from the Disconnect button, menu item or Enter key, which
        /// SetConnectedStatus(false) makes available, or from closing while connected.
        /// </summary>
        private void disconnect() {
            // ログ 切断開始
            clsAppLog.GetInstance.saveOpeLog("Disconnect Start", "");
            controller.closeVpnConnection(true);
            // Once cleared, a later drop report from this controller fails the identity check, and
            // closing skips the confirmation.
            controller=null;
            SetConnectedStatus(true);
        }

        /// <summary>
        /// Both accessors need a valid SelectedIndex. At -1 the list indexer throws.
        /// </summary>
        private String selectedUserId() {
            return accounts[cboAccount.SelectedIndex].userID;
        }

        private String selectedAccountName() {
            return accounts[cboAccount.SelectedIndex].name;
        }

        private void startProfileWindow() {
            // ログ プリファレンス画面 起動開始
            clsAppLog.GetInstance.saveOpeLog("Preferences Window Open", "");
            using(var p = new frmVappPreferencesWindow()) {
                // The account list is rebuilt only on OK, keeping the current selection where it
                // still fits.
                if(p.ShowDialog(this) == DialogResult.OK) {
                    setupAccountSelector(false);
                    // ハードウェア認証
                    SetHardwareStatus();
                }
            }
        }
        #endregion "window"
        
        private void mnuPreferences_Click(object sender,System.EventArgs e) {
            startProfileWindow();
        }

        private void mnuSupportSite_Click(object sender,System.EventArgs e) {
            // ログ Supportリンク押下
            clsAppLog.GetInstance.saveOpeLog("Support site Show", "");
            Process.Start(Properties.Settings.Default.URL_FAQ);
        }

        private void mnuSaveNetwork_Click(object sender,System.EventArgs e) {
            // ログ 通信ログ保存
            clsAppLog.GetInstance.saveOpeLog("Save Network Statistics", "");
            // Each save uses a fresh logger and keeps it in the field.
            networkStatusLogger=new clsVappNetworkStatusLogController();
            networkStatusLogger.execute();
        }

        private void mnuCommunicationTest_Click(object sender,System.EventArgs e) {
            // ログ 通信テスト画面 起動開始
            clsAppLog.GetInstance.saveOpeLog("Communication Test Open", "");
            using frmVappCommunicationTesterWindow p=new frmVappCommunicationTesterWindow();
            p.ShowDialog();
        }

        private void mnuHardwareInformation_Click(object sender,EventArgs e) {
            // ログ ハードウェア情報画面 起動開始
            clsAppLog.GetInstance.saveOpeLog("Hardware Information Open", "");
            frmVappHardwareInformationWindow.getHardInfo.ShowDialog();
        }

        /// <summary>
        /// 「接続」の押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuConnectOpen_Click(object sender,EventArgs e) {
            connect();
        }

        /// <summary>
        /// 「切断」の押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuConnectClose_Click(object sender,EventArgs e) {
            disconnect();
        }


        private void frmVappMainView_FormClosing(object sender,FormClosingEventArgs e) {
            // Confirmation is asked only when a controller exists and reports a connection. Cancel
            // keeps the window open; otherwise it disconnects before the location is saved.
            if(controller!=null) {
                if(controller.ConnectedStatus) {
                    if(frmVappConfirmationWindow.showConfirmMessage(Properties.Resources.Msg_ExeClose)==DialogResult.Cancel) {
                        e.Cancel=true;
                        return;
                    }
                    disconnect();
                }
            }
            // Store Window location
            clsVappUserPreferences.GetInstance.MainWindowLocation=clsVappUtils.getWindowLocation(this);
        }

        private void frmVappMainView_KeyPress(object sender,KeyPressEventArgs e) {
            // KeyPreview is on, so Enter anywhere in the form toggles: connect when the Connect
            // button is visible, disconnect otherwise. Handled stops the key from reaching the
            // focused control.
            if(e.KeyChar=='\r') {
                e.Handled=true;
                if(btnConnect.Visible)
                    connect();
                else
                    disconnect();
                return;
            }
        }

        private void mnuVpnSetting_Click(object sender,EventArgs e) {
            clsAppLog.GetInstance.saveOpeLog("Vpn Setting View", "");
            clsVpnManagement.showSystemNetworkConfiguration();
        }

        private void mnuQuit_Click(object sender,EventArgs e) {
            // Close raises FormClosing, so quitting while connected goes through the same
            // confirmation.
            Close();
        }

        private void mnuAbout_Click(object sender,EventArgs e) {
            // ログ Aboutウィンドウ 起動開始
            clsAppLog.GetInstance.saveOpeLog("About Window Open", "");
            appDelegate.showAboutWindow();
        }

        private void btnDisconnect_Click(object sender,EventArgs e) {
            disconnect();
        }

        private void btnConnect_Click(object sender,EventArgs e) {
            connect();
        }
        //
        #endregion "method"
        //
    }
}
