// Stand-in for the model helper library (Vector.ODX201Access): reading links, PARAMs and layer relations off the XML.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201Access
{
    /// <summary>Small readers over the loaded XML that the helpers of this library share.</summary>
    internal static class ModelNavigation
    {
        private static readonly XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>The SHORT-NAME child text of the element, or null.</summary>
        internal static string ShortName(VOdxElement element)
        {
            XElement shortName = element == null ? null : element.Xml.Element("SHORT-NAME");
            return shortName == null ? null : shortName.Value;
        }

        internal static string XsiType(XElement xml)
        {
            return xml == null ? null : (string)xml.Attribute(xsi + "type");
        }

        /// <summary>The model objects of the children of the wrapper element with that name.</summary>
        internal static IEnumerable<VOdxElement> Items(VOdxElement element, string wrapper)
        {
            XElement wrapperXml = element == null ? null : element.Xml.Element(wrapper);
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
                XElement child = element.Xml.Element(name);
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
            if (link == null || !link.IsOdxlink() || !link.Resolve())
            {
                return null;
            }
            IReferencable target = link.GetReferencable();
            return target == null ? null : target.GetOdxElement();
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
            if (!link.IsSnref())
            {
                return null;
            }
            VDiagLayer scope = layer ?? VOdxLinkUtil.GetLayer(link);
            return scope == null ? null : scope.FindByShortName<T>(link.GetSnrefShortName());
        }

        /// <summary>The PARAMs of a REQUEST, response, STRUCTURE or ENV-DATA (empty for other elements).</summary>
        internal static IEnumerable<VParam> Params(VOdxElement container)
        {
            return Items(container, "PARAMS").OfType<VParam>();
        }

        /// <summary>The DOP-REF or DOP-SNREF of a PARAM, or null.</summary>
        internal static VOdxlink DopLink(VOdxElement param)
        {
            return ChildLink(param, "DOP-REF", "DOP-SNREF");
        }

        /// <summary>The PARENT-REFs of a layer.</summary>
        internal static IEnumerable<VOdxlink> ParentRefs(VDiagLayer layer)
        {
            return Items(layer, "PARENT-REFS").OfType<VOdxlink>();
        }

        /// <summary>The layers the PARENT-REFs of a layer resolve to.</summary>
        internal static IEnumerable<VDiagLayer> ParentLayers(VDiagLayer layer)
        {
            return ParentRefs(layer).Select(parentRef => Target(parentRef) as VDiagLayer).Where(parent => parent != null);
        }

        /// <summary>The layers the IMPORT-REFs of a layer resolve to.</summary>
        internal static IEnumerable<VDiagLayer> ImportedLayers(VDiagLayer layer)
        {
            return Items(layer, "IMPORT-REFS").OfType<VOdxlink>().Select(importRef => Target(importRef) as VDiagLayer)
                .Where(imported => imported != null);
        }

        /// <summary>The ECU-VARIANTs of all loaded files.</summary>
        internal static IEnumerable<VEcuVariant> AllEcuVariants(VOdxElement anyElement)
        {
            VOdxModel model = anyElement.Model;
            return model.Roots.SelectMany(root => root.Xml.Elements("DIAG-LAYER-CONTAINER"))
                .SelectMany(container => container.Elements("ECU-VARIANTS").Elements("ECU-VARIANT"))
                .Select(model.GetElement).OfType<VEcuVariant>();
        }
    }
}
