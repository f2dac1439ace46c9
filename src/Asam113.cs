/*
 * Checks the PROG-CODE entries of a SINGLE-ECU-JOB or MULTIPLE-ECU-JOB for conflicting SYNTAX
 * values. Apply takes the collection from whichever of the two job types the focus node is. It
 * counts entries whose syntax is exactly JAVA, JAR or CLASS and ignores every other value. It can
 * publish up to four issues for one job: one for each of the three syntaxes that occurs more than
 * once, plus one when two or more different syntaxes occur together.
 */
using System;

using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Asam113: Check a SINGLE-ECU-JOB and a MULTIPLE-ECU-JOB
    /// </summary>
    internal class Asam113 : Rule
    {
		#region Constructor
		/// -----------------------------------------------------------------------------
		/// <summary>
		/// Standard constructor
		/// </summary>
		/// -----------------------------------------------------------------------------
		internal Asam113()
			: base("Asam113",
				   IssueLevel.Warning,
				   "Invalid PROG-CODEs within a SINGLE-ECU-JOB respective MULTIPLE-ECU-JOB", // Text of the rule violation
				   "Within one SINGLE-ECU-JOB and one MULTIPLE-ECU-JOB the contained PROG-CODE elements must be disjoint regarding " +
				   "their value for the SYNTAX attribute. JAVA, CLASS and JAR exclude each other.",
				   "SINGLE-ECU-JOB respective MULTIPLE-ECU-JOB cannot be evaluated properly",
				   "Correct PROG-CODEs.")
		{
		}
		#endregion Constructor

		#region Attributes
		#endregion Attributes

		#region Public methods ****************************************************
        /// -----------------------------------------------------------------------------
        /// <summary>
        /// To verify the current FocusOdxNode, raise an Issue in case of a rule violation.
        /// </summary>
        /// <param name="context">Issue lists are raised in this object</param>
        /// -----------------------------------------------------------------------------
        public override void Apply(Context context)
        {
            context.Publisher.OnRule(this);
						VOdxElement lFocusOdxNode = context.FocusOdxNode;
						context.Publisher.OnDebugInfo(Id + " @" + lFocusOdxNode.GetXPath());

						// This stays null when the focus node is neither job type, which ends the
						// check at the null test below.
						VProgCodeCollection lProgCodeCollection = null;

						VSingleEcuJob lSingleEcuJob = context.FocusOdxNode as VSingleEcuJob;
						if (lSingleEcuJob != null) { lProgCodeCollection = lSingleEcuJob.ProgCodeCollection(); }
						else
						{
							VMultipleEcuJob lMultipleEcuJob = context.FocusOdxNode as VMultipleEcuJob;
							if (lMultipleEcuJob != null) { lProgCodeCollection = lMultipleEcuJob.ProgCodeCollection(); }
						}
						if (lProgCodeCollection == null) { return; }
						// A job without PROG-CODEs has nothing to compare.
						if (lProgCodeCollection.Count() == 0) { return; }

						// The counters start at zero on every call, so nothing carries over from
						// one job to the next.
						int lJavaSyntaxCounter = 0;
						int lJarSyntaxCounter = 0;
						int lClassSyntaxCounter = 0;
						// Every PROG-CODE is visited, and only the final counts decide the issues
						// below; the order of the entries does not matter.
						foreach (VProgCode lProgCode in lProgCodeCollection)
						{
							// Matching is by exact, case-sensitive string, so a syntax written as
							// 'java' falls through the switch and is not counted.
							switch (lProgCode.GetSyntax())
							{
								case "JAVA":
									lJavaSyntaxCounter++;
									break;
								case "JAR":
									lJarSyntaxCounter++;
									break;
								case "CLASS":
									lClassSyntaxCounter++;
									break;
							}
						}

						// Each duplicate check reports the count. For example, three JAVA entries
						// publish 'Multiple (3) PROG-CODE elements with SYNTAX 'JAVA''.
						if (lJavaSyntaxCounter > 1)
						{
							string lIssueMessage = string.Format("Multiple ({0}) PROG-CODE elements with SYNTAX 'JAVA'", lJavaSyntaxCounter);
							Issue lIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
										lIssueMessage,
										lFocusOdxNode.OdxFileInfo.FileName, lFocusOdxNode.GetXPath(),
										lFocusOdxNode, context.ElementContext);
							context.Publisher.OnIssue(lIssue);
						}
						if (lJarSyntaxCounter > 1)
						{
							string lIssueMessage = string.Format("Multiple ({0}) PROG-CODE elements with SYNTAX 'JAR'", lJarSyntaxCounter);
							Issue lIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
										lIssueMessage,
										lFocusOdxNode.OdxFileInfo.FileName, lFocusOdxNode.GetXPath(),
										lFocusOdxNode, context.ElementContext);
							context.Publisher.OnIssue(lIssue);
						}
						if (lClassSyntaxCounter > 1)
						{
							string lIssueMessage = string.Format("Multiple ({0}) PROG-CODE elements with SYNTAX 'CLASS'", lClassSyntaxCounter);
							Issue lIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
										lIssueMessage,
										lFocusOdxNode.OdxFileInfo.FileName, lFocusOdxNode.GetXPath(),
										lFocusOdxNode, context.ElementContext);
							context.Publisher.OnIssue(lIssue);
						}
						// This condition is true when at least two of the three counters are
						// non-zero. Example: JAVA=2, JAR=1, CLASS=0 publishes the JAVA duplicate
						// issue above and then this one, two issues in total; JAVA=1, JAR=0,
						// CLASS=0 publishes none.
						if (
							((lJavaSyntaxCounter > 0) && (lJarSyntaxCounter > 0 || lClassSyntaxCounter > 0)) ||
							(lJarSyntaxCounter > 0 && lClassSyntaxCounter > 0)
						)
						{
							// The message is fixed and does not say which syntaxes were found
							// together.
							Issue lIssue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction,
										"Simultaneous existence of PROG-CODE elements with SYNTAX 'JAVA', 'JAR, 'CLASS'",
										lFocusOdxNode.OdxFileInfo.FileName, lFocusOdxNode.GetXPath(),
										lFocusOdxNode, context.ElementContext);
							context.Publisher.OnIssue(lIssue);
						}
					}
		/// -----------------------------------------------------------------------------
		/// <summary>
		/// The configuration object calls this method when registering all rules to which
		/// rule set.
		/// Rule implementations must register for all applicable tag IDs.
		/// </summary>
		/// <param name="configuration">The current configuration object</param>
		/// -----------------------------------------------------------------------------
		public override void RegisterInConfiguration(Configuration configuration)
        {
            // The rule is registered for both job tags because Apply handles either type.
            configuration.Rules[VOdxTagEnum.SINGLE_ECU_JOB].Add(this);
			configuration.Rules[VOdxTagEnum.MULTIPLE_ECU_JOB].Add(this);
		}
        #endregion Public methods
    }
}
