/*
 * Opens the About window and the license and privacy windows, keeping one instance of each form
 * and making a new one once the old one has been closed and disposed. Each display call wraps the
 * shared agreement form in a new agreement controller. checkAgreement runs the controller's modal
 * consent check, then drops both references so the next call starts with a new form.
 */
using System.Windows.Forms;

namespace vApp2 {
	/// <summary>
	/// アプリケーションデリゲートクラス
	/// </summary>
	public class clsAppDelegate {
	
		/// <summary>
		/// フォームのAboutダイアグの生成
		/// </summary>
		public frmVappAboutWindow aboutWindow;
		
		/// <summary>
		/// 使用許諾・プライバシーポリシーコントローラー
		/// </summary>
		public clsVappAgreementController agreementController;
		
		/// <summary>
		/// 使用許諾
		/// </summary>
		private frmVappAgreementWindow agreement;
		
		/// <summary>
		/// 使用許諾・プライバシーポリシーウィンドウの生成・取得
		/// </summary>
		private frmVappAgreementWindow createAgreementWindow()
		{
			// A modeless form is disposed when it is closed and cannot be shown again, so a
			// disposed instance is replaced. A window that is still open is returned as is, and
			// the caller brings it to the front.
			if (agreement == null || agreement.IsDisposed)
			{
				// 未生成or生成はされているがクローズ済み
				agreement = new frmVappAgreementWindow();
			}
			
			return agreement;
		}
		
		/// <summary>
		/// Aboutウィンドウの生成・取得
		/// </summary>
		private frmVappAboutWindow createAboutWindow()
		{
			if (aboutWindow == null || aboutWindow.IsDisposed)
			{
				// 未生成or生成はされているがクローズ済み
				aboutWindow = new frmVappAboutWindow();
			}
			
			return aboutWindow;
		}
		
		//----以下パブリック-----
		
		/// <summary>
		/// Aboutダイアグの表示
		/// </summary>
		public void showAboutWindow()
		{
			aboutWindow = createAboutWindow();
			aboutWindow.appDelegate = this;
			aboutWindow.Show();
			aboutWindow.Activate();
		}
		
		/// <summary>
		/// 使用許諾画面の表示
		/// </summary>
		public void showAgreementLicense()
		{
			agreementController = new clsVappAgreementController();
			agreementController.agreement = createAgreementWindow();
			agreementController.showAgreementWindow(EnumVappAgreementType.License);
		}
		
		/// <summary>
		/// プライバシーポリシー画面の表示
		/// </summary>
		public void showAgreementPrivacy()
		{
			agreementController = new clsVappAgreementController();
			agreementController.agreement = createAgreementWindow();
			agreementController.showAgreementWindow(EnumVappAgreementType.Privacy);
		}
		
		/// <summary>
		/// アグリーメントウィンドウで同意を得る
		/// </summary>
		public bool checkAgreement()
		{
			agreementController = new clsVappAgreementController();
			agreementController.agreement = createAgreementWindow();
			
			bool result = agreementController.execute();
			
			// Clearing the field makes the next license or privacy call build a new form instead
			// of reusing the one the modal dialog used.
			agreement = null;
			agreementController = null;
			
			return result;
		}
	}
}
