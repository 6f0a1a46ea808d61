/*
 * Holds one user account's name and ID. It can be built from the two strings or from a dictionary
 * with "name" and "id" keys. descriptionDictionary produces such a dictionary, with an added
 * ".class" entry holding the type name.
 */
using System.Collections.Generic;

namespace vApp2
{
    class clsVappUserAccount
    {

        private const string DICTIONARY_KEY_NAME = "name";
        private const string DICTIONARY_KEY_ACCOUNT_ID = "id";
        private const string DICTIONARY_KEY_CLASS = ".class";

        public clsVappUserAccount(string name, string userID)
        {
            this.name = name;
            this.userID = userID;
        }

        public clsVappUserAccount(Dictionary<string, string> dict)
        {

            // A missing "name" or "id" key makes the indexer throw KeyNotFoundException; other
            // keys, such as ".class", are ignored.
            this.name = dict[clsVappUserAccount.DICTIONARY_KEY_NAME];
            this.userID = dict[clsVappUserAccount.DICTIONARY_KEY_ACCOUNT_ID];
        }


        private string description()
        {
            return string.Format("name={0},userID={1}", this.name, this.userID);
        }

        private clsVappUserAccount copyWithZone()
        {
            // The copy is a new object holding the same string references.
            return new clsVappUserAccount(this.name, this.userID);
        }

        private Dictionary<string, string> descriptionDictionary()
        {

            Dictionary<string, string> dict = new Dictionary<string, string>();

            dict.Add(clsVappUserAccount.DICTIONARY_KEY_CLASS, typeof(clsVappUserAccount).Name);
            dict.Add(clsVappUserAccount.DICTIONARY_KEY_NAME, this.name);
            dict.Add(clsVappUserAccount.DICTIONARY_KEY_ACCOUNT_ID, this.userID);

            return dict;
        }

        public string name;
        public string userID;
    }
}
