// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): ODX-LINKs and SNREFs.
using System.Collections.Generic;
using System.Linq;

namespace Vector.ODXToolset.ODX201Model
{
    /// <summary>
    /// A reference element: an ODX-LINK (ID-REF, with DOCREF and DOCTYPE where given) or an SNREF (SHORT-NAME).
    /// ODX-LINKs resolve by ID over all loaded files; SNREFs by SHORT-NAME in the scope their owner gives.
    /// </summary>
    public class VOdxlink : VOdxElement
    {
        private bool resolved;
        private VOdxElement target;

        public string GetIdRef()
        {
            return Attr("ID-REF");
        }

        public string GetDocref()
        {
            return Attr("DOCREF");
        }

        public string GetDoctype()
        {
            return Attr("DOCTYPE");
        }

        public bool IsOdxlink()
        {
            return GetIdRef() != null;
        }

        public bool IsSnref()
        {
            return GetIdRef() == null && Attr("SHORT-NAME") != null;
        }

        /// <summary>The SHORT-NAME an SNREF names; null for an ODX-LINK.</summary>
        public string GetSnrefShortName()
        {
            return IsSnref() ? Attr("SHORT-NAME") : null;
        }

        /// <summary>Resolves the ODX-LINK; false for an SNREF or a link whose target is not loaded.</summary>
        public bool Resolve()
        {
            if (!resolved)
            {
                target = IsOdxlink() ? Model.FindById(GetIdRef(), GetDocref(), this) : null;
                resolved = true;
            }
            return target != null;
        }

        /// <summary>The target found by Resolve(); null before it or when unresolved.</summary>
        public IReferencable GetReferencable()
        {
            return resolved ? target : null;
        }

        public VLink GetLink()
        {
            return new VLink(this);
        }

        /// <summary>The resolved ODX-LINK target as T, or null.</summary>
        protected internal T Target<T>() where T : class
        {
            Resolve();
            return target as T;
        }

        /// <summary>
        /// The target as T: an ODX-LINK by ID, an SNREF by SHORT-NAME among the T of the layer (without one, of the
        /// layer that holds the link), what it inherits and what it imports.
        /// </summary>
        protected internal T Target<T>(VDiagLayer layer) where T : VQualified
        {
            if (IsOdxlink())
            {
                return Target<T>();
            }
            VDiagLayer scope = layer ?? VOdxLinkUtil.GetLayer(this);
            return scope == null ? null : scope.FindByShortName<T>(GetSnrefShortName());
        }

        /// <summary>The target of an SNREF as T, searched among the given elements.</summary>
        protected T Target<T>(IEnumerable<VOdxElement> scope) where T : VQualified
        {
            if (IsOdxlink())
            {
                return Target<T>();
            }
            string shortName = GetSnrefShortName();
            return scope.OfType<T>().FirstOrDefault(element => element.GetShortName() == shortName);
        }
    }

    /// <summary>The ODX-LINK or SNREF choice of a reference.</summary>
    public class VLink
    {
        private readonly VOdxlink link;

        internal VLink(VOdxlink link)
        {
            this.link = link;
        }

        public bool IsSnref()
        {
            return link.IsSnref();
        }

        public VOdxlink GetAsOdxlink()
        {
            return link.IsOdxlink() ? link : null;
        }

        public VSnref GetAsSnref()
        {
            return link.IsSnref() ? new VSnref(link.GetSnrefShortName()) : null;
        }
    }

    public class VSnref
    {
        private readonly string shortName;

        internal VSnref(string shortName)
        {
            this.shortName = shortName;
        }

        public string GetShortName()
        {
            return shortName;
        }
    }

    public static class VOdxLinkUtil
    {
        /// <summary>The ODX category that holds the element.</summary>
        public static VOdxCategory GetCategory(VOdxElement element)
        {
            return element == null ? null : element.GetCategory();
        }

        /// <summary>The DIAG-LAYER that holds the element (the element itself for a layer), or null.</summary>
        public static VDiagLayer GetLayer(VOdxElement element)
        {
            return element as VDiagLayer ?? (element == null ? null : element.GetAncestor<VDiagLayer>());
        }
    }
}
