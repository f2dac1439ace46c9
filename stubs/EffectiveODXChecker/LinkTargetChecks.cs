// Stand-in for the checker's helper library (Vector.EffectiveODXChecker): allowed ODX-LINK targets and printable links.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using Vector.ODXToolset.ODX201Model;

namespace Vector.EffectiveODXChecker
{
    /// <summary>
    /// Decides whether the target of an ODX-LINK is of a kind the ODX 2.0.1 model allows for that link. The
    /// link element's name decides where it names one kind of link; where the name alone does not (a
    /// BASE-VARIANT-REF, FUNCTIONAL-GROUP-REF or PROTOCOL-REF of a LOGICAL-LINK), its parent element does.
    /// Links of other kinds are taken as valid.
    /// </summary>
    public class ReferencableValidator
    {
        private static readonly XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";

        private static readonly string[] diagComms = { "DIAG-SERVICE", "SINGLE-ECU-JOB" };

        private static readonly string[] dops =
        {
            "DATA-OBJECT-PROP", "DTC-DOP", "STRUCTURE", "STATIC-FIELD", "DYNAMIC-LENGTH-FIELD", "DYNAMIC-ENDMARKER-FIELD",
            "END-OF-PDU-FIELD", "MUX", "ENV-DATA-DESC", "ENV-DATA"
        };

        private static readonly string[] layers = { "BASE-VARIANT", "ECU-VARIANT", "PROTOCOL", "FUNCTIONAL-GROUP", "ECU-SHARED-DATA" };

        /// <summary>Link element -> the element names (or PARAM/FLASHDATA xsi:types) it may point at.</summary>
        private static readonly Dictionary<string, string[]> targetsByLink = new Dictionary<string, string[]>
        {
            { "COMPARAM-REF", new[] { "COMPARAM", "COMPLEX-COMPARAM" } },
            { "LINK-COMPARAM-REF", new[] { "COMPARAM", "COMPLEX-COMPARAM" } },
            { "COMPARAM-SPEC-REF", new[] { "COMPARAM-SPEC" } },
            { "ENV-DATA-REF", new[] { "ENV-DATA" } },
            { "ENV-DATA-DESC-REF", new[] { "ENV-DATA-DESC" } },
            { "DIAG-COMM-REF", diagComms },
            { "RELATED-DIAG-COMM-REF", diagComms },
            { "CLEAR-DYN-DEF-MESSAGE-REF", diagComms },
            { "DYN-DEF-MESSAGE-REF", diagComms },
            { "READ-DYN-DEF-MESSAGE-REF", diagComms },
            { "MULTIPLE-ECU-JOB-REF", new[] { "MULTIPLE-ECU-JOB" } },
            { "REQUEST-REF", new[] { "REQUEST" } },
            { "POS-RESPONSE-REF", new[] { "POS-RESPONSE" } },
            { "NEG-RESPONSE-REF", new[] { "NEG-RESPONSE" } },
            { "DOP-REF", dops },
            { "DOP-BASE-REF", dops },
            { "DATA-OBJECT-PROP-REF", new[] { "DATA-OBJECT-PROP" } },
            { "KEY-DOP-REF", new[] { "DATA-OBJECT-PROP" } },
            { "STRUCTURE-REF", new[] { "STRUCTURE" } },
            { "BASIC-STRUCTURE-REF", new[] { "STRUCTURE", "ENV-DATA" } },
            { "DTC-REF", new[] { "DTC" } },
            { "TABLE-REF", new[] { "TABLE" } },
            { "TABLE-ROW-REF", new[] { "TABLE-ROW" } },
            { "TABLE-KEY-REF", new[] { "TABLE-KEY" } },
            { "LENGTH-KEY-REF", new[] { "LENGTH-KEY" } },
            { "UNIT-REF", new[] { "UNIT" } },
            { "PHYSICAL-DIMENSION-REF", new[] { "PHYSICAL-DIMENSION" } },
            { "FUNCT-CLASS-REF", new[] { "FUNCT-CLASS" } },
            { "COMPANY-DATA-REF", new[] { "COMPANY-DATA" } },
            { "TEAM-MEMBER-REF", new[] { "TEAM-MEMBER" } },
            { "STATE-TRANSITION-REF", new[] { "STATE-TRANSITION" } },
            { "PRE-CONDITION-STATE-REF", new[] { "STATE" } },
            { "ADDITIONAL-AUDIENCE-REF", new[] { "ADDITIONAL-AUDIENCE" } },
            { "ENABLED-AUDIENCE-REF", new[] { "ADDITIONAL-AUDIENCE" } },
            { "DISABLED-AUDIENCE-REF", new[] { "ADDITIONAL-AUDIENCE" } },
            { "PARENT-REF", layers },
            { "IMPORT-REF", layers },
            { "LAYER-REF", layers },
            { "DIAG-LAYER-REF", layers },
            { "FLASHDATA-REF", new[] { "FLASHDATA", "INTERN-FLASHDATA", "EXTERN-FLASHDATA" } },
            { "DATABLOCK-REF", new[] { "DATABLOCK" } },
            { "FLASH-CLASS-REF", new[] { "FLASH-CLASS" } },
            { "ECU-MEM-REF", new[] { "ECU-MEM" } },
            { "GATEWAY-LOGICAL-LINK-REF", new[] { "LOGICAL-LINK" } },
            { "PHYSICAL-VEHICLE-LINK-REF", new[] { "PHYSICAL-VEHICLE-LINK" } },
            { "VEHICLE-CONNECTOR-PIN-REF", new[] { "VEHICLE-CONNECTOR-PIN" } },
            { "ECU-PROXY-REF", new[] { "ECU-PROXY" } },
            { "INFO-COMPONENT-REF", new[] { "INFO-COMPONENT", "ECU-NAME", "MODEL-YEAR", "OEM", "VEHICLE-MODEL", "VEHICLE-TYPE" } }
        };

        /// <summary>Parent element + link element -> allowed targets, for link names that several kinds of link share.</summary>
        private static readonly Dictionary<string, string[]> targetsByParentAndLink = new Dictionary<string, string[]>
        {
            { "LOGICAL-LINK/BASE-VARIANT-REF", new[] { "BASE-VARIANT" } },
            { "LOGICAL-LINK/FUNCTIONAL-GROUP-REF", new[] { "FUNCTIONAL-GROUP" } },
            { "LOGICAL-LINK/PROTOCOL-REF", new[] { "PROTOCOL" } }
        };

        private IReferencable referencable;
        private string linkName;

        public ReferencableValidator()
        {
            Reinit(null);
        }

        /// <summary>True when the link element dispatched last decided the allowed targets by itself.</summary>
        public bool HasOdxlinkBaseClass { get; private set; }

        public bool ReferencableIsValid { get; private set; }

        /// <summary>Starts a new check for that target.</summary>
        public void Reinit(IReferencable target)
        {
            referencable = target;
            linkName = null;
            HasOdxlinkBaseClass = false;
            ReferencableIsValid = true;
        }

        /// <summary>Checks the target against the link element, or, after a link whose name did not decide, against its parent.</summary>
        public void DispatchOdxElement(VOdxElement element)
        {
            if (element == null)
            {
                return;
            }
            string name = element.Xml.Name.LocalName;
            string[] allowed;
            if (element is VOdxlink)
            {
                linkName = name;
                HasOdxlinkBaseClass = targetsByLink.TryGetValue(name, out allowed);
            }
            else if (linkName == null || !targetsByParentAndLink.TryGetValue(name + "/" + linkName, out allowed))
            {
                return;
            }
            if (allowed != null)
            {
                ReferencableIsValid = IsOneOf(referencable, allowed);
            }
        }

        private static bool IsOneOf(IReferencable target, string[] allowed)
        {
            VOdxElement element = target == null ? null : target.GetOdxElement();
            if (element == null)
            {
                return false;
            }
            string xsiType = (string)element.Xml.Attribute(xsi + "type");
            return allowed.Contains(element.Xml.Name.LocalName) || (xsiType != null && allowed.Contains(xsiType));
        }
    }

    public static class StringFormatter
    {
        /// <summary>A printable reference: ID-REF 'x' DOCREF 'y' DOCTYPE 'z' for an ODX-LINK, SHORT-NAME 'x' for an SNREF.</summary>
        public static string GetOdxlink(VOdxlink link)
        {
            if (link == null)
            {
                return string.Empty;
            }
            if (!link.IsOdxlink())
            {
                return "SHORT-NAME '" + link.GetSnrefShortName() + "'";
            }
            StringBuilder text = new StringBuilder("ID-REF '" + link.GetIdRef() + "'");
            if (!string.IsNullOrEmpty(link.GetDocref()))
            {
                text.Append(" DOCREF '" + link.GetDocref() + "'");
            }
            if (!string.IsNullOrEmpty(link.GetDoctype()))
            {
                text.Append(" DOCTYPE '" + link.GetDoctype() + "'");
            }
            return text.ToString();
        }
    }
}
