/*
 * Flags an ADDRDEF-PHYS-SEGMENT that has no START-ADDRESS, has no END-ADDRESS, or has a start
 * address that compares larger than its end address. The three outcomes exclude one another and
 * each sets the one message suffix. An empty suffix means the segment passes; otherwise one fatal
 * issue is published.
 */
using System;
using System.Text;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;

namespace Vector.ODX201AsamRuleSet
{
   internal class Asam071 : Rule
   {
      internal Asam071()
          : base("Asam071", IssueLevel.Fatal,
          "PHYS-SEGMENT/START-ADDRESS is larger than PHYS-SEGMENT/END-ADDRESS",
          "The START-ADDRESS must contain a value less or equal to END-ADDRESS.",
          "PHYS-SEGMENT cannot be evaluated properly",
          "Ensure that PHYS-SEGMENT/START-ADDRESS is less or equal to ./END-ADDRESS")
      {
      }

      public override void Apply(Context context)
      {
         context.Publisher.OnRule(this);

         VOdxElement xElem = context.FocusOdxNode;
         context.Publisher.OnDebugInfo(this.Id + " @" + xElem.GetXPath(VXPathType.C));

         VPhysSegment xPhysSeg = context.FocusOdxNode as VPhysSegment;
         if (xPhysSeg == null) return;
         // END-ADDRESS exists only on the ADDRDEF variant. Plain PHYS-SEGMENTs, and focus nodes of
         // the other registered tags that are not this type, are therefore skipped.
         VAddrdefPhysSegment xAddrPhysSeg = xPhysSeg as VAddrdefPhysSegment;
         if (xAddrPhysSeg == null) return;

         string xMessageSuffix = string.Empty;
         // A missing START-ADDRESS is reported before END-ADDRESS is checked, so a segment lacking
         // both gets only the first message.
         if (!xPhysSeg.HasStartAddress() )
         {
            xMessageSuffix = "No START-ADDRESS defined.";
         }
         else if (!xAddrPhysSeg.HasEndAddress() )
         {
            xMessageSuffix = "No END-ADDRESS defined.";
         }
         else
         {
            VByteStream xStartAddress = xPhysSeg.GetStartAddress();
            VByteStream xEndAddress = xAddrPhysSeg.GetEndAddress();
            // The raw byte arrays are compared. The suffix is set only when the helper reports the
            // start as larger, and it quotes both values' string form after a 0x prefix.
            if (ValueUtil.IsByteArray1LargerThanByteArray2(xStartAddress.GetBytes(), xEndAddress.GetBytes()))
            {
               xMessageSuffix = "START-ADDRESS is 0x" + xStartAddress + " while END-ADDRESS is 0x" + xEndAddress;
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
         configuration.Rules[VOdxTagEnum.PHYS_SEGMENT].Add(this);
         configuration.Rules[VOdxTagEnum.PHYS_SEGMENTS].Add(this);
         configuration.Rules[VOdxTagEnum.ADDRDEF_PHYS_SEGMENT].Add(this);
      }
   }
}
