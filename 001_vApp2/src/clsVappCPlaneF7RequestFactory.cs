/*
 * Builds the last request from header_f7.txt with the same fields as F6. It always takes the URI
 * from uplaneDic, so it needs the XML from a successful F5 and has no fallback to the To header.
 */
using System.Collections.Generic;

namespace vApp2
{
    class clsVappCPlaneF7RequestFactory : clsVappCPlaneRequestFactory
    {
        public string toF6 = "";
        public Dictionary<string, object> uplaneDic;

        public override byte[] create()
        {
            clsVappCPlaneContext cc = this.cplaneContext;
            string sipUri = clsXMLReader.retrieveForPath(this.uplaneDic, "VNAP.Node.VNCInfo.Tunnel.DstVNS.SIPURI").ToString();
            string header = string.Format(clsVappUtils.loadTemplateWithFilename("header_f7.txt"),
                sipUri, cc.ip, cc.port, cc.branch, cc.userID, cc.tagFrom, this.toF6, cc.callID);
            setupLogSendMessage(header);
            header = makeSendMessage(header);
            return System.Text.Encoding.UTF8.GetBytes(header);
        }
    }
}
