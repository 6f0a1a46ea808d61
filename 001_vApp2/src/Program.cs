/*
 * Runs the application as a single instance: if another process already holds the named mutex,
 * Main returns at once. Otherwise it upgrades stored settings once, attaches an app delegate to
 * the main window, and runs that window only when the agreement check passes.
 */
using System;
using System.Web;
using System.Threading;
using System.Windows.Forms;

namespace vApp2 {
    static class Program {
        /// <summary>
        ///  アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main() {
            // 二重起動防止
            var mutex=new System.Threading.Mutex(false,"L2TP Windows");
            // WaitOne with a zero timeout does not block. It returns false at once when another
            // instance owns the mutex.
            if(!mutex.WaitOne(0,false)) {
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var window = new frmVappMainView();
            window.appDelegate=new clsAppDelegate();

            // アップグレードチェック
            if(!Properties.Settings.Default.IsUpgrade) {
                // Upgrade pulls values from the previous settings version. The flag is then saved
                // so this runs only once.
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.IsUpgrade=true;
                Properties.Settings.Default.Save();
            }

            // 同意画面表示
            if(window.appDelegate.checkAgreement())
                Application.Run(window);
            // Reached both after the message loop ends and when agreement is refused. In both
            // cases this thread owns the mutex.
            mutex.ReleaseMutex();
        }
    }
}
