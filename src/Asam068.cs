/*
 * Checks that an IDENT-DESC inside an ECU-MEM-CONNECTOR uses its OUT-PARAM-IF SNREF to name a
 * parameter whose DOP is a DATA-OBJECT-PROP. Apply resolves a chain: the connector, the DIAG-COMM
 * resolved from that connector, its layer, the output parameter within that layer and DIAG-COMM,
 * and then the DOP. A missing link before the parameter lookup ends the check silently. An
 * unresolvable parameter, or a DOP of another kind, yields one fatal issue.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;

namespace Vector.ODX201AsamRuleSet
{
   internal class Asam068 : Rule
   {
      internal Asam068()
          : base("Asam068", IssueLevel.Fatal,
          "Invalid referenced OUT-PARAM-IF within IDENT-DESC",
          "The referenced parameter (OUT-PARAM-IF) must refer to a DATA-OBJECT-PROP",
          "IDENT-DESC cannot be evaluated properly",
          "Correct referenced OUT-PARAM-IF.")
      {
      }

      public override void Apply(Context context)
      {
         // The rule and debug notifications go out before the type test, so every visit is logged
         // even when the check is skipped.
         context.Publisher.OnRule(this);

         VOdxElement xElem = context.FocusOdxNode;
         context.Publisher.OnDebugInfo(this.Id + " @" + xElem.GetXPath(VXPathType.C));

         VIdentDesc xIdentDesc = context.FocusOdxNode as VIdentDesc;
         if (xIdentDesc == null) return;

         VEcuMemConnector xEcuMemConnector = ModelHelpers.GetParentElement(xIdentDesc, VOdxTagEnum.ECU_MEM_CONNECTOR) as VEcuMemConnector;
         if (xEcuMemConnector == null) return;

         // check parameter existence
         if (!xIdentDesc.HasOutParamIfSnref()) return;
         VOutParamIfLink xOutParamIfLink = xIdentDesc.GetOutParamIfSnref();
         if (!xOutParamIfLink.IsOutParamIfSnref()) return;
         // The SNREF short name is read up front so that both issue texts can quote it, even when
         // it resolves to nothing.
         string xOutParamIfSnrefName = xOutParamIfLink.GetAsOutParamIfSnref().GetLink().GetAsSnref().GetShortName();

         if (xIdentDesc.HasDiagCommSnref() && xIdentDesc.GetDiagCommSnref().HasDiagComm(xEcuMemConnector))
         {
            VDiagComm xDiagComm = xIdentDesc.GetDiagCommSnref().GetDiagComm();

            VDiagLayer xDiagLayer = VOdxLinkUtil.GetLayer(xDiagComm);
            if (xDiagLayer == null) return;

            // The parameter is resolved within both the DIAG-COMM's layer and the DIAG-COMM
            // itself.
            IOutParamIf xOutParamIf = null;
            if (xOutParamIfLink.HasOutparamif(xDiagLayer, xDiagComm))
            {
               xOutParamIf = xOutParamIfLink.GetOutparamif();
            }

            if (xOutParamIf == null)
            {
               string xKontext = string.Format("Referenced parameter '{0}' does not refer to a DATA-OBJECT-PROP", xOutParamIfSnrefName);
               Issue xIssue = new Issue(this.IssueLevel, this.Id, this.Message,
                  this.Description, this.Implications,
                  this.CorrectiveAction, xKontext, xElem.OdxFileInfo.FileName,
                  xElem.GetXPath(VXPathType.C), xElem, context.ElementContext);

               context.Publisher.OnIssue(xIssue);

               // Returning here stops the DOP check below from running for a parameter that does
               // not exist.
               return;
            }

            // A DIAG-SERVICE exposes the DOP through a VALUE parameter resolved within the layer.
            // A SINGLE-ECU-JOB exposes it through an OUTPUT-PARAM's DOP-BASE reference. Any other
            // DIAG-COMM or parameter kind leaves the DOP null.
            VDopBase xDopBase = null;
            VDiagService xDiagService = xDiagComm as VDiagService;
            if (xDiagService != null && xOutParamIf != null && xOutParamIf.IsValue())
            {
               xDopBase = LinkResolveHelper.GetDopBaseFromLink(xOutParamIf.GetAsValue().GetDopBaseLink(), xDiagLayer);
            }
            VSingleEcuJob xSingleEcuJob = xDiagComm as VSingleEcuJob;
            if (xSingleEcuJob != null && xOutParamIf != null && xOutParamIf.IsOutputParam())
            {
               xDopBase = LinkResolveHelper.GetDopBaseFromLink(xOutParamIf.GetAsOutputParam().GetDopBaseRef());
            }
            // A null DOP is not reported. Only a resolved DOP of the wrong kind counts as a
            // violation.
            if (xDopBase != null && !(xDopBase is VDataObjectProp))
            {
               string xKontext = string.Format("Referenced parameter '{0}' refers a DOP-BASE element '{1}' being not of type DATA-OBJECT-PROP",
                  xOutParamIfSnrefName, xDopBase.GetShortName());
               Issue xIssue = new Issue(this.IssueLevel, this.Id, this.Message,
                  this.Description, this.Implications,
                  this.CorrectiveAction, xKontext, xElem.OdxFileInfo.FileName,
                  xElem.GetXPath(VXPathType.C), xElem, context.ElementContext);

               context.Publisher.OnIssue(xIssue);
            }
         }
      }

      public override void RegisterInConfiguration(Configuration configuration)
      {
         configuration.Rules[VOdxTagEnum.IDENT_DESC].Add(this);
      }
   }
}
