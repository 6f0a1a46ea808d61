/*
 * Checks account input by length and pattern: IDs of 1–32 characters shaped like local@domain, and
 * ASCII letter-and-digit passwords within configured length limits.
 */
using System.Text.RegularExpressions;

namespace vApp2
{
    class clsVappValidationUtils
    {
        // ユーザーIDバリデーション
        public static bool isValidUserId(string userId)
        {
            if( ( userId == null ) || ( userId.Length == 0 ) || ( userId.Length > 32 ) ) {
                return false;
            }

            // RFC-5322 spec (ID|@>ドメイン)
            return Regex.IsMatch( userId, @"^[0-9A-Za-z]+@([0-9A-Za-z\-]+\.)+[0-9A-Za-z\-]+$" );
        }

        // ガードボタン確認用パスワードバリデーション
        public static bool isValidPassword(string passtext)
        {
            if( ( passtext == null ) || ( passtext.Length < clsVappPreferences.passwordMinimumLength ) || ( passtext.Length > clsVappPreferences.passwordMaximumLength ) ) {
                return false;
            }

            // 英数字
            return Regex.IsMatch( passtext, @"^[0-9A-Za-z]*$" );

        }
    }
}
