/*
 * Builds a header-only request from header_f3.txt with the context's addresses, branch, tag and
 * call ID; unlike F1 and F4 it has no body, user agent or content length.
 */
namespace vApp2
{
    class clsVappCPlaneF3RequestFactory : clsVappCPlaneRequestFactory
    {
        public override byte[] create()
        {
            clsVappCPlaneContext cc = this.cplaneContext;
            string header = string.Format(clsVappUtils.loadTemplateWithFilename("header_f3.txt"),
                cc.inviteUserID, cc.ip, cc.port, cc.branch, cc.userID, cc.tagFrom, cc.callID);
            setupLogSendMessage(header);
            header = makeSendMessage(header);
            return System.Text.Encoding.UTF8.GetBytes(header);
        }
    }
}
