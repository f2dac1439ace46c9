/*
 * Warns when the same DTC value appears more than once across the ENV-DATAs of one ENV-DATA-DESC.
 * Apply resolves each inline or referenced ENV-DATA and reads its DTC-VALUES list. Every value
 * goes into a seen set, and repeats go into a duplicates set. Apply then publishes one issue per
 * distinct repeated value, located at the ENV-DATA-DESC.
 */
using System;
using System.Collections.Generic;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
   /// <summary>
   /// ENV-DATAs of an ENV-DATA-DESC shall have different DTC-VALUES
   /// </summary>
   internal class Asam021 : Vector.ODX201Rules.Rule
   {
      /// <summary />
      /// <remarks>
      /// Initializes a new <see cref="Asam021" /> object.
      /// </remarks>
      internal Asam021()
         : base
      (
         "Asam021",
         IssueLevel.Warning,
         "DTC-VALUE is not unique among ENV-DATAs of a common ENV-DATA-DESC",
         "An ENV-DATA-DESC element contains a set of ENV-DATA elements that are either referenced via an odxlink or that may be contained within the ENV-DATA-DESC itself. DTC-VALUE must be unique among ENV-DATAs of a common ENV-DATA-DESC.",
         "DTC-VALUE cannot be assigned uniquely",
         "Correct duplicate DTC-VALUEs or change referenced ENV-DATAs"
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

         VEnvDataDesc envDataDesc = context.FocusOdxNode as VEnvDataDesc;
         if (envDataDesc == null)
            return;

         HashSet<uint> dtcValues = new HashSet<uint>();
         HashSet<uint> duplicates = new HashSet<uint>();

         VIntCollection dtcValuesInEnvData = null;
         VEnvData envData = null; 

         VEnvDataProxyCollection proxyCollection = envDataDesc.EnvDataProxyCollection();
         foreach (IEnvDataProxy envDataProxy in proxyCollection)
         {
            envData = null;
            // Both are reset for each entry, so values from a previous ENV-DATA are not counted
            // again for an entry that yields none.
            dtcValuesInEnvData = null;

            if (envDataProxy.IsEnvData())
               envData = envDataProxy.GetAsEnvData();

            if (envDataProxy.IsEnvDataRef())
            {
               VEnvDataLink envDataRef = envDataProxy.GetAsEnvDataRef();
               // An unresolved reference skips the entry entirely, contributing no values.
               if (!envDataRef.HasEnvData())
                  continue;
               envData = envDataRef.GetEnvData();
            }

            if (envData != null && envData.HasAllValueDtcValuesChoice())
               dtcValuesInEnvData = envData.GetAllValueDtcValuesChoice().GetAsDtcValues();

            if (dtcValuesInEnvData != null)
            {
               foreach (int dtcValue in dtcValuesInEnvData)
               {
                  // Repeats are caught across entries and within a single entry alike. A value
                  // seen three times is still reported once, because duplicates is a set. For
                  // example, values 5 and 7 in one ENV-DATA and 5 in another leave dtcValues as
                  // {5, 7} and duplicates as {5}.
                  if (!dtcValues.Contains((uint)dtcValue))
                  {
                     dtcValues.Add((uint)dtcValue);
                  }
                  else
                  {
                     duplicates.Add((uint)dtcValue);
                  }
               }
            }
         }

         string strDup;
         string info;
         Issue issue;

         foreach (uint dup in duplicates)
         {
            // X2 pads to at least two hex digits, so 5 prints as '0x05' and 300 prints as '0x12C'.
            strDup = "0x" + dup.ToString("X2");

            info = string.Format("DTC-VALUE '{0}' is not unique among ENV-DATAs of ENV-DATA-DESC '{1}'", strDup, envDataDesc.GetShortName());

            issue = new Issue
               (
               IssueLevel,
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
         }
      }

      /// <summary />
      public override void RegisterInConfiguration(Configuration configuration)
      {
         // Apply acts only on ENV-DATA-DESC nodes reached through this registration.
         configuration.Rules[VOdxTagEnum.TAG_ENV_DATA_DESC].Add(this);
      }
      #endregion
   }
}
