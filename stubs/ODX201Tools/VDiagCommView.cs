// Stand-in for the ODX tool library (Vector.ODXToolset.ODX201Tools): the DIAG-COMMs visible in a DIAG-LAYER.
using System.Collections;
using System.Collections.Generic;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODXToolset.ODX201Tools
{
    /// <summary>The DIAG-COMMs visible in a DIAG-LAYER, by SHORT-NAME, own ones first.</summary>
    public class VDiagCommView : IEnumerable<KeyValuePair<string, VDiagComm>>
    {
        private readonly List<KeyValuePair<string, VDiagComm>> entries;
        private readonly Dictionary<string, VDiagComm> byName = new Dictionary<string, VDiagComm>();

        internal VDiagCommView(IEnumerable<KeyValuePair<string, VDiagComm>> diagComms)
        {
            entries = new List<KeyValuePair<string, VDiagComm>>(diagComms);
            foreach (KeyValuePair<string, VDiagComm> entry in entries)
            {
                byName[entry.Key] = entry.Value;
            }
        }

        /// <summary>The DIAG-COMM of that SHORT-NAME, or null.</summary>
        internal VDiagComm Find(string shortName)
        {
            VDiagComm diagComm;
            return shortName != null && byName.TryGetValue(shortName, out diagComm) ? diagComm : null;
        }

        public IEnumerator<KeyValuePair<string, VDiagComm>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
