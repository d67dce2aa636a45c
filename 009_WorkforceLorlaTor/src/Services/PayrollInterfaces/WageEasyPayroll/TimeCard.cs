/*
 * An employee's WageEasy time card for the export: the shifts worked, leave taken, allowances,
 * public holidays, rostered days off and award hours, with the total hours. WageEasyImporter fills
 * it week by week; WageEasyPayrollExporter writes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core.AttendanceRecord;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll
{
    public class TimeCard
    {
        private readonly List<Shift> m_shifts = new List<Shift>();
        private readonly List<Leave> m_leave = new List<Leave>();
        private readonly List<Allowance> m_allowances = new List<Allowance>();
        private readonly List<DateTime> m_publicHolidays = new List<DateTime>();
        private readonly List<DateTime> m_rosterDaysOff = new List<DateTime>();
        private readonly List<AwardHours> m_awardHours = new List<AwardHours>();

        public TimeCard()
        {
            TimeCardNumber = string.Empty;
            EmployeeName = string.Empty;
        }

        /// <summary>
        /// The employee's code in WageEasy.
        /// </summary>
        public string TimeCardNumber { get; set; }

        public string EmployeeName { get; set; }

        public decimal TotalHours { get; set; }

        public IEnumerable<Shift> Shifts
        {
            get { return m_shifts; }
        }

        public IEnumerable<Leave> Leaves
        {
            get { return m_leave; }
        }

        public IEnumerable<Allowance> Allowances
        {
            get { return m_allowances; }
        }

        public IEnumerable<DateTime> PublicHolidays
        {
            get { return m_publicHolidays; }
        }

        public IEnumerable<DateTime> RosterDaysOff
        {
            get { return m_rosterDaysOff; }
        }

        public IEnumerable<AwardHours> AwardHours
        {
            get { return m_awardHours; }
        }

        public void AddShift(Shift shift)
        {
            m_shifts.Add(shift);
        }

        public void AddLeave(Leave leave)
        {
            m_leave.Add(leave);
        }

        /// <summary>
        /// Adds the allowances; one with the allowance number of an allowance already on the card adds
        /// its value to it (the card covers every week of the pay period).
        /// </summary>
        public void AddAllowance(IEnumerable<Allowance> allowances)
        {
            foreach (Allowance allowance in allowances)
            {
                Allowance existing = m_allowances.FirstOrDefault(o => o.AllowanceNumber == allowance.AllowanceNumber);

                if (existing != null)
                    existing.Value += allowance.Value;
                else
                    m_allowances.Add(allowance);
            }
        }

        public void AddPublicHoliday(IEnumerable<DateTime> dates)
        {
            m_publicHolidays.AddRange(dates);
        }

        public void AddRosterDayOff(DateTime date)
        {
            m_rosterDaysOff.Add(date);
        }

        public void AddAwardHours(AwardHours hours)
        {
            m_awardHours.Add(hours);
        }
    }
}
