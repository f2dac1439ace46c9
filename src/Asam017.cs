/*
 * Warns when the DATA-OBJECT-PROP referenced by a DETERMINE-NUMBER-OF-ITEMS element has a physical
 * base data type other than A_UINT32. The rule is attached to DETERMINE-NUMBER-OF-ITEMS tags.
 * Apply follows the reference to the DATA-OBJECT-PROP and its PHYSICAL-TYPE, stopping silently at
 * the first missing link, and publishes at most one issue per visit.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
   /// <summary>
   /// END-OF-PDU field's count semantic must have specific properties
   /// </summary>
   internal class Asam017 : Vector.ODX201Rules.Rule
   {
      /// <summary />
      /// <remarks>
      /// Initializes a new <see cref="Asam017" /> object.
      /// </remarks>
      internal Asam017()
         : base
      (
         "Asam017",
         IssueLevel.Warning,
         "Invalid PHYSICAL-TYPE/BASE-DATA-TYPE attribute of a DATA-OBJECT-PROP referenced by a DETERMINE-NUMBER-OF-ITEMS element",
         "DYNAMIC-LENGTH-FIELD: The DATA-OBJECT-PROP referenced by the DETERMINE-NUMBER-OF-ITEMS element:" 
         +  " The DATA-OBJECT-PROP's PHYSICAL-TYPE/BASE-DATA-TYPE must be A_UINT32",
         "DYNAMIC-LENGTH-FIELD cannot be evaluated properly",
         "Set DATA-OBJECT-PROP/PHYSICAL-TYPE/@BASE-DATA-TYPE to PD_AUint32"
      )
      {
      }

      #region Overrides of Rule
      /// <summary />
      public override void Apply(Context context)
      {
         context.Publisher.OnRule(this);

         VOdxElement currentOverallTagElement = context.FocusOdxNode;
         // Logged before the type check, so the trace shows every visit of this rule.
         context.Publisher.OnDebugInfo(Id + " @" + currentOverallTagElement.GetXPath(VXPathType.Intrinsic));

         VDetermineNumberOfItems determineNumberOfItems = context.FocusOdxNode as VDetermineNumberOfItems;
         if (determineNumberOfItems == null)
            return;

         // A missing reference, an unresolved reference or a DATA-OBJECT-PROP without
         // PHYSICAL-TYPE all end the check with no issue. Only a present base type that is not
         // A_UINT32 is reported.
         if (determineNumberOfItems.HasDataObjectPropRef())
         {
            VDataObjectPropLink dataObjectPropRef = determineNumberOfItems.GetDataObjectPropRef();
            if (dataObjectPropRef.HasDataObjectProp())
            {
               VDataObjectProp dop = dataObjectPropRef.GetDataObjectProp();
               if (dop.HasPhysicalType())
               {
                  VPhysicalType physicalType = dop.GetPhysicalType();

                  VPhysicalType.VPhysicalDataType baseDataType = physicalType.GetBaseDataType();
                  if (baseDataType != VPhysicalType.VPhysicalDataType.A_UINT32)
                  {
                     // The info text carries the name of the base type actually found, so the
                     // report shows what to change.
                     string info = "PHYSICAL-TYPE/@BASE-DATA-TYPE is " + baseDataType;

                     // The issue points at the DATA-OBJECT-PROP rather than at the visited
                     // DETERMINE-NUMBER-OF-ITEMS, so its file name and path come from the
                     // DATA-OBJECT-PROP.
                     Issue issue = new Issue
                        (
                        IssueLevel,
                        Id,
                        Message,
                        Description,
                        Implications,
                        CorrectiveAction,
                        info,
                        dop.OdxFileInfo.FileName,
                        dop.GetXPath(VXPathType.Intrinsic),
                        dop,
                        context.ElementContext
                        );
                     context.Publisher.OnIssue(issue);
                  }
               }
            }
         }
      }

      /// <summary />
      public override void RegisterInConfiguration(Configuration configuration)
      {
         // Apply acts only on nodes reached through this registration.
         configuration.Rules[VOdxTagEnum.TAG_DETERMINE_NUMBER_OF_ITEMS].Add(this);
      }
      #endregion
   }
}
