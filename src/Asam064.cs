/*
 * Flags COMPU-METHODs of category LINEAR or RATIONAL FUNCTION that sit inside a DATA-OBJECT-PROP
 * but carry more than one COMPU-SCALE in COMPU-INTERNAL-TO-PHYS. The rule is registered for
 * COMPU-METHOD nodes. Apply narrows the focus node step by step and publishes at most one fatal
 * issue per method.
 */
using System;
using System.Linq;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;

namespace Vector.ODX201AsamRuleSet
{
   internal class Asam064 : Rule
   {
      internal Asam064()
          : base("Asam064", IssueLevel.Fatal,
          "Invalid COMPU-METHOD",
          "Within a DATA-OBJECT-PROP containing a COMPU-METHOD of COMPU-CATEGORY LINEAR or RATIONAL FUNCTION only one COMPU-SCALE object is allowed",
          "DATA-OBJECT-PROP cannot be evaluated properly",
          "Correct COMPU-METHOD")
      {
      }

      public override void Apply(Context context)
      {
         context.Publisher.OnRule(this);

         VOdxElement xElem = context.FocusOdxNode;
         context.Publisher.OnDebugInfo(this.Id + " @" + xElem.GetXPath(VXPathType.C));

         VCompuMethod xCompuMethod = context.FocusOdxNode as VCompuMethod;
         if (xCompuMethod == null) return;

         if (xCompuMethod.GetCategory() == VCompuMethod.VCompuCategory.Linear ||
             xCompuMethod.GetCategory() == VCompuMethod.VCompuCategory.Rational_Function)
         {
            // COMPU-METHODs that are not nested in a DATA-OBJECT-PROP are skipped. The parent is
            // needed only for its short name in the issue text.
            VDataObjectProp xDataObjectProp = ModelHelpers.GetParentElement(xCompuMethod, VOdxTagEnum.DATA_OBJECT_PROP) as VDataObjectProp;
            if (xDataObjectProp == null)
               return;

            if (xCompuMethod.HasCompuInternalToPhys())
            {
               VCompuScaleCollection xCompuScales = xCompuMethod.GetCompuInternalToPhys().GetCompuScalesProgCodeChoice().GetAsCompuScales();
               // Zero or one scale passes, and only the internal-to-physical direction is counted.
               // With three scales the text reads "... has 3 COMPU-SCALEs but allowed is only 1".
               if (xCompuScales.Count() > 1)
               {
                  string xKontext = string.Format(xCompuMethod.GetCategory() == VCompuMethod.VCompuCategory.Linear ? "COMPU-METHOD of TYPE LINEAR in DATA-OBJECT-PROP '{0}' has {1} COMPU-SCALEs but allowed is only 1" : "COMPU-METHOD of type RATIONAL FUNCTION in DATA-OBJECT-PROP '{0}' has {1} COMPU-SCALEs but allowed is only 1",
                     xDataObjectProp.GetShortName(), xCompuScales.Count());

                  // The issue points at the COMPU-METHOD itself, with its file and XPath, rather
                  // than at the enclosing DATA-OBJECT-PROP.
                  Issue xIssue = new Issue(this.IssueLevel, this.Id, this.Message,
                    this.Description, this.Implications,
                    this.CorrectiveAction, xKontext, xCompuMethod.OdxFileInfo.FileName,
                    xCompuMethod.GetXPath(VXPathType.C), xCompuMethod, context.ElementContext);

                  context.Publisher.OnIssue(xIssue);
               }
            }
         }
      }

      public override void RegisterInConfiguration(Configuration configuration)
      {
         configuration.Rules[VOdxTagEnum.COMPU_METHOD].Add(this);
      }
   }
}
