/*
 * Checks, inside a COMM-PARAM-SPEC only, that link elements point at targets owned by that same
 * spec. Five link kinds are handled, one branch each: company data, team member, DATA-OBJECT-PROP,
 * unit and physical dimension. Each branch resolves its link, reads the target's category and
 * reports an Error when that category is not a VComparamSpec or differs from the link's own
 * category. A link that does not resolve produces nothing. Every branch returns once its type
 * matches, so a node passes through at most one branch, and the five registered tags line up with
 * these five branches.
 */
using System;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam024 : Rule
    {
        #region Construction

        internal Asam024()
            : base("Asam024",
            IssueLevel.Error,
            "Invalid ODXLINK",
            "Walk through the document and verify that each sub-elment of type ODXLINK references an element in the file. This means, the ODXLINK must not have a DOCREF element and the ID-REF elements exists inside the verified document.",
            "ODXLINK cannot be resolved",
            "Correct invalid ODXLINK reference")
		{ }

		#endregion

		#region IRule

		/// <summary>
		/// Performs check, if Check to be performed.
		/// </summary>
		public override void Apply(Context context)
		{
            // Both category tests run before OnRule, so nodes outside a COMPARAM-SPEC are neither
            // announced nor debug-logged for this rule.
            if (context.ElementContext.Category == null)
            {
                return;
            }

            if (!(context.ElementContext.Category is VComparamSpec))
            {
                return;
            }

			context.Publisher.OnRule(this);
			VOdxElement element = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(this.Id + " @" + element.GetXPath());
			VCompanyDataLink companyDataLink = context.FocusOdxNode as VCompanyDataLink;
			if (companyDataLink != null)
			{
                if (companyDataLink.HasCompanyData())
                {
                    VCompanyData companyData = companyDataLink.GetCompanyData();
                    // A target whose category is some other kind, such as a diag layer, makes the
                    // cast return null and is reported as well. For example, a company data link
                    // in spec A that resolves to company data owned by spec B yields an issue
                    // naming spec A and the company data.
                    VComparamSpec category = companyData.GetCategory() as VComparamSpec;
                    if (category == null || !category.Equals(context.ElementContext.Category))
                    {
                        // The message names the spec holding the link, taken from the context,
                        // followed by the referenced element.
                        string message = string.Format("COMPARAM-SPEC '{0}' does not contain its referenced CompanyData '{1}'", context.ElementContext.Category.GetShortName(), companyData.GetShortName());
                        var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
                        context.Publisher.OnIssue(issue);

                    }
                }
				// Returning here, even when the link did not resolve, stops the node from being
				// tried against the later link types.
				return;
			}
			VTeamMemberLink teamMemberLink = context.FocusOdxNode as VTeamMemberLink;
			if (teamMemberLink != null)
			{
                if (teamMemberLink.HasTeamMember())
                {
                    VTeamMember teamMember = teamMemberLink.GetTeamMember();
                    // The category test works the same way as for company data; here it runs on
                    // the resolved team member.
                    VComparamSpec category = teamMember.GetCategory() as VComparamSpec;
                    if (category == null || !category.Equals(context.ElementContext.Category))
                    {
                        string message = string.Format("COMPARAM-SPEC '{0}' does not contain its referenced TeamMember '{1}'", context.ElementContext.Category.GetShortName(), teamMember.GetShortName());
                        var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
                        context.Publisher.OnIssue(issue);

                    }
                }
				return;
			}
			VDataObjectPropLink dataObjectPropLink = context.FocusOdxNode as VDataObjectPropLink;
			if (dataObjectPropLink != null)
			{
                if (dataObjectPropLink.HasDataObjectProp())
                {
                    VDataObjectProp dataObjectProp = dataObjectPropLink.GetDataObjectProp();
                    // A DATA-OBJECT-PROP owned by another spec fails the Equals test and is
                    // reported; one without any category is reported too.
                    VComparamSpec category = dataObjectProp.GetCategory() as VComparamSpec;
                    if (category == null || !category.Equals(context.ElementContext.Category))
                    {
                        string message = string.Format("COMPARAM-SPEC '{0}' does not contain its referenced DATA-OBJECT-PROP '{1}'", context.ElementContext.Category.GetShortName(), dataObjectProp.GetShortName());
                        var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
                        context.Publisher.OnIssue(issue);

                    }
                }
				return;
			}
			VUnitLink unitLink = context.FocusOdxNode as VUnitLink;
			if (unitLink != null)
			{
                if (unitLink.HasUnit())
                {
                    VUnit unit = unitLink.GetUnit();
                    // The same category test runs on the resolved unit.
                    VComparamSpec category = unit.GetCategory() as VComparamSpec;
                    if (category == null || !category.Equals(context.ElementContext.Category))
                    {
                        string message = string.Format("COMPARAM-SPEC '{0}' does not contain its referenced UNIT '{1}'", context.ElementContext.Category.GetShortName(), unit.GetShortName());
                        var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
                        context.Publisher.OnIssue(issue);

                    }
                }
				return;
			}
			VPhysicalDimensionLink physicalDimensionLink = context.FocusOdxNode as VPhysicalDimensionLink;
			if (physicalDimensionLink != null)
			{
                if (physicalDimensionLink.HasPhysicalDimension())
                {
                    VPhysicalDimension physicalDimension = physicalDimensionLink.GetPhysicalDimension();
                    // The same category test runs on the resolved physical dimension, the last
                    // registered link kind.
                    VComparamSpec category = physicalDimension.GetCategory() as VComparamSpec;
                    if (category == null || !category.Equals(context.ElementContext.Category))
                    {
                        string message = string.Format("COMPARAM-SPEC '{0}' does not contain its referenced PhysicalDimension '{1}'", context.ElementContext.Category.GetShortName(), physicalDimension.GetShortName());
                        var issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, element.OdxFileInfo.FileName, element.GetXPath(), element, context.ElementContext);
                        context.Publisher.OnIssue(issue);

                    }
                }
				return;
			}
		}

		/// <summary>
		/// Register the rule in the given Configuration
		/// </summary>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			// Each tag registered here matches one branch in Apply, so a new link kind needs both
			// a registration and a branch.
			configuration.Rules[VOdxTagEnum.COMPANY_DATA_LINK].Add(this);
			configuration.Rules[VOdxTagEnum.TEAM_MEMBER_LINK].Add(this);
			configuration.Rules[VOdxTagEnum.DATA_OBJECT_PROP_LINK].Add(this);
			configuration.Rules[VOdxTagEnum.UNIT_LINK].Add(this);
			configuration.Rules[VOdxTagEnum.PHYSICAL_DIMENSION_LINK].Add(this);
		}
		#endregion IRule
	}
}
