/*
 * Finds COMPARAM-REFs within one COMPARAM-REFS collection that point to the same COMPARAM, either
 * with the same PROTOCOL or with no resolvable PROTOCOL on both sides. Apply compares every ref
 * with each later ref and resolves the PROTOCOL of both through GetProtocol. It collects the
 * resulting messages per outer ref in a set and publishes one error issue per distinct message,
 * all attached to the collection element.
 */
namespace Vector.ODX201AsamRuleSet
{
    using System;
    using System.Collections.Generic;
    using Vector.ODX201Rules;
    using Vector.ODXToolset.ODX201Model;

    /// <summary>
    /// Within one validity context, a COMPARAM cannot be assigned multiple values.
    /// </summary>
    internal class Asam047 : Rule
    {
        internal Asam047()
            : base("Asam047", IssueLevel.Error, "Mutliple values assigned to a COMPARAM within same vailidity context", "Within every COMPARAM-REFS there shall not be more than one COMPARAM-REF referencing same COMPARAM and PROTOCOL", "Unique value cannot be determined", "Remove referenced COMPARAM or change referenced PROTOCOL")
        {
        }

        /// <summary>
        /// Implements rule: Asam047
        /// </summary>
        /// <param name="context">Checker context</param>
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);

            VOdxElement element = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(Id + " @" + element.GetXPath());

            VComparamRefCollection comparamRefs = context.FocusOdxNode as VComparamRefCollection;
            if (comparamRefs == null)
            {
                return;
            }
            // Pairs are checked only forward. With three refs A, B and C that all match, A reports
            // once for B and C together and B reports once for C, giving two issues.
            for (int i = 0; i < comparamRefs.Count(); i++)
            {
                VComparamRef comparamRef = comparamRefs[i];
                // Refs whose COMPARAM is missing or unresolved are skipped as outer refs and are
                // also ignored as later partners in the inner loop.
                VComparam comparam = comparamRef.HasComparam() ? comparamRef.GetComparam() : null;
                if (comparam == null)
                {
                    continue;
                }
                VProtocol protocol = GetProtocol(comparamRef);
                // The set is rebuilt for every outer ref. Each message depends only on this ref's
                // COMPARAM and PROTOCOL, so all matches found for it collapse to at most one
                // message.
                HashSet<string> issues = new HashSet<string>();
                for (int j = i + 1; j < comparamRefs.Count(); j++)
                {
                    VComparamRef other = comparamRefs[j];
                    VComparam otherComparam = other.HasComparam() ? other.GetComparam() : null;
                    if (otherComparam == null || !otherComparam.Equals(comparam))
                    {
                        continue;
                    }
                    VProtocol otherProtocol = GetProtocol(other);
                    // Mixed cases, where one side has a PROTOCOL and the other has none, count as
                    // different validity contexts and raise nothing.
                    if ((protocol == null && otherProtocol == null)
                        || (protocol != null && protocol.Equals(otherProtocol)))
                    {
                        string issue = string.Format("COMPARAM-REF referencing COMPARAM '{0}'",
                                                     comparam.GetShortName());
                        if (protocol == null)
                        {
                            issue += ", referencing no PROTOCOL";
                        }
                        else
                        {
                            issue += string.Format(", referencing the PROTOCOL '{0}'", protocol);
                        }
                        issue += ", is assigned multiple values";
                        issues.Add(issue);
                    }
                }
                foreach (string debugInfo in issues)
                {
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

        /// <summary>
        /// Create and register rule according to rules file
        /// </summary>
        /// <param name="configuration">Check Configuration</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            configuration.Rules[VOdxTagEnum.COMPARAMREFS].Add(this);
        }

        /// <summary>
        /// Returns null when the ref is null, has no PROTOCOL-SNREF, or the SNREF does not report a
        /// PROTOCOL for the ref's root element. GetProtocol is only called once HasProtocol has
        /// succeeded.
        /// </summary>
        private static VProtocol GetProtocol(VComparamRef comparamRef)
        {
            if (comparamRef == null || !comparamRef.HasProtocolSnref()
                || !comparamRef.GetProtocolSnref().HasProtocol(comparamRef.GetRootElement()))
            {
                return null;
            }
            return comparamRef.GetProtocolSnref().GetProtocol();
        }
    }
}
