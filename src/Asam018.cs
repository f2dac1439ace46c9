using System;
using System.Collections.Generic;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
   /// <summary>
   /// All DTCs of a DTC-DOP shall have unique DTC values
   /// </summary>
   internal class Asam018 : Vector.ODX201Rules.Rule
   {
      /// <summary />
      /// <remarks>
      /// Initializes a new <see cref="Asam018" /> object.
      /// </remarks>
      internal Asam018()
         : base
      (
         "Asam018",
         IssueLevel.Warning,
         "DTC-DOP's set of DTC's contains duplicate DTC/TROUBLE-CODEs",
         "A DTC-DOP holds a set of DTCs that may either be referenced via an odxlink or that may be contained within the DTC-DOP."
         + "Within this set, every DTC/TROUBLE-CODE must be unique.",
         "DTC/TROUBLE-CODE cannot be assigned uniquely",
         "Correct duplicate DTC/TROUBLE-CODEs or change referenced DTCs"
      )
      {
      }

      #region Overrides of Rule
      /// <summary />
      public override void Apply(Context context)
      {
         context.Publisher.OnRule(this);

         VOdxElement currentOverallTagElement = context.FocusOdxNode;
         context.Publisher.OnDebugInfo(Id + " @" + currentOverallTagElement.GetXPath(VXPathType.Intrinsic));

         VDtcDop dtcDop = context.FocusOdxNode as VDtcDop;
         if (dtcDop == null)
            return;

         // troubleCodes records every code seen; duplicates keeps each repeated code once, so a
         // code used three times yields a single issue.
         HashSet<uint> troubleCodes = new HashSet<uint>();
         HashSet<uint> duplicates = new HashSet<uint>();

         // Passing null as the exclusion set means every DTC in the collection is evaluated.
         FillDuplicateTroubleCodeInProxys(dtcDop.DtcProxyCollection(), null, ref troubleCodes, ref duplicates);

         foreach (uint duplicate in duplicates)
         {
            // Format "X2" pads to at least two hex digits but does not truncate, e.g. 0x5 becomes
            // "0x05" and 0x123456 stays "0x123456".
            string strDup = "0x" + duplicate.ToString("X2");

            string info = string.Format("DTC-DOP '{0}' has set of DTC's with duplicate DTC/TROUBLE-CODE '{1}'", 
                              dtcDop.GetShortName(), strDup);

            Issue issue = new Issue
               (
               IssueLevel,
               Id,
               Message,
               Description,
               Implications,
               CorrectiveAction,
               info,
               currentOverallTagElement.OdxFileInfo.FileName,
               currentOverallTagElement.GetXPath(VXPathType.Intrinsic),
               currentOverallTagElement,
               context.ElementContext
               );
            context.Publisher.OnIssue(issue);
         }
      }
      #endregion
      
      /// <summary>
      /// Inspects a DTC proxy collection (Dtcs in DTC-DOP)
      /// </summary>
      /// <param name="dtcProxyCollection">The DTC proxy collection</param>
      /// <param name="notInheritedDtcShortnames">The shortnames of DTC, that should not be evaluated (Inherited DTCs)</param>
      /// <param name="troubleCodes">TroubleCodes of DTC, found in the DtcProxyCollection (out)</param>
      /// <param name="duplicates">trouble codes that are specified by more than one DTC (out)</param>
      private void FillDuplicateTroubleCodeInProxys(VDtcProxyCollection dtcProxyCollection, HashSet<string> notInheritedDtcShortnames,
                              ref HashSet<uint> troubleCodes, ref HashSet<uint> duplicates)
      {
         // A null collection or null set leaves both sets unchanged, so the caller reports
         // nothing.
         if (dtcProxyCollection == null)
            return;

         if (troubleCodes == null)
            return;

         if (duplicates == null)
            return;

         VDtc dtc;
         VDtcLink dtcRef;

         foreach (IDtcProxy dtcProxy in dtcProxyCollection)
         {
            dtc = null;
            // A proxy is either a DTC reference or an inline DTC; an unresolved reference leaves
            // dtc null and the entry is skipped.
            dtcRef = dtcProxy.GetAsDtcRef();
            if (dtcRef != null)
            {
               if (dtcRef.HasDtc())
                  dtc = dtcRef.GetDtc();
            }
            else
               dtc = dtcProxy.GetAsDtc();

            if (dtc != null)
            {
               // DTCs whose short name is in the set are left out, as they are checked by a
               // separate rule for DTCs.
               if (notInheritedDtcShortnames == null
                  || (!notInheritedDtcShortnames.Contains(dtc.GetShortName()))) // because a rule for DTCs covers inherited dtc, too
               {
                  // Inline and referenced DTCs with the same code collide regardless of source.
                  if (troubleCodes.Contains(dtc.GetTroubleCode()))
                     duplicates.Add(dtc.GetTroubleCode());

                  troubleCodes.Add(dtc.GetTroubleCode());
               }
            }
         }
      }

      /// <summary />
      public override void RegisterInConfiguration(Configuration configuration)
      {
         configuration.Rules[VOdxTagEnum.TAG_DTC_DOP].Add(this);
      }
   }
}
