/*
 * Warns when an ADMIN-DATA element's LANGUAGE value fails the language-code pattern test of the
 * shared regex helper. The rule is registered only for ADMIN-DATA tags. Apply announces itself and
 * logs the element's file XPath before any check, so skipped elements still leave a debug trace.
 * At most one issue is published per element.
 */
using System;

using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam001 : ODX201Rules.Rule
    {
        internal Asam001() : base("Asam001", IssueLevel.WARNING, "The language code does not conform to the ISO 639-2/T standard",
            "Every LANGUAGE element must contain a three-letter language code that is specified by ISO 639-2/T (e.g. 'eng' for English, 'deu' for German).", 
            "LANGUAGE cannot be evaluated properly", "Correct LANGUAGE element")
        {
        }

        /// <summary>
        /// Implementation of ASAM rule "language code":
        /// </summary>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath(VXPathType.FILE_XPATH));

            // A focus node of any other type ends the check silently, after the debug trace above.
            VAdminData adminData = context.FocusOdxNode as VAdminData;

            if (null == adminData)
                return;

            // An ADMIN-DATA without LANGUAGE is not reported; only a value that is present is
            // tested.
            if (adminData.HasLanguage())
            {
                string language = adminData.GetLanguage();

                if (false == ODX201Access.RegexHelper.MatchRegexLanguage(language))
                {
                    string issueDetails = String.Format("LANGUAGE is '{0}'", language);
                    Issue issue = new Issue(this.IssueLevel, this.Id, this.Message, this.Description, this.Implications, this.CorrectiveAction, issueDetails, adminData.OdxFileInfo.FileName, adminData.GetXPath(VXPathType.FILE_XPATH), adminData, context.ElementContext);

                    context.Publisher.OnIssue(issue);
                }
            }
        }

        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.ODX_ADMIN_DATA].Add(this);
        }
    }
}
