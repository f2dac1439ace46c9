/*
 * Caches one DtcDopExtract per DTC-DOP, keyed by the DOP's ODX XPath id, so repeated lookups of
 * the same DOP return the same extract object.
 */
using System.Collections.Generic;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    internal class DtcDopExtract
    {
        public SortedList<string, string> effectiveShortNames = new SortedList<string, string>();

        public List<string> conflictingShortNames = new List<string>();

        public SortedList<string, string> effectiveTroubleCodes = new SortedList<string, string>();

        public List<string> conflictingTroubleCodes = new List<string>();
    }

    internal class DtcDopExtracts
    {
        public DtcDopExtract RetrieveDtcDopExtract(VDtcDop dtcDop)
        {
            DtcDopExtract dtcDopExtract = null;
            // On a miss, TryGetValue sets the out value to null, which triggers the build. The new
            // extract is stored under the same XPath key, so a second call for that DOP finds it.
            dtcDopExtracts.TryGetValue(dtcDop.GetXPath(VXPathType.OdxXPathId), out dtcDopExtract);
            if (dtcDopExtract == null)
            {
                dtcDopExtract = BuildDtcDopExtract(dtcDop);
                dtcDopExtracts.Add(dtcDop.GetXPath(VXPathType.OdxXPathId), dtcDopExtract);
            }

            return dtcDopExtract;
        }

        protected DtcDopExtract BuildDtcDopExtract(VDtcDop dtcDop)
        {
            DtcDopExtract dtcDopExtract = new DtcDopExtract();
            return dtcDopExtract;
        }

        public Dictionary<string, DtcDopExtract> dtcDopExtracts = new Dictionary<string, DtcDopExtract>();
    }
}
