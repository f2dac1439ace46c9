// Stand-in for the model helper library (Vector.ODX201Access): reading links, PARAMs and layer relations off the XML.
using System.Collections.Generic;
using System.Linq;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201Access
{
    /// <summary>Small readers over the loaded model that the helpers of this library share, for any kind of element.</summary>
    internal static class ModelNavigation
    {
        /// <summary>The first child link element with one of these names, or null.</summary>
        internal static VOdxlink ChildLink(VOdxElement element, params string[] names)
        {
            return element == null ? null : names.Select(name => element.Get<VOdxlink>(name)).FirstOrDefault(link => link != null);
        }

        /// <summary>
        /// The target of an ODX-LINK (by ID) or of an SNREF (by SHORT-NAME in the layer, what it inherits and
        /// imports; without a layer, in the layer that holds the link).
        /// </summary>
        internal static T Resolve<T>(VOdxlink link, VDiagLayer layer) where T : VQualified
        {
            return link == null ? null : link.Target<T>(layer);
        }

        /// <summary>The PARAMs of a REQUEST, response, STRUCTURE or ENV-DATA (empty for other elements).</summary>
        internal static IEnumerable<VParam> Params(VOdxElement container)
        {
            return container == null ? new List<VParam>() : container.Items<VParam>("PARAMS");
        }

        /// <summary>The layers the PARENT-REFs of a layer resolve to.</summary>
        internal static IEnumerable<VDiagLayer> ParentLayers(VDiagLayer layer)
        {
            return layer.GetParentRefs().Select(parentRef => parentRef.GetLayer()).Where(parent => parent != null);
        }
    }
}
