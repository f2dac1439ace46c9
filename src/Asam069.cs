/*
 * Reports an EXPECTED-IDENT whose IDENT-VALUEs do not all share the same TYPE. Apply takes the
 * first value's TYPE as the reference and compares each later one against it. It publishes a
 * single fatal issue at the first mismatch.
 */
using System;
using System.Linq;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;

namespace Vector.ODX201AsamRuleSet
{
   internal class Asam069 : Rule
   {
      internal Asam069()
          : base("Asam069", IssueLevel.Fatal,
          "Invalid TYPE of IDENT-VALUEs within EXPECTED-IDENT",
          "The values of attributes TYPE at all IDENT-VALUEs of one EXPECTED-IDENT must be identical",
          "EXPECTED-IDENT cannot be evaluated properly",
          "Make TYPE within all IDENT-VALUEs within one EXPECTED-IDENT identical.")
      {
      }

      public override void Apply(Context context)
      {
         context.Publisher.OnRule(this);

         VOdxElement xElem = context.FocusOdxNode;
         context.Publisher.OnDebugInfo(this.Id + " @" + xElem.GetXPath(VXPathType.C));

         VExpectedIdent xExpectedIdent = context.FocusOdxNode as VExpectedIdent;
         if (xExpectedIdent == null) return;

         if (xExpectedIdent.IdentValueCollection() == null) return;
         // A missing collection, or one with fewer than two values, leaves nothing to compare.
         if (xExpectedIdent.IdentValueCollection().Count() < 2) return;

         // GetType here is the model's method, which returns the TYPE attribute as a
         // VIdentValueType rather than the CLR object type.
         VIdentValue.VIdentValueType xReferenceType = xExpectedIdent.IdentValueCollection()[0].GetType();
         for (int i = 1; i < xExpectedIdent.IdentValueCollection().Count(); i++)
         {
            if (!xExpectedIdent.IdentValueCollection()[i].GetType().Equals(xReferenceType))
            {
               string xKontext = string.Format("TYPE of all IDENT-VALUEs within EXPECTED-IDENT '{0}' are not identical", xExpectedIdent.GetShortName());
               Issue xIssue = new Issue(this.IssueLevel, this.Id, this.Message,
                  this.Description, this.Implications,
                  this.CorrectiveAction, xKontext, xElem.OdxFileInfo.FileName,
                  xElem.GetXPath(VXPathType.C), xElem, context.ElementContext);

               context.Publisher.OnIssue(xIssue);

               // Stopping at the first mismatch keeps the report to one issue per EXPECTED-IDENT.
               // For the types UINT32, UINT32, BYTEFIELD, the loop flags index 2 and ends.
               break;
            }
         }
      }

      public override void RegisterInConfiguration(Configuration configuration)
      {
         configuration.Rules[VOdxTagEnum.EXPECTED_IDENT].Add(this);
      }
   }
}
