// Stand-in for the model helper library (Vector.ODX201Access): views of a DIAG-LAYER's inheritance, data pool and DIAG-COMMs.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Vector.ODXToolset.ODX201Model;
using Vector.ODXToolset.ODX201Tools;

namespace Vector.ODX201Access
{
    /// <summary>
    /// The layers a DIAG-LAYER inherits from: those its resolved PARENT-REFs reach, transitively. The layer itself
    /// is not part of the view.
    /// </summary>
    public class InheritedDiagLayerView
    {
        private readonly HashSet<VDiagLayer> layers = new HashSet<VDiagLayer>();

        public InheritedDiagLayerView(VDiagLayer layer)
        {
            if (layer != null)
            {
                layers.UnionWith(layer.InheritanceWalk(null, false).Skip(1).Select(step => step.Key));
            }
        }

        public HashSet<VDiagLayer> GetInheritedLayers()
        {
            return new HashSet<VDiagLayer>(layers);
        }

        public bool Contains(VDiagLayer layer)
        {
            return layer != null && layers.Contains(layer);
        }

        public int Count()
        {
            return layers.Count;
        }
    }

    /// <summary>
    /// The data pool of a DIAG-LAYER, the layers whose elements its ODX-LINKs may point at: the layer itself,
    /// the layers it inherits from, the layers these import (IMPORT-REFS) and, for an ECU-VARIANT, the other
    /// ECU-VARIANTs of the same BASE-VARIANT. Enumerated by layer ID.
    /// </summary>
    public class IdrefDiagLayerDataPoolView : IEnumerable<KeyValuePair<string, VDiagLayer>>
    {
        private readonly List<KeyValuePair<string, VDiagLayer>> entries = new List<KeyValuePair<string, VDiagLayer>>();
        private readonly HashSet<VDiagLayer> layers = new HashSet<VDiagLayer>();

        internal IdrefDiagLayerDataPoolView(VDiagLayer layer)
        {
            Add(layer);
            HashSet<VDiagLayer> inherited = new InheritedDiagLayerView(layer).GetInheritedLayers();
            foreach (VDiagLayer parent in inherited)
            {
                Add(parent);
            }
            foreach (VDiagLayer importing in new[] { layer }.Concat(inherited))
            {
                foreach (VDiagLayer imported in importing.GetImportedLayers())
                {
                    Add(imported);
                }
            }
            if (layer is VEcuVariant)
            {
                HashSet<VDiagLayer> baseVariants = new HashSet<VDiagLayer>(ModelNavigation.ParentLayers(layer).OfType<VBaseVariant>());
                foreach (VEcuVariant sibling in layer.Model.AllElements().OfType<VEcuVariant>())
                {
                    if (ModelNavigation.ParentLayers(sibling).Any(baseVariants.Contains))
                    {
                        Add(sibling);
                    }
                }
            }
        }

        private void Add(VDiagLayer layer)
        {
            if (layers.Add(layer))
            {
                entries.Add(new KeyValuePair<string, VDiagLayer>(layer.GetId() ?? layer.GetShortName(), layer));
            }
        }

        public bool Contains(VDiagLayer layer)
        {
            return layer != null && layers.Contains(layer);
        }

        public IEnumerator<KeyValuePair<string, VDiagLayer>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>One data pool view per layer, made on first request.</summary>
    public class IdrefDiagLayerDataPoolViewCache
    {
        private static readonly IdrefDiagLayerDataPoolViewCache instance = new IdrefDiagLayerDataPoolViewCache();

        private readonly ConditionalWeakTable<VDiagLayer, IdrefDiagLayerDataPoolView> views =
            new ConditionalWeakTable<VDiagLayer, IdrefDiagLayerDataPoolView>();

        private IdrefDiagLayerDataPoolViewCache()
        {
        }

        public static IdrefDiagLayerDataPoolViewCache Instance()
        {
            return instance;
        }

        /// <summary>The data pool of the layer; null without a layer.</summary>
        public IdrefDiagLayerDataPoolView GetIdrefDiagLayerDataPoolView(VDiagLayer diagLayer)
        {
            return diagLayer == null ? null : views.GetValue(diagLayer, layer => new IdrefDiagLayerDataPoolView(layer));
        }
    }

    /// <summary>
    /// One DIAG-COMM view per layer, made on first request: the DIAG-COMMs of the layer's DIAG-COMMS (inline,
    /// or through DIAG-COMM-REF), then those inherited through each PARENT-REF less its NOT-INHERITED-DIAG-COMMS,
    /// then those of the imported layers; a SHORT-NAME already taken hides the later ones.
    /// </summary>
    public class DiagCommViewCache
    {
        private static readonly DiagCommViewCache instance = new DiagCommViewCache();

        private readonly ConditionalWeakTable<VDiagLayer, VDiagCommView> views = new ConditionalWeakTable<VDiagLayer, VDiagCommView>();

        private DiagCommViewCache()
        {
        }

        public static DiagCommViewCache Instance()
        {
            return instance;
        }

        /// <summary>The DIAG-COMMs visible in the layer (an empty view without a layer).</summary>
        public VDiagCommView GetDiagCommView(VDiagLayer diagLayer)
        {
            if (diagLayer == null)
            {
                return new VDiagCommView(Enumerable.Empty<KeyValuePair<string, VDiagComm>>());
            }
            return views.GetValue(diagLayer, layer => new VDiagCommView(Collect(layer)));
        }

        private static List<KeyValuePair<string, VDiagComm>> Collect(VDiagLayer layer)
        {
            HashSet<string> names = new HashSet<string>();
            List<KeyValuePair<string, VDiagComm>> result = new List<KeyValuePair<string, VDiagComm>>();
            foreach (KeyValuePair<VDiagLayer, HashSet<string>> step in layer.InheritanceWalk("NOT-INHERITED-DIAG-COMMS", true))
            {
                foreach (VDiagComm diagComm in step.Key.GetDiagComms())
                {
                    string shortName = diagComm.GetShortName();
                    if (shortName != null && !step.Value.Contains(shortName) && names.Add(shortName))
                    {
                        result.Add(new KeyValuePair<string, VDiagComm>(shortName, diagComm));
                    }
                }
            }
            return result;
        }
    }
}
