using System;
using Workforce.LorlaTor.Core.Rules;

namespace Workforce.LorlaTor.Core.Validators
{
    /// <summary>
    /// The value (second) must not be after the limit (first).
    /// </summary>
    public class DateLessThanEqualRule : Rule
    {
        private DateTime m_limit;
        private DateTime m_value;

        public DateLessThanEqualRule(string description, DateTime limit, DateTime value)
            : base(description)
        {
            m_limit = limit;
            m_value = value;
        }

        public override bool Verify()
        {
            return m_value <= m_limit;
        }
    }
}
