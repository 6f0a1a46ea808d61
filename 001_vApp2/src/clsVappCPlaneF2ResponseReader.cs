/*
 * Reads the reply to the first request and accepts only status 407. It keeps the raw text in the
 * response field and the parameters of the Proxy-Authenticate header in authenticate; any other
 * status or an empty read marks the context as failed.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace vApp2
{
    class clsVappCPlaneF2ResponseReader : clsVappCPlaneResponseReader
    {
        public string response = "";
        public Dictionary<string, string> authenticate;

        public EnumCPlaneResult execute()
        {
            clsVappCPlaneContext cc = this.cplaneContext;
            string response = this.readResponseFromStream();
            if (response == null)
            {
                cc.status = EnumCPlaneStatus.Failure;
                return EnumCPlaneResult.NoData;
            }
            // Stored before parsing, so the raw reply stays available even when the status check
            // fails.
            this.response = response;
            this.parseResponse(response);
            if (this.statusCode == "407")
            {
                this.setAuthenticateValue(this.headerDic["Proxy-Authenticate"]);
                return EnumCPlaneResult.Success;
            }
            else
            {
                cc.status = EnumCPlaneStatus.Failure;
                return EnumCPlaneResult.Failure;
            }
        }

        /// <summary>
        /// Splits on commas and then on the first "=". A quoted value that contains a comma is cut
        /// short. Pairs without a value are skipped, and a later duplicate key wins.
        /// </summary>
        void setAuthenticateValue(string authenticateLine)
        {
            // Example: 'Digest realm="r1", nonce="n1", qop="auth"' loses "Digest" and ends up as
            // realm=r1, nonce=n1, qop=auth after the splits below; the Digest removal ignores case
            // and applies anywhere in the line.
            string optString = Regex.Replace(Regex.Replace(authenticateLine, @"Proxy - Authenticate:", "", RegexOptions.IgnoreCase), @"Digest", "", RegexOptions.IgnoreCase).Trim();
            string[] argument = optString.Split(new[] { @"," }, System.StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, string> answer = new Dictionary<string, string>();
            for (int i = 0; i < argument.Length; ++i)
            {
                argument[i].Trim();
                string[] kv = argument[i].Trim().Split(new[] { @"=" }, 2, System.StringSplitOptions.RemoveEmptyEntries);
                if (kv.Length < 2)
                {
                    continue;
                }
                string k = kv[0].Trim();
                // Only surrounding double quotes are stripped, and only after whitespace is
                // trimmed.
                string v = kv[1].Trim().Trim(new char[] { '\"' });
                clsVappLog.VappLog(string.Format("k:{0}, v:{1}", k, v));
                answer[k] = v;
            }
            this.authenticate = answer;
        }
    }
}
