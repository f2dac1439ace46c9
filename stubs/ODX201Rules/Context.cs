// Stand-in for the checker's plug-in API (Vector.ODX201Rules): what a rule sees and where its issues go.
using System.Collections.Generic;

using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201Rules
{
    public class Context
    {
        public Context(VOdxElement focusOdxNode, ElementContext elementContext, Publisher publisher)
        {
            FocusOdxNode = focusOdxNode;
            ElementContext = elementContext;
            Publisher = publisher;
        }

        public VOdxElement FocusOdxNode { get; }

        public ElementContext ElementContext { get; }

        public Publisher Publisher { get; }
    }

    /// <summary>Where the focus element stands: its DIAG-LAYER and its ODX category.</summary>
    public class ElementContext
    {
        public ElementContext(VDiagLayer diagLayer, VOdxCategory category)
        {
            DiagLayer = diagLayer;
            Category = category;
        }

        public VDiagLayer DiagLayer { get; }

        public VOdxCategory Category { get; }
    }

    /// <summary>Collects the issues the rules report.</summary>
    public class Publisher
    {
        private readonly List<Issue> issues = new List<Issue>();

        public IList<Issue> Issues
        {
            get { return issues; }
        }

        /// <summary>Called by a rule when it starts on an element; the host needs nothing from it.</summary>
        public void OnRule(Rule rule)
        {
        }

        public void OnDebugInfo(string text)
        {
        }

        public void OnIssue(Issue issue)
        {
            issues.Add(issue);
        }
    }

    public class Issue
    {
        public Issue(IssueLevel level, string id, string message, string description, string implications, string correctiveAction,
                     string details, string fileName, string xpath, VOdxElement element, ElementContext elementContext)
        {
            Level = level;
            Id = id;
            Message = message;
            Details = details;
            FileName = fileName;
            XPath = xpath;
        }

        public IssueLevel Level { get; }

        public string Id { get; }

        public string Message { get; }

        public string Details { get; }

        public string FileName { get; }

        public string XPath { get; }
    }
}
