/*
 * Assembles the ASAM rule set from one fixed list of rule objects and exposes it as a RuleSet
 * named ODX201AsamRuleSet. The rule instances are created once, in a static array, when the class
 * is first used. Every provider instance wraps that same array in its own RuleSet at construction.
 * Each rule carries its id, severity and texts, and through RegisterInConfiguration it chooses the
 * ODX element tag it is attached to; Asam129, Asam130 and Asam131 use MUX, COMPU-METHOD and
 * DYN-ID-DEF-MODE-INFO.
 */
using Vector.ODX201Rules;

namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Implements IRuleSetProvider by handing out a RuleSet that is built once per instance and
    /// never replaced.
    /// </summary>
    public class AsamRuleSetProvider
        : IRuleSetProvider
    {
        /// <summary>
        /// Because the array is static, the same rule objects serve every RuleSet built here, and
        /// any data a rule kept in its own fields would be shared across all of them. The rules
        /// shown keep none and read everything from the Context handed to Apply. readonly fixes
        /// only the array reference, not its slots. A rule takes part in the set only if it is
        /// constructed in this list.
        /// </summary>
        private static readonly IRule[] rules = new IRule[]
                                       {
                                           new Asam001(),
                                           new Asam003(),
                                           new Asam004(),
                                           new Asam005(),
                                           new Asam006(),
                                           new Asam007(),
                                           new Asam008(),
                                           new Asam009(),
                                           new Asam010(),
                                           new Asam011A(),
                                           new Asam011B(),
                                           new Asam012(),
                                           new Asam014(),
                                           new Asam015(),
                                           new Asam016(),
                                           new Asam017(), 
                                           new Asam018(), 
                                           new Asam019(), 
                                           new Asam020(), 
                                           new Asam021(), 
                                           new Asam022(), 
                                           new Asam023(), 
                                           new Asam024(), 
                                           new Asam025(),
                                           new Asam027(),
                                           new Asam028(),
                                           new Asam029(),
                                           new Asam030(),
                                           new Asam031(),
                                           new Asam032(),
                                           new Asam033(),
                                           new Asam035(),
                                           new Asam036(),
                                           new Asam038(),
                                           new Asam039(),
                                           new Asam041(),
                                           new Asam042(),
                                           new Asam043(),
                                           new Asam044(),
                                           new Asam046(),
                                           new Asam047(),
                                           new Asam048(),
                                           new Asam049(),
                                           new Asam050(), 
                                           new Asam051(),
                                           new Asam052(),
                                           new Asam053(),
                                           new Asam054(),
                                           new Asam055(),
                                           new Asam056(),
                                           new Asam057(),
                                           new Asam058(),
                                           new Asam059(),
                                           new Asam060(),
                                           new Asam061(),
                                           new Asam062(),
                                           new Asam063(),
                                           new Asam064(),
                                           new Asam068(),
                                           new Asam069(),
                                           new Asam070(),
                                           new Asam071(),
                                           new Asam072(), 
                                           new Asam073(),
                                           new Asam074(),
                                           new Asam075(),
                                           new Asam076(),
                                           new Asam077(),
                                           new Asam078(),
                                           new Asam079(),
                                           new Asam080(),
                                           new Asam081(),
                                           new Asam082(),
                                           new Asam083(),
                                           new Asam084(),
                                           new Asam085(),
                                           new Asam086(),
                                           new Asam087(),
                                           new Asam089(),
                                           new Asam090(),
                                           new Asam091(),
                                           new Asam092(),
                                           new Asam093(),
                                           new Asam096(),
                                           new Asam097(),
                                           new Asam098(),
                                           new Asam099(),
                                           new Asam100(),
                                           new Asam103(),
                                           new Asam104(),
                                           new Asam105(),
                                           new Asam107(),
                                           new Asam108(),
                                           new Asam108_201(),
                                           new Asam110(),
                                           new Asam112(),
                                           new Asam113(),
                                           new Asam114(),
                                           new Asam115(),
                                           new Asam116(),
                                           new Asam117(),
                                           new Asam118(),
                                           new Asam119(),
                                           new Asam120(),
                                           new Asam122(),
                                           new Asam123(),
                                           new Asam124(),
                                           new Asam125(),
                                           new Asam126(),
                                           new Asam127(),
                                           new Asam128(),
                                           new Asam129(),
                                           new Asam130(),
                                           new Asam131()
                                       };

        /// <summary>
        /// Assigned only in the constructor, so the RuleSet property returns the same object on
        /// every call for the provider's lifetime.
        /// </summary>
        private readonly RuleSet ruleSet;

        public AsamRuleSetProvider()
        {
            // The whole static array is passed in, so two providers yield two RuleSet objects over
            // the same rule instances.
            ruleSet = new RuleSet("ODX201AsamRuleSet", rules);
        }

        /// <summary>
        /// Virtual, so a derived provider can return a different set; the base getter does nothing
        /// beyond returning the stored field.
        /// </summary>
        public virtual RuleSet RuleSet
        {
            get
            {
                return ruleSet;
            }
        }
    }
}
