/*
 * Checks that no CASE of a MUX has a lower limit above its upper limit, comparing both in the
 * physical data type of the MUX's switch key. Apply walks a chain of guards: the MUX, its case
 * list, the switch key, the resolved DATA-OBJECT-PROP, and its data type and encoding. If any link
 * is missing it returns quietly. Otherwise it wraps each case's limits in LimitX values and
 * compares them, publishing one issue per bad case, located at the MUX.
 */
using System;
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
   /// <summary>
   /// Range of min/max values of all Case elements of a Mux element should not overlap
   /// </summary>
   internal class Asam016 : Vector.ODX201Rules.Rule
   {
      /// <summary />
      /// <remarks>
      /// Initializes a new <see cref="Asam016" /> object.
      /// </remarks>
      internal Asam016()
         : base
      (
         "Asam016",
         IssueLevel.Warning,
         "Invalid MUX's CASE element",
         "For every CASE element, LOWER-LIMIT/CONTENT must be less or equal to UPPER-LIMIT/CONTENT of the same CASE. 'less or equal' has different meaning for every datatype that can appear for a SWITCH-KEY. Numbers are ordered mathematically.",
         "MUX's CASE cannot evaluated properly",
         "Correct CASE's LOWER-LIMIT/CONTENT respective UPPER-LIMIT/CONTENT"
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

         VMux mux = context.FocusOdxNode as VMux;
         if (mux == null)
            return;

         if (mux.CaseCollection() == null)
            return;

         VDataObjectProp switchKeyDop = null; 

         // Any missing step from the switch key to its DATA-OBJECT-PROP ends the check without an
         // issue, because LimitX needs the type found there.
         if (!mux.HasSwitchKey())
            return;
         if (!mux.GetSwitchKey().HasDataObjectPropRef())
            return;
         if (mux.GetSwitchKey().GetDataObjectPropRef().HasDataObjectProp())
            switchKeyDop = mux.GetSwitchKey().GetDataObjectPropRef().GetDataObjectProp();

         if (switchKeyDop == null)
            return;

         // Obtain physical type of the switch key
         VDiagCodedType.VDataType pPhysicalDataType;
         VDiagCodedType.VEncoding pEncodingType;
         // If the type or the encoding cannot be determined, no case is checked at all.
         if (!DataTypeHelper.TryGetDataTypeAndEncoding(switchKeyDop, false, out pPhysicalDataType, out pEncodingType))
            return;

         LimitX pLowerLimit;
         LimitX pUpperLimit;

         foreach (var caseElement in mux.CaseCollection())
         {
            // Cases with only one limit, or none, are skipped without an issue.
            if (caseElement.HasLowerLimit() && caseElement.HasUpperLimit())
            {
               // Both limits are built with the same switch-key type and encoding, so the
               // comparison below is carried out by LimitX for that type.
               pLowerLimit = new LimitX(caseElement.GetLowerLimit(), pPhysicalDataType, pEncodingType);
               pUpperLimit = new LimitX(caseElement.GetUpperLimit(), pPhysicalDataType, pEncodingType);

               // Every data type needs only lower <= upper, so a case 1.0..2.0 passes.
               if (pUpperLimit < pLowerLimit)
               {
                  // Several bad cases give several issues, each naming the MUX and the offending
                  // case by short name.
                  string info = string.Format("MUX's '{0}' CASE '{1}' has invalid Limits",
                                    mux.GetShortName(), caseElement.GetShortName());

                  Issue issue = new Issue
                  (
                     IssueLevel,
                     Id,
                     Message,
                     Description,
                     Implications,
                     CorrectiveAction,
                     info,
                     mux.OdxFileInfo.FileName,
                     mux.GetXPath(VXPathType.Intrinsic),
                     mux,
                     context.ElementContext
                  );
                  context.Publisher.OnIssue(issue);
               }
            }
         }
      }

      /// <summary />
      public override void RegisterInConfiguration(Configuration configuration)
      {
         // Apply acts only on nodes reached through this MUX registration.
         configuration.Rules[VOdxTagEnum.TAG_MUX].Add(this);
      }

      #endregion
   }
}
