/*
 * Base for request builders that share a CPlane context and stream factory, with subclasses
 * producing the bytes to send in create. initWithCPlaneContext returns the instance so it can be
 * chained after construction.
 */
using System;

namespace vApp2
{
    public abstract class clsVappCPlaneRequestFactory
    {
        public vApp2.clsVappCPlaneContext cplaneContext;
        public clsVappStreamFactory StreamFactory;

        public string logSendMessage;

        public clsVappCPlaneRequestFactory initWithCPlaneContext(clsVappCPlaneContext cplaneContext, clsVappStreamFactory StreamFactory) {
            this.cplaneContext = cplaneContext;
            this.StreamFactory = StreamFactory;
            return this;
        }

        public void setupLogSendMessage(String msg) {

            // Keeps only the first line, so "INVITE x SIP/2.0\r\nVia: y" gives "INVITE x SIP/2.0".
            // A message without CRLF makes IndexOf return -1, and Substring then throws.
            logSendMessage = msg.Substring(0, msg.IndexOf("\r\n"));
        }

        public String makeSendMessage(String msg) {
            vApp2.clsVappCPlaneContext context = this.cplaneContext;
            String dummyData = "";
            // Dummy data is prepended only when insertion is enabled and the data is non-empty;
            // otherwise the message is returned as given.
            if (context.enableInsertionForRequest && context.dummyDataForRequest != null && context.dummyDataForRequest.Length > 0) { 
                dummyData = context.dummyDataForRequest;
            }
            clsVappLog.VappLog("{0}send SIP : {1} :{2}{3}", System.Environment.NewLine, clsVappLog.__func(), System.Environment.NewLine, dummyData + msg);
          

            return dummyData + msg;
        }
        public abstract byte[] create();
    }

}
