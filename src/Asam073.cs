/*
 * Checks an ADDRDEF-FILTER: FILTER-START and FILTER-END must both be present, and the start must
 * not compare larger than the end. Missing start, missing end and wrong order are tested in that
 * order, and each sets the single message suffix. A non-empty suffix becomes one fatal issue.
 */
using System;
using System.Text;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;

namespace Vector.ODX201AsamRuleSet
{
   internal class Asam073 : Rule
   {
      internal Asam073()
          : base("Asam073", IssueLevel.Fatal,
          "FILTER/FILTER-START is larger than FILTER/FILTER-END",
          "The FILTER-START must contain a value less or equal to FILTER-END.",
          "FILTER cannot be evaluated properly",
          "Ensure that FILTER/FILTER-START is less or equal to ./FILTER-END")
      {
      }

      public override void Apply(Context context)
      {
         context.Publisher.OnRule(this);

         VOdxElement xElem = context.FocusOdxNode;
         context.Publisher.OnDebugInfo(this.Id + " @" + xElem.GetXPath(VXPathType.C));

         VFilter xFilter = context.FocusOdxNode as VFilter;
         if (xFilter == null) return;
         // FILTER-END exists only on the ADDRDEF variant. Other FILTER types are skipped, even
         // though the rule is also registered for the FILTER tag.
         VAddrdefFilter xAddrFilter = xFilter as VAddrdefFilter;
         if (xAddrFilter == null) return;

         string xMessageSuffix = string.Empty;
         // Only the first missing element is reported, so a filter lacking both gets the
         // FILTER-START message.
         if (!xFilter.HasFilterStart())
         {
            xMessageSuffix = "No FILTER-START defined.";
         }
         else if (!xAddrFilter.HasFilterEnd())
         {
            xMessageSuffix = "No FILTER-END defined.";
         }
         else
         {
            VByteStream xStartAddress = xFilter.GetFilterStart();
            VByteStream xEndAddress = xAddrFilter.GetFilterEnd();
            // The raw bytes are compared. The message quotes both values' string form after a 0x
            // prefix.
            if (ValueUtil.IsByteArray1LargerThanByteArray2(xStartAddress.GetBytes(), xEndAddress.GetBytes()))
            {
               xMessageSuffix = "FILTER-START is 0x" + xStartAddress + " while FILTER-END is 0x" + xEndAddress;
            }
         }
         if (!String.IsNullOrEmpty(xMessageSuffix))
         {
            Issue xIssue = new Issue(this.IssueLevel, this.Id, this.Message,
               this.Description, this.Implications,
               this.CorrectiveAction, xMessageSuffix, xElem.OdxFileInfo.FileName,
               xElem.GetXPath(VXPathType.C), xElem, context.ElementContext);

            context.Publisher.OnIssue(xIssue);
         }
      }

      public override void RegisterInConfiguration(Configuration configuration)
      {
         configuration.Rules[VOdxTagEnum.FILTER].Add(this);
         configuration.Rules[VOdxTagEnum.ADDRDEF_FILTER].Add(this);
      }
   }
}
