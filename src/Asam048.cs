namespace Vector.ODX201AsamRuleSet
{
    using Vector.ODX201Access;
    using Vector.ODX201Rules;
    using Vector.ODXToolset.ODX201Model;

    /// <summary>
    /// If the DIAG-COMM-SNREF that stands in a sub bullet of NOT-INHERITED-DIAG-COMMS is IS-MANDATORY = "true", if the DIAG-LAYER-CONTAINER, that holds this DIAG-COMM, is referenced in a PARENT-REF of another DIAG-LAYER-CONTAINER that itself has such a sub bullet, this must have always the value "false" in this case.
    /// </summary>
    internal class Asam048 : Rule
    {
        internal Asam048()
            : base("Asam048", IssueLevel.Error, "Invalid IS-MANDATORY DIAG-COMM via NOT-INHERITED", "For each entry in a NOT-INHERITED-DIAG-COMMS list of a PARENT-REF the matching DIAG-COMM is retrieved from the parent layer referenced by PARENT-REF. If the parent layer inherits the DIAG-COMM from another layer then it is retrieved from the layer that the DIAG-COMM is defined in. These DIAG-COMM's attribute IS-MANDATORY must be false. ", "IS-MANDATORY DIAG-COMM cannot be evaluated properly", "Remove IS-MANDATORY DIAG-COMM from NOT-INHERITED list")
        {
        }

        /// <summary>
        /// Implements rule: Asam048
        /// </summary>
        /// <param name="context">Checker context</param>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement element = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + element.GetXPath());

            VNotInheritedDiagComm notInheritedDiagComm = context.FocusOdxNode as VNotInheritedDiagComm;
            if (notInheritedDiagComm == null)
            {
                return;
            }

            // PARENT-REF 
            VParentRef parentRef = notInheritedDiagComm.GetParent().GetParent() as VParentRef;

            // find linked DIAG-LAYER 
            VDiagLayer parentLayer = LinkResolveHelper.GetParentLayerFromParentRef(parentRef);
            // Without a resolvable parent layer the SNREF has nothing to be looked up in, so the
            // rule stays silent.
            if (parentLayer == null)
            {
                return;
            }
            if (!notInheritedDiagComm.HasDiagCommSnref())
            {
                return;
            }

            // X-SNREF
            VDiagCommLink xSnRef = notInheritedDiagComm.GetDiagCommSnref();
            // The SNREF is resolved inside the parent layer, not the current one. Names that do
            // not exist there are not reported by this rule.
            if (!xSnRef.HasDiagComm(parentLayer))
            {
                return;
            }
            VDiagComm diagComm = xSnRef.GetDiagComm();

            // Only the IS-MANDATORY flag of the resolved DIAG-COMM is checked, and the issue is
            // attached to the NOT-INHERITED entry.
            if (diagComm.IsMandatory())
            {
                // add issue
                string debugInfo = string.Format("The NOT-INHERITED-DIAG-COMM's '{0}' IS-MANDATORY flag is set to true", diagComm.GetShortName());
                Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
                                             debugInfo,
                                             context.FocusOdxNode.OdxFileInfo.FileName,
                                             context.FocusOdxNode.GetXPath(),
                                             context.FocusOdxNode,
                                             context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        /// <summary>
        /// Create and register rule according to rules file
        /// </summary>
        /// <param name="configuration">Check Configuration</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.NOTINHERITEDDIAGCOMM].Add(this);
        }
    }
}
