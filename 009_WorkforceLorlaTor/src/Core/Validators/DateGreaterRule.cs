using System;
using Workforce.LorlaTor.Core.Rules;

namespace Workforce.LorlaTor.Core.Validators
{
    /// <summary>
    /// The value (second) must be later than the limit (first); a date that is not set
    /// (DateTime.MinValue) is out of order with none, as the timesheet checks the order of breaks
    /// that a shift does not have.
    /// </summary>
    public class DateGreaterRule : Rule
    {
        private DateTime m_limit;
        private DateTime m_value;

        public DateGreaterRule(string description, DateTime limit, DateTime value)
            : base(description)
        {
            m_limit = limit;
            m_value = value;
        }

        public override bool Verify()
        {
            return m_limit == DateTime.MinValue || m_value == DateTime.MinValue || m_value > m_limit;
        }
    }
}
