/*
 * Defines six verification rules for ODX diagnostic data. Each rule is a Rule subclass that adds
 * itself to certain ODX tags in RegisterInConfiguration. In Apply, it inspects the focused element
 * of a Context and reports findings as Issue objects through the context's Publisher. Asam058
 * resolves the DIAG-COMM that a referencing element points at, either by short name or by
 * ODX-LINK, and checks that the layer defining it lies in the current layer's data pool. Asam059,
 * Asam060 and Asam061 start at a DATA-OBJECT-PROP and test its coded and physical base data types
 * against its COMPU-METHOD category, while Asam062 and Asam063 start at a COMPU-METHOD and climb
 * to its enclosing DATA-OBJECT-PROP. Every Apply first announces the rule and a debug location to
 * the publisher, then runs its checks.
 */
using System;
using System.Collections.Generic;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Access;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Rule class for rule Asam058
    /// </summary>
    internal class Asam058 : Rule
    {
        /// <summary>
        /// Creates a new instance of the Asam058 class.
        /// </summary>
        internal Asam058()
            : base("Asam058",
                   IssueLevel.Error,
                   "Referenced (ODX-LINK or SNREF) DIAG-COMM element is not in the data pool of the current layer",
                   @"The enclosed SHORT-NAME or ODX-LINK reference element may only refer to DIAG-COMMs that are either defined or referenced by ODX-LINK within at least one of the DIAG-COMMS wrappers of the enclosing DIAG-LAYERs value-inheritance scope or of the same DIAG-LAYER. The names of the reference elements are: In case of ACCESS-LEVEL: DIAG-COMM-SNREF; In case of COMM-RELATION: DIAG-COMM-REF or DIAG-COMM-SNREF; In case of DIAG-SERVICE: RELATED-SERVICE-REF; In case of IDENT-DESC: DIAG-COMM-SNREF; In case of MATCHING-PARAMETER: DIAG-COMM-SNREF; In case of SESSION-DESC: DIAG-COMM-SNREF;",
                   "Referenced DIAG-COMM cannot be evaluated properly",
                   "Only reference DIAG-COMMs via ODX-LINK or SNREF from the data pool of the current layer")
        {
        }

        /// <summary>
        /// Method verifies an XML element in the given context according
        /// to the rule and publishes the results.
        /// </summary>
        /// <param name="context">Context for rule verifications.</param>
        /// <see cref="Context.Publisher"/>
        public override void Apply(Context context)
        {
            // The publisher is told which rule runs before any check, so this happens even for
            // elements the rule then leaves without an issue.
            context.Publisher.OnRule(this);
            // FocusOdxNode must not be null here, because GetXPath is called on it on the next
            // line, before any type test.
            VOdxElement odxElement = context.FocusOdxNode;
            // The debug text is the rule id, a space and "@", followed by the XPath of the focused
            // element.
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath());

            // The enclosing layer may be null. The ACCESS-LEVEL and MATCHING-PARAMETER lookups and
            // the ODX-LINK path below all stop when it is.
            VDiagLayer diagLayer = context.ElementContext.DiagLayer;

            VDiagComm diagComm; // a diag-comm element from ODX-LINK or SNREF text 

            // These four element kinds refer to their DIAG-COMM by short name, and this branch
            // always returns. COMM-RELATION, RELATED-DIAG-COMM-REF and any other element fall
            // through to the ODX-LINK path below.
            if (odxElement is VSessionDesc ||
                odxElement is VMatchingParameter ||
                odxElement is VIdentDesc ||
                odxElement is VAccessLevel)
            {
                // The DIAG-COMM-SNREF of an ACCESS-LEVEL or SESSION-DESC is optional; without it
                // nothing is referenced.
                VSessionDesc sessionDesc = odxElement as VSessionDesc;
                // The as-casts leave these two variables null for IDENT-DESC and
                // MATCHING-PARAMETER, so the early return below can only fire for a SESSION-DESC
                // or ACCESS-LEVEL without a reference.
                VAccessLevel accessLevel = odxElement as VAccessLevel;
                if ((sessionDesc != null && !sessionDesc.HasDiagCommSnref()) ||
                    (accessLevel != null && !accessLevel.HasDiagCommSnref()))
                {
                    return;
                }
                // SESSION-DESC and IDENT-DESC resolve their name within the enclosing
                // ECU-MEM-CONNECTOR, while ACCESS-LEVEL and MATCHING-PARAMETER resolve it within
                // the current layer.
                diagComm = GetDiagCommFromSnref(odxElement, diagLayer);
                // A null result covers several cases: no DIAG-COMM-SNREF of a MATCHING-PARAMETER
                // or IDENT-DESC, a missing ECU-MEM-CONNECTOR or layer, and a short name that does
                // not resolve. All of them produce the same issue.
                if (diagComm == null)
                {
                    // String.Format with no arguments returns the text unchanged. The detail names
                    // no DIAG-COMM because none could be resolved.
                    string verificationDetail = String.Format(
                        @"Referenced DIAG-COMM as target of SNREF is not resolveable and not contained in the data pool of the current layer");
                    // The issue is attached to the referencing element, not to any target, so its
                    // file name and XPath show where the unresolved SNREF is written.
                    Issue issue = new Issue(
                        IssueLevel.Error,
                        this.Id,
                        this.Message,
                        this.Description,
                        this.Implications,
                        this.CorrectiveAction,
                        verificationDetail,
                        odxElement.OdxFileInfo.FileName,
                        odxElement.GetXPath(),
                        odxElement,
                        context.ElementContext);

                    // This is the only way the SNREF branch publishes, so it yields at most one
                    // issue per element.
                    context.Publisher.OnIssue(issue);
                }
                // A resolved SNREF ends the rule here, without the data-pool comparison that the
                // ODX-LINK path makes.
                return;
            }


            // Yields null for a RELATED-DIAG-COMM-REF that is not an ODX-LINK or has no target. It
            // also yields null for a COMM-RELATION whose link is missing or is not a
            // DIAG-COMM-REF, and for any element of another type.
            diagComm = GetDiagCommFromLink(odxElement);

            // Unlike the SNREF branch, a null result on this path publishes nothing; the rule just
            // ends.
            if (diagComm == null)
            {
                return;
            }

            // Without a current layer there is no data pool to test against, so nothing is
            // reported.
            if (diagLayer == null)
            {
                return;
            }

            // Membership below is tested for this defining layer, not for the DIAG-COMM itself.
            VDiagLayer defLayer = VOdxLinkUtil.GetLayer(diagComm); // the layer that actually contains the
                                                                                 // diag-comm element referenced

            if (defLayer == null)
            {
                // If the defining layer cannot be found, the rule cannot make the comparison and
                // ends quietly.
                return;
            }

            // A target defined in the layer being checked needs no pool lookup. The equality test
            // ends the rule before the cache is consulted.
            if (defLayer.Equals(diagLayer))
            {
                return;
            }

            // The data-pool view is obtained through a singleton cache, keyed by the current
            // layer.
            IdrefDiagLayerDataPoolView dataPoolView = IdrefDiagLayerDataPoolViewCache.Instance().
                                                      GetIdrefDiagLayerDataPoolView(diagLayer);

            // A missing view means no comparison is possible, so no issue is raised.
            if (dataPoolView == null)
            {
                return;
            }

            // For example, if the current layer is L1 and the DIAG-COMM is defined in L2, an issue
            // is raised exactly when L1's view does not contain L2.
            if (!dataPoolView.Contains(defLayer))
            {
                // Both short names go into the detail, so the report shows the target and the
                // layer whose pool lacks it.
                string verificationDetail = String.Format(
                    @"DIAG-COMM '{0}' as target of ODX-LINK or SNREF is not contained in the data pool of the current layer '{1}'",
                    diagComm.GetShortName(), diagLayer.GetShortName());

                // As on the SNREF branch, the issue points at the referencing element rather than
                // at the DIAG-COMM that was found.
                Issue issue = new Issue(
                    IssueLevel.Error,
                    this.Id,
                    this.Message,
                    this.Description,
                    this.Implications,
                    this.CorrectiveAction,
                    verificationDetail,
                    odxElement.OdxFileInfo.FileName,
                    odxElement.GetXPath(),
                    odxElement,
                    context.ElementContext);

                // This path also publishes at most once, so Asam058 reports no more than one issue
                // per element.
                context.Publisher.OnIssue(issue);
            }
        }

        /// <summary>
        /// Returns a diag-comm object, which is referenced by the 
        /// VSessionDesc instance via DIAG-COMM-SNREF.
        /// </summary>
        /// <param name="odxElement">VSessionDesc object.</param>
        /// <param name="diagLayer">diag-layer.</param>
        /// <returns>diag-comm object.</returns>
        private static VDiagComm GetDiagCommFromSnref(VOdxElement odxElement, VDiagLayer diagLayer)
        {
            // Tests the element against the four SNREF kinds in turn and returns from the first
            // kind that matches. Each kind resolves its name against its own scope.
            VSessionDesc sessionDesc = odxElement as VSessionDesc;
            if (sessionDesc != null)
            {
                // A SESSION-DESC resolves inside its nearest ECU-MEM-CONNECTOR ancestor, so
                // diagLayer plays no part on this branch.
                VEcuMemConnector ecuMemConnector =
                    ModelHelpers.GetParentElement(sessionDesc, VOdxTagEnum.ECUMEMCONNECTOR)
                    as VEcuMemConnector;
                // No connector means no scope to search, and the caller turns this null into an
                // issue.
                if (ecuMemConnector == null)
                {
                    return null;
                }

                // GetDiagComm takes no scope argument. It is reached only after HasDiagComm has
                // confirmed that the name resolves within the connector, and both sides of the &&
                // keep that order.
                if (sessionDesc.HasDiagCommSnref() && sessionDesc.GetDiagCommSnref().HasDiagComm(ecuMemConnector))
                {
                    return sessionDesc.GetDiagCommSnref().GetDiagComm();
                }

                // A SESSION-DESC without DIAG-COMM-SNREF also lands here, but Apply returns before
                // calling this method in that case.
                return null;
            }


            // IDENT-DESC uses the same connector-scoped lookup as SESSION-DESC.
            VIdentDesc identDesc = odxElement as VIdentDesc;
            if (identDesc != null)
            {
                VEcuMemConnector ecuMemConnector =
                    ModelHelpers.GetParentElement(identDesc, VOdxTagEnum.ECUMEMCONNECTOR)
                    as VEcuMemConnector;

                if (ecuMemConnector == null)
                {
                    return null;
                }

                // Unlike SESSION-DESC, Apply does not filter IDENT-DESC elements without a
                // reference first, so a missing DIAG-COMM-SNREF ends up as null here and becomes
                // an issue in Apply.
                if (identDesc.HasDiagCommSnref() && identDesc.GetDiagCommSnref().HasDiagComm(ecuMemConnector))
                {
                    return identDesc.GetDiagCommSnref().GetDiagComm();
                }

                return null;
            }

            // ACCESS-LEVEL and MATCHING-PARAMETER look up their name in the current layer, so a
            // null layer ends their lookup.
            VAccessLevel accessLevel = odxElement as VAccessLevel;
            if (accessLevel != null)
            {
                if (diagLayer == null)
                {
                    return null;
                }

                // HasDiagComm is passed the layer as scope before GetDiagComm is called, the same
                // order used for the connector-scoped kinds above.
                if (accessLevel.HasDiagCommSnref() && accessLevel.GetDiagCommSnref().HasDiagComm(diagLayer))
                {
                    return accessLevel.GetDiagCommSnref().GetDiagComm();
                }

                return null;
            }

            // MATCHING-PARAMETER follows the layer-scoped lookup of ACCESS-LEVEL.
            VMatchingParameter matchingParameter = odxElement as VMatchingParameter;
            if (matchingParameter != null)
            {
                if (diagLayer == null)
                {
                    return null;
                }

                // A MATCHING-PARAMETER without DIAG-COMM-SNREF fails the first test and returns
                // null, which Apply reports as unresolved.
                if (matchingParameter.HasDiagCommSnref() && matchingParameter.GetDiagCommSnref().HasDiagComm(diagLayer))
                {
                    return matchingParameter.GetDiagCommSnref().GetDiagComm();
                }

                return null;
            }

            // Apply calls this method only for the four kinds above, so this line is not reached
            // from there.
            return null;
        }

        /// <summary>
        /// Returns a diag-comm object, which is referenced by the
        /// VCommRelation or VRelatedDiagCommRef instance via DIAG-COMM-REF.
        /// </summary>
        /// <param name="odxElement">A VCommRelation or VRelatedDiagCommRef
        /// instance.</param>
        /// <returns>diag-comm object.</returns>
        private static VDiagComm GetDiagCommFromLink(VOdxElement odxElement)
        {
            // Tests the two ODX-LINK kinds in turn and returns from the first that matches.
            VRelatedDiagCommRef relatedDiagCommRef = odxElement as VRelatedDiagCommRef;
            if (relatedDiagCommRef != null)
            {
                // A RELATED-DIAG-COMM-REF counts only in its ODX-LINK form and only when its
                // target is present; any other form returns null.
                if (relatedDiagCommRef.IsOdxlink() && relatedDiagCommRef.HasDiagComm())
                {
                    return relatedDiagCommRef.GetDiagComm();
                }

                return null;
            }

            // A COMM-RELATION holds a DIAG-COMM link that can take another form. Only the
            // DIAG-COMM-REF form is followed here.
            VCommRelation commRelation = odxElement as VCommRelation;
            if (commRelation != null)
            {
                // GetDiagCommLink may return null, which the condition below tests before anything
                // else.
                VDiagCommLink diagCommLink = commRelation.GetDiagCommLink();
                if (diagCommLink != null &&
                    diagCommLink.IsDiagCommRef() &&
                    diagCommLink.GetAsDiagCommRef().HasDiagComm())
                {
                    // GetAsDiagCommRef is called only after IsDiagCommRef has confirmed the link's
                    // form.
                    return diagCommLink.GetAsDiagCommRef().GetDiagComm();
                }

                return null;
            }

            // Any other element type yields null, which makes Apply end without an issue.
            return null;
        }
        /// <summary>
        /// Method registers this rule instance with the given configuration
        /// at specified ODX tags.
        /// </summary>
        /// <param name="configuration">Configuration for ODX verification.</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Six tags are registered, and each matches one element kind that Apply handles. An
            // element of an unhandled type would reach the ODX-LINK path, get null and end with no
            // issue.
            configuration.Rules[VOdxTagEnum.ACCESS_LEVEL].Add(this);
            configuration.Rules[VOdxTagEnum.COMM_RELATION].Add(this);
            configuration.Rules[VOdxTagEnum.RELATED_DIAG_COMM_REF].Add(this);
            configuration.Rules[VOdxTagEnum.IDENT_DESC].Add(this);
            configuration.Rules[VOdxTagEnum.MATCHING_PARAMETER].Add(this);
            configuration.Rules[VOdxTagEnum.SESSION_DESC].Add(this);
        }
    }

    /// <summary>
    /// Rule class for rule Asam059
    /// </summary>
    internal class Asam059 : Rule
    {
        /// <summary>
        /// Creates a new instance of the Asam059 class.
        /// </summary>
        internal Asam059()
            : base("Asam059",
                   IssueLevel.Error,
                   "DIAG-CODED-TYPE / BASE-DATA-TYPE is not compatible to PHYSICAL-TYPE / BASE-DATA-TYPE",
                   @"Within a DATA-OBJECT-PROP containing a COMPU-METHOD of COMPU-CATAGORY IDENTICAL the PHYSICAL-TYPE / BASE-DATA-TYPE and the DIAG-CODED-TYPE / BASE-DATA-TYPE must be identical. Exception if the DIAG-CODED-TYPE / BASE-DATA-TYPE is A_ASCIISTRING or A_UTF8STRING the PHYSICAL-TYPE / BASE-DATA-TYPE is A_UNICODE2STRING.",
                   "The PARAM using the DOP cannot be evaluated",
                   "Please use for DIAG-CODED-TYPE / BASE-DATA-TYPE the same value as in PHYSICAL-TYPE / BASE-DATA-TYPE. Except if PHYSCIAL-TYPE / BASE-DATA-TYPE is UNICODE2STRING the DIAG-CODED-TYPE / BASE-DATA-TYPE could be A_ASCIISTRING or UTF8STRING.")
        {
        }

        /// <summary>
        /// Method verifies an XML element in the given context according
        /// to the rule and publishes the results.
        /// </summary>
        /// <param name="context">Context for rule verifications.</param>
        /// <see cref="Context.Publisher"/>
        public override void Apply(Context context)
        {
            // Flags a DATA-OBJECT-PROP whose COMPU-METHOD category is IDENTICAL but whose coded
            // and physical base data types do not pair up.
            context.Publisher.OnRule(this);
            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath());

            // The cast yields null for any element that is not a DATA-OBJECT-PROP, and every check
            // below is then skipped.
            VDataObjectProp dataObjectProp = context.FocusOdxNode as VDataObjectProp;

            // Prerequisit
            if (dataObjectProp != null && dataObjectProp.HasCompuMethod())
            {
                // HasCompuMethod is tested first, so GetCompuMethod is used only when a
                // COMPU-METHOD exists.
                var compuMethod = dataObjectProp.GetCompuMethod();
                if (compuMethod.GetCategory() == VCompuMethod.VCompuCategory.IDENTICAL)
                {
                    // UNDEFINED stands in for a missing DIAG-CODED-TYPE, so an absent type and an
                    // undefined one take the same path below.
                    var DiagBdt = VDiagCodedType.VDataType.UNDEFINED;
                    if (dataObjectProp.HasDiagCodedType())
                    {
                        DiagBdt = dataObjectProp.GetDiagCodedType().GetBaseDataType();
                    }
                    // The physical side uses its own enum, with its own UNDEFINED member, for the
                    // same purpose.
                    var PhysBdt = VPhysicalType.VPhysicalDataType.UNDEFINED;
                    if (dataObjectProp.HasPhysicalType())
                    {
                        PhysBdt = dataObjectProp.GetPhysicalType().GetBaseDataType();
                    }

                    // If either is missing skip this DOP, because rule Asam015 does check this
                    if (DiagBdt != VDiagCodedType.VDataType.UNDEFINED && PhysBdt != VPhysicalType.VPhysicalDataType.UNDEFINED)
                    {
                        // Each line below tests one coded type against the physical type it
                        // requires. For example, A_UINT32 with physical FLOAT64 sets invalid,
                        // while A_UINT32 with UINT32 leaves it false.
                        bool invalid = false;
                        if (DiagBdt == VDiagCodedType.VDataType.A_INT32 && PhysBdt != VPhysicalType.VPhysicalDataType.INT32) { invalid = true; }
                        if (DiagBdt == VDiagCodedType.VDataType.A_UINT32 && PhysBdt != VPhysicalType.VPhysicalDataType.UINT32) { invalid = true; }
                        if (DiagBdt == VDiagCodedType.VDataType.A_FLOAT32 && PhysBdt != VPhysicalType.VPhysicalDataType.FLOAT32) { invalid = true; }
                        if (DiagBdt == VDiagCodedType.VDataType.A_FLOAT64 && PhysBdt != VPhysicalType.VPhysicalDataType.FLOAT64) { invalid = true; }
                        if (DiagBdt == VDiagCodedType.VDataType.A_BYTEFIELD && PhysBdt != VPhysicalType.VPhysicalDataType.BYTEFIELD) { invalid = true; }
                        // A coded type named in none of these tests never sets invalid, whatever
                        // the physical type is.
                        if (DiagBdt == VDiagCodedType.VDataType.A_UNICODE2STRING && PhysBdt != VPhysicalType.VPhysicalDataType.UNICODE2STRING) { invalid = true; }
                        // The two string types need a UNICODE2STRING physical type: A_ASCIISTRING
                        // with UNICODE2STRING passes, while A_UTF8STRING with BYTEFIELD sets
                        // invalid.
                        if (DiagBdt == VDiagCodedType.VDataType.A_ASCIISTRING || DiagBdt == VDiagCodedType.VDataType.A_UTF8STRING)
                        {
                            // Special rule: Allow this combination
                            if (PhysBdt != VPhysicalType.VPhysicalDataType.UNICODE2STRING) { invalid = true; }
                        }

                        // DiagBdt holds a single value, so at most one test can fire, and at most
                        // one issue is published per DOP.
                        if (invalid)
                        {
                            // Each enum is turned into text through its own VEnumMapper method,
                            // because coded and physical types are separate enums.
                            string verificationDetail = "DIAG-CODED-TYPE / BASE-DATA-TYPE is '"
                                + VEnumMapper.Instance().GetDataTypeStr(DiagBdt) + "'";
                            verificationDetail += " but PHYSICAL-TYPE / BASE-DATA-TYPE is '"
                                + VEnumMapper.Instance().GetPhysicalDataTypeStr(PhysBdt) + "'";

                            // The issue is attached to the DATA-OBJECT-PROP, the element this rule
                            // is registered for.
                            Issue issue = new Issue(
                                IssueLevel.Error,
                                this.Id,
                                this.Message,
                                this.Description,
                                this.Implications,
                                this.CorrectiveAction,
                                verificationDetail,
                                odxElement.OdxFileInfo.FileName,
                                odxElement.GetXPath(),
                                odxElement,
                                context.ElementContext);

                            context.Publisher.OnIssue(issue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method registers this rule instance with the given configuration
        /// at specified ODX tags.
        /// </summary>
        /// <param name="configuration">Configuration for ODX verification.</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Registered on DATA-OBJECT-PROP, so the rule sees each DOP once and reaches its
            // COMPU-METHOD from there.
            configuration.Rules[VOdxTagEnum.DATA_OBJECT_PROP].Add(this);
        }
    }

    /// <summary>
    /// Rule class for rule Asam060
    /// </summary>
    internal class Asam060 : Rule
    {
        /// <summary>
        /// Creates a new instance of the Asam060 class.
        /// </summary>
        internal Asam060()
            : base("Asam060",
                   IssueLevel.Error,
                   "BASE-DATA-TYPE of DIAG-CODED-TYPE or PHYSICAL-TYPE is not A_INT32, A_UINT32, A_FLOAT32 or A_FLOAT64",
                   "Only datatypes A_INT32, A_UINT32, A_FLOAT32 or  A_FLOAT64 are alowed as internal or physical type.",
                   "The PARAM using the DOP cannot be evaluated",
                   "Please use as BASE-DATA-TYPE: A_INT32, A_UINT32, A_FLOAT32 or A_FLOAT64")
        {
        }

        /// <summary>
        /// Method verifies an XML element in the given context according
        /// to the rule and publishes the results.
        /// </summary>
        /// <param name="context">Context for rule verifications.</param>
        /// <see cref="Context.Publisher"/>
        public override void Apply(Context context)
        {
            // Checks DATA-OBJECT-PROPs whose COMPU-METHOD falls into one of five categories. Each
            // of the coded and physical base data types outside INT32, UINT32, FLOAT32 and FLOAT64
            // is reported.
            context.Publisher.OnRule(this);
            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath());

            // Other elements, and DOPs without a COMPU-METHOD, pass without any check.
            VDataObjectProp dataObjectProp = context.FocusOdxNode as VDataObjectProp;
            if (dataObjectProp != null && dataObjectProp.HasCompuMethod())
            {
                var compuMethod = dataObjectProp.GetCompuMethod();
                // Categories not listed here, such as IDENTICAL and TEXTTABLE, are not checked by
                // this rule.
                if (compuMethod.GetCategory() == VCompuMethod.VCompuCategory.LINEAR ||
                    compuMethod.GetCategory() == VCompuMethod.VCompuCategory.PHYS_CONST ||
                    compuMethod.GetCategory() == VCompuMethod.VCompuCategory.SCALE_LINEAR ||
                    compuMethod.GetCategory() == VCompuMethod.VCompuCategory.SCALE_LINEAR_AND_TEXTTABLE ||
                    compuMethod.GetCategory() == VCompuMethod.VCompuCategory.TEXTTABLE_AND_SCALE_LINEAR)
                {
                    // Diag type
                    if (dataObjectProp.HasDiagCodedType())
                    {
                        // The coded and physical types are checked independently, so one DOP can
                        // yield two issues. For example, LINEAR with coded A_BYTEFIELD and
                        // physical UNICODE2STRING publishes one issue for each.
                        VDiagCodedType.VDataType diagBdt = dataObjectProp.GetDiagCodedType().GetBaseDataType();
                        if (diagBdt != VDiagCodedType.VDataType.A_INT32 &&
                            diagBdt != VDiagCodedType.VDataType.A_UINT32 &&
                            diagBdt != VDiagCodedType.VDataType.A_FLOAT32 &&
                            diagBdt != VDiagCodedType.VDataType.A_FLOAT64
                            )
                        {
                            // The detail names only the coded type, so the two possible issues can
                            // be told apart.
                            string verificationDetail = "DIAG-CODED-TYPE / BASE-DATA-TYPE is '"
                                + VEnumMapper.Instance().GetDataTypeStr(diagBdt) + "'";
                            Issue issue = new Issue(
                                IssueLevel.Error,
                                this.Id,
                                this.Message,
                                this.Description,
                                this.Implications,
                                this.CorrectiveAction,
                                verificationDetail,
                                odxElement.OdxFileInfo.FileName,
                                odxElement.GetXPath(),
                                odxElement,
                                context.ElementContext);

                            context.Publisher.OnIssue(issue);
                        }
                    }
                    // Physical type
                    if (dataObjectProp.HasPhysicalType())
                    {
                        // A missing PHYSICAL-TYPE is skipped, just as a missing DIAG-CODED-TYPE is
                        // above.
                        VPhysicalType.VPhysicalDataType phyBdt = dataObjectProp.GetPhysicalType().GetBaseDataType();
                        if (phyBdt != VPhysicalType.VPhysicalDataType.INT32 &&
                            phyBdt != VPhysicalType.VPhysicalDataType.UINT32 &&
                            phyBdt != VPhysicalType.VPhysicalDataType.FLOAT32 &&
                            phyBdt != VPhysicalType.VPhysicalDataType.FLOAT64
                            )
                        {
                            // The physical enum has no A_ prefix, and its own mapper method
                            // renders it for the message.
                            string verificationDetail = "PHYSICAL-TYPE / BASE-DATA-TYPE is '"
                                + VEnumMapper.Instance().GetPhysicalDataTypeStr(phyBdt) + "'";
                            Issue issue = new Issue(
                                IssueLevel.Error,
                                this.Id,
                                this.Message,
                                this.Description,
                                this.Implications,
                                this.CorrectiveAction,
                                verificationDetail,
                                odxElement.OdxFileInfo.FileName,
                                odxElement.GetXPath(),
                                odxElement,
                                context.ElementContext);

                            context.Publisher.OnIssue(issue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method registers this rule instance with the given configuration
        /// at specified ODX tags.
        /// </summary>
        /// <param name="configuration">Configuration for ODX verification.</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Shares the DATA-OBJECT-PROP tag with Asam059 and Asam061; the COMPU-METHOD category
            // decides which of them can report.
            configuration.Rules[VOdxTagEnum.DATA_OBJECT_PROP].Add(this);
        }
    }


    /// <summary>
    /// Rule class for rule Asam061
    /// </summary>
    internal class Asam061 : Rule
    {
        /// <summary>
        /// Creates a new instance of the Asam061 class.
        /// </summary>
        internal Asam061()
            : base("Asam061",
                   IssueLevel.Error,
                   "PHYSICAL-TYPE / BASE-DATA-TYPE is not A_UNICODE2STRING for COMPU-CATAGORY TEXTTABLE",
                   "Within a DATA-OBJECT-PROP containing a COMPU-METHOD of COMPU-CATAGORY TEXTTABLE the PHYSICAL-TYPE / BASE-DATA-TYPE must be A_UNICODE2STRING.",
                   "The PARAM using the TEXTTABLE cannot be extracted properly. No text can be provided at the tester GUI.",
                   "Please change the PHYSICAL-TYPE / BASE-DATA-TYPE to A_UNICODE2STRING for COMPU-CATAGORY TEXTTABLE")
        {
        }

        /// <summary>
        /// Method verifies an XML element in the given context according
        /// to the rule and publishes the results.
        /// </summary>
        /// <param name="context">Context for rule verifications.</param>
        /// <see cref="Context.Publisher"/>
        public override void Apply(Context context)
        {
            // Requires a UNICODE2STRING physical type for any DATA-OBJECT-PROP whose COMPU-METHOD
            // category is TEXTTABLE.
            context.Publisher.OnRule(this);
            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath());

            // The same null-tolerant cast as in the rules above lets elements of other types pass
            // without a check.
            VDataObjectProp dataObjectProp = context.FocusOdxNode as VDataObjectProp;
            if (dataObjectProp != null && dataObjectProp.HasCompuMethod())
            {
                var compuMethod = dataObjectProp.GetCompuMethod();
                // Only the physical side is checked here; the coded type of a TEXTTABLE is covered
                // by Asam062.
                if (compuMethod.GetCategory() == VCompuMethod.VCompuCategory.TEXTTABLE)
                {
                    // A TEXTTABLE without a PHYSICAL-TYPE produces nothing. With physical INT32,
                    // an issue naming that type is published.
                    if (dataObjectProp.HasPhysicalType())
                    {
                        VPhysicalType.VPhysicalDataType phyBdt = dataObjectProp.GetPhysicalType().GetBaseDataType();
                        if (phyBdt != VPhysicalType.VPhysicalDataType.UNICODE2STRING)
                        {
                            string verificationDetail = "PHYSICAL-TYPE / BASE-DATA-TYPE is '"
                                + VEnumMapper.Instance().GetPhysicalDataTypeStr(phyBdt) + "'";
                            // The issue is attached to the DATA-OBJECT-PROP rather than to its
                            // COMPU-METHOD.
                            Issue issue = new Issue(
                                IssueLevel.Error,
                                this.Id,
                                this.Message,
                                this.Description,
                                this.Implications,
                                this.CorrectiveAction,
                                verificationDetail,
                                odxElement.OdxFileInfo.FileName,
                                odxElement.GetXPath(),
                                odxElement,
                                context.ElementContext);

                            context.Publisher.OnIssue(issue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method registers this rule instance with the given configuration
        /// at specified ODX tags.
        /// </summary>
        /// <param name="configuration">Configuration for ODX verification.</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Registered on DATA-OBJECT-PROP like the two rules before it.
            configuration.Rules[VOdxTagEnum.DATA_OBJECT_PROP].Add(this);
        }
    }


    /// <summary>
    /// Rule class for rule Asam062
    /// </summary>
    internal class Asam062 : Rule
    {
        /// <summary>
        /// Creates a new instance of the Asam062 class.
        /// </summary>
        internal Asam062()
            : base("Asam062",
                   IssueLevel.Error,
                   "Invalid DIAG-CODED-TYPE / BASE-DATA-TYPE",
                   "Within a DATA-OBJECT-PROP containing a COMPU-METHOD of COMPU-CATAGORY TEXTTABLE the DIAG-CODED-TYPE / BASE-DATA-TYPE must be A_INT32, A_UINT32, A_ASCIISTRING, A_UTF8STRING, A_UNICODE2STRING or A_BYTEFIELD.",
                   "DATA-OBJECT-PROP cannot be evaluated properly",
                   "Correct DIAG-CODED-TYPE / BASE-DATA-TYPE")

        {
        }

        /// <summary>
        /// Method verifies an XML element in the given context according
        /// to the rule and publishes the results.
        /// </summary>
        /// <param name="context">Context for rule verifications.</param>
        /// <see cref="Context.Publisher"/>
        public override void Apply(Context context)
        {
            // Unlike the DOP rules above, this rule is triggered on the COMPU-METHOD and looks
            // upward to its DATA-OBJECT-PROP for the coded type.
            context.Publisher.OnRule(this);
            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath());

            // The set of allowed coded types for a TEXTTABLE conversion is rebuilt on every call;
            // a HashSet gives a direct membership test.
            var validBdts = new HashSet<VDiagCodedType.VDataType>();
            validBdts.Add(VDiagCodedType.VDataType.A_INT32);
            validBdts.Add(VDiagCodedType.VDataType.A_UINT32);
            validBdts.Add(VDiagCodedType.VDataType.A_UNICODE2STRING);
            validBdts.Add(VDiagCodedType.VDataType.A_ASCIISTRING);
            validBdts.Add(VDiagCodedType.VDataType.A_UTF8STRING);
            validBdts.Add(VDiagCodedType.VDataType.A_BYTEFIELD);

            // A focus that is not a COMPU-METHOD ends the rule at once.
            VCompuMethod compuMethod = context.FocusOdxNode as VCompuMethod;
            if (compuMethod == null)
            {
                return;
            }

            if (compuMethod.GetCategory() == VCompuMethod.VCompuCategory.TEXTTABLE)
            {
                // The nearest DATA-OBJECT-PROP ancestor holds the DIAG-CODED-TYPE. A COMPU-METHOD
                // outside any DOP is skipped.
                var dataObjectProp = ModelHelpers.GetParentElement(compuMethod, VOdxTagEnum.DATA_OBJECT_PROP) as VDataObjectProp;
                if (dataObjectProp == null)
                {
                    return;
                }

                // For example, coded A_FLOAT32 is not in the set and raises an issue, A_BYTEFIELD
                // passes, and a DOP with no DIAG-CODED-TYPE passes as well.
                if (dataObjectProp.HasDiagCodedType() && ! validBdts.Contains(dataObjectProp.GetDiagCodedType().GetBaseDataType()))
                {
                    // The enum is formatted with its default ToString here, not through
                    // VEnumMapper as in the other rules, so the member name appears as written in
                    // code.
                    var verificationDetail = string.Format(
                        "COMPU-METHOD in DATA-OBJECT-PROP '{0}' has invalid DIAG-CODED-TYPE / BASE-DATA-TYPE '{1}'",
                        dataObjectProp.GetShortName(), dataObjectProp.GetDiagCodedType().GetBaseDataType());

                    // The issue points at the COMPU-METHOD element and uses the level stored by
                    // the constructor rather than a literal.
                    Issue issue = new Issue(
                        this.IssueLevel, this.Id, this.Message, this.Description, this.Implications, this.CorrectiveAction,
                        verificationDetail,
                        compuMethod.OdxFileInfo.FileName, compuMethod.GetXPath(), compuMethod, context.ElementContext);

                    context.Publisher.OnIssue(issue);
                }
            }
        }

        /// <summary>
        /// Method registers this rule instance with the given configuration
        /// at specified ODX tags.
        /// </summary>
        /// <param name="configuration">Configuration for ODX verification.</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Registered on COMPU-METHOD, the element where the category is read.
            configuration.Rules[VOdxTagEnum.COMPU_METHOD].Add(this);
        }
    }


    /// <summary>
    /// Rule class for rule Asam063
    /// </summary>
    internal class Asam063 : Rule
    {
        /// <summary>
        /// Creates a new instance of the Asam063 class.
        /// </summary>
        internal Asam063()
            : base("Asam063",
                   IssueLevel.Warning,
                   "COMPU-METHOD contains invalid objects",
                   "Within a DATA-OBJECT-PROP containing a COMPU-METHOD of COMPU-CATAGORY IDENTICAL no COMPU-INTERNAL-TO-PHYS and no COMPU-PHYS-TO-INTERNAL objects are allowed",
                   "DATA-OBJECT-PROP cannot be evaluated properly",
                   "Remove invalid objects")
        {
        }

        /// <summary>
        /// Method verifies an XML element in the given context according
        /// to the rule and publishes the results.
        /// </summary>
        /// <param name="context">Context for rule verifications.</param>
        /// <see cref="Context.Publisher"/>
        public override void Apply(Context context)
        {
            // Warns when a COMPU-METHOD of category IDENTICAL inside a DATA-OBJECT-PROP carries
            // conversion objects in either direction.
            context.Publisher.OnRule(this);
            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElement.GetXPath());

            // As in Asam062, only COMPU-METHOD elements are examined.
            VCompuMethod compuMethod = context.FocusOdxNode as VCompuMethod;
            if (compuMethod == null)
            {
                return;
            }

            if (compuMethod.GetCategory() == VCompuMethod.VCompuCategory.IDENTICAL)
            {
                // The DOP supplies only the short name for the messages, yet a COMPU-METHOD with
                // no DOP ancestor is skipped without any check.
                VDataObjectProp dataObjectProp = ModelHelpers.GetParentElement(compuMethod, VOdxTagEnum.DATA_OBJECT_PROP) as VDataObjectProp;
                if (dataObjectProp == null)
                {
                    return;
                }

                // The two directions are tested separately, so a method holding both objects
                // yields two warnings.
                if (compuMethod.HasCompuInternalToPhys()) 
                {
                    string verificationDetail = string.Format(
                        "COMPU-METHOD in DATA-OBJECT-PROP '{0}' has invalid object COMPU-INTERNAL-TO-PHYS",
                        dataObjectProp.GetShortName());

                    // this.IssueLevel is the Warning level given in the constructor, so these
                    // findings are reported as warnings, not errors.
                    Issue issue = new Issue(
                        this.IssueLevel, this.Id, this.Message, this.Description, this.Implications, this.CorrectiveAction,
                        verificationDetail,
                        compuMethod.OdxFileInfo.FileName, compuMethod.GetXPath(), compuMethod, context.ElementContext);

                    context.Publisher.OnIssue(issue);
                }

                if (compuMethod.HasCompuPhysToInternal ())
                {
                    // The second message differs only in the object it names, so each warning
                    // shows which direction is present.
                    string verificationDetail = string.Format(
                        "COMPU-METHOD in DATA-OBJECT-PROP '{0}' has invalid object COMPU-PHYS-TO-INTERNAL",
                        dataObjectProp.GetShortName());

                    Issue issue = new Issue(
                        this.IssueLevel, this.Id, this.Message, this.Description, this.Implications, this.CorrectiveAction,
                        verificationDetail,
                        compuMethod.OdxFileInfo.FileName, compuMethod.GetXPath(), compuMethod, context.ElementContext);

                    context.Publisher.OnIssue(issue);
                }
            }
        }

        /// <summary>
        /// Method registers this rule instance with the given configuration
        /// at specified ODX tags.
        /// </summary>
        /// <param name="configuration">Configuration for ODX verification.</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Registered on COMPU-METHOD, alongside Asam062.
            configuration.Rules[VOdxTagEnum.COMPU_METHOD].Add(this);
        }
    }

}
