/*
 * Checks a SEGMENT's source address range. When SOURCE-END-ADDRESS is present,
 * SOURCE-START-ADDRESS must exist and must not compare larger. The outcome is collected in one
 * message suffix, and a non-empty suffix becomes one fatal issue on the segment.
 */
using System;
using System.Text;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;

namespace Vector.ODX201AsamRuleSet
{
   internal class Asam074 : Rule
   {
      internal Asam074()
          : base("Asam074", IssueLevel.Fatal,
          "SEGMENT/SOURCE-START-ADDRESS is larger than SEGMENT/SOURCE-END-ADDRESS",
          "If the SEGMENT contains SOURCE-END-ADDRESS, then SOURCE-START-ADDRESS must contain a value less or equal to SOURCE-END-ADDRESS.",
          "SEGMENT cannot be evaluated properly",
          "Ensure that SEGMENT/SOURCE-START-ADDRESS is less or equal to ./SOURCE-END-ADDRESS")
      {
      }

      public override void Apply(Context context)
      {
         // The notifications come before the type test, so every SEGMENT visit is logged even when
         // the check ends early.
         context.Publisher.OnRule(this);

         VOdxElement xElem = context.FocusOdxNode;
         context.Publisher.OnDebugInfo(this.Id + " @" + xElem.GetXPath(VXPathType.C));

         VSegment xSegment = context.FocusOdxNode as VSegment;
         if (xSegment == null) return;

         // A segment without SOURCE-END-ADDRESS is not checked at all, even if its start address
         // is missing.
         if (!xSegment.HasSourceEndAddress()) return;

         string xMessageSuffix = string.Empty;
         if (!xSegment.HasSourceStartAddress())
         {
            xMessageSuffix = "No SOURCE-START-ADDRESS defined.";
         }
         else
         {
            VByteStream xStartAddress = xSegment.GetSourceStartAddress();
            VByteStream xEndAddress = xSegment.GetSourceEndAddress();
            // The suffix is set only when the helper reports the start bytes as larger. It quotes
            // both values' string form after a 0x prefix.
            if (ValueUtil.IsByteArray1LargerThanByteArray2(xStartAddress.GetBytes(), xEndAddress.GetBytes()))
            {
               xMessageSuffix = "SOURCE-START-ADDRESS is 0x" + xStartAddress + " while SOURCE-END-ADDRESS is 0x" + xEndAddress;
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
         configuration.Rules[VOdxTagEnum.SEGMENT].Add(this);
      }
   }
}
