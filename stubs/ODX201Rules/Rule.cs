// Stand-in for the checker's plug-in API (Vector.ODX201Rules): rules, rule sets and their configuration.
using System.Collections.Generic;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201Rules
{
    /// <summary>A check that the host applies to the elements it is registered for.</summary>
    public interface IRule
    {
        void RegisterInConfiguration(Configuration configuration);
    }

    /// <summary>Hands a named set of rules to the host.</summary>
    public interface IRuleSetProvider
    {
        RuleSet RuleSet { get; }
    }

    public enum IssueLevel
    {
        Sev1Issue,
        Fatal,
        ERROR,
        Error = ERROR,
        HighPriority,
        WARNING,
        Warning = WARNING,
        STANDARD
    }

    public abstract class Rule : IRule
    {
        protected Rule(string id, IssueLevel issueLevel, string message, string description, string implications, string correctiveAction)
        {
            Id = id;
            IssueLevel = issueLevel;
            Message = message;
            Description = description;
            Implications = implications;
            CorrectiveAction = correctiveAction;
        }

        public string Id { get; }

        public IssueLevel IssueLevel { get; }

        public string Message { get; }

        public string Description { get; }

        public string Implications { get; }

        public string CorrectiveAction { get; }

        public abstract void Apply(Context context);

        public abstract void RegisterInConfiguration(Configuration configuration);
    }

    public class RuleSet
    {
        public RuleSet(string name, IRule[] rules)
        {
            Rules = rules;
        }

        public IRule[] Rules { get; }
    }

    /// <summary>The rules registered per element tag, in registration order.</summary>
    public class Configuration
    {
        public Configuration()
        {
            Rules = new RuleTable();
        }

        public RuleTable Rules { get; }
    }

    /// <summary>A rule list for every tag; a tag's list is made on first use.</summary>
    public class RuleTable
    {
        private readonly Dictionary<VOdxTagEnum, List<Rule>> lists = new Dictionary<VOdxTagEnum, List<Rule>>();

        public List<Rule> this[VOdxTagEnum tag]
        {
            get
            {
                List<Rule> list;
                if (!lists.TryGetValue(tag, out list))
                {
                    list = new List<Rule>();
                    lists[tag] = list;
                }
                return list;
            }
        }

        public bool TryGetRules(VOdxTagEnum tag, out List<Rule> rules)
        {
            return lists.TryGetValue(tag, out rules);
        }
    }
}
