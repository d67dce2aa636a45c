using System;
using Workforce.LorlaTor.Core.Rules;

namespace Workforce.LorlaTor.Core.Validators
{
    /// <summary>
    /// The value must lie within start and end, both included.
    /// </summary>
    public class DateBetweenRule : Rule
    {
        private DateTime m_start;
        private DateTime m_end;
        private DateTime m_value;

        public DateBetweenRule(string description, DateTime start, DateTime end, DateTime value)
            : base(description)
        {
            m_start = start;
            m_end = end;
            m_value = value;
        }

        public override bool Verify()
        {
            return m_value >= m_start && m_value <= m_end;
        }
    }
}
