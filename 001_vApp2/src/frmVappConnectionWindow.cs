/*
 * Shows progress while a connection controller runs its C-Plane login on a background task, and
 * turns the controller's callbacks into this dialog's result. On Load it restores the saved
 * position, wires four delegates into the controller, and starts a task that pauses 400 ms and
 * then calls startConnection. Callbacks that arrive off the UI thread re-invoke themselves there.
 * Failure shows an alert and sets Cancel, success sets OK, and a controller cancel drops the
 * controller and sets Cancel. The opener must assign controller before showing the dialog.
 */
using System;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace vApp2 {
    public partial class frmVappConnectionWindow:Form {
        /// <summary>
        /// Assigned by the opener before ShowDialog, because Load dereferences it at once. The
        /// cancel callback sets it to null.
        /// </summary>
        public clsVappConnectionController controller;

        public frmVappConnectionWindow() {
            InitializeComponent();
        }
        //
        #region "method"
        //

        //
        #region "window"
        //

        /// <summary>
        /// password input window loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmVappConnectionWindow_Load(Object sender,EventArgs e) {
            clsVappUtils.setWindowLocation(this,clsVappUserPreferences.GetInstance.ConnectionWindowLocation);
            lblMessage.Text=Properties.Resources.Msg_Connecting;
            // The bar starts at zero each time the window loads, so progress callbacks move it
            // from 0 upward.
            prgStatus.Value=0;

            initConnection();
        }

        /// <summary>
        /// The delegates are assigned before the task starts, so callbacks raised from
        /// startConnection always find a handler.
        /// </summary>
        private void initConnection() {
            // C-Plane Delegate
            controller.connectionControllerDidFinishCPlane=new delegateDidFinishCPlane(connectionControllerDidFinishCPlane);
            controller.connectionControllerFailed=new delegateFailed(connectionControllerFailed);
            controller.connectionControllerDidCancel=new delegateDidCancel(connectionControllerDidCancel);
            controller.connectionControllerProgress=new delegateProgress(connectionControllerProgress);

            // Asynchronously
            Task.Factory.StartNew(() => {
                //C-Plane認証前に一拍置かないとプログレスバーのアニメーションが見えない
                Task.Delay(400).Wait();
                // A Cancel during the pause finds no C-Plane to stop, so the connection is not started.
                if(!btnCancel.Enabled) return;
                // Start C-Plane login
                clsAppLog.GetInstance.saveComLog("C-Plane Task Start", "");
                // Runs on the task's thread, not the UI thread. The log line after it only marks
                // when this call has returned.
                controller.startConnection();
                clsAppLog.GetInstance.saveComLog("C-Plane Task End", "");
            });
        }

        /// <summary>
        /// 「キャンセル」ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(Object sender,EventArgs e) {
            // The button's DialogResult is Cancel, so the modal dialog closes with Cancel after
            // this handler returns, whatever the controller does next. Disabling the button also
            // prevents a second click from calling chancel again.
            btnCancel.Enabled=false;
            clsAppLog.GetInstance.saveOpeLog("Connect Cancel", "");
            controller.chancel();
        }
        //
        #endregion "window"
        //

        //
        #region "C-Plane"
        //

        /// <summary>
        /// C-Planeでエラーが発生
        /// </summary>
        /// <param name="resultCode"></param>
        /// <returns></returns>
        private string messageForCPlaneWithResultCode(EnumCPlaneManagerResult resultCode) {
            // Maps a failure code to a resource message. Any code not listed, including Success or
            // others, falls back to the generic connect-failure message.
            switch(resultCode) {
                case EnumCPlaneManagerResult.Timeout:
                    return Properties.Resources.Msg_FailedTimeout;
                case EnumCPlaneManagerResult.UserForbidden:
                    return Properties.Resources.Msg_FailedF2_403;
                case EnumCPlaneManagerResult.UserAuthFailure:
                    return Properties.Resources.Msg_FailedF5_407;
                case EnumCPlaneManagerResult.UserNotFound:
                    return Properties.Resources.Msg_FailedF5_404;
                case EnumCPlaneManagerResult.ServerIsBusy:
                    return Properties.Resources.Msg_FailedF5_486;
                case EnumCPlaneManagerResult.VpnConnectFailure:
                    return Properties.Resources.Msg_FailedVpnConnect;
                case EnumCPlaneManagerResult.VpnSecurityFailure:
                    return Properties.Resources.Msg_FailedVpnSecurity;
                default:
                    return Properties.Resources.Msg_FailedConnect;
            }
        }
        //
        #endregion "C-Plane"
        //
        //
        #endregion "method"
        //

        //
        #region "C-Plane"
        //

        //
        #region "Delegate"
        //

        /// <summary>
        /// C-Plane通信 逐次処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="progress"></param>
        public void connectionControllerProgress(clsVappConnectionController sender,float progress) {
            // Progress is a fraction. For example, 0.35 becomes 35 on a bar with the default
            // maximum of 100, and the cast truncates, so 0.999 shows 99. Values must stay within 0
            // to 1, or setting Value throws.
            try {
                if(InvokeRequired) {
                    this.Invoke(new MethodInvoker(() => connectionControllerProgress(sender, progress)));
                    return;
                }
            }
            catch {
                // If Invoke fails, for example once the form's handle is gone, the update is
                // dropped silently.
                return;
            }
            prgStatus.Value=(int)(progress*100);
            return;
        }

        /// <summary>
        /// C-Plane通信 失敗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="resultCode"></param>
        public void connectionControllerFailed(clsVappConnectionController sender,EnumCPlaneManagerResult resultCode) {
            // Raised on the connecting task's thread: the alert and the result belong to the UI thread.
            try {
                if(InvokeRequired) {
                    this.Invoke(new MethodInvoker(() => connectionControllerFailed(sender, resultCode)));
                    return;
                }
            }
            catch {
                return;
            }
            // The alert is modal, so DialogResult is set, and the window closes, only after the
            // user dismisses it.
            frmVappAlertWindow.showErrorMessage(messageForCPlaneWithResultCode(resultCode));
            // Result : 失敗
            this.DialogResult=System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// C-Plane通信 成功
        /// </summary>
        /// <param name="controller"></param>
        public void connectionControllerDidFinishCPlane(clsVappConnectionController controller) {
            // This method does not marshal itself. It only logs the result and then hands off to
            // completeWindowDidEnd, which switches to the UI thread.
            clsVappLog.VappLog(String.Format("{0} C-Plane Result: {1}",clsVappLog.__func(1),controller.cplaneResult));
            completeWindowDidEnd();
        }

        private void completeWindowDidEnd() {
            // Raised on the connecting task's thread: the result belongs to the UI thread.
            try {
                if(InvokeRequired) {
                    this.Invoke(new MethodInvoker(completeWindowDidEnd));
                    return;
                }
            }
            catch {
                // As with the other callbacks, an Invoke failure leaves the result unset.
                return;
            }
            // Result : C-Plane通信終了
            this.DialogResult=DialogResult.OK;
        }

        /// <summary>
        /// 認証を中止
        /// </summary>
        /// <param name="sender"></param>
        public void connectionControllerDidCancel(clsVappConnectionController sender) {
            // 認証クラスの破棄
            controller=null;
            // Result : キャンセル
            this.DialogResult=System.Windows.Forms.DialogResult.Cancel;
        }
        //
        #endregion "Delegate"
        //
        #endregion "C-Plane"
        //



        private void frmVappConnectionWindow_FormClosing(Object sender,FormClosingEventArgs e) {
            // Store Window location
            clsVappUserPreferences.GetInstance.ConnectionWindowLocation=clsVappUtils.getWindowLocation(this);
        }

    }
}
