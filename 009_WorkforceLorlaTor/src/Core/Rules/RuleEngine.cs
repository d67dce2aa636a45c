using System.Collections.Generic;

namespace Workforce.LorlaTor.Core.Rules
{
    /// <summary>
    /// Checks a set of rules: Verify checks every rule, keeps the ones that fail in FailedRules and
    /// returns true when none failed.
    /// </summary>
    public class RuleEngine
    {
        private List<Rule> m_rules = new List<Rule>();
        private List<Rule> m_failedRules = new List<Rule>();

        public void AddRule(Rule rule)
        {
            m_rules.Add(rule);
        }

        public bool Verify()
        {
            m_failedRules.Clear();
            foreach (Rule rule in m_rules)
            {
                if (!rule.Verify())
                {
                    m_failedRules.Add(rule);
                }
            }
            return m_failedRules.Count == 0;
        }

        public IEnumerable<Rule> FailedRules
        {
            get { return m_failedRules; }
        }
    }
}
