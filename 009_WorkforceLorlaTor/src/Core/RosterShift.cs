/*
 * A period of work of one day as the payroll engine breaks a day down (see
 * PayrollDate.WorktimeBreakdown): a span of time and the area it was worked in.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class RosterShift : RosterTimeSpan
    {
        public RosterShift()
        {
        }

        public RosterShift(DateTime start, DateTime end, Guid areaId)
            : base(start, end)
        {
            AreaId = areaId;
        }

        public Guid AreaId { get; set; }
    }
}
