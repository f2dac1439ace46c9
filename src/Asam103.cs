using System;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
	/// <summary>
	/// Asam rule 103
	/// </summary>
	internal class Asam103 : Rule
	{
		// initialize
		internal Asam103()
			: base("Asam103", IssueLevel.Error, "Target layer does not match PARENT-REF's xsi:type-attribute",
				"The target layer of a PARENT-REF must comply with the PARENT-REF's xsi:type-attribute: " +
				"xsi:type = PROTOCOL-REF implies that target layer must be a PROTOCOL layer " +
				"xsi:type = FUNCTIONAL-GROUP-REF implies that target layer must be a FUNCTIONAL-GROUP layer " +
				"xsi:type = BASE-VARIANT-REF implies that target layer must be a BASE-VARIANT layer " +
				"xsi:type = ECU-SHARED-DATA-REF implies that target layer must be an ECU-SHARED-DATA layer",
				"PARENT-REF cannot be evaluated properly", "Correct PARENT-REF's xsi:type-attribute")
		{
			// noop
		}

		/// <summary>
		/// Apply this rule
		/// </summary>
		/// <param name="context">The context to applyt this rule on</param>
		public override void Apply(Context context)
		{
			context.Publisher.OnRule(this);

			VOdxElement odxElement = context.FocusOdxNode;
			context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.FullPath));

			VBaseVariantRef baseVariantRef = odxElement as VBaseVariantRef;
			VProtocolRef protocolRef = odxElement as VProtocolRef;
			VFunctionalGroupRef functionalGroupRef = odxElement as VFunctionalGroupRef;
			VEcuSharedDataRef ecuSharedDataRef = odxElement as VEcuSharedDataRef;

			VIdRefMap idRefMap = odxElement.GetRootElement().GetIdRefMap();
			
			//A PROTOCOL-REF has to reference a VProtocol
			//A FUNCTIONAL-GROUP-REF has to reference a VFunctionalGroup
			//A BASE-VARIANT-REF has to reference a VBaseVariant
			//A ECU-SHARED-DATA-REF has to reference a VEcuSharedData
			//Check this and tell the users what they should have done
			string type = string.Empty;
			bool isIssue = false;
			// Only one of the four casts can be non-null, so at most one of the blocks below runs;
			// each one returns early when the reference already resolves to its own layer type.
			if (baseVariantRef != null)
			{
				// A resolved target of the matching type means xsi:type is correct, so nothing is
				// reported.
				if (baseVariantRef.HasBaseVariant())
				{
					//Is good and valid. no need to check futher
					return;
				}
				// An id missing from the map is left unreported, because this rule checks only
				// type mismatches.
				if (idRefMap.ContainsKey(baseVariantRef.GetIdRef()))
				{
					// Find takes docref and doctype as well as the id, so the target can lie in
					// another document.
					IReferencable referencableObject = idRefMap.Find(baseVariantRef.GetIdRef(), baseVariantRef.GetDocref(), baseVariantRef.GetDoctype(), baseVariantRef);
					// These checks are not exclusive; if several matched, the last one would set
					// the type shown in the message.
					if (referencableObject is VProtocol)
					{
						type = "PROTOCOL-REF";
						isIssue = true;
					}
					if (referencableObject is VFunctionalGroup)
					{
						type = "FUNCTIONAL-GROUP-REF";
						isIssue = true;
					}
					if (referencableObject is VEcuSharedData)
					{
						type = "ECU-SHARED-DATA-REF";
						isIssue = true;
					}
				}
			}
			//== PROTOCOL_REF == START
			if (protocolRef != null)
			{
				if (protocolRef.HasProtocol())
				{
					//Is good and valid. no need to check futher
					return;
				}
				// The same pattern as the BASE-VARIANT-REF block above, with PROTOCOL as the
				// expected type.
				if (idRefMap.ContainsKey(protocolRef.GetIdRef()))
				{
					IReferencable referencableObject = idRefMap.Find(protocolRef.GetIdRef(), protocolRef.GetDocref(), protocolRef.GetDoctype(), protocolRef);
					if (referencableObject is VBaseVariant)
					{
						type = "BASE-VARIANT-REF";
						isIssue = true;
					}
					if (referencableObject is VFunctionalGroup)
					{
						type = "FUNCTIONAL-GROUP-REF";
						isIssue = true;
					}
					if (referencableObject is VEcuSharedData)
					{
						type = "ECU-SHARED-DATA-REF";
						isIssue = true;
					}
				}
			}
			//== PROTOCOL_REF == END

			if (functionalGroupRef != null)
			{
				if (functionalGroupRef.HasFunctionalGroup())
				{
					//Is good and valid. no need to check futher
					return;
				}
				// The same pattern, with FUNCTIONAL-GROUP as the expected type.
				if (idRefMap.ContainsKey(functionalGroupRef.GetIdRef()))
				{
					IReferencable referencableObject = idRefMap.Find(functionalGroupRef.GetIdRef(), functionalGroupRef.GetDocref(), functionalGroupRef.GetDoctype(), functionalGroupRef);
					if (referencableObject is VBaseVariant)
					{
						type = "BASE-VARIANT-REF";
						isIssue = true;
					}
					if (referencableObject is VProtocol)
					{
						type = "PROTOCOL-REF";
						isIssue = true;
					}
					if (referencableObject is VEcuSharedData)
					{
						type = "ECU-SHARED-DATA-REF";
						isIssue = true;
					}
				}
			}

			if (ecuSharedDataRef != null)
			{
				if (ecuSharedDataRef.HasEcuSharedData())
				{
					//Is good and valid. no need to check futher
					return;
				}
				// The same pattern, with ECU-SHARED-DATA as the expected type.
				if (idRefMap.ContainsKey(ecuSharedDataRef.GetIdRef()))
				{
					IReferencable referencableObject = idRefMap.Find(ecuSharedDataRef.GetIdRef(), ecuSharedDataRef.GetDocref(), ecuSharedDataRef.GetDoctype(), ecuSharedDataRef);
					if (referencableObject is VBaseVariant)
					{
						type = "BASE-VARIANT-REF";
						isIssue = true;
					}
					if (referencableObject is VProtocol)
					{
						type = "PROTOCOL-REF";
						isIssue = true;
					}
					if (referencableObject is VFunctionalGroup)
					{
						type = "FUNCTIONAL-GROUP-REF";
						isIssue = true;
					}
				}
			}

			// isIssue is set only when the target resolved to one of the other three layer kinds,
			// so type is never empty here.
			if (isIssue)
			{
				// The message names the xsi:type that would match the actual target, for example
				// 'PROTOCOL-REF' when a BASE-VARIANT-REF points at a protocol.
				string specificMessage = String.Format("PARENT-REFs xsi:type-attribute is invalid and should be '{0}'", type);
				Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, specificMessage,
					odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.FullPath), odxElement, context.ElementContext);
				context.Publisher.OnIssue(issue);
			}
		}

		/// <summary>
		/// Register this rule at a tag in a configuration
		/// </summary>
		/// <param name="configuration">The configuration to register this rule at</param>
		public override void RegisterInConfiguration(Configuration configuration)
		{
			//registered for all four PARENT_REF implementations
			configuration.Rules[VOdxTagEnum.BASE_VARIANT_REF].Add(this);
			// Every tag is registered with the same instance, so Apply must work out which
			// reference kind it got from the runtime type.
			configuration.Rules[VOdxTagEnum.ECU_SHARED_DATA_REF].Add(this);
			configuration.Rules[VOdxTagEnum.FUNCTIONAL_GROUP_REF].Add(this);
			configuration.Rules[VOdxTagEnum.PROTOCOL_REF].Add(this);
		}
	}
}
