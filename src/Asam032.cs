/*
 * Detects odx-link cycles among data-type elements such as structures, fields, tables, ENV-DATA
 * and DTC-DOPs. Apply starts from the focused element, and IsCyclic walks depth-first from each
 * element to the data types that enclose the odx-links its References() returns. An error is
 * reported if the walk leads back to the starting element. GetLinkParentDataType maps a link to
 * its enclosing data type, and a link outside the eight recognised kinds ends that branch of the
 * walk.
 */
using System;
using Vector.EffectiveODXChecker;
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
using System.Collections.Generic;

namespace Vector.ODX201AsamRuleSet
{
    class Asam032 : Rule
    {
        internal Asam032()
            : base("Asam032",
                   IssueLevel.Error,
                   "Direct respective indirect cycles of odx-links",
                   "Direct and indirect cycles of odx-links are not allowed. Direct cyclic references occur when "
                   + "object A refers B and B refers A. Indirect cyclic references occur when A occurs in the "
                   + "transitive closure over A's reference chain. In both cases this would result in an infinite "
                   + "reference loop.",
                   "The data with the odx-link cannot be evaluated properly",
                   "Change referenced elements via odx-links avoiding cycles")
        { }

        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement odxElement = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + odxElement.GetXPath(VXPathType.AsamPath));

            // Descend
            IReferencable referencable = context.FocusOdxNode as IReferencable;
            // Nodes that are not IReferencable are skipped, and so are referencables whose element
            // is not VQualified; the message below casts to VQualified to get the short name.
            if (referencable == null)
            {
                return;
            }

            // Cycle check
            if (!(referencable.GetOdxElement() is VQualified))
            {
                return;
            }

            // A fresh visited set for each Apply call keeps results independent between focused
            // elements; the start element itself is never added, so a walk that reaches it is
            // caught by the Equals test instead.
            if (IsCyclic(referencable, referencable, new HashSet<IReferencable>()))
            {
                String odxTagText = VOdxTagEnumMapper.EnumToChar(referencable.GetOdxElement().GetOdxTag());
                String odxIdOrShortname = ((VQualified)referencable.GetOdxElement()).GetShortName();
                String description = String.Format("{0} '{1}' is cyclic referenced by itself", odxTagText, odxIdOrShortname);

                Issue issue = new Issue(IssueLevel.Error, Id, Message, Description, Implications,
                                        CorrectiveAction, description,
                                        odxElement.OdxFileInfo.FileName, odxElement.GetXPath(VXPathType.AsamPath),
                                        odxElement, context.ElementContext);
                context.Publisher.OnIssue(issue);
            }
        }

        /// <summary>
        /// Returns true as soon as one chain leads back to matchingElement. Example: if structure
        /// A's References() yields a link inside structure B, and B's References() yields a link
        /// inside A, the call for A visits B, then finds A and returns true.
        /// </summary>
        private static bool IsCyclic(IReferencable referencable, IReferencable matchingElement, HashSet<IReferencable> visited)
        {
            foreach (VOdxlink odxLink in referencable.References())
            {
                IReferencable parentReferencable = GetLinkParentDataType(odxLink);
                if (parentReferencable != null)
                {
                    if (parentReferencable.Equals(matchingElement))
                    {
                        return true;
                    }

                    // Add returns false for an element already in visited, which skips the
                    // recursive call and bounds the walk even when it meets a cycle that does not
                    // include the start element.
                    if (visited.Add(parentReferencable) && IsCyclic(parentReferencable, matchingElement, visited))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tags are tried in a fixed order, and the first lookup that returns a non-null element of
        /// the expected type wins; if every lookup yields null, the link is ignored by the walk.
        /// </summary>
        private static IReferencable GetLinkParentDataType(VOdxlink odxLink)
        {
            IReferencable parentDataType = ModelHelpers.GetParentElement(odxLink, VOdxTagEnum.ePDX_TAG_ENV_DATA) as VBasicStructure;
            if (parentDataType != null)
                return parentDataType;

            parentDataType = ModelHelpers.GetParentElement(odxLink, VOdxTagEnum.ePDX_TAG_STRUCTURE) as VBasicStructure;
            if (parentDataType != null)
                return parentDataType;

            parentDataType = ModelHelpers.GetParentElement(odxLink, VOdxTagEnum.ePDX_TAG_DYNAMIC_ENDMARKER_FIELD) as VField;
            if (parentDataType != null)
                return parentDataType;

            parentDataType = ModelHelpers.GetParentElement(odxLink, VOdxTagEnum.ePDX_TAG_DYNAMIC_LENGTH_FIELD) as VField;
            if (parentDataType != null)
                return parentDataType;

            parentDataType = ModelHelpers.GetParentElement(odxLink, VOdxTagEnum.ePDX_TAG_END_OF_PDU_FIELD) as VField;
            if (parentDataType != null)
                return parentDataType;

            parentDataType = ModelHelpers.GetParentElement(odxLink, VOdxTagEnum.ePDX_TAG_STATIC_FIELD) as VField;
            if (parentDataType != null)
                return parentDataType;

            parentDataType = ModelHelpers.GetParentElement(odxLink, VOdxTagEnum.ePDX_TAG_TABLE) as VTable;
            if (parentDataType != null)
                return parentDataType;

            parentDataType = ModelHelpers.GetParentElement(odxLink, VOdxTagEnum.ePDX_TAG_DTC_DOP) as VDtcDop;
            if (parentDataType != null)
                return parentDataType;

            return null;
        }

        /// <summary>
        /// The registered tags are the same eight that GetLinkParentDataType recognises, so each
        /// element kind that can appear in a walk is also checked as a starting point.
        /// </summary>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.ePDX_TAG_ENV_DATA].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_STRUCTURE].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_DYNAMIC_ENDMARKER_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_DYNAMIC_LENGTH_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_END_OF_PDU_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_STATIC_FIELD].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_TABLE].Add(this);
            configuration.Rules[VOdxTagEnum.ePDX_TAG_DTC_DOP].Add(this);
        }
    }
}
