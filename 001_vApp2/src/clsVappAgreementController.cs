/*
 * Decides whether the user must accept the license again, and shows the agreement form either as a
 * modal consent dialog or in display-only mode. execute compares the stored accepted version with
 * the running application version. When the stored one is empty or sorts lower, it shows the
 * license modally and, on OK, stores the current version, so the prompt stays away until the
 * version changes. The caller must set the agreement field before any call.
 */
namespace vApp2 {
	/// <summary>
	/// 使用許諾・プライバシーポリシーECクラス
	/// </summary>
	public class clsVappAgreementController {
	
		/// <summary>
		/// 使用許諾・プライバシーポリシーウィンドウ
		/// </summary>
		public frmVappAgreementWindow agreement;
		
		/// <summary>
		/// 実行
		/// </summary>
		public bool execute()
		{
			bool result = true;
			
			if (checkAgreementVersion() == true)
			{
				// 更新あり
				result = inputAgreementWindow();
			}
			
			return result;
		}
		
		/// <summary>
		/// アグリメントダイアログの使用が前回から更新されたかの判定
		/// </summary>
		/// <returns>true: 更新あり</returns>
		private bool checkAgreementVersion()
		{
			string version = clsVappUserPreferences.GetInstance.AgreementVersion;
			return isNotLatestVersion(version);
		}
		
		/// <summary>
		/// ライセンスを表示し、ユーザの承認を得る
		/// </summary>
		/// <returns>true: 承認 false :キャンセル</returns>
		public bool inputAgreementWindow()
		{
			// falseをデフォルトにしてキャンセルしたときの処理を省く
			bool result = false;
			
			// ライセンスを表示モード
			agreement.agreementType = EnumVappAgreementType.License;
			agreement.displayOnly = false;
			agreement.setLicenseInfo();
			
			if (agreement.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// ライセンスに同意
				string agreementVersion = clsVappUtils.applicationVersion;
				
				clsVappUserPreferences.GetInstance.AgreementVersion = agreementVersion;
				
				result = true;
			}
			
			return result;
		}
		
		/// <summary>
		/// 使用許諾ウィンドウの表示
		/// </summary>
		public void showAgreementWindow(EnumVappAgreementType type)
		{
			// 表示オンリーモード
			agreement.displayOnly = true;
			agreement.agreementType = type;
			
			if (type == EnumVappAgreementType.License)
			{
				agreement.setLicenseInfo();
			}
			else
			{
				agreement.setPolicyInfo();
			}
			
			agreement.Show();
			agreement.Activate();
		}
		
		/// <summary>
		/// 指定バージョンが最新版か
		/// </summary>
		/// <param name="version">バージョン</param>
		/// <returns>true: 最新版ではない false: 最新版</returns>
		public bool isNotLatestVersion(string version)
		{
			string current = clsVappUtils.applicationVersion;
			if (version == "")
			{
				// バージョンの記録がない場合は、必ず新しいと判定
				return true;
			}
			else
			{
				// String comparison, not numeric: stored "1.2.0" against current "1.3.0" is
				// negative and prompts; an equal or higher stored version returns false.
				return version.CompareTo(current) < 0;
			}
		}		
	}
}
