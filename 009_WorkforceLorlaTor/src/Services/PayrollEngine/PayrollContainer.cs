/*
 * Keeps a pay period's data in keyed in-memory maps: employees by employee id, rosters by roster
 * id, public calendars by calendar id, and per-shift sundries by roster detail id. Most queries
 * walk the same path: Employees, then each employee's PayrollDates, then their rostered or leave
 * records, then those records' payroll items or warnings. Employees added here get this container
 * as their Container. StartDate must be set before FindRoster is called, because FindRoster takes
 * its day of week from StartDate. Calendar lookups never return null; a missing day comes back as
 * a new NormalDay record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public class PayrollContainer
    {


        #region Members

        // Payroll 

        private Dictionary<Guid, PayrollEmployee> m_payrollEmployee = new Dictionary<Guid, PayrollEmployee>();

        //Calendar
        private Dictionary<Guid, List<CalendarPublic>> m_publicCalendar = new Dictionary<Guid, List<CalendarPublic>>();

        //Rosters
        private Dictionary<Guid, Roster> m_rosters = new Dictionary<Guid, Roster>();


        // Notes

        private Collection<string> m_notes = new Collection<string>();

        //Sundries
        private Collection<RecurringPenalty> m_recurringPenalties = new Collection<RecurringPenalty>();
        /// <summary>
        /// The Penalty overload of RemoveRosterSundry can leave an empty list under a key, while
        /// the id overload drops the key once its list is empty.
        /// </summary>
        private Dictionary<Guid, Collection<Penalty>> m_sundries = new Dictionary<Guid, Collection<Penalty>>();

        // cached Security User employees
        private List<Guid> m_SecUserEmployees = new List<Guid>();

        #endregion Members



        #region Roster

        public RosterCycle RosterCycle { get; set; }

        public IEnumerable<Roster> Rosters
        {
            get
            {
                // Returns the dictionary's live value view, so adding or clearing rosters while a
                // caller enumerates it throws InvalidOperationException.
                return m_rosters.Values;
            }
        }


        public Roster FindRoster(Guid areaId, DateTime workedDate)
        {
            // Snaps the worked date to a weekending keyed on StartDate's day of week and drops the
            // time part, so StartDate must already be set. Only a roster for the area whose
            // Weekending equals that date exactly is returned; if there is none, the result is
            // null.
            var theDate = DateUtilities.Weekending(workedDate, StartDate.DayOfWeek).Date;
            // add where to avoid roster in effect before campaign start date (rosters are always weekending your dates
            // calculated from your rostercyclestartdate should always be the roster in effect at the start of campaign
            return m_rosters.Values.OrderBy(o => o.Weekending).Where(o => o.Area.Id == areaId && o.Weekending == theDate).FirstOrDefault();
        }

        #endregion Roster

        #region Calendar

        public void ClearCalendars()
        {
            // Has the same effect as ClearPublicCalendar.
            m_publicCalendar.Clear();
        }

        #endregion Calendar

        #region Warning

        public bool HasWarning(PayrollWarningType warningType)
        {
            // Returns on the first match. It checks warnings at employee level first, then
            // warnings on each date's rostered records; leave records are not checked, and
            // warnings marked IsIgnored still count.
            foreach (var employee in Employees)
            {
                if (employee.HasWarning(warningType)) return true;
                foreach (PayrollDate pDate in employee.PayrollDates)
                {
                    foreach (PayrollDetail detail in pDate.RosteredRecords)
                    {
                        if (detail.Warnings.Any(o => o.WarningType == warningType))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        public IEnumerable<PayrollWarning> RetrieveWarnings(params PayrollWarningType[] warningType)
        {
            // Collects each employee's results in Employees order into a new list, so callers can
            // modify the result freely.
            var warnings = new List<PayrollWarning>();

            foreach (var employee in Employees)
            {
                warnings.AddRange(employee.RetrieveWarnings(warningType));
            }

            return warnings;
        }


        /// <summary>
        /// Sets IsIgnored only on warnings of the given type attached to rostered records of this
        /// roster; employee-level warnings are left alone. The warnings stay in their lists, so
        /// HasWarning still reports them.
        /// </summary>
        public void IgnoreWarnings(Guid rosterId, PayrollWarningType warningType)
        {
            IEnumerable<PayrollWarning> warnings;

            foreach (PayrollEmployee emp in Employees)
            {
                foreach (PayrollDate pDate in emp.PayrollDates)
                {
                    foreach (PayrollDetail detail in pDate.RosteredRecords.Where(o => o.RosterId == rosterId).ToList())
                    {
                        warnings = detail.Warnings.Where(o => o.WarningType == warningType);
                        foreach (PayrollWarning warning in warnings)
                        {
                            warning.IsIgnored = true;
                        }
                    }
                }
            }
        }


        #endregion

        #region Payroll

        public void ClearPayroll()
        {
            // Each employee clears its own payroll; rosters, calendars, sundries and notes held
            // here are kept.
            foreach (PayrollEmployee employee in Employees)
            {
                employee.ClearPayroll();
            }
        }

        public Collection<RecurringPenalty> RecurringPenalties
        {
            get
            {
                return m_recurringPenalties;
            }
        }

        public void AddRosterSundry(Guid rosterDetailId, Penalty sundry)
        {
            Collection<Penalty> penalties;
            // Creates the list on the first sundry for a roster detail. A sundry that is already
            // present by Penalty equality is not added a second time.
            if (m_sundries.ContainsKey(rosterDetailId))
            {
                penalties = m_sundries[rosterDetailId];
            }
            else
            {
                penalties = new Collection<Penalty>();
                m_sundries.Add(rosterDetailId, penalties);
            }

            if (!penalties.Contains(sundry))
            {
                penalties.Add(sundry);
            }
        }

        public void RemovePayroll(PayrollDetail payroll)
        {
            PayrollEmployee emp = null;
            // Finds the owning employee through the detail's back references, and maps a null
            // Employee to Guid.Empty. AddPayrollEmployee returns the existing record, or registers
            // a new empty one if none exists.
            if (payroll.PayrollDate.PayrollEmployee.Employee == null)
                emp = AddPayrollEmployee(Guid.Empty);
            else
                emp = AddPayrollEmployee(payroll.PayrollDate.PayrollEmployee.Employee.Id);
            foreach (PayrollDate empDate in emp.PayrollDates)
            {
                // Stops at the first date whose RemoveSummary reports success, and only then marks
                // the employee changed and clears the detail's warnings. If no date holds the
                // detail, nothing changes.
                if (empDate.RemoveSummary(payroll))
                {
                    emp.HasChanged = true;
                    payroll.ClearWarnings();
                    break;
                }
            }
        }

        public void RemoveRosterSundry(Guid rosterDetailId, Penalty sundry)
        {
            // Removes by Penalty equality; the key stays even when its list becomes empty.
            if (m_sundries.ContainsKey(rosterDetailId))
            {
                m_sundries[rosterDetailId].Remove(sundry);
            }
        }

        public void RemoveRosterSundry(Guid rosterDetailId, Guid penaltyId)
        {
            if (m_sundries.ContainsKey(rosterDetailId))
            {
                Collection<Penalty> sundries = m_sundries[rosterDetailId];
                // Removes only the first penalty with this id. It then drops the key once the list
                // is empty, so RetrieveRosterSundries falls back to the shared empty list.
                for (int i = 0; i < sundries.Count; i++)
                {
                    var sundry = sundries[i];
                    if (sundry.Id == penaltyId)
                    {
                        sundries.RemoveAt(i);
                        break;
                    }
                }
                if (sundries.Count == 0)
                    m_sundries.Remove(rosterDetailId);
            }
        }


        /// <summary>
        /// One shared empty instance is returned for unknown roster detail ids, so a lookup that
        /// finds nothing does not allocate.
        /// </summary>
        static Collection<Penalty> EmptyRosterPenalties = new Collection<Penalty>();
        public IEnumerable<Penalty> RetrieveRosterSundries(Guid rosterDetailId)
        {
            if (m_sundries.ContainsKey(rosterDetailId))
            {
                // Returns the live stored list, so later adds and removes for this roster detail
                // show through it.
                return m_sundries[rosterDetailId];
            }
            else
            {
                return EmptyRosterPenalties;
            }
        }

        public void AddPayrollNote(string note)
        {
            if (!m_notes.Any(o => o == note))
            {
                m_notes.Add(note);
            }
        }

        public void ClearNotes()
        {
            m_notes.Clear();
        }

        public ReadOnlyCollection<string> PayrollNotes
        {
            get
            {
                // Wraps the live notes in a new read-only view on each call, so the view reflects
                // later adds and clears.
                return new ReadOnlyCollection<string>(m_notes);
            }
        }

        #endregion

        #region Public Calendar

        public void AddCalendar(Guid calendarId, IEnumerable<CalendarPublic> days)
        {
            // Skips Guid.Empty and calendars that are already configured, so existing days are
            // never replaced or merged. The days are copied into a new list.
            if (calendarId != Guid.Empty && !IsCalendarConfigured(calendarId))
            {
                m_publicCalendar.Add(calendarId, new List<CalendarPublic>(days));
            }
        }

        public void AddPublicCalendarRecord(Guid calendarId, CalendarPublic day)
        {
            List<CalendarPublic> records = null;
            // Unlike AddCalendar, this accepts any id, Guid.Empty included, and creates the
            // calendar on demand. It does not check for duplicate days; when a date is stored
            // twice, lookups use the first record.
            if (!IsCalendarConfigured(calendarId))
            {
                records = new List<CalendarPublic>();
                m_publicCalendar.Add(calendarId, records);
            }
            else
            {
                records = m_publicCalendar[calendarId];
            }
            records.Add(day);
        }

        #endregion Public Calendar

        #region Payroll

        public IEnumerable<Guid> Calendars
        {
            get
            {
                return m_publicCalendar.Keys;
            }
        }

        public bool IsCalendarConfigured(Guid calendarId)
        {
            return m_publicCalendar.ContainsKey(calendarId);
        }


        public CalendarPublic RetrievePublicCalendarRecord(Guid calendarId, DateTime calendarDate)
        {
            CalendarPublic calendarDay = null;
            if (IsCalendarConfigured(calendarId))
            {
                // Compares CalendarDate with the date part of the argument, so stored days match
                // only if their CalendarDate has no time part. Any day type is returned, not only
                // holidays.
                calendarDay = m_publicCalendar[calendarId].
                    FirstOrDefault(o => o.CalendarDate == calendarDate.Date);
            }

            // The fallback record is built from the caller's date with its time part kept, so the
            // result is never null.
            if (calendarDay == null) return new CalendarPublic(calendarDate, PublicDayType.NormalDay);
            return calendarDay;
        }

        public CalendarPublic RetrievePublicCalendarRecord(DateTime calendarDate)
        {
            IEnumerable<CalendarPublic> calendarDays;
            // Unlike the overload that takes a calendar id, this one sees only the two holiday
            // types. When several calendars hold the date, the first in key enumeration order
            // wins; if none do, a new NormalDay record is returned.
            foreach (var calendarid in Calendars)
            {
                calendarDays = PublicHolidays(calendarid)
                    .Where(o => o.CalendarDate == calendarDate.Date);
                if (calendarDays.Any()) return calendarDays.First();
            }

            return new CalendarPublic(calendarDate, PublicDayType.NormalDay);
        }

        public IEnumerable<CalendarPublic> PublicHolidays(Guid calendarId)
        {
            if (IsCalendarConfigured(calendarId))
            {
                // The Where is lazy, so it filters the calendar's current list each time the
                // result is enumerated.
                return m_publicCalendar[calendarId].
                    Where(o => o.DayTypeCode == PublicDayType.GeneralPublicHoliday ||
                        o.DayTypeCode == PublicDayType.LimitedPublicHoliday);
            }
            else
            {
                return new List<CalendarPublic>();
            }
        }

        public bool IsAnyPublicHolidays()
        {
            foreach (var calendarid in Calendars)
            {
                // True if any configured calendar holds at least one holiday of either type,
                // whatever its date.
                if (PublicHolidays(calendarid).Any()) return true;
            }
            return false;
        }

        #endregion Public Calendar

        #region Properties.

        public DateTime StartDate { get; set; }
        public DateTime WeekendingDate { get; set; }
        public Guid GroupId { get; set; }
        public CostType CostType { get; set; }

        public ReadOnlyCollection<PayrollEmployee> Employees
        {
            get
            {
                // Copies the values into a new list on every access. Loops over this snapshot can
                // therefore add employees without breaking enumeration, but each access costs a
                // copy.
                return new ReadOnlyCollection<PayrollEmployee>(m_payrollEmployee.Values.ToList());
            }
        }

        public IEnumerable<Guid> SecurityUserEmployees
        {
            get
            {
                // Returns the stored list itself rather than a copy.
                return m_SecUserEmployees;
            }
            set
            {
                m_SecUserEmployees = new List<Guid>(value);
            }
        }

        #endregion

        #region Payroll employee

        public PayrollEmployee AddPayrollEmployee(Guid employeeId)
        {
            // Builds a new PayrollEmployee even when one already exists for the id; in that case
            // the new one is discarded and the existing record is returned.
            return AddPayrollEmployee(new PayrollEmployee(employeeId));
        }

        public PayrollEmployee AddPayrollEmployee(PayrollEmployee employee)
        {
            if (employee != null)
            {
                // On a duplicate id the passed instance is neither attached nor given a Container,
                // so callers must use the returned record. A null argument returns null.
                if (m_payrollEmployee.ContainsKey(employee.Employee.Id))
                {
                    return m_payrollEmployee[employee.Employee.Id];
                }
                employee.Container = this;
                m_payrollEmployee.Add(employee.Employee.Id, employee);
            }
            return employee;
        }

        private PayrollEmployee RetrieveEmployee(Guid employeeId)
        {
            if (m_payrollEmployee.ContainsKey(employeeId))
            {
                return m_payrollEmployee[employeeId];
            }
            return null;
        }

        public bool IsRostered(Guid employeeId)
        {
            var pEmployee = RetrieveEmployee(employeeId);
            if (pEmployee != null)
            {
                foreach (PayrollDate payDate in pEmployee.PayrollDates)
                {
                    // Counts only summary records that have a StartTime set (not
                    // DateTime.MinValue), are approved and are not leave. An unknown employee
                    // gives false.
                    if (payDate.Summary.Where(o => o.StartTime != DateTime.MinValue && o.IsApproved && !o.IsLeave).Any())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public decimal PayrollAmount(Guid employeeId)
        {
            var pEmployee = RetrieveEmployee(employeeId);
            if (pEmployee != null)
            {
                return pEmployee.PayrollAmount();
            }
            // An unknown employee gives 0, the same as an employee with no pay.
            return 0;
        }


        public decimal RosterDetailPayrollAmount(Guid rosterDetailId)
        {
            decimal amt = 0;
            // Sums across every employee, since any employee may have pay against the roster
            // detail.
            foreach (PayrollEmployee pe in Employees)
            {
                amt += pe.RosterDetailPayrollAmount(rosterDetailId);
            }
            return amt;
        }

        public decimal RosterPayrollAmount(Guid rosterId)
        {
            decimal amt = 0;
            foreach (PayrollEmployee pe in Employees)
            {
                amt += pe.PayrollAmount(rosterId);
            }
            return amt;
        }

        public decimal RosterPayrollAmount(Guid rosterId, DayOfWeek dayOfWeek)
        {
            decimal amt = 0;
            foreach (PayrollEmployee pe in Employees.ToList())
            {
                amt += pe.PayrollAmount(rosterId, dayOfWeek);
            }
            return amt;
        }

        public decimal PayrollAmount(Guid employeeId, int[] payItemTypeFilter)
        {
            var pEmployee = RetrieveEmployee(employeeId);
            if (pEmployee != null)
            {
                return pEmployee.PayrollAmount(payItemTypeFilter);
            }
            return 0;
        }

        public int RosteredCount(Guid rosterid, DayOfWeek dayOfWeek)
        {
            var count = 0;
            // Counts rostered records for the roster whose RosterDetailDate falls on the given
            // weekday, across all employees and dates. For example, two employees with one Monday
            // shift each gives 2 for Monday. Leave records are not counted.
            foreach (PayrollEmployee pe in Employees.ToList())
            {
                foreach (PayrollDate pd in pe.PayrollDates.ToList())
                {
                    count += pd.RosteredRecords.ToList().Where(
                        o => o.RosterId == rosterid && o.RosterDetailDate.DayOfWeek == dayOfWeek).Count();
                }
            }
            return count;
        }

        public decimal PaidMinutesInWeek(Guid employeeId)
        {
            var pEmployee = RetrieveEmployee(employeeId);
            if (pEmployee != null)
            {
                return pEmployee.PaidMinutesInWeek();
            }
            return 0;
        }

        public decimal ScheduldHoursExcludingLeave(Guid employeeId,DateTime weekending)
        {
            var pEmployee = RetrieveEmployee(employeeId);
            if (pEmployee != null)
            {
                return pEmployee.ScheduldHoursExcludingLeave(weekending);
            }
            return 0;
        }

        public bool IsPublicHoliday(Guid calendarId, DateTime calendarDate)
        {
            var calDay = RetrievePublicCalendarRecord(calendarId, calendarDate);
            // RetrievePublicCalendarRecord never returns null, so the result depends only on
            // whether the day type is one of the two holiday types.
            if (calDay != null)
            {
                return calDay.DayTypeCode == PublicDayType.GeneralPublicHoliday ||
                    calDay.DayTypeCode == PublicDayType.LimitedPublicHoliday;
            }
            return false;
        }


        public bool IsPublicHoliday(DateTime calendarDate)
        {
            foreach (var calendarid in Calendars)
            {
                // Matches on the date part across every configured calendar, holiday types only.
                if (PublicHolidays(calendarid).Where(o => o.CalendarDate == calendarDate.Date).Any())
                    return true;
            }

            return false;
        }

        public void ClearPublicCalendar()
        {
            m_publicCalendar.Clear();
        }



        #endregion

        #region Payroll Roster

        public void AddRoster(Roster roster)
        {
            // Keeps the first roster added for an id, so adding the same roster again is harmless.
            if (!m_rosters.ContainsKey(roster.Id))
            {
                m_rosters.Add(roster.Id, roster);
            }
        }

        public void AddRoster(IEnumerable<Roster> rosters)
        {
            foreach (Roster roster in rosters)
            {
                AddRoster(roster);
            }
        }

        public void ClearRosters()
        {
            m_rosters.Clear();
        }

        public Roster RetrieveRoster(Guid rosterId)
        {
            if (m_rosters.ContainsKey(rosterId))
                return m_rosters[rosterId];
            return null;
        }

        #endregion Payroll Roster

        #region Validation



        public bool HasSundries(DateTime date, Roster roster)
        {
            // First looks for general allowance payroll items on this roster's rostered records
            // for the date, comparing date parts only.
            var allowances = from a in Employees
                             from pd in a.PayrollDates
                             where pd.CalendarDate.Date == date.Date
                             from rd in pd.RosteredRecords
                             where rd.RosterId == roster.Id
                             from pa in rd.Payroll
                             where pa.Classification == PenaltyClassification.GeneralAllowance
                             select pa;

            if (!allowances.Any())
            {
                // Reached only when there is no general allowance. It returns true for a payroll
                // item of any classification on leave records for the roster and date.
                var roomAllowances = from a in Employees
                                     from pd in a.PayrollDates
                                     where pd.CalendarDate.Date == date.Date
                                     from rd in pd.LeaveRecords
                                     where rd.RosterId == roster.Id
                                     from pa in rd.Payroll
                                     select pa;

                return roomAllowances.Any();
            }
            return true;
        }

        #endregion
    }
}
