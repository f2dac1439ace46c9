/*
 * Checks a CHECKSUM's source address range. When SOURCE-END-ADDRESS is present,
 * SOURCE-START-ADDRESS must also be present and must not compare larger. One message suffix
 * records the problem, and a non-empty suffix becomes one fatal issue.
 */
using System;
using System.Text;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;

namespace Vector.ODX201AsamRuleSet
{
   internal class Asam072 : Rule
   {
      internal Asam072()
          : base("Asam072", IssueLevel.Fatal,
          "CHECKSUM/SOURCE-START-ADDRESS is larger than CHECKSUM/SOURCE-END-ADDRESS",
          "If the CHECKSUM contains SOURCE-END-ADDRESS, the SOURCE-START-ADDRESS must contain a value less or equal the SOURCE-END-ADDRESS.",
          "CHECKSUM cannot be evaluated properly",
          "Ensure that CHECKSUM/SOURCE-START-ADDRESS is less or equal to ./SOURCE-END-ADDRESS")
      {
      }

      public override void Apply(Context context)
      {
         context.Publisher.OnRule(this);

         VOdxElement xElem = context.FocusOdxNode;
         context.Publisher.OnDebugInfo(this.Id + " @" + xElem.GetXPath(VXPathType.C));

         VChecksum xChecksum = context.FocusOdxNode as VChecksum;
         if (xChecksum == null) return;

         // Without SOURCE-END-ADDRESS the rule does not apply, even if the start address is also
         // missing.
         if (!xChecksum.HasSourceEndAddress()) return;

         string xMessageSuffix = string.Empty;
         // An end address with no start address is a violation in its own right and is reported
         // before any comparison.
         if (!xChecksum.HasSourceStartAddress())
         {
            xMessageSuffix = "No SOURCE-START-ADDRESS defined.";
         }
         else
         {
            VByteStream xStartAddress = xChecksum.GetSourceStartAddress();
            VByteStream xEndAddress = xChecksum.GetSourceEndAddress();
            // The comparison works on the raw bytes of both streams. The message quotes each
            // value's string form after a 0x prefix.
            if (ValueUtil.IsByteArray1LargerThanByteArray2(xStartAddress.GetBytes(), xEndAddress.GetBytes()))
            {
               xMessageSuffix = "SOURCE-START-ADDRESS is 0x" + xStartAddress + " while SOURCE-END-ADDRESS is 0x" + xEndAddress;
            }
         }
         // An empty suffix means neither branch found a problem.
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
         configuration.Rules[VOdxTagEnum.CHECKSUM].Add(this);
      }
   }
}
