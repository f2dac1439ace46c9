// The host's part: what the checker program does with the plug-in, and no more.
using System;
using System.Collections.Generic;
using System.Linq;

using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet.Example
{
    /// <summary>Registers the rules of a provider and applies them to every element of the loaded files.</summary>
    public static class OdxChecker
    {
        /// <summary>
        /// Registers every rule of the provider's rule set in one shared Configuration, then
        /// applies to each model element the rules registered for any of its ODX tags. Each applied
        /// rule reports through a single Publisher, so the issues of all elements come back
        /// together in one list.
        /// </summary>
        public static IList<Issue> Check(VOdxModel model, IRuleSetProvider provider, Action<string> onRuleFailure)
        {
            IRule[] rules = provider.RuleSet.Rules;
            Configuration configuration = new Configuration();
            foreach (IRule rule in rules)
            {
                // All rules must be registered before the element loop, because the tag lookups
                // below read whatever the configuration holds at that point.
                rule.RegisterInConfiguration(configuration);
            }

            Publisher publisher = new Publisher();
            foreach (VOdxElement element in model.AllElements())
            {
                // A set, so a rule registered for several tags of one element runs only once for
                // it.
                HashSet<Rule> registered = new HashSet<Rule>();
                foreach (VOdxTagEnum tag in element.GetOdxTags())
                {
                    List<Rule> tagRules;
                    if (configuration.Rules.TryGetRules(tag, out tagRules))
                    {
                        registered.UnionWith(tagRules);
                    }
                }
                // Elements with no matching rule are skipped before their context is built.
                if (registered.Count == 0)
                {
                    continue;
                }

                Context context = new Context(element, GetElementContext(element), publisher);
                // Rules run in the rule set's order, and only those of type Rule that were found
                // for this element's tags.
                foreach (Rule rule in rules.OfType<Rule>().Where(registered.Contains))
                {
                    try
                    {
                        rule.Apply(context);
                    }
                    catch (Exception e)
                    {
                        // A throwing rule is reported with its Id, the element's XPath and the
                        // message; the remaining rules and elements still run.
                        onRuleFailure(String.Format("{0} failed at {1}: {2}", rule.Id, element.GetXPath(), e.Message));
                    }
                }
            }
            return publisher.Issues;
        }

        /// <summary>The enclosing DIAG-LAYER (the element itself for a layer) and ODX category of an element.</summary>
        public static ElementContext GetElementContext(VOdxElement element)
        {
            VDiagLayer diagLayer = null;
            VOdxCategory category = null;
            // Walks from the element up through its parents, and the ?? keeps the nearest match of
            // each kind, so a layer is its own DIAG-LAYER; either stays null when no ancestor
            // matches.
            for (VOdxElement ancestor = element; ancestor != null; ancestor = ancestor.GetParent())
            {
                diagLayer = diagLayer ?? ancestor as VDiagLayer;
                category = category ?? ancestor as VOdxCategory;
            }
            return new ElementContext(diagLayer, category);
        }

        public static string Format(Issue issue)
        {
            // The level name in upper case, then the Id and message, followed by details, file
            // name and XPath separated by " | ".
            return String.Format("{0} {1}: {2} | {3} | {4} | {5}", issue.Level.ToString().ToUpperInvariant(), issue.Id, issue.Message,
                                 issue.Details, issue.FileName, issue.XPath);
        }
    }
}
