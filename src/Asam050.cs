/*
 * Validates the kinds of PARENT-REFs a diagnostic layer may carry, depending on whether the focus
 * layer is a PROTOCOL, BASE-VARIANT, ECU-VARIANT or FUNCTIONAL-GROUP. Apply casts the layer to
 * each of these four types in turn and runs the matching block. A layer of any other type, or one
 * without a parent ref collection, passes unchecked. Each disallowed ref produces its own error
 * issue, attached to the layer element, and the debug text names the ref through its ID-REF.
 */
namespace Vector.ODX201AsamRuleSet
{
    using Vector.ODX201Rules;
    using Vector.ODXToolset.ODX201Model;

    /// <summary>
    /// Check if the PARENT-REFs are allowed.
    /// </summary>
    internal class Asam050 : Rule
    {
        /// <summary>
        /// Implications is passed as an empty string. The description text lists the allowed source
        /// and target layer pairs, including the single BASE-VARIANT limit that the ECU-VARIANT
        /// block enforces.
        /// </summary>
        internal Asam050()
            : base("Asam050", IssueLevel.Error, "Check if the PARENT-REFs are allowed.",
                   "Only the following PARENT-REF relationships are allowed: " +
                   "- PROTOCOL -PARENT-REF-> ECU-SHARED-DATA " +
                   "- FUNCTIONAL-GROUP -PARENT-REF-> ECU-SHARED-DATA " +
                   "- FUNCTIONAL-GROUP -PARENT-REF-> PROTOCOL " +
                   "- BASE-VARIANT -PARENT-REF-> ECU-SHARED-DATA " +
                   "- BASE-VARIANT -PARENT-REF-> PROTOCOL " +
                   "- BASE-VARIANT -PARENT-REF-> FUNCTIONAL-GROUP " +
                   "- ECU-VARIANT -PARENT-REF-> ECU-SHARED-DATA " +
                   "- ECU-VARIANT -PARENT-REF-> BASE-VARIANT" +
                   "In all cases, the PARENT-REF source layer can have multiple PARENT-REFs to DIAG-LAYER types given above." +
                   "Exception: An ECU-VARIANT can " +
                   "Only have one BASE-VARIANT as a parent.",
                   string.Empty, "Set only allowed PARENT-REFs.")
        {
        }

        /// <summary>
        /// Implements rule: Asam050
        /// </summary>
        /// <param name="context">Checker context</param>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement element = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + element.GetXPath());

            // Non-layer focus nodes fall through without any issue, after the rule and debug
            // notifications above have already been published.
            VDiagLayer diagLayer = context.FocusOdxNode as VDiagLayer;
            if (diagLayer != null)
            {
                // Protocol
                VProtocol protocol = diagLayer as VProtocol;
                // The HasParentRefCollection guard and the following null test both have to pass,
                // so a PROTOCOL without PARENT-REFS produces nothing.
                if ((protocol != null) && protocol.HasParentRefCollection())
                {
                    VParentRefCollection protocolRefs = protocol.ParentRefCollection();
                    // Issues are raised per ref, not per layer, and all of them point at the
                    // layer's file and XPath. The debug text with the ID-REF is what tells the
                    // refs apart.
                    if (protocolRefs != null)
                    {
                        foreach (VParentRef refItem in protocolRefs)
                        {
                            // Type tests use 'as' with a null comparison, so a ref passes when it
                            // is an ECU-SHARED-DATA ref or a type deriving from it. Every other
                            // ref, for example a PROTOCOL ref, is reported.
                            if (refItem as VEcuSharedDataRef == null)
                            {
                                string debugInfo = string.Format("Only ECU-SHARED-DATA PARENT-REFs are allowed, the PARENT-REF '{0}' is not valid.", refItem.GetIdRef());
                                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                                        debugInfo,
                                                        element.OdxFileInfo.FileName,
                                                        element.GetXPath(),
                                                        element,
                                                        context.ElementContext);
                                context.Publisher.OnIssue(issue);
                            }
                        }
                    }
                }

                // base variant
                VBaseVariant baseVariant = diagLayer as VBaseVariant;
                if ((baseVariant != null) && baseVariant.HasParentRefCollection())
                {
                    VParentRefCollection baseVariantRefs = baseVariant.ParentRefCollection();
                    if (baseVariantRefs != null)
                    {
                        foreach (VParentRef refItem in baseVariantRefs)
                        {
                            // A ref is accepted if it matches any of the three allowed kinds. Only
                            // refs that match none of them, such as a BASE-VARIANT ref, are
                            // reported.
                            if ((refItem as VProtocolRef == null)
                                && (refItem as VEcuSharedDataRef == null)
                                && (refItem as VFunctionalGroupRef == null))
                            {
                                string debugInfo = string.Format("Only ECU-SHARED-DATA, PROTOCOL or FUNCTIONAL-GROUP PARENT-REFs are allowed, the PARENT-REF '{0}' is not valid.", refItem.GetIdRef());
                                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                                        debugInfo,
                                                        element.OdxFileInfo.FileName,
                                                        element.GetXPath(),
                                                        element,
                                                        context.ElementContext);
                                context.Publisher.OnIssue(issue);
                            }
                        }
                    }
                }

                // ecu variant
                VEcuVariant ecuVariant = diagLayer as VEcuVariant;
                if ((ecuVariant != null) && ecuVariant.HasParentRefCollection())
                {
                    VParentRefCollection variantRefs = ecuVariant.ParentRefCollection();
                    if (variantRefs != null)
                    {
                        // Count the BaseVariantRefs 
                        int baseVariantRefCount = 0;
                        // ECU-SHARED-DATA refs are skipped before counting, so they never affect
                        // the BASE-VARIANT limit. Example: for refs BV1, ESD, BV2, PROT, the count
                        // becomes 1 at BV1, ESD is skipped, BV2 raises the count to 2 and is
                        // reported, and PROT is reported as a disallowed kind, two issues in
                        // total.
                        foreach (VParentRef refItem in variantRefs)
                        {
                            if (refItem as VEcuSharedDataRef == null)
                            {
                                if (refItem as VBaseVariantRef != null)
                                {
                                    baseVariantRefCount++;
                                    // The first BASE-VARIANT ref is accepted and every further one
                                    // is reported individually, so three BASE-VARIANT refs yield
                                    // two issues naming the second and third.
                                    if (baseVariantRefCount > 1)
                                    {
                                        string debugInfo = string.Format("At most one BASE-VARIANT PARENT-REF is allowed, the PARENT-REF '{0}' is not valid.", refItem.GetIdRef());
                                        Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                                                debugInfo,
                                                                element.OdxFileInfo.FileName,
                                                                element.GetXPath(),
                                                                element,
                                                                context.ElementContext);
                                        context.Publisher.OnIssue(issue);
                                    }
                                }
                                else
                                {
                                    // Any ref that is neither ECU-SHARED-DATA nor BASE-VARIANT
                                    // ends here. This includes PROTOCOL and FUNCTIONAL-GROUP refs,
                                    // which are allowed for a BASE-VARIANT but not for an
                                    // ECU-VARIANT.
                                    string debugInfo = string.Format("Only ECU-SHARED-DATA and at most one BASE-VARIANT are allowed, the PARENT-REF '{0}' is not valid.", refItem.GetIdRef());
                                    Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                                            debugInfo,
                                                            element.OdxFileInfo.FileName,
                                                            element.GetXPath(),
                                                            element,
                                                            context.ElementContext);
                                    context.Publisher.OnIssue(issue);
                                }
                            }
                        }
                    }
                }

                // functional group
                VFunctionalGroup functionalGroup = diagLayer as VFunctionalGroup;
                // Each block tests only its own type, so a layer object is checked by every block
                // whose type it can be cast to.
                if ((functionalGroup != null) && functionalGroup.HasParentRefCollection())
                {
                    VParentRefCollection functionalGroupRefs = functionalGroup.ParentRefCollection();
                    if (functionalGroupRefs != null)
                    {
                        foreach (VParentRef refItem in functionalGroupRefs)
                        {
                            // A FUNCTIONAL-GROUP may refer to PROTOCOL and ECU-SHARED-DATA layers.
                            // A ref to a BASE-VARIANT or another FUNCTIONAL-GROUP is reported.
                            if ((refItem as VProtocolRef == null)
                                && (refItem as VEcuSharedDataRef == null))
                            {
                                string debugInfo = string.Format("Only PROTOCOL and ECU-SHARED-DATA PARENT-REFs are allowed, the PARENT-REF '{0}' is not valid.", refItem.GetIdRef());
                                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                                        debugInfo,
                                                        element.OdxFileInfo.FileName,
                                                        element.GetXPath(),
                                                        element,
                                                        context.ElementContext);
                                context.Publisher.OnIssue(issue);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create and register rule according to rules file
        /// </summary>
        /// <param name="configuration">Check Configuration</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // The four tags match the four type blocks in Apply. ECU-SHARED-DATA has no block in
            // Apply and is not registered here.
            configuration.Rules[VOdxTagEnum.PROTOCOL].Add(this);
            configuration.Rules[VOdxTagEnum.BASEVARIANT].Add(this);
            configuration.Rules[VOdxTagEnum.ECUVARIANT].Add(this);
            configuration.Rules[VOdxTagEnum.FUNCTIONALGROUP].Add(this);
        }
    }
}
