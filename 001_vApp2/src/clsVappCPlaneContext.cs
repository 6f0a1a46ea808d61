/*
 * Holds the shared state of one C-plane session: credentials, addresses and the random identifiers
 * that the request factories and response readers read or update through cplaneContext. The
 * constructor derives the user name, the invitee ID and all random values from the user ID. ip,
 * port and callID are filled in later, when the server address is read.
 */
using System.Collections.Generic;

namespace vApp2
{
    // this class has all of information to be used for CPlane.
    public class clsVappCPlaneContext
    {
        public EnumVappCPlaneVNCType vncType = EnumVappCPlaneVNCType.Windows;
        public bool enableInsertionForRequest;
        public string dummyDataForRequest;
        public string userID;
        public string password;
        public string userAgent;
        public string transactionID;
        public string ip;
        public string port;
        public string userName;
        public string inviteUserID;
        public string callID;
        public string tagFrom;
        public string branch;
        public string cnonce;

        // EnumCPlaneStatus will be use to pass result of Cplane simulator with UI layer.
        public EnumCPlaneStatus status = EnumCPlaneStatus.Failure;

        public clsVappCPlaneContext(string userid, string password)
        {
            this.userID = userid;
            this.password = password;
            string[] names = userid.Split(new[] { "@" }, System.StringSplitOptions.RemoveEmptyEntries);
            this.userName = names[0];
            this.inviteUserID = string.Format("vns@{0}", names[1]);
            this.cnonce = clsVappUtils.get16RandomString();
            this.tagFrom = string.Format("{0:00000000}", clsVappUtils.random_int(100000000));
            // Must run after inviteUserID is set, because the hashed text includes it.
            this.transactionID = this.makeTransactionID();
            this.status = EnumCPlaneStatus.Success;
            this.makeBranch();
        }

        public void makeCallID()
        {
            // Call only after ip is set; the call ID ends with "@" followed by that address.
            this.callID = string.Format("{0}@{1}", clsVappUtils.get16RandomString(), this.ip);
        }

        public void makeBranch()
        {
            this.branch = string.Format("z9hG4bK{0}", clsVappUtils.get16RandomString());
        }

        string makeTransactionID()
        {
            return clsVappTextUtils.md5String(string.Format("sips:{0}sips:{1}Transaction{2:0000}", userID, this.inviteUserID, clsVappUtils.random_int(10000)));
        }

        private Dictionary<string, object> descriptionDictionary()
        {
            return new Dictionary<string, object>()
            {
                { "vncType", this.vncType },
                { "enableInsertionForRequest", this.enableInsertionForRequest },
                { "dummyDataForRequest", this.dummyDataForRequest},
                { "userID", this.userID},
                { "password", this.password},
                { "userAgent", this.userAgent},
                { "transactionID", this.transactionID},
                { "ip", this.ip},
                { "port", this.port},
                { "userName", this.userName},
                { "inviteUserID", this.inviteUserID},
                { "callID", this.callID},
                { "tagFrom", this.tagFrom},
                { "branch", this.branch},
                { "cnonce", this.cnonce},
                { "status", this.status},
            };
        }
    }
}
