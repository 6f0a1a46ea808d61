/*
 * Reads the reply to the authenticated request. A 200 reply with a body is parsed from XML into
 * uplaneDic for the later requests; anything else marks the context as failed.
 */
using System.Collections.Generic;

namespace vApp2
{
    class clsVappCPlaneF5ResponseReader : clsVappCPlaneResponseReader
    {
        public string toF6;
        public Dictionary<string, object> uplaneDic;

        public EnumCPlaneResult execute()
        {
            clsVappCPlaneContext cc = this.cplaneContext;
            string response = this.readResponseFromStream();
            if (response == null)
            {
                cc.status = EnumCPlaneStatus.Failure;
                return EnumCPlaneResult.NoData;
            }
            this.parseResponse(response);
            // Taken before the status check, so a failed reply still leaves its To header in toF6.
            this.toF6 = this.headerDic["To"];
            if (this.statusCode == "200" && this.body != null)
            {
                this.uplaneDic = clsXMLReader.dictionaryForXMLString(this.body);
                return EnumCPlaneResult.Success;
            }
            else
            {
                cc.status = EnumCPlaneStatus.Failure;
                return EnumCPlaneResult.Failure;
            }
        }
    }
}
