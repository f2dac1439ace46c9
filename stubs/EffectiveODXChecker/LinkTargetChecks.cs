// Stand-in for the checker's helper library (Vector.EffectiveODXChecker): allowed ODX-LINK targets and printable links.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using Vector.ODXToolset.ODX201Model;

namespace Vector.EffectiveODXChecker
{
    /// <summary>
    /// Decides whether the target of an ODX-LINK is of a kind the ODX 2.0.1 model allows for that link, for the
    /// links Asam033 checks: a COMPARAM-REF must point at a COMPARAM or COMPLEX-COMPARAM, an ENV-DATA-REF at an
    /// ENV-DATA. A target counts by its element name or its xsi:type. Links of other kinds are taken as valid.
    /// </summary>
    public class ReferencableValidator
    {
        private static readonly XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>Link element -> the element names (or xsi:types) it may point at.</summary>
        private static readonly Dictionary<string, string[]> targetsByLink = new Dictionary<string, string[]>
        {
            { "COMPARAM-REF", new[] { "COMPARAM", "COMPLEX-COMPARAM" } },
            { "ENV-DATA-REF", new[] { "ENV-DATA" } }
        };

        private IReferencable referencable;

        public ReferencableValidator()
        {
            Reinit(null);
        }

        /// <summary>True when the link element dispatched last is one of the links this validator knows.</summary>
        public bool HasOdxlinkBaseClass { get; private set; }

        /// <summary>False once a dispatched link's target is not of an allowed kind; true otherwise.</summary>
        public bool ReferencableIsValid { get; private set; }

        /// <summary>Starts a new check for that target.</summary>
        public void Reinit(IReferencable target)
        {
            referencable = target;
            HasOdxlinkBaseClass = false;
            ReferencableIsValid = true;
        }

        /// <summary>Checks the target against a link element this validator knows; does nothing for other elements.</summary>
        public void DispatchOdxElement(VOdxElement element)
        {
            if (!(element is VOdxlink))
            {
                return;
            }
            string[] allowed;
            HasOdxlinkBaseClass = targetsByLink.TryGetValue(element.Xml.Name.LocalName, out allowed);
            if (HasOdxlinkBaseClass)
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
