/*
 * Checks that the TYPEs of the IDENT-VALUEs behind an IDENT-DESC match the PHYSICAL-TYPE base data
 * type of the DATA-OBJECT-PROP reached through its OUT-PARAM-IF SNREF. Apply first resolves the
 * ECU-MEM of the enclosing ECU-MEM-CONNECTOR and the referenced IDENT, and collects that IDENT's
 * value types. It then resolves the DIAG-COMM, layer, output parameter and DOP. An unresolved
 * parameter produces a fatal issue, and so does a type mismatch. Other gaps end the check without
 * one.
 */
using System;
using System.Collections.Generic;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;

namespace Vector.ODX201AsamRuleSet
{
   internal class Asam070 : Rule
   {
      internal Asam070()
          : base("Asam070", IssueLevel.Fatal,
          "Invalid TYPE at IDENT-VALUEs of IDENT-DESC's referenced IDENT",
          "The values of the attributes TYPE at IDENT-VALUEs of the referenced IDENT must match the PHYSICAL-TYPE/BASE-DATA-TYPE defined in the DOP of the referenced parameter (IN-PARAM-IF or OUT-PARAM-IF)",
          "IDENT-DESC cannot be evaluated properly",
          "Correct TYPE at IDENT-VALUEs or change referenced DOP.")
      {
      }

      public override void Apply(Context context)
      {
         context.Publisher.OnRule(this);

         VOdxElement xElem = context.FocusOdxNode;
         context.Publisher.OnDebugInfo(this.Id + " @" + xElem.GetXPath(VXPathType.C));

         VIdentDesc xIdentDesc = context.FocusOdxNode as VIdentDesc;
         if (xIdentDesc == null) return;

         VEcuMemConnector xEcuMemConnector = ModelHelpers.GetParentElement(xIdentDesc, VOdxTagEnum.ECU_MEM_CONNECTOR) as VEcuMemConnector;
         if (xEcuMemConnector == null) return;

         VEcuMem xEcuMem = null;
         // The IDENT is looked up inside the ECU-MEM, so without a resolvable ECU-MEM-REF there is
         // nothing to check.
         if (xEcuMemConnector.HasEcuMemRef() && xEcuMemConnector.GetEcuMemRef().HasEcuMem())
         {
            xEcuMem = xEcuMemConnector.GetEcuMemRef().GetEcuMem();
         }
         if (xEcuMem == null) return;

         // check IDENT
         VIdentIfLink xIdentifLink = xIdentDesc.GetIdentIfSnref();
         if (xIdentifLink == null) return;
         // Only SNREF-style IDENT links are handled; other link forms end the check.
         if (!xIdentifLink.GetLink().IsSnref()) return;

         IIdentIf xIdentif = null;
         if (xIdentifLink.HasIdentif(xEcuMem))
         {
            xIdentif = xIdentifLink.GetIdentif();
         }
         if (xIdentif == null) return;

         String xIdentName = String.Empty;
         // One list serves both IDENT kinds. An OWN-IDENT contributes the TYPE of its single
         // IDENT-VALUE, and an EXPECTED-IDENT contributes one TYPE per IDENT-VALUE.
         List<VIdentValue.VIdentValueType> xIdentType = new List<VIdentValue.VIdentValueType>();
         if (xIdentif.IsOwnIdent() && xIdentif.GetAsOwnIdent().HasIdentValue())
         {
            xIdentName = xIdentif.GetAsOwnIdent().GetShortName();
            xIdentType.Add(xIdentif.GetAsOwnIdent().GetIdentValue().GetType());
         }
         else if(xIdentif.IsExpectedIdent())
         {
            xIdentName = xIdentif.GetAsExpectedIdent().GetShortName();
            foreach (VIdentValue xValue in xIdentif.GetAsExpectedIdent().IdentValueCollection() )
            {
               xIdentType.Add(xValue.GetType());
            }
         }
         // When no TYPE was collected, for example for an EXPECTED-IDENT with no values, there is
         // nothing to compare and the check ends.
         if (xIdentType.Count == 0) return;

         // check parameter existence
         if (!xIdentDesc.HasOutParamIfSnref()) return;
         VOutParamIfLink xOutParamIfLink = xIdentDesc.GetOutParamIfSnref();
         if (!xOutParamIfLink.IsOutParamIfSnref()) return;
         // The DIAG-COMM SNREF is resolved relative to the ECU-MEM-CONNECTOR. If it cannot be
         // resolved, the whole parameter side is skipped without an issue.
         if (xIdentDesc.HasDiagCommSnref() && xIdentDesc.GetDiagCommSnref().HasDiagComm(xEcuMemConnector))
         {
            VDiagComm xDiagComm = xIdentDesc.GetDiagCommSnref().GetDiagComm();
            VDiagLayer xDiagLayer = VOdxLinkUtil.GetLayer(xDiagComm);
            if (xDiagLayer == null) return;

            IOutParamIf xOutParamIf = null;
            if (xOutParamIfLink.HasOutparamif(xDiagLayer, xDiagComm))
            {
               xOutParamIf = xOutParamIfLink.GetOutparamif();
            }
            // The SNREF name is read only for the issue text below.
            string xIdentDescOutParamIfSnref = xOutParamIfLink.GetAsOutParamIfSnref().GetLink().GetAsSnref().GetShortName();

            // Execution continues after this issue. With no parameter the DOP stays null, so the
            // type comparison below is skipped and no second issue follows.
            if (xOutParamIf == null)
            {
               string xKontext = string.Format("Referenced parameter '{0}' does not refer to a DATA-OBJECT-PROP", xIdentDescOutParamIfSnref);
               Issue xIssue = new Issue(this.IssueLevel, this.Id, this.Message,
                  this.Description, this.Implications,
                  this.CorrectiveAction, xKontext, xElem.OdxFileInfo.FileName,
                  xElem.GetXPath(VXPathType.C), xElem, context.ElementContext);

               context.Publisher.OnIssue(xIssue);
            }

            // A service's VALUE parameter resolves its DOP within the layer. A job's OUTPUT-PARAM
            // resolves its DOP through its DOP-BASE reference alone.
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
            // A DOP of any other kind is outside this rule and passes silently.
            if (xDopBase != null && (xDopBase is VDataObjectProp))
            {
               VPhysicalType.VPhysicalDataType xPhysType = (xDopBase as VDataObjectProp).GetPhysicalType().GetBaseDataType();
               bool xNotFound = false;
               foreach (VIdentValue.VIdentValueType xCheckType in xIdentType)
               {
                  // Only ASCIISTRING, BYTEFIELD and UINT32 have a mapping, and each must equal the
                  // DOP's base data type. Any other IDENT-VALUE TYPE counts as a mismatch through
                  // the default branch. For example, with values UINT32 and ASCIISTRING against a
                  // UINT32 DOP, the first passes and the second sets the flag.
                  switch (xCheckType)
                  {
                     case VIdentValue.VIdentValueType.A_ASCIISTRING:
                        if (!xPhysType.Equals(VPhysicalType.VPhysicalDataType.A_ASCIISTRING))
                           xNotFound = true;
                        break;
                     case VIdentValue.VIdentValueType.A_BYTEFIELD:
                        if (!xPhysType.Equals(VPhysicalType.VPhysicalDataType.A_BYTEFIELD))
                           xNotFound = true;
                        break;
                     case VIdentValue.VIdentValueType.A_UINT32:
                        if (!xPhysType.Equals(VPhysicalType.VPhysicalDataType.A_UINT32))
                           xNotFound = true;
                        break;

                     default:
                        xNotFound = true;
                        break;
                  }
                  // The first mismatch ends the loop, so one issue is raised however many values
                  // differ.
                  if (xNotFound)
                     break;
               }

               if (xNotFound)
               {
                  string xKontext = string.Format("IDENT's '{0}' IDENT-VALUE/TYPEs and DOP's {1}' PHYSICAL-TYPE/BASE-DATA-TYPE at IDENT-DESC do not match", xIdentName, xDopBase.GetShortName());
                  Issue xIssue = new Issue(this.IssueLevel, this.Id, this.Message,
                     this.Description, this.Implications,
                     this.CorrectiveAction, xKontext, xElem.OdxFileInfo.FileName,
                     xElem.GetXPath(VXPathType.C), xElem, context.ElementContext);

                  context.Publisher.OnIssue(xIssue);
               }
            }
         }

      }

      public override void RegisterInConfiguration(Configuration configuration)
      {
         configuration.Rules[VOdxTagEnum.IDENT_DESC].Add(this);
      }
   }
}
