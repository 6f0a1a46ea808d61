/*
 * Reads SIP response text through the stream factory and splits it into a status code, a header
 * dictionary and a body. initWithCPlaneContext must run before readResponseFromStream. The text
 * that call returns is then passed to parseResponse, which fills statusCode, headerDic and body.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace vApp2
{
    public class clsVappCPlaneResponseReader
    {
        public String logRecvString;

        public clsVappCPlaneContext cplaneContext;
        public clsVappStreamFactory StreamFactory;
        public String statusCode;
        // key->value
        public Dictionary<String, String> headerDic;
        public String body;
        public void initWithCPlaneContext(clsVappCPlaneContext cplaneContext, clsVappStreamFactory StreamFactory)
        {
            this.cplaneContext = cplaneContext;
            this.StreamFactory = StreamFactory;
        }
        public String readResponseFromStream()
        {
            String streamStr = this.StreamFactory.ReadResponse();
            // logRecvString holds just the first non-empty line, the status line, for logging.
            this.logRecvString = streamStr == null ? null : streamStr.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

            if (streamStr != null)
            {
                clsVappLog.VappLog("{0}recv SIP : {1} :{2}{3}", System.Environment.NewLine, clsVappLog.__func(), System.Environment.NewLine, streamStr);
            }
            return streamStr;
        }
        public void parseResponse(String streamStr)
        {

            // responseString separator
            String separator = "\r\n\r\n";
            // CRLF String
            String crlf = "\r\n";
            String rawHeader;

            // split header and body at the first separator
            int separatorIndex = streamStr.IndexOf(separator);

            // Without a blank line there is no body: body becomes null and the whole text is
            // treated as header.
            if (separatorIndex != -1)
            {
                this.body = streamStr.Substring(separatorIndex + separator.Length);
                rawHeader = streamStr.Substring(0, separatorIndex);
            }
            else { 
                this.body = null;
                rawHeader = streamStr;
            }

            // dictionary for header
            Dictionary<string, string> headerDic = new Dictionary<string, string>();

            // header CRLF split
            string[] headerArray = rawHeader.Split(new string[] { crlf }, StringSplitOptions.RemoveEmptyEntries);

            // counting array
            if (headerArray.Count() != 0)
            {
                this.statusCode = this.getStatusCode(headerArray[0]);
                String divider = ":";
                // Index 0 is the status line, and header lines without a colon are skipped. A
                // value keeps the text after the first colon, leading space included, so "To: a"
                // maps "To" to " a". A repeated header name makes Dictionary.Add throw
                // ArgumentException.
                for (int i = 1; i < headerArray.Count(); i++)
                {
                    int dividerIndex = headerArray[i].IndexOf(divider);
                    if (dividerIndex != -1) {

                        headerDic.Add(headerArray[i].Substring(0, dividerIndex), headerArray[i].Substring(dividerIndex + divider.Length));
                    }
                }
            }
            this.headerDic = headerDic;
        }

        public String getStatusCode(String streamStr) {

            // Splits on ASCII and ideographic spaces and takes the second token, so "SIP/2.0 200
            // OK" gives "200". A line with only one token throws IndexOutOfRangeException.
            return streamStr.Split(new String[] { " ", "\u3000" }, StringSplitOptions.RemoveEmptyEntries)[1];
        }
    }

    
}
