/*
 * Checks the PARAMs of a request, a response or a complex DOP against the PARAM types and DOP
 * reference targets allowed there. Apply gives the focus element and the diag layer from the
 * element context to a traverser and starts it. It then turns each entry of the traverser's two
 * result maps into one Error issue. Each issue points to the offending PARAM's file and path, not
 * to the focus element, and carries the id Asam108B.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// Asam rule 108
	/// </summary>
	internal class Asam108 : Rule
	{
		// initialize
		internal Asam108()
			: base("Asam108B", IssueLevel.Error, "Invalid type of PARAM in request respective response",
				"The type of all PARAMs inside the request, response and all including complex DOPs and " +
				"the allowed DOP references are restricted by table 4 'Positioning of PARAM and DOP types' " +
				"in the ODX specification.",
				"PARAM cannot be determined uniquely", "Delete invalid PARAM from request respective response")
		{
			// noop
		}

		/// <summary>
		/// Apply this rule
		/// </summary>
		/// <param name="context">The context to apply this rule on</param>
		public override void Apply(Context context)
		{
			context.Publisher.OnRule(this);

			VOdxElement odxElement = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.FullPath));

			// Elements without a short name are skipped, because every message below needs the
			// focus element's name and tag text.
			VQualified qualified = odxElement as VQualified;
			if (qualified == null)
			{
				return;
			}

			string qualifiedName = qualified.GetShortName();
			// The tag text of the focus element is computed once and shared by all messages
			// published for it.
			string qualifiedType = VOdxTagEnumMapper.EnumToChar(qualified.GetOdxTag());

			FindInvalidParamInRequestResponseTraverser findInvalidParamInRequestResponseTraverser = new
				FindInvalidParamInRequestResponseTraverser(qualified, context.ElementContext.DiagLayer);
			// Start must run before either result map is read, because the traversal is what fills
			// them.
			findInvalidParamInRequestResponseTraverser.Start();

			// simple issues
			foreach (var simpleIssue in findInvalidParamInRequestResponseTraverser.NotAllowedParamTypes)
			{
				string paramType = VOdxTagEnumMapper.EnumToChar(simpleIssue.Key.GetOdxTag());
				string specificMessage;
				// A non-null value is the TABLE-ROW in which the PARAM was found, so the message
				// names that row too. A null value gives the shorter message without a row.
				if (simpleIssue.Value != null)
				{
					specificMessage = string.Format("PARAM '{0}' of type {1} in TABLE-ROW '{2}' in {3} '{4}' is not allowed",
													simpleIssue.Key.GetShortName(), paramType,
													simpleIssue.Value.GetShortName(),
													qualifiedType,
													qualifiedName);
				}
				else
				{
					specificMessage = string.Format("PARAM '{0}' of type {1} in {2} '{3}' is not allowed",
													simpleIssue.Key.GetShortName(), paramType,
													qualifiedType,
													qualifiedName);
				}

				Issue issue = new Issue(
					IssueLevel, Id, Message, Description, Implications, CorrectiveAction, specificMessage,
					simpleIssue.Key.OdxFileInfo.FileName, simpleIssue.Key.GetXPath(VXPathType.FullPath),
					simpleIssue.Key, context.ElementContext);
				context.Publisher.OnIssue(issue);
			}

			// dop not allowed issues
			foreach (var dopIssue in findInvalidParamInRequestResponseTraverser.NotAllowedReferenceTargets)
			{
				// Item1 holds the PARAM's type as text and Item2 the kind of target its reference
				// points to. Both go into the message unchanged.
				string specificMessage = string.Format("PARAM '{0}' of type {1} in {2} '{3}' has invalid reference to a {4}",
										dopIssue.Key.GetShortName(),
										dopIssue.Value.Item1,
										qualifiedType,
										qualifiedName,
										dopIssue.Value.Item2);

				Issue issue = new Issue(
					IssueLevel, Id, Message, Description, Implications, CorrectiveAction, specificMessage,
					dopIssue.Key.OdxFileInfo.FileName, dopIssue.Key.GetXPath(VXPathType.FullPath),
					dopIssue.Key, context.ElementContext);
				context.Publisher.OnIssue(issue);
			}
		}

		/// <summary>
		/// Register this rule at a tag in a configuration
		/// </summary>
		/// <param name="configuration">The configuration to register this rule at</param>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			// All four tags lead to the same Apply, and the focus element is used as the root of
			// the traversal.
			configuration.Rules[VOdxTagEnum.REQUEST].Add(this);
			configuration.Rules[VOdxTagEnum.POS_RESPONSE].Add(this);
			configuration.Rules[VOdxTagEnum.NEG_RESPONSE].Add(this);
			configuration.Rules[VOdxTagEnum.COMPLEX_DOP].Add(this);
		}
	}
}
