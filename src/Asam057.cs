/*
 * Checks that each SCALE-CONSTR of a DATA-OBJECT-PROP's INTERNAL-CONSTR has limits that lie within
 * the INTERNAL-CONSTR. Apply leaves early when there is no INTERNAL-CONSTR, when it has no
 * SCALE-CONSTRs, or when DataTypeHelper cannot resolve a data type and encoding. Otherwise it
 * passes those, together with the DOP bit length, to ScaleConstrHelper for each lower and upper
 * limit.
 */
using System;
using System.Linq;
using Vector.ODX201Access;
using Vector.ODXToolset.ODX201Model;
using Vector.ODX201Rules;

namespace Vector.ODX201AsamRuleSet
{
    class Asam057:Rule
    {
        #region Methods
        internal Asam057() : base(
             "Asam057",
             IssueLevel.HighPriority,
             "DATA-OBJECT-PROP each range of SCALE-CONSTR must fit into the INTERNAL-CONSTR range.",
             "Each range of SCALE-CONSTR must fit into the INTERNAL-CONSTR range.",
             "DATA-OBJECT-PROP cannot be evaluated properly",
            "Modify the range of the SCALE-CONSTRs."
                 )
        { }
        /// <see cref="Vector.ODX201Rules.Rule"/>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
            VOdxElement currItem = context.FocusOdxNode;

            context.Publisher.OnDebugInfo(String.Format("{0} @{1}", base.Id, currItem.GetXPath(VXPathType.LogicalLink)));

            VDataObjectProp dop = context.FocusOdxNode as VDataObjectProp;
           if (dop != null)
           {
               if (!dop.HasInternalConstr())
               {
                   return;
               }
               VInternalConstr internalConstr = dop.GetInternalConstr();
               if (!internalConstr.HasScaleConstrCollection())
               {
                   return;
               }
               VDiagCodedType.VDataType dataType;
               VDiagCodedType.VEncoding encoding;               
               // Without a resolved data type and encoding the limits are not compared, so the DOP
               // raises no issue from this rule.
               if (!DataTypeHelper.TryGetDataTypeAndEncoding(dop, true, out dataType, out encoding))
               {
                   return;
               }
               // The bit length is computed once and shared by the checks of every SCALE-CONSTR.
               uint dopbitLength = ModelHelpers.GetDopBitLength(dop);
               // The loop is index-based so that the 1-based position it + 1 can be named in the
               // detail text.
               for (int it = 0; it < internalConstr.ScaleConstrCollection().Count(); ++it)
               {
                   VScaleConstr scaleConstr = internalConstr.ScaleConstrCollection()[it];  
                   // Lower and upper limits are checked independently, with no return between
                   // them. So one SCALE-CONSTR can yield two issues, and all SCALE-CONSTRs are
                   // checked. Example: if only the second SCALE-CONSTR's upper limit is outside,
                   // one issue is raised, naming "No. 2" and an invalid UPPER-LIMIT.
                   if (!ScaleConstrHelper.LowerLimitIsWithinInternalConstr(scaleConstr.GetLowerLimit(), internalConstr, dataType, encoding, dopbitLength))
                   {
                       string issueDescription = string.Format("The DATA-OBJECT-PROP's '{0}' INTERNAL-CONSTR/SCALE-CONSTR No. {1} has an invalid LOWER-LIMIT", dop.GetShortName(), it + 1);
                       Issue newIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, issueDescription, currItem.OdxFileInfo.FileName, currItem.GetXPath(VXPathType.LogicalLink), currItem, context.ElementContext);
                       context.Publisher.OnIssue(newIssue);  
                   }
                   if (!ScaleConstrHelper.UpperLimitIsWithinInternalConstr(scaleConstr.GetUpperLimit(), internalConstr, dataType, encoding, dopbitLength))
                   {
                       string issueDescription = string.Format("The DATA-OBJECT-PROP's '{0}' INTERNAL-CONSTR/SCALE-CONSTR No. {1} has an invalid UPPER-LIMIT", dop.GetShortName(), it + 1);
                       Issue newIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, issueDescription, currItem.OdxFileInfo.FileName, currItem.GetXPath(VXPathType.LogicalLink), currItem, context.ElementContext);
                       context.Publisher.OnIssue(newIssue); 
                   }  
               }
           }
        }

        /// <see cref="Vector.ODX201Rules.Rule.RegisterInConfiguration"/>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Files the rule under the DATA-OBJECT-PROP tag in the configuration's per-tag rule
            // lists.
            configuration.Rules[VOdxTagEnum.DATA_OBJECT_PROP].Add(this);
        }

        #endregion
    }
}
