/*
 * A shift on a WageEasy time card: the spans of time worked in it.
 */
using System.Collections.Generic;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll
{
    public class Shift
    {
        private readonly List<ShiftHour> m_hours = new List<ShiftHour>();

        public IEnumerable<ShiftHour> Hours
        {
            get { return m_hours; }
        }

        public void AddShiftHour(ShiftHour shiftHour)
        {
            m_hours.Add(shiftHour);
        }
    }
}
