/*
 * Converts XML and JSON text into nested Dictionary<string, object> trees and reads values back
 * out by a dotted path. XmlToDictionary_Pair reads a key/value layout in which each key element
 * names the element that follows it. dictionaryForXMLString uses element names as keys and turns
 * repeated names into lists. JsonToDictionary reads JSON through the framework's JSON-to-XML
 * reader into a single flat level. retrieveForPath walks any of these results but descends only
 * through nested dictionaries, and all methods are static with no state kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.Serialization.Json;

namespace vApp2
{
    class clsXMLReader
    {
        /// <summary>
        /// Parsing starts at the root's first child, so the root element and any later siblings of
        /// that child are not read. Example:
        /// &lt;r&gt;&lt;dict&gt;&lt;key&gt;A&lt;/key&gt;&lt;string&gt;x&lt;/string&gt;&lt;/dict&gt;&lt;/r&gt;
        /// gives {"A": "x"}.
        /// </summary>
        public static Dictionary<string, object> XmlToDictionary_Pair(string xmlText)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();

            var bytes = Encoding.UTF8.GetBytes(xmlText);
            MemoryStream stream = new MemoryStream(bytes, true);

            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver set, the load does not fetch external DTDs or entities.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(stream);

            ReadXML_Pair(xmlDocument.DocumentElement.FirstChild, dic);

            return dic;
        }

        /// <summary>
        /// Walks one level of children in order. A key element sets the name used by every
        /// following value until the next key, and dict recurses into a new dictionary. true and
        /// false become bools, and any other element stores its InnerText as a string, so
        /// &lt;integer&gt;5&lt;/integer&gt; gives "5" and an array gives its children's text run
        /// together. Because Add is used, a name that repeats within one level throws
        /// ArgumentException.
        /// </summary>
        private static void ReadXML_Pair(XmlNode parentNode, Dictionary<string, object> dic)
        {
            string nodeKey = "";

            foreach (XmlNode node in parentNode.ChildNodes)
            {

                if (node.GetType().Equals(typeof(XmlComment)))
                {
                    continue;
                }

                // Text, CDATA, whitespace and similar nodes carry a Value and are skipped, so only
                // elements, whose Value is null, reach the switch.
                if (node.Value != null)
                {
                    continue;
                }

                switch (node.Name)
                {
                    case "key":
                        nodeKey = node.InnerText;
                        break;

                    case "dict":
                        Dictionary<string, object> childDic = new Dictionary<string, object>();
                        ReadXML_Pair(node, childDic);
                        dic.Add(nodeKey, childDic);
                        break;

                    case "true":
                        dic.Add(nodeKey, true);
                        break;

                    case "false":
                        dic.Add(nodeKey, false);
                        break;

                    default:
                        dic.Add(nodeKey, node.InnerText);
                        break;

                }
            }

            return;
        }

        /// <summary>
        /// The result holds a single key, the root element's name. Example:
        /// &lt;r&gt;&lt;a&gt;1&lt;/a&gt;&lt;a&gt;2&lt;/a&gt;&lt;b/&gt;&lt;/r&gt; gives {"r": {"a":
        /// ["1", "2"], "b": {}}}.
        /// </summary>
        public static Dictionary<string, object> dictionaryForXMLString(string xmlText, string error = null)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();


            var bytes = Encoding.UTF8.GetBytes(xmlText);
            MemoryStream stream = new MemoryStream(bytes, true);

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(stream);

            ReadXML(xmlDocument.DocumentElement, dic);

            return dic;

        }

        /// <summary>
        /// An element whose only child is text stores that text under its own name. Any other node,
        /// including an empty element, becomes a dictionary filled by recursing into each child.
        /// Non-element children that reach the recursion, such as a text node beside elements, have
        /// no children, so they are stored as empty dictionaries under names like #text.
        /// </summary>
        private static void ReadXML(XmlNode parentNode, Dictionary<string, object> dic)
        {

            if (parentNode.ChildNodes.Count == 1
                && parentNode.ChildNodes[0].NodeType.Equals(XmlNodeType.Text))
            {


                // A repeated name turns the entry into a List<object>: the second value wraps the
                // first in a new list, and later values are appended to it.
                if (dic.ContainsKey(parentNode.Name))
                {
                    dynamic superNodes = dic[parentNode.Name];

                    if (superNodes.GetType() != typeof(List<object>))
                    {
                        var childrenNodes = new List<object>();
                        childrenNodes.Add(superNodes);
                        childrenNodes.Add(parentNode.ChildNodes[0].Value);
                        dic[parentNode.Name] = childrenNodes;
                    }
                    else
                    {
                        superNodes.Add(parentNode.ChildNodes[0].Value);
                    }
                }
                else
                {
                    dic.Add(parentNode.Name, parentNode.ChildNodes[0].Value);
                }
            }
            else
            {

                Dictionary<string, object> childDic = new Dictionary<string, object>();

                foreach (var childNode in parentNode.ChildNodes)
                {
                    ReadXML((XmlNode)childNode, childDic);
                }

                // Nested elements repeat the same way: the second one with this name replaces the
                // dictionary with a list holding both, and later ones are appended through the
                // dynamic Add.
                if (dic.ContainsKey(parentNode.Name))
                {
                    dynamic superNode = dic[parentNode.Name];

                    if (superNode.GetType() == typeof(Dictionary<string, object>))
                    {
                        var nodeCandidates = new List<Dictionary<string, object>>();
                        nodeCandidates.Add(superNode);
                        nodeCandidates.Add(childDic);
                        dic[parentNode.Name] = nodeCandidates;
                    }
                    else
                    {
                        superNode.Add(childDic);
                    }

                }
                else
                {
                    dic.Add(parentNode.Name, childDic);
                }
            }


            return;
        }

        /// <summary>
        /// Produces one flat level, with every text value stored under the name of the element that
        /// holds it. Nested members therefore share a single dictionary, and a later value with the
        /// same key replaces an earlier one. Example: {"a":{"b":"x"},"n":5} gives {"b": "x", "n":
        /// "5"}. Numbers stay strings, and null or empty containers add nothing because they
        /// produce no text.
        /// </summary>
        public static Dictionary<string, object> JsonToDictionary(string JsonText)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(JsonText), XmlDictionaryReaderQuotas.Max);
            string key = "";

            // Consumes the outer root element so that the loop starts at its first member.
            reader.Read();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {

                    case XmlNodeType.Element:
                        if (reader.Depth != 0)
                        {
                            key = reader.Name;
                            // When an item attribute is present, its value is the key in place of
                            // the element name.
                            if (reader.MoveToAttribute("item"))
                            {
                                key = reader.Value;
                            }
                        }

                        break;

                    case XmlNodeType.Text:

                        // The text "true" or "false", whether it came from a JSON bool or a JSON
                        // string, becomes a bool. A repeated name overwrites, as for any other value.
                        switch (reader.Value)
                        {
                            case "true":
                                dic[key] = true;
                                break;

                            case "false":
                                dic[key] = false;
                                break;

                            default:
                                dic[key] = reader.Value;
                                break;
                        }

                        break;
                }
                
            }

            return dic;
        }

        /// <summary>
        /// Splits the path on dots, ignoring empty parts, and descends while each value is a nested
        /// dictionary. It returns the first value that is not a dictionary, even if parts of the
        /// path remain. It returns the last dictionary reached when every part names one, and an
        /// empty string when a key is missing or dic is null. Example: with {"a": {"b": "x"}},
        /// "a.b" and "a.b.c" give "x", "a" gives the inner dictionary and "a.z" gives "". Lists are
        /// returned whole, not indexed.
        /// </summary>
        public static object retrieveForPath(Dictionary<string, object> dic, string navPath)
        {
            object result = "";

            string[] navKeys = navPath.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            if (dic != null)
            {

                Dictionary<string, object> currentDic = dic;
                int i = 0;

                for (; i < navKeys.Length; i++)
                {
                    var key = navKeys[i];

                    if (currentDic.ContainsKey(key) == false)
                    {
                        break;
                    }

                    if (currentDic[key].GetType() == typeof(Dictionary<string, object>))
                    {
                        currentDic = (Dictionary<string, object>)currentDic[key];
                    }
                    else
                    {
                        result = currentDic[key];
                        break;
                    }

                }

                // i reaches the key count only when no break happened, meaning every key led to a
                // dictionary; an empty path therefore returns dic itself.
                if (i == navKeys.Length)
                {
                    return currentDic;
                }

            }

            return result;

        }
    }
}
