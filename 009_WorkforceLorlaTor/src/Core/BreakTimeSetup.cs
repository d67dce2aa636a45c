/*
 * A named set of break rules, one BreakTimeSetupDetail per break number. GetBreakSetup always
 * returns a detail for the number asked (a new, disabled one when none was set); SetBreakSetup
 * stores a detail under a number. Clone copies the details too.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Workforce.LorlaTor.Core
{
    public class BreakTimeSetup : ICloneable
    {
        private Dictionary<int, BreakTimeSetupDetail> details = new Dictionary<int, BreakTimeSetupDetail>();

        public BreakTimeSetup()
        {
            Id = Guid.Empty;
            Description = string.Empty;
        }

        public Guid Id { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The details that have been set, in break number order.
        /// </summary>
        public IEnumerable<BreakTimeSetupDetail> Details
        {
            get { return details.Values.OrderBy(o => o.BreakNumber).ToList(); }
        }

        public BreakTimeSetupDetail GetBreakSetup(int breakNumber)
        {
            BreakTimeSetupDetail detail;

            if (!details.TryGetValue(breakNumber, out detail))
            {
                detail = new BreakTimeSetupDetail { BreakNumber = breakNumber };
                details[breakNumber] = detail;
            }

            return detail;
        }

        public void SetBreakSetup(int breakNumber, BreakTimeSetupDetail detail)
        {
            detail.BreakNumber = breakNumber;
            details[breakNumber] = detail;
        }

        public object Clone()
        {
            BreakTimeSetup setup = (BreakTimeSetup)MemberwiseClone();
            setup.details = details.ToDictionary(o => o.Key, o => (BreakTimeSetupDetail)o.Value.Clone());
            return setup;
        }
    }
}
