/*
 * Resolves the server address for a domain from the Hosts dictionary in the Hosts.plist template,
 * falling back to the CPLANE_VNG_HOST setting. The port and the address-input flag come straight
 * from application settings. addressForDomain finds the longest Hosts key that is a suffix of the
 * domain, and uses that entry's Address value when one is present.
 */
using System.Collections.Generic;
using System.Linq;

namespace vApp2
{
    class clsVappHostsReader
    {
        public static string defaultVNGAddress
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.CPLANE_VNG_HOST;
            }
        }

        public static int vngPortNumber
        {
            get
            {
                return global::vApp2.Properties.Settings.Default.CPLANE_VNG_PORT;
            }
        }

        private static Dictionary<string, object> getHosts()
        {
            // getHosts returns null when the template can't be loaded or has no Hosts key;
            // addressForDomain then keeps the default address.
            string text = clsVappUtils.loadTemplateWithFilename("Hosts.plist");
            Dictionary<string, object> dictionary = null;

            if (text != null)
            {
                Dictionary<string, dynamic> dictionary2 = clsXMLReader.XmlToDictionary_Pair(text);

                if (dictionary2.ContainsKey("Hosts"))
                {
                    dictionary = dictionary2["Hosts"];
                }
            }
            return dictionary;
        }

        public static bool showAddressInput()
        {
            return global::vApp2.Properties.Settings.Default.ShowAddressInput;
        }

        public static string addressForDomain(string domain)
        {
            string address = defaultVNGAddress;
            Dictionary<string, object> hosts = getHosts();

            if (hosts != null)
            {
                string text = hostForDomain(hosts, domain);

                // An empty result means no key matched the end of the domain.
                if (text != "" && hosts.ContainsKey(text))
                {
                    dynamic val = hosts[text];

                    if (val.ContainsKey("Address"))
                    {
                        address = (val["Address"]);
                    }
                }
            }
            return address;
        }

        private static string hostForDomain(Dictionary<string, object> dic, string host)
        {
            string result = "";

            List<string> arrHostKeys = dic.Keys.ToList<string>();

            // Comparer の戻り値の符号が反転して見えるのでDESC、処理の動きは入力配列をレンジに降順並べ替えてる。
            arrHostKeys.Sort(delegate(string a, string b)
            {
                // Longer keys sort first. With keys "b.c" and "a.b.c", host "x.a.b.c" matches
                // "a.b.c" before "b.c" is tried.
                return (b.Length - a.Length);
            });

            foreach (string tmpKey in arrHostKeys)
            {
                if (host.EndsWith(tmpKey))
                {
                    result = tmpKey;
                    break;
                }
            }

            return result;
        }
    }
}
