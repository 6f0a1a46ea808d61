/*
 * Builds the authenticated request in the same way as F1, but header_f4.txt also carries a digest
 * response. The digest is computed from the context and the realm, nonce and qop fields, which
 * default to empty and must be set before create is called.
 */
namespace vApp2
{
    class clsVappCPlaneF4RequestFactory : clsVappCPlaneRequestFactory
    {
        public string realm = "";
        public string nonce = "";
        public string qop = "";

        public override byte[] create()
        {
            string body = createBody();
            string header = createHeaderForBody(body) + body;
            setupLogSendMessage(header);
            header = makeSendMessage(header);
            return System.Text.Encoding.UTF8.GetBytes(header);
        }

        string createBody()
        {
            clsVappCPlaneContext cc = this.cplaneContext;
            return string.Format(clsVappUtils.loadTemplateWithFilename("body_f4.txt"),
                cc.transactionID,
                cc.userID, cc.password);
        }

        string createHeaderForBody(string body)
        {
            clsVappCPlaneContext cc = this.cplaneContext;
            int contentLength = System.Text.Encoding.UTF8.GetBytes(body).Length;
            string response = this.makeDigestResponse();
            return string.Format(clsVappUtils.loadTemplateWithFilename("header_f4.txt"),
                cc.inviteUserID, cc.ip, cc.port, cc.branch, cc.userID, cc.tagFrom, cc.callID, cc.userAgent, cc.userName, this.realm, this.nonce, this.qop, cc.cnonce, response, contentLength);
        }

        /// <summary>
        /// A1 = md5(userName:realm:password) and A2 = md5(INVITE:sip:inviteUserID); the response is
        /// md5(A1:nonce:00000001:cnonce:qop:A2), with the nonce count fixed at 00000001 and every
        /// hash made by clsVappTextUtils.md5String.
        /// </summary>
        string makeDigestResponse()
        {
            clsVappCPlaneContext cc = this.cplaneContext;
            string a1 = string.Format("{0}:{1}:", cc.userName, this.realm);
            a1 += this.makeDigestPassword();
            // Logs A1 with the password masked, and the response input with A1's hash masked.
            clsVappLog.VappLog(string.Format("a1: {0}:{1}:********", cc.userName, this.realm));
            a1 = clsVappTextUtils.md5String(a1);
            string a2 = string.Format("INVITE:sip:{0}", cc.inviteUserID);
            clsVappLog.VappLog(string.Format("a2: {0}", a2));
            a2 = clsVappTextUtils.md5String(a2);
            string value = a1 + string.Format(":{0}:00000001:{1}:{2}:{3}", this.nonce, cc.cnonce, this.qop, a2);
            // Substring(a1.Length) keeps the part after the hashed A1, which starts with the colon
            // before the nonce.
            clsVappLog.VappLog(string.Format("response: ********{0}", value.Substring(a1.Length)));
            return clsVappTextUtils.md5String(value);
        }

        // Hardware-based Authentication v1.0.3
        string makeDigestPassword()
        {
            clsVappCPlaneContext cc = this.cplaneContext;
            // With hardware authentication on, the stored hardware information and the marker
            // character are appended to the password, so "pw" and "0123abcd" give "pw0123abcd"
            // followed by the marker.
            if (clsVappUserPreferences.GetInstance.hardwareAuthenticationIsEnabled)
            {
                // NOTE: If you change this algorithm, you must also update the Virtual Desktop side account.
                return string.Format("{0}{1}\x000B", cc.password, clsVappUserPreferences.GetInstance.hardwareInformation);
            }
            else
            {
                return cc.password;
            }
        }
    }
}
