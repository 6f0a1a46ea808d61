/*
 * Modal password prompt. OK stays disabled until the text length lies within the configured
 * minimum and maximum. Pressing OK sets the OK result only if the validator also accepts the text;
 * otherwise an error alert is shown and the dialog stays open. Cancel logs and sets Cancel. The
 * caller reads password after an OK result.
 */
using System;
using System.Windows.Forms;

namespace vApp2 {
    internal partial class frmVappPasswordWindow:Form {
        public frmVappPasswordWindow() {
            InitializeComponent();
        }

        //
        #region "Property"
        //

        public string password {
            get {
                // Read live from the text box, so the caller must read it before the window is
                // disposed.
                return txtPassword.Text;
            }
        }
        //
        #endregion "Property"
        //

        //
        #region "method"
        //

        //
        #region "window"
        //

        /// <summary>
        /// 「キャンセル」を押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender,EventArgs e) {
            // ログ パスワード入力画面 抜け出し
            clsAppLog.GetInstance.saveOpeLog("input Password Cancel", "");
            this.DialogResult=System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// 「ＯＫ」を押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender,EventArgs e) {
            // The length bounds are already enforced by the button state. This adds the
            // validator's own rule.
            if(!clsVappValidationUtils.isValidPassword(this.password)) {
                frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedPasswdIsIncorrect);
                return;
            }
            this.DialogResult=System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// パスワードが入力された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPassword_TextChanged(object sender,EventArgs e) {
            // For example, if the minimum were 8 and the maximum 32, lengths 8 through 32 enable
            // OK, while 7 or 33 disable it.
            btnOk.Enabled=txtPassword.Text.Length>=clsVappPreferences.passwordMinimumLength&&!(txtPassword.Text.Length>clsVappPreferences.passwordMaximumLength);
        }
        //
        #endregion "window"
        //
        private void frmVappPasswordWindow_Load(Object sender,EventArgs e) {
            // Load runs after any TextChanged raised during setup, so OK starts disabled until the
            // user types.
            btnOk.Enabled=false;
        }

        //
        #endregion "method"
        //
    }
}
