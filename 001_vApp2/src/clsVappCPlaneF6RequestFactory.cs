/*
 * Builds the request sent after F5 from header_f6.txt, addressed to a URI that is chosen by the
 * context status.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace vApp2
{
    class clsVappCPlaneF6RequestFactory : clsVappCPlaneRequestFactory
    {
        public string toF6 = "";
        public Dictionary<string, object> uplaneDic;

        public override byte[] create()
        {
            clsVappCPlaneContext cc = this.cplaneContext;
            string sipUri = this.sipUri();
            string header = string.Format(clsVappUtils.loadTemplateWithFilename("header_f6.txt"),
                sipUri, cc.ip, cc.port, cc.branch, cc.userID, cc.tagFrom, this.toF6, cc.callID);
            setupLogSendMessage(header);
            header = makeSendMessage(header);
            return System.Text.Encoding.UTF8.GetBytes(header);
        }

        string sipUri()
        {
            clsVappCPlaneContext cc = this.cplaneContext;
            string sipURI = null;
            if (cc.status == EnumCPlaneStatus.Failure)
            {
                Match match = Regex.Match(this.toF6, @"<(sip|sips):([^@]+@[^:^>]+)");
                if (match.Success)
                {
                    sipURI = string.Format("{0}:{1}", match.Groups[1].Value, match.Groups[2].Value);
                }
                else
                {
                    sipURI = "sips:vns@registrar.example";
                }
            }
            else
            {
                // Otherwise the URI is read from the XML parsed by F5, under this dotted path.
                sipURI = clsXMLReader.retrieveForPath(this.uplaneDic, "VNAP.Node.VNCInfo.Tunnel.DstVNS.SIPURI").ToString();
            }
            return sipURI;
        }
    }
}
