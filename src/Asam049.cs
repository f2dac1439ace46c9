namespace Vector.ODX201AsamRuleSet
{
    using System.Collections.Generic;
    using System.Text;
    using Vector.ODX201Access;
    using Vector.ODX201Rules;
    using Vector.ODXToolset.ODX201Model;


    /// <summary>
    /// For each DIAG-COMM in a layer the parent hierarchy is searched for a DIAG-COMM that has the same SHORT-NAME as the overwriting DIAG-COMM. If a DIAG-COMM with the same SHORT-NAME is found then this DIAG-COMM's attribute IS-FINAL must be false. 
    /// </summary>
    internal class Asam049 : Rule
    {
        internal Asam049()
            : base(
                "Asam049",
                IssueLevel.Error,
                "For each DIAG-COMM in a layer the parent hierarchy is searched for a DIAG-COMM that has the same SHORT-NAME as the overwriting DIAG-COMM. If a DIAG-COMM with the same SHORT-NAME is found then this DIAG-COMM's attribute IS-FINAL must be false.",
                "For each DIAG-COMM in a layer the parent hierarchy is searched for a DIAG-COMM that has the same SHORT-NAME as the overwriting DIAG-COMM. If a DIAG-COMM with the same SHORT-NAME is found then this DIAG-COMM's attribute IS-FINAL must be false.",
                "(not runtime relevant)",
                "Set the attribute \"IS-FINAL=false\" for all DIAG-COMMs with the same SHORT-NAME in inherited DIAG-LAYERs."
                )
        {
        }

        /// <summary>
        /// Implements rule: Asam049
        /// </summary>
        /// <param name="context">Checker context</param>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement element = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + element.GetXPath());

            VDiagComm diagCommItem = context.FocusOdxNode as VDiagComm;
            if (diagCommItem == null)
            {
                return;
            }

            // All layers inherited by the layer currently being checked are searched. The focused
            // DIAG-COMM's own layer is scanned only if GetInheritedLayers includes it.
            InheritedDiagLayerView layerHierarchyView = new InheritedDiagLayerView(context.ElementContext.DiagLayer);
            HashSet<VDiagLayer> checkedInheritedLayers = layerHierarchyView.GetInheritedLayers();

            foreach (VDiagLayer inheritedLayer in checkedInheritedLayers)
            {
                VDiagCommProxyCollection collection = inheritedLayer.DiagCommProxyCollection();

                // Each proxy is either a directly defined service or job, or a reference. Both
                // forms are normalized to a VDiagComm before the name comparison.
                foreach (IDiagCommProxy diagCommChoice in collection)
                {
                    // set, if appropriate 
                    VDiagComm checkedDiagComm = null;

                    // origin
                    if (diagCommChoice.IsDiagService() || diagCommChoice.IsSingleEcuJob())
                    {
                        // The type check alone does not guarantee the proxy is a VDiagComm, so a
                        // failed cast just leaves the entry unchecked.
                        VDiagComm myDiagComm = diagCommChoice as VDiagComm;
                        if (myDiagComm != null)
                        {
                            checkedDiagComm = myDiagComm;
                        }
                    }
                    else if (diagCommChoice.IsDiagCommRef())
                    {
                        VDiagCommLink myDiagCommLink = diagCommChoice as VDiagCommLink;
                        if (myDiagCommLink != null && myDiagCommLink.HasDiagComm())
                        {
                            // has to be resolved via loader (for diag-layers located in mixed files)
                            checkedDiagComm = myDiagCommLink.GetDiagComm();
                        }
                    }

                    // proper diag comm
                    if (checkedDiagComm != null)
                    {
                        // equal name
                        if ((checkedDiagComm.GetShortName() == diagCommItem.GetShortName()))
                        {
                            // no SHORT-NAME is allowed twice.
                            if (checkedDiagComm.IsFinal())
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendFormat("IS-FINAL = true although inheriting DIAG-COMMs exist {0}", checkedDiagComm);

                                string debugInfo = sb.ToString();

                                Issue issue = new Issue(IssueLevel.Error, Id, Message, Description, Implications, CorrectiveAction,
                                                        debugInfo,
                                                        diagCommItem.OdxFileInfo.FileName,
                                                        diagCommItem.GetXPath(),
                                                        diagCommItem,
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
            // The rule runs for both inline DIAG-COMMs and DIAG-COMM-REFs; a DIAG-COMM-REF focus
            // that is not a VDiagComm exits at the cast.
            configuration.Rules[VOdxTagEnum.DIAGCOMM].Add(this);
            configuration.Rules[VOdxTagEnum.DIAGCOMMREF].Add(this);
        }

        /// <summary>
        /// Collects all strictly inherited diaglayers and stores them into layerList argument.
        /// </summary>
        /// <param name="layerList">List, which contains all within hierarchy strictly inherited layers.</param>
        /// <param name="layer">Layer, for which the strictly inherited layers are collected into layerList.</param>
        protected void CollectInheritedLayers(List<VDiagLayer> layerList, VDiagLayer layer)
        {
        }
    }
}
