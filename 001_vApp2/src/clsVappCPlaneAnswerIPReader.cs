/*
 * Reads one response and looks for "ANSWER IP:<digits and dots> PORT:<digits>" anywhere in it,
 * storing both values as strings in the shared context; no data or no match marks the context as
 * failed.
 */
using System.Text.RegularExpressions;

namespace vApp2
{
    class clsVappCPlaneAnswerIPReader : clsVappCPlaneResponseReader
    {
        public EnumCPlaneResult execute()
        {
            clsVappCPlaneContext cc = this.cplaneContext;
            string response = this.readResponseFromStream();
            if (response == null)
            {
                cc.status = EnumCPlaneStatus.Failure;
                return EnumCPlaneResult.NoData;
            }
            Match match = Regex.Match(response, @"ANSWER IP:([0-9.]+) PORT:([0-9]+)");
            if (match.Success)
            {
                cc.ip = match.Groups[1].Value;
                cc.port = match.Groups[2].Value;
                cc.makeCallID();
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
