// Stand-in for the model helper library (Vector.ODX201Access): reading links, PARAMs and layer relations off the XML.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201Access
{
    /// <summary>Small readers over the loaded model that the helpers of this library share, for any kind of element.</summary>
    internal static class ModelNavigation
    {
        /// <summary>The model objects of the children of the wrapper element with that name.</summary>
        internal static IEnumerable<VOdxElement> Items(VOdxElement element, string wrapper)
        {
            XElement wrapperXml = element == null ? null : element.ChildXml(wrapper);
            if (wrapperXml == null)
            {
                return Enumerable.Empty<VOdxElement>();
            }
            return wrapperXml.Elements().Select(element.Model.GetElement);
        }

        /// <summary>The first child link element with one of these names, or null.</summary>
        internal static VOdxlink ChildLink(VOdxElement element, params string[] names)
        {
            if (element == null)
            {
                return null;
            }
            foreach (string name in names)
            {
                XElement child = element.ChildXml(name);
                if (child != null)
                {
                    return element.Model.GetElement(child) as VOdxlink;
                }
            }
            return null;
        }

        /// <summary>The element an ODX-LINK points at, or null for an SNREF or an unresolved link.</summary>
        internal static VOdxElement Target(VOdxlink link)
        {
            if (link == null || !link.Resolve())
            {
                return null;
            }
            return link.GetReferencable().GetOdxElement();
        }

        /// <summary>
        /// The target of an ODX-LINK (by ID) or of an SNREF (by SHORT-NAME in the layer, what it inherits and
        /// imports; without a layer, in the layer that holds the link).
        /// </summary>
        internal static T Resolve<T>(VOdxlink link, VDiagLayer layer) where T : VQualified
        {
            if (link == null)
            {
                return null;
            }
            if (link.IsOdxlink())
            {
                return Target(link) as T;
            }
            VDiagLayer scope = layer ?? VOdxLinkUtil.GetLayer(link);
            return scope == null ? null : scope.FindByShortName<T>(link.GetSnrefShortName());
        }

        /// <summary>The PARAMs of a REQUEST, response, STRUCTURE or ENV-DATA (empty for other elements).</summary>
        internal static IEnumerable<VParam> Params(VOdxElement container)
        {
            return Items(container, "PARAMS").OfType<VParam>();
        }

        /// <summary>The DOP-REF or DOP-SNREF of a PARAM of any kind, or null.</summary>
        internal static VDopBaseLink DopLink(VOdxElement param)
        {
            return ChildLink(param, "DOP-REF", "DOP-SNREF") as VDopBaseLink;
        }

        /// <summary>The layers the PARENT-REFs of a layer resolve to.</summary>
        internal static IEnumerable<VDiagLayer> ParentLayers(VDiagLayer layer)
        {
            return layer.GetParentRefs().Select(parentRef => parentRef.GetLayer()).Where(parent => parent != null);
        }
    }
}
