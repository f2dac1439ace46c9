// Stand-in for the model helper library (Vector.ODX201Access): SHORT-NAME, LANGUAGE and hex text checks.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201Access
{
    public static class RegexHelper
    {
        private static readonly Regex language = new Regex(@"^[a-z]{3}\z");
        private static readonly Regex shortName = new Regex(@"^[a-zA-Z0-9_]+\z");

        /// <summary>True for an ISO 639-2/T language code: three lower-case letters.</summary>
        public static bool MatchRegexLanguage(string text)
        {
            return text != null && language.IsMatch(text);
        }

        /// <summary>True for a SHORT-NAME of letters, digits and underscores; false for null or "".</summary>
        public static bool MatchRegexShortname(string text)
        {
            return text != null && shortName.IsMatch(text);
        }
    }

    public static class StringUtils
    {
        /// <summary>True for xs:hexBinary text: an even number of hex digits (surrounding white space ignored).</summary>
        public static bool IsHexBinaryString(string text)
        {
            return VByteStream.ParseHex(text, false) != null;
        }
    }

    /// <summary>
    /// Finds duplicate SHORT-NAMEs in the SHORT-NAME context of an element: the named elements it holds, down
    /// to the next named element or DIAG-DATA-DICTIONARY-SPEC / UNIT-SPEC (contexts of their own), in the
    /// collection (wrapper) that holds them. All DOP kinds of a data
    /// dictionary share one namespace, and so do all DIAG-LAYERs of a container. A DIAG-COMM-REF, DTC-REF,
    /// ENV-DATA-REF or TABLE-ROW-REF brings its target's SHORT-NAME into its collection.
    /// </summary>
    public static class ShortnameHelper
    {
        private static readonly HashSet<string> dopWrappers = new HashSet<string>
        {
            "DATA-OBJECT-PROPS", "DTC-DOPS", "STRUCTURES", "STATIC-FIELDS", "DYNAMIC-LENGTH-FIELDS",
            "DYNAMIC-ENDMARKER-FIELDS", "END-OF-PDU-FIELDS", "MUXS", "ENV-DATAS", "ENV-DATA-DESCS"
        };

        private static readonly HashSet<string> layerWrappers = new HashSet<string>
        {
            "BASE-VARIANTS", "ECU-VARIANTS", "PROTOCOLS", "FUNCTIONAL-GROUPS", "ECU-SHARED-DATAS"
        };

        /// <summary>Elements without a SHORT-NAME that form a context of their own.</summary>
        private static readonly HashSet<string> ownContexts = new HashSet<string> { "DIAG-DATA-DICTIONARY-SPEC", "UNIT-SPEC" };

        private static readonly HashSet<string> proxyLinks = new HashSet<string>
        {
            "DIAG-COMM-REF", "DTC-REF", "ENV-DATA-REF", "TABLE-ROW-REF"
        };

        /// <summary>Duplicated SHORT-NAME -> the elements carrying it; empty when there are none.</summary>
        public static Dictionary<string, List<VOdxElement>> GetShortnameDuplicates(VOdxElement focusNode)
        {
            Dictionary<object, Dictionary<string, List<VOdxElement>>> namespaces = new Dictionary<object, Dictionary<string, List<VOdxElement>>>();
            if (focusNode != null)
            {
                Collect(focusNode.Xml, focusNode, namespaces);
            }

            Dictionary<string, List<VOdxElement>> duplicates = new Dictionary<string, List<VOdxElement>>();
            foreach (Dictionary<string, List<VOdxElement>> names in namespaces.Values)
            {
                foreach (KeyValuePair<string, List<VOdxElement>> name in names.Where(pair => pair.Value.Count > 1))
                {
                    List<VOdxElement> elements;
                    if (!duplicates.TryGetValue(name.Key, out elements))
                    {
                        elements = new List<VOdxElement>();
                        duplicates.Add(name.Key, elements);
                    }
                    elements.AddRange(name.Value);
                }
            }
            return duplicates;
        }

        private static void Collect(XElement container, VOdxElement focusNode, Dictionary<object, Dictionary<string, List<VOdxElement>>> namespaces)
        {
            foreach (XElement child in container.Elements())
            {
                XElement shortName = child.Element("SHORT-NAME");
                if (shortName != null)
                {
                    Add(NamespaceKey(child), shortName.Value, focusNode.Model.GetElement(child), namespaces);
                }
                else if (proxyLinks.Contains(child.Name.LocalName))
                {
                    VOdxlink link = focusNode.Model.GetElement(child) as VOdxlink;
                    VOdxElement target = link == null ? null : link.Target<VOdxElement>();
                    XElement targetName = target == null ? null : target.ChildXml("SHORT-NAME");
                    if (targetName != null)
                    {
                        Add(NamespaceKey(child), targetName.Value, target, namespaces);
                    }
                }
                else if (child.Attribute("ID-REF") == null && child.Attribute("SHORT-NAME") == null && !ownContexts.Contains(child.Name.LocalName))
                {
                    Collect(child, focusNode, namespaces);
                }
            }
        }

        /// <summary>The collection an element belongs to: its wrapper, or a shared namespace for DOPs and layers.</summary>
        private static object NamespaceKey(XElement element)
        {
            string wrapper = element.Parent.Name.LocalName;
            if (dopWrappers.Contains(wrapper) && element.Parent.Parent != null && element.Parent.Parent.Name.LocalName != "ENV-DATA-DESC")
            {
                return "DOP";
            }
            if (layerWrappers.Contains(wrapper))
            {
                return "DIAG-LAYER";
            }
            return element.Parent;
        }

        private static void Add(object key, string shortName, VOdxElement element, Dictionary<object, Dictionary<string, List<VOdxElement>>> namespaces)
        {
            Dictionary<string, List<VOdxElement>> names;
            if (!namespaces.TryGetValue(key, out names))
            {
                names = new Dictionary<string, List<VOdxElement>>();
                namespaces.Add(key, names);
            }
            List<VOdxElement> elements;
            if (!names.TryGetValue(shortName, out elements))
            {
                elements = new List<VOdxElement>();
                names.Add(shortName, elements);
            }
            elements.Add(element);
        }
    }
}
