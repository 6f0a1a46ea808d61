/*
 * Wraps three string helpers: an MD5 digest of the UTF-8 bytes shown as hex, and URL
 * percent-encoding and decoding through Uri.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace vApp2
{
    class clsVappTextUtils
    {
        public static string md5String(string str)
        {
            var hashed_data = Encoding.UTF8.GetBytes(str);
            byte [] md5_data;
            using (var md5 = new MD5CryptoServiceProvider()) {
                md5_data = md5.ComputeHash(hashed_data);
            }

            // BitConverter gives upper-case pairs joined by dashes, such as "AB-CD"; lowering and
            // dropping the dashes leaves 32 lowercase hex characters.
            return BitConverter.ToString(md5_data).ToLower().Replace("-","");
        }

        public static string encodeURL(string str)
        {
            return Uri.EscapeDataString(str);
        }

        public static string decodeURL(string str)
        {
            return Uri.UnescapeDataString(str);
        }

    }
}
