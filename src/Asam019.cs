/*
 * Warns when a parameter named by an ENV-DATA-DESC of a response cannot be found, or when it leads
 * to a DATA-OBJECT-PROP or DTC-DOP whose physical base data type is not A_UINT32. Apply runs for
 * positive and negative responses. It takes the ENV-DATA-DESCs for the response and its diagnostic
 * layer from a shared cache and hands each one to ApplyFor. ApplyFor resolves the parameter, looks
 * up its DATA-OBJECT-PROP and falls back to a DTC-DOP only when none exists; CheckDop and
 * CheckDtcDop then compare the base type. Every issue is located at the response.
 */
using System.Collections.Generic;
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
   /// <summary>
   /// An ENV-DATA-DESC references a PARAM via PARAM-SNREF. The referenced PARAM shall references a DATA-OBJECT-PROP or DTC-DOP,
   /// which shall have a PHYSICAL-TYPE/BASE-DATA-TYPE set to A_UINT32
   /// </summary>
   internal class Asam019 : Vector.ODX201Rules.Rule
   {
      /// <summary />
      /// <remarks>
      /// Initializes a new <see cref="Asam019" /> object.
      /// </remarks>
      internal Asam019()
         : base
      (
         "Asam019",
         IssueLevel.Warning,
         "ENV-DATA-DESC/PARAM-SNREF references a DATA-OBJECT-PROP or DTC-DOP with an invalid PHYSICAL-TYPE/@BASE-DATA-TYPE",
         "For every ENV-DATA-DESC element, the PARAM referenced by PARAM-SNREF must reference a DATA-OBJECT-PROP or a DTC-DOP with PHYSICAL-TYPE/BASE-DATA-TYPE set to A_UINT32.",
         "DATA-OBJECT-PROP or DTC-DOP cannot be evaluated properly",
         "Set PHYSICAL-TYPE/@BASE-DATA-TYPE of the referenced DATA-OBJECT-PROP or DTC-DOP to A_UINT32"
      )
      {
      }

      #region Overrides of Rule
      /// <summary />
      public override void Apply(Context context)
      {
         context.Publisher.OnRule(this);

         VOdxElement currentOverallTagElement = context.FocusOdxNode;
         context.Publisher.OnDebugInfo(Id + " @" + currentOverallTagElement.GetXPath(VXPathType.Intrinsic));

         // Positive and negative responses both arrive here and are handled through the common
         // VResponse type.
         VResponse response = context.FocusOdxNode as VResponse;
         if (response == null)
            return;

         // The set depends on both the response and the diagnostic layer of the current element
         // context; an empty set publishes nothing.
         HashSet<VEnvDataDesc> envDataDescs = EnvDataDescGetterCache.Instance().GetEnvDataDescs(response, context.ElementContext.DiagLayer);

         foreach (VEnvDataDesc envDataDesc in envDataDescs)
         {
            ApplyFor(context, response, envDataDesc);
         }
      }

      /// <summary>
      /// Checks one ENV-DATA-DESC against the visited response; a descriptor without a PARAM link
      /// is not checked.
      /// </summary>
      private void ApplyFor(Context context, VResponse response, VEnvDataDesc envDataDesc)
      {
         VOdxElement currentOverallTagElement = context.FocusOdxNode;

         if (envDataDesc.HasParamLink())
         {
            VParamLink paramRef = envDataDesc.GetParamLink();

            paramRef.HasParam(response, context.ElementContext.DiagLayer);
            // The parameter is fetched after HasParam has been called with the response and layer.
            // A null result is reported as an unresolved PARAM-SNREF, and the descriptor is then
            // left without further checks.
            VParam param = paramRef.GetParam();
            if (param == null)
            {
               string info = string.Format("PARAM-SNREF from ENV-DATA-DESC '{0}' cannot be resolved", envDataDesc.GetShortName());

               Issue issue = new Issue
               (
                  IssueLevel.Warning,
                  Id,
                  Message,
                  Description,
                  Implications,
                  CorrectiveAction,
                  info,
                  currentOverallTagElement.OdxFileInfo.FileName,
                  currentOverallTagElement.GetXPath(VXPathType.Intrinsic),
                  currentOverallTagElement,
                  context.ElementContext
               );
               context.Publisher.OnIssue(issue);
               return;
            }

            // One getter is created per descriptor for the current layer and serves both the
            // DATA-OBJECT-PROP lookup and the DTC-DOP fallback.
            DopOfParamGetter paramDopGetter = new DopOfParamGetter(context.ElementContext.DiagLayer);

            VDataObjectProp dop = null;
            if (param != null)
               dop = paramDopGetter.GetDataObjectPropForParam(param);

            // A found DATA-OBJECT-PROP decides the outcome alone, and the DTC-DOP path runs only
            // when none is found. A parameter therefore yields at most one type issue.
            if (dop != null)
            {
               CheckDop(context, currentOverallTagElement, param, dop, envDataDesc);
               return;
            }

            CheckDtcDop(context, paramDopGetter, param, currentOverallTagElement, envDataDesc);
         }
      }

      /// <summary>
      /// Publishes an issue when the DATA-OBJECT-PROP has a PHYSICAL-TYPE whose base type is not
      /// A_UINT32; without a PHYSICAL-TYPE nothing is reported.
      /// </summary>
      private void CheckDop(Context context, VOdxElement focusNode, VParam param, VDataObjectProp dataObjectProp, VEnvDataDesc envDataDesc)
      {
         if (dataObjectProp.HasPhysicalType())
         {
            VPhysicalType physicalType = dataObjectProp.GetPhysicalType();

            VPhysicalType.VPhysicalDataType baseDataType = physicalType.GetBaseDataType();
            if (baseDataType != VPhysicalType.VPhysicalDataType.A_UINT32)
            {
               // The base type is concatenated into the format string before the placeholders are
               // filled, so the info names the type, the PARAM and the ENV-DATA-DESC.
               string info = string.Format("Referenced DATA-OBJECT-PROP/PHYSICAL-TYPE/@BASE-DATA-TYPE = " + baseDataType
                                 + " from PARAM '{0}' in ENV-DATA-DESC '{1}' is not valid", param.GetShortName(), envDataDesc.GetShortName());

               // The issue is located at the visited response, not at the DATA-OBJECT-PROP, so the
               // reported file and path belong to the response.
               Issue issue = new Issue
                  (
                  IssueLevel.Warning,
                  Id,
                  Message,
                  Description,
                  Implications,
                  CorrectiveAction,
                  info,
                  focusNode.OdxFileInfo.FileName,
                  focusNode.GetXPath(VXPathType.Intrinsic),
                  focusNode,
                  context.ElementContext
                  );
               context.Publisher.OnIssue(issue);
            }
         }
      }

      /// <summary>
      /// Runs the same check for a DTC-DOP. A parameter with neither a DATA-OBJECT-PROP nor a
      /// DTC-DOP produces no issue, and neither does a DTC-DOP without PHYSICAL-TYPE.
      /// </summary>
      private void CheckDtcDop(Context context, DopOfParamGetter dopOfParamGetter, VParam param, VOdxElement focusNode, VEnvDataDesc envDataDesc)
      {
         VDtcDop dtcDop = dopOfParamGetter.GetDtcDopForParam(param);

         if (dtcDop != null)
         {
            if (dtcDop.HasPhysicalType())
            {
               VPhysicalType physicalType = dtcDop.GetPhysicalType();

               VPhysicalType.VPhysicalDataType baseDataType = physicalType.GetBaseDataType();
               if (baseDataType != VPhysicalType.VPhysicalDataType.A_UINT32)
               {
                  string info = string.Format("Referenced DTC-DOP/PHYSICAL-TYPE/@BASE-DATA-TYPE = " + baseDataType
                                    + " from PARAM '{0}' in ENV-DATA-DESC '{1}' is not valid", param.GetShortName(), envDataDesc.GetShortName());

                  Issue issue = new Issue
                     (
                     IssueLevel.Warning,
                     Id,
                     Message,
                     Description,
                     Implications,
                     CorrectiveAction,
                     info,
                     focusNode.OdxFileInfo.FileName,
                     focusNode.GetXPath(VXPathType.Intrinsic),
                     focusNode,
                     context.ElementContext
                     );
                  context.Publisher.OnIssue(issue);
               }
            }
         }
      }

      /// <summary />
      public override void RegisterInConfiguration(Configuration configuration)
      {
         // Registering under both response tags lets Apply see each kind of response.
         configuration.Rules[VOdxTagEnum.TAG_POS_RESPONSE].Add(this);
         configuration.Rules[VOdxTagEnum.TAG_NEG_RESPONSE].Add(this);
      }
      #endregion
   }
}
