/*
 * Turns PowerShell CLIXML into a JSON tree. ToJson parses the document and hands the first Obj
 * element to ProcessObj. ProcessObj fills one JSON node with a name, a fresh GUID key, an empty
 * value and a children array, recursing into nested objects. Keys are new on every call, so the
 * same input never yields identical JSON.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UniversalAutomation
{
    public class CliXmlToJson
    {
        /// <summary>
        /// Every CLIXML element is in this namespace, so each lookup below adds it as a prefix; a
        /// bare element name would find nothing.
        /// </summary>
        private static XNamespace ns = XNamespace.Get("http://schemas.microsoft.com/powershell/2004/04");

        public static string ToJson(string cliXml)
        {
            var jObject = new JObject();
            // Descendants runs in document order, so this is the outermost object; First throws
            // when the XML holds no Obj.
            var obj = XDocument.Parse(cliXml).Root.Descendants(ns + "Obj").First();
            ProcessObj(jObject, obj);
            return jObject.ToString(Formatting.None);
        }

        private static void ProcessObj(JObject jObject, XElement obj)
        {
            // Only the object's own ToString names it; the name falls back to the N attribute,
            // then to "object".
            var name = obj.Elements(ns + "ToString")?.FirstOrDefault()?.Value;
            if (name == null)
            {
                name = obj.Attributes("N")?.FirstOrDefault()?.Value;
            }

            if (name == null)
            {
                name = "object";
            }

            jObject["name"] = name;
            jObject["key"] = Guid.NewGuid().ToString();
            jObject["value"] = string.Empty;

            JArray items = new JArray();

            // Get named properties and their values.
            var props = obj.Element(ns + "Props");
            if (props != null)
            {
                foreach (var child in props.Elements())
                {
                    JObject item = new JObject();

                    // Check for nested values
                    if (child.Name.LocalName == "Obj")
                    {
                        ProcessObj(item, child);
                    }
                    else
                    {
                        // Get the object name
                        item["name"] = child.Attribute("N").Value;
                        item["key"] = Guid.NewGuid().ToString();
                        item["value"] = child.Value;
                    }

                    items.Add(item);
                }
            }

            // Process any invoked children
            var ie = obj.Element(ns + "IE");
            // IE and LST entries both become nodes named by their text with an empty value, added
            // after the properties in that order.
            if (ie != null)
            {
                foreach (var child in ie.Elements())
                {
                    JObject item = new JObject();
                    item["name"] = child.Value;
                    item["key"] = Guid.NewGuid().ToString();
                    item["value"] = string.Empty;
                    items.Add(item);
                }
            }

            // Get the named list
            var lst = obj.Element(ns + "LST");
            if (lst != null)
            {
                foreach (var child in lst.Elements())
                {
                    JObject item = new JObject();
                    item["name"] = child.Value;
                    item["key"] = Guid.NewGuid().ToString();
                    item["value"] = string.Empty;
                    items.Add(item);
                }
            }

            jObject["children"] = items;
        }

    }
}
