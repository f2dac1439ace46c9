/*
 * Warns when more than one ENV-DATA of an ENV-DATA-DESC uses the ALL-VALUE choice. Apply runs for
 * ENV-DATA-DESC nodes and resolves each entry of the descriptor's ENV-DATA list, whether inline or
 * referenced. It counts the entries whose choice is ALL-VALUE and publishes a single issue
 * carrying that count.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
   /// <summary>
   /// ENV-DATA belongs to a DTC and may have <b>ALL-VALUES</b>.
   /// There must be an ENV-DATA with ALL-VALUE or none!
   /// </summary>
   internal class Asam020 : Vector.ODX201Rules.Rule
   {
      /// <summary />
      /// <remarks>
      /// Initializes a new <see cref="Asam020" /> object.
      /// </remarks>
      internal Asam020()
         : base
      (
         "Asam020",
         IssueLevel.Warning,
         "More than one ENV-DATA with subelement ALL-VALUE.",
         "An ENV-DATA-DESC element contains a set of ENV-DATA elements that are either referenced via an odxlink or that may be contained within the ENV-DATA-DESC itself."
         + " For every ENV-DATA-DESC element this set contains no more than one ENV-DATA, which contains an ALL-VALUE element.",
         "The assignment of ENV-DATA to DTCs cannot be evaluated properly.",
         "Ensure that the element ENV-DATA contains at most one subelement ALL-VALUE."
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

         // Registration is for ENV-DATA-DESC tags, so this cast is where nodes of any other type
         // drop out.
         VEnvDataDesc envDataDesc = context.FocusOdxNode as VEnvDataDesc;
         if (envDataDesc == null)
            return;


         // Kept as a count rather than a flag so that the info text can state how many ALL-VALUE
         // entries there are.
         uint numberOfEnvDatasWithAllValues = 0;
         VEnvData envData;

         VEnvDataProxyCollection proxyCollection = envDataDesc.EnvDataProxyCollection();
         foreach (IEnvDataProxy envDataProxy in proxyCollection)
         {
            // Reset on each pass, so an entry that is neither inline nor a resolvable reference is
            // not counted with the previous entry's ENV-DATA.
            envData = null;

            if (envDataProxy.IsEnvData())
               envData = envDataProxy.GetAsEnvData();

            // A reference that does not resolve leaves envData null, and the entry is not counted.
            if (envDataProxy.IsEnvDataRef() && envDataProxy.GetAsEnvDataRef().HasEnvData())
               envData = envDataProxy.GetAsEnvDataRef().GetEnvData();

            // Only an ENV-DATA whose choice is present and is ALL-VALUE counts; entries with
            // DTC-VALUES are ignored by this rule.
            if (envData != null && envData.HasAllValueDtcValuesChoice() && envData.GetAllValueDtcValuesChoice().IsAllValue())
            {
               numberOfEnvDatasWithAllValues++;
            }
         }

         // Zero or one ALL-VALUE entry passes. Three such entries give a single issue whose info
         // starts '3 ENV-DATAs with subelement ALL-VALUES'.
         if (numberOfEnvDatasWithAllValues > 1)
         {
            string info = string.Format("{0} ENV-DATAs with subelement ALL-VALUES within ENV-DATA-DESC '{1}'",numberOfEnvDatasWithAllValues, envDataDesc.GetShortName());

            Issue issue = new Issue
               (
               IssueLevel,
               Id,
               Message,
               Description,
               Implications,
               CorrectiveAction,
               info,
               envDataDesc.OdxFileInfo.FileName,
               envDataDesc.GetXPath(VXPathType.Intrinsic),
               envDataDesc,
               context.ElementContext
               );
            context.Publisher.OnIssue(issue);

         }
      }

      /// <summary />
      public override void RegisterInConfiguration(Configuration configuration)
      {
         configuration.Rules[VOdxTagEnum.TAG_ENV_DATA_DESC].Add(this);
      }
      #endregion
   }
}
