/*
 * Builds the first request. It fills body_f1.txt with the transaction ID and credentials, then
 * puts the body's UTF-8 byte length into header_f1.txt along with the context's routing and
 * identity fields. It logs the plain text and returns the result of makeSendMessage encoded as
 * UTF-8.
 */
using System.Text;

namespace vApp2
{
    class clsVappCPlaneF1RequestFactory : clsVappCPlaneRequestFactory
    {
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
            return string.Format(clsVappUtils.loadTemplateWithFilename("body_f1.txt"),
                cc.transactionID,
                cc.userID, cc.password);
        }

        string createHeaderForBody(string body)
        {
            clsVappCPlaneContext cc = this.cplaneContext;
            // Counts bytes, not characters: a body containing "é" counts that character as 2.
            int contentLength = System.Text.Encoding.UTF8.GetBytes(body).Length;
            return string.Format(clsVappUtils.loadTemplateWithFilename("header_f1.txt"),
                cc.inviteUserID, cc.ip, cc.port, cc.branch, cc.userID, cc.tagFrom, cc.callID, cc.userAgent, contentLength);
        }
    }
}
