/*
 * Reports PARAMs inside a REQUEST whose types the traverser finds not allowed there. Each
 * top-level PARAM of the request goes to its own new traverser through DispatchOdxElement. Every
 * entry in that traverser's NotAllowedParamTypes becomes one Error issue, placed at the offending
 * PARAM. These issues carry the id Asam108, while the wider request and response check uses
 * Asam108B.
 */
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// Asam rule 108
	/// </summary>
	internal class Asam108_201 : Rule
	{
		// initialize
		internal Asam108_201()
			: base("Asam108", IssueLevel.Error, "Invalid type of PARAM in request",
				"MATCHING-REQUEST-PARAM and DYNAMIC may only be used in a response.",
				"PARAM cannot be evaluated properly", "Delete invalid PARAM from request")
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

			bool isRequest = false;
			string qualifiedName = string.Empty;
			string qualifiedType = string.Empty;
			VParamCollection paramCollection = null;
			// Only a REQUEST fills paramCollection, so for any other focus node it stays null and
			// Apply returns below. Because of that, isRequest is true whenever the loop runs.
			VRequest request = odxElement as VRequest;
			if (request != null)
			{
				isRequest = true;
				qualifiedName = request.GetShortName();
				qualifiedType = VOdxTagEnumMapper.EnumToChar(request.GetOdxElement().GetOdxTag());
				paramCollection = request.ParamCollection();
			}
			
			if (paramCollection == null)
			{
				return;
			}

			// Each top-level PARAM gets a new traverser, so its result map holds only what that
			// PARAM's subtree produced. No finding is published twice across loop passes.
			foreach (var childParam in paramCollection)
			{
				FindInvalidParamInRequestTraverser201 findInvalidParamInRequest201 = null;
				if (isRequest)
				{
					findInvalidParamInRequest201 = new FindInvalidParamInRequestTraverser201(request, context.ElementContext.DiagLayer, isRequest);
				}
				// DispatchOdxElement starts the visit at this one PARAM rather than at the whole
				// request.
				findInvalidParamInRequest201.DispatchOdxElement(childParam);

				// simple issues
				foreach (var simpleIssue in findInvalidParamInRequest201.NotAllowedParamTypes)
				{
					// The map value is already the PARAM type as text, so it goes straight into
					// the message.
					string specificMessage = string.Format("PARAM '{0}' of type {1} in {2} '{3}' is not allowed",
														   simpleIssue.Key.GetShortName(),
														   simpleIssue.Value,
														   qualifiedType,
														   qualifiedName);

					Issue issue = new Issue(
						IssueLevel, Id, Message, Description, Implications, CorrectiveAction, specificMessage,
						simpleIssue.Key.OdxFileInfo.FileName, simpleIssue.Key.GetXPath(VXPathType.FullPath),
						simpleIssue.Key, context.ElementContext);
					context.Publisher.OnIssue(issue);
				}
			}
		}

		/// <summary>
		/// Register this rule at a tag in a configuration
		/// </summary>
		/// <param name="configuration">The configuration to register this rule at</param>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			// Registered only for REQUEST, the one tag the cast above accepts.
			configuration.Rules[VOdxTagEnum.REQUEST].Add(this);
		}
	}
}
