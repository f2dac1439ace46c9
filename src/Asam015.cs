/*
 * Warns when an END-OF-PDU-FIELD declares a minimum item count larger than its maximum item count.
 * The constructor passes the rule id, level and fixed message texts to the base rule.
 * RegisterInConfiguration attaches the rule to END-OF-PDU-FIELD tags. Apply is then called with
 * the focused node: it announces itself, logs the node path and publishes at most one issue.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
   /// <summary>
   /// END-OF-PDU-FIELD/MAX-NUMBER-OF-ITEMS >= ../MIN-NUMBER-OF-ITEMS
   /// </summary>
   internal class Asam015 : Vector.ODX201Rules.Rule
   {
      /// <summary />
      /// <remarks>
      /// Initializes a new <see cref="Asam015" /> object.
      /// </remarks>
      internal Asam015()
         : base
      (
         "Asam015",
         IssueLevel.Warning,
         "END-OF-PDU-FIELD/MIN-NUMBER-OF-ITEMS is larger than END-OF-PDU-FIELD/MAX-NUMBER-OF-ITEMS",
         "END-OF-PDU-FIELD/MIN-NUMBER-OF-ITEMS must be lower or equal than END-OF-PDU-FIELD/MAX-NUMBER-OF-ITEMS.",
         "END-OF-PDU-FIELD cannot evaluated properly",
         "Ensure that END-OF-PDU-FIELD/MAX-NUMBER-OF-ITEMS is larger than ./MIN-NUMBER-OF-ITEMS"
      )
      {
      }

      #region Overrides of Rule

      /// <summary />
      public override void Apply(Context context)
      {
         context.Publisher.OnRule(this);

         VOdxElement currentOverallTagElement = context.FocusOdxNode;
         // The debug trace is written before the type check, so every visit is logged even when
         // the node is not an END-OF-PDU-FIELD.
         context.Publisher.OnDebugInfo(Id + " @" + currentOverallTagElement.GetXPath(VXPathType.Intrinsic));

         VEndOfPduField endOfPduField = context.FocusOdxNode as VEndOfPduField;
         if (endOfPduField == null)
            return;


         // Both limits must be present; a field with only one of them is not compared. Equal
         // values pass, so min 3 and max 3 is accepted. Min 3 and max 2 publishes an issue whose
         // info reads '... = 3, ... = 2'.
         if (endOfPduField.HasMinNumberOfItems() && endOfPduField.HasMaxNumberOfItems())
         {
            uint minNoOfItems = endOfPduField.GetMinNumberOfItems();
            uint maxNoOfItems = endOfPduField.GetMaxNumberOfItems();
            if(minNoOfItems > maxNoOfItems)
            {
               string info = "END-OF-PDU-FIELD/MIN-NUMBER-OF-ITEMS = " + minNoOfItems + ", "
                              + "END-OF-PDU-FIELD/MAX-NUMBER-OF-ITEMS = " + maxNoOfItems;
               Issue issue = new Issue
               (
                  IssueLevel.Warning,
                  Id,
                  Message,
                  Description,
                  Implications,
                  CorrectiveAction,
                  info,
                  endOfPduField.OdxFileInfo.FileName,
                  endOfPduField.GetXPath(VXPathType.Intrinsic),
                  endOfPduField,
                  context.ElementContext
               );
               context.Publisher.OnIssue(issue);
            }
         }
      }

      /// <summary />
      public override void RegisterInConfiguration(Configuration configuration)
      {
         configuration.Rules[VOdxTagEnum.TAG_END_OF_PDU_FIELD].Add(this);
      }

      #endregion
   }
}
