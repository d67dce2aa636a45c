/*
 * Holds one employee's payroll state for a pay run: calendar days keyed by date, employee-level
 * warnings, pay item rollup targets and leave entitlements. Days are attached through
 * AddPayrollDate, which gives each new day a back-reference to this employee. Most totals and
 * lookups walk PayrollDates, a freshly sorted snapshot taken in calendar order, and add up or
 * search what each PayrollDate reports. ClearPayroll resets the calculated pay on every day and
 * marks the employee changed, but keeps the days themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
namespace Workforce.LorlaTor.Services.PayrollEngine {
    public class PayrollEmployee {
        private EmployeeAvailability availability = new EmployeeAvailability();
        /// <summary>
        /// Keyed by each day's CalendarDate; the Retrieve* lookups probe it with date.Date, so they
        /// only hit when the stored keys carry no time of day.
        /// </summary>
        private Dictionary<DateTime, PayrollDate> m_payrollDates = new Dictionary<DateTime, PayrollDate>();
        private List<PayrollWarning> m_warnings = new List<PayrollWarning>();
        /// <summary>
        /// Kept free of duplicates by AddRollupTarget and emptied by ClearPayroll.
        /// </summary>
        private List<Guid> m_rollup_payitemtargets = new List<Guid>();
        private DateTime m_previousRosterOrdinaryHoursClockOff;
        private bool m_hasChanged;
        private PayrollContainer m_container;
        private List<EmployeeLeaveEntitlement> mEntitlements = new List<EmployeeLeaveEntitlement>();

        private Employee m_employee = new Employee();
        public PayrollEmployee(Guid employeeId) {
            m_employee.Id = employeeId;
            // A new employee starts out marked as changed; ClearPayroll sets this again, and
            // nothing in this class clears it.
            HasChanged = true;
            // DateTime.MinValue is the "no previous clock-off" value, the same one
            // PreviousDayOrdinaryHoursClockOff returns when it finds nothing.
            PreviousRosterOrdinaryHoursClockOff = DateTime.MinValue;
            WeeklyOvertimeStart = DateTime.MaxValue; //an unreasonably late time. This means if it's not set by a rule, it won't cut off OT early

        }

        public DateTime PreviousRosterOrdinaryHoursClockOff {
            get { return m_previousRosterOrdinaryHoursClockOff; }
            set { m_previousRosterOrdinaryHoursClockOff = value; }
        }

        /// <summary>
        /// Finds the day before currentDay by exact equality with CalendarDate, so currentDay
        /// should carry no time part. It returns the ApplicableTo of that day's last ordinary-hours
        /// activity. For example, currentDay 2 March 00:00 looks for 1 March and returns
        /// DateTime.MinValue if that day or its ordinary hours are absent.
        /// </summary>
        public DateTime PreviousDayOrdinaryHoursClockOff( DateTime currentDay)
        {
            var yesterday = currentDay.AddDays(-1 );
            var prev = PayrollDates.FirstOrDefault(o => o.CalendarDate == yesterday) ;
            if (prev != null ) {
                //get last ordinary hours penalty
                var ordHours = prev.LastOrdinaryHours();
                if (ordHours != null) {
                    return ordHours.ApplicableTo ;
                }
            }
            return DateTime.MinValue ;
        }

        public DateTime WeeklyOvertimeStart { get; set; }


        #region leave entitlements

        /// <summary>
        /// Exposes the live list, so later Set/Clear calls show through any reference a caller
        /// keeps.
        /// </summary>
        public IEnumerable<EmployeeLeaveEntitlement> Entitlements
        {
            get {
                return mEntitlements;
            }
        }

        /// <summary>
        /// Replaces the whole list rather than merging, so calling it twice keeps only the second
        /// set.
        /// </summary>
        public void SetLeaveEntitlements(IEnumerable<EmployeeLeaveEntitlement> entitlements)
        {
            this.mEntitlements.Clear();
            this.mEntitlements.AddRange(entitlements);
        }

        public void ClearLeaveEntitlements()
        {
            this.mEntitlements.Clear();
        }

        #endregion


        #region Warnings

        public void AddWarning(String message, DateTime date, PayrollWarningType warningType) {
            // The employee's ToString() is captured as text when the warning is made, so the
            // Employee must already be set.
            m_warnings.Add(new PayrollWarning(message, Employee.ToString(), date, warningType, false));
        }

        public void ClearWarnings() {
            m_warnings.Clear();
        }

        public bool HasWarning(PayrollWarningType warningType) {
            return m_warnings.Any(o => o.WarningType == warningType);
        }

        /// <summary>
        /// Collects employee-level warnings first, then the warnings on every rostered record of
        /// every day in date order, keeping only the requested types. Called with no types, it
        /// returns an empty list, because Contains on an empty array is always false.
        /// </summary>
        public IEnumerable<PayrollWarning> RetrieveWarnings(params PayrollWarningType[] warningType) {
            List<PayrollWarning> warnings = new List<PayrollWarning>();

            warnings.AddRange(m_warnings.FindAll(o => warningType.Contains( o.WarningType)));

            foreach(PayrollDate date in PayrollDates ){
                // Walks a copy of the record list rather than the live one.
                foreach (PayrollDetail record in date.RosteredRecords.ToList() ){
                    warnings.AddRange(record.Warnings.Where(o => warningType.Contains(o.WarningType)));
                }
            }

            return warnings;
        }

        /// <summary>
        /// Only employee-level warnings; the per-record warnings that RetrieveWarnings also gathers
        /// are not included.
        /// </summary>
        public IEnumerable<PayrollWarning> Warnings {
            get { return m_warnings; }
        }

        #endregion Warnings 

        public EmployeeAvailability Availability {
            get { return availability; }
            set { availability = value; }
        }


        public bool HasChanged {
            get { return m_hasChanged; }
            set { m_hasChanged = value; }
        }


        public Employee Employee {
            get { return m_employee; }
            set { m_employee = value; }
        }

        public PayrollContainer Container {
            get { return m_container; }
            set { m_container = value; }
        }

        /// <summary>
        /// Resets each day's pay and the rollup targets, but leaves the days, warnings and leave
        /// entitlements in place.
        /// </summary>
        public void ClearPayroll() {
            HasChanged = true;
            m_rollup_payitemtargets.Clear();
            foreach (PayrollDate date in PayrollDates) {
                date.ClearPayroll();
            }
        }

        public void AddRollupTarget(Guid targetId) {
            // A linear Contains check keeps the list unique in insertion order; adding the same
            // target again does nothing.
            if (!m_rollup_payitemtargets.Contains(targetId)) {
                m_rollup_payitemtargets.Add(targetId);
            }
        }

        public IEnumerable<Guid> RollupTargets {
            get { return m_rollup_payitemtargets; }
        }

        /// <summary>
        /// Adds up the amount each held day reports for the one roster detail; it is 0 when no days
        /// are held.
        /// </summary>
        public decimal RosterDetailPayrollAmount( Guid rosterDetailId  ) {
            decimal total = 0;
            foreach (PayrollDate date in PayrollDates) {
                total += date.RosterDetailPayrollAmount(rosterDetailId);
            }
            return total;
        }

        public decimal PayrollAmount() {
            decimal total = 0;
            foreach (PayrollDate date in PayrollDates) {
                total += date.PayrollAmount();
            }
            return total;
        }

        public decimal PayrollAmount(Guid rosterId) {
            decimal total = 0;
            foreach (PayrollDate date in PayrollDates) {
                total += date.PayrollAmount(rosterId );
            }
            return total;
        }

        public decimal PayrollAmount(Guid rosterId, DayOfWeek dayOfWeek ) {
            decimal total = 0;
            // Covers every held day on that weekday, so over a span longer than a week several
            // days can add into one total.
            foreach (PayrollDate date in PayrollDates.Where(o => o.CalendarDate.DayOfWeek == dayOfWeek).ToList ()) {
                total += date.PayrollAmount(rosterId );
            }
            return total;
        }
        /// <summary>
        /// Passes the filter through to each day unchanged; how it is read is left to
        /// PayrollDate.PayrollAmount.
        /// </summary>
        public decimal PayrollAmount(int[] payItemTypeFilter) {
            decimal total = 0;
            foreach (PayrollDate date in PayrollDates) {
                total += date.PayrollAmount(payItemTypeFilter);
            }
            return total;
        }

        #region payitem penalty/unit summaries

        // summarizes for entire week
        public decimal CalculatePenaltyAmount(Guid targetId, int typeId) {
            decimal total = 0;
            foreach (PayrollDate date in PayrollDates ) {
                total += date.CalculatePenaltyAmount(targetId, typeId );
            }

            return total;

        }

        // summarizes for entire week
        public decimal CalculatePenaltyUnits(Guid targetId, int typeId) {
            decimal total = 0;
            foreach (PayrollDate date in PayrollDates) {
                total += date.CalculatePenaltyUnits(targetId, typeId);
            }

            return total;

        }

        public PayrollActivity LastPenalty(Guid targetId, int typeId) {
            // Reverse here is the LINQ extension over the sorted snapshot, so days are tried from
            // the latest back. The first day that has a match wins, even if earlier days also
            // match.
            foreach( PayrollDate date in this.PayrollDates.Reverse()){
                var pen = date.LastPenalty(targetId, typeId);
                if (pen != null) return pen;
            }
            return null;
        }

        public PayrollActivity LastOrdinaryHours() {
            // Calls LastPenalty with an empty target id and type 0, the pair this method uses to
            // pick out ordinary hours.
            return LastPenalty(Guid.Empty , 0);
        }


        #endregion

        //regardless of time
        public PayrollDetail  RetrieveLastRecordedPayrollDetail() {
            // Days without records are skipped. The result is the last record in the stored order
            // of the latest day that has any, not the one with the latest time.
            foreach (var pasDate in PayrollDates.OrderByDescending(o => o.CalendarDate ) ) {
                var lastPas = pasDate.RosteredRecords.LastOrDefault();
                if (lastPas != null) {
                    return lastPas;
                }
            }
            return null;
        }
        
        //respective of time
        public PayrollDetail  RetrieveLastRecordedPayrollDetail(DateTime date) {
            if (m_payrollDates.ContainsKey(date.Date)) {
                var pasDate = m_payrollDates[date.Date];
                return pasDate.RosteredRecords.Where(o => o.IsValid ).OrderByDescending(o => o.RosterDetailId).FirstOrDefault();
            }
            else {
                foreach (var pasDate in this.PayrollDates) {
                    var pas = pasDate.RetrievePayrollDetailAtTime(date);
                    if (pas != null) {
                        return pas;
                    }
                }
            }

            return null;
        }
        //respective of time, but allows for overlap by getting the 'latest' end time and therefore fully covered shift
        public PayrollDetail   RetrieveLastPayrollDetail(DateTime date) {
            if (m_payrollDates.ContainsKey(date.Date)) {
                var pasDate = m_payrollDates[date.Date];
                return pasDate.RosteredRecords.OrderByDescending(o => o.EndTime ).FirstOrDefault();
            }
            else {
                foreach (var pasDate in this.PayrollDates) {
                    var pas = pasDate.RetrievePayrollDetailAtTime(date);
                    if (pas != null) {
                        return pas;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// When the day is held, only that day is searched for a record covering the time. If none
        /// covers it, null is returned without looking at neighbouring days.
        /// </summary>
        public PayrollDetail RetrievePayrollDetail(DateTime date ) {
            if (m_payrollDates.ContainsKey(date.Date)) {
                var pasDate = m_payrollDates[date.Date];
                return pasDate.RetrievePayrollDetailAtTime(date);
            }
            else {
                foreach (var pasDate in this.PayrollDates) {
                    var pas = pasDate.RetrievePayrollDetailAtTime(date);
                    if (pas != null) {
                        return pas;
                    }
                }
            }

            return null;
        }



        /// <summary>
        /// ToList().AsEnumerable() makes Reverse resolve to LINQ, so days run from latest to
        /// earliest. It returns the last record in the area on the latest day that has one.
        /// </summary>
        public PayrollDetail RetrieveLastPayrollDetail(Guid areaId) {

            foreach (var pasDate in this.PayrollDates.ToList().AsEnumerable().Reverse()) {
                var pasLst = pasDate.RosteredRecords.Where(o => o.Area.Id  == areaId );
                if (pasLst.Count() != 0) {
                    return pasLst.Last();
                }
            }
            return null;

        }



        /// <summary>
        /// Builds and sorts a new list on every access, so a loop that reads it repeatedly re-sorts
        /// each time. Days added later do not appear in a snapshot already taken.
        /// </summary>
        public ReadOnlyCollection<PayrollDate> PayrollDates {
            get {
                return new ReadOnlyCollection<PayrollDate>(m_payrollDates.Values.OrderBy(o => o.CalendarDate).ToList());
            }
        }

        /// <summary>
        /// A null argument is returned as null. If a day with the same CalendarDate exists, that
        /// stored instance is returned and the argument is dropped without a back-reference, so
        /// callers should use the return value.
        /// </summary>
        public PayrollDate AddPayrollDate(PayrollDate payrollDate) {
            if (payrollDate != null) {
                if (m_payrollDates.ContainsKey(payrollDate.CalendarDate)) {
                    return m_payrollDates[payrollDate.CalendarDate];
                }
                else {
                    payrollDate.PayrollEmployee = this;
                    m_payrollDates.Add(payrollDate.CalendarDate, payrollDate);
                }
            }

            return payrollDate;
        }

        public PayrollDate AddPayrollDate(DateTime dateTime) {
            // Uses the same duplicate rule, so for a day that already exists the freshly built
            // PayrollDate is thrown away.
            return AddPayrollDate(new PayrollDate(dateTime));
        }

        public decimal UnpaidMinutesInWeek() {
            decimal unpaidMin = 0;
            foreach (PayrollDate pasDate in PayrollDates) {
                // Sums each day's UnavailableMinutesForDay.
                unpaidMin += pasDate.UnavailableMinutesForDay();
            }

            return unpaidMin;
        }
        public decimal PaidMinutesInWeek() {
            decimal paidMin = 0;
            foreach (PayrollDate pasDate in PayrollDates) {
                paidMin += pasDate.PaidMinutesForDay();
            }

            return paidMin;
        }
        public decimal LeaveMinutesInWeek() {
            decimal leaveMin = 0;
            foreach (PayrollDate pasDate in PayrollDates) {
                leaveMin += pasDate.LeaveMinutesForDay();
            }

            return leaveMin;
        }

        /// <summary>
        /// Matches CalendarDate exactly, including any time part; returns 0 when no such day is
        /// held.
        /// </summary>
        public decimal LeaveMinutesInDay(DateTime date){
            foreach( PayrollDate pasDate in PayrollDates){
                if( pasDate.CalendarDate == date ){
                    return pasDate.LeaveMinutesForDay();
                }
            }
            return 0;
        }
        /// <summary>
        /// This is designed to provide just the scheduled hours for the week and is mainly used for display purposes. 
        /// the payroll time of pay is calculated using the date of the rostered pay - which is not necessarily the date of the roster.
        /// This means that the scheduled hours calculated by this method will often be slightly different to scheduled time of pay.
        /// </summary>
        
        public decimal ScheduldHoursExcludingLeave( DateTime weekending){
            decimal result = 0;

            // Marks the start of a seven-day window. For example, weekending 7 March gives 1
            // March; whether the ends count is decided by DateUtilities.Between.
            DateTime start = weekending.AddDays(-6);


            foreach (PayrollDate pasDate in PayrollDates.Where(o => DateUtilities.Between (o.CalendarDate , start , weekending))) {
                foreach (PayrollDetail record in pasDate.RosteredRecords ) {
                    // Counts every record's scheduled hours whether it is valid or approved, and
                    // adds no leave.
                    result += record.Scheduled.HoursExcludingBreak ();
                }
            }

            return result;

        }
        public decimal ScheduledHours(DateTime weekending) {
            decimal result = 0;

            DateTime start = weekending.AddDays(-6);


            foreach (PayrollDate pasDate in PayrollDates.Where(o => DateUtilities.Between (o.CalendarDate , start , weekending))) {
                foreach (PayrollDetail record in pasDate.RosteredRecords) {
                    result += record.Scheduled.HoursExcludingBreak();
                }
                // Leave is converted from minutes to hours and added per day: 450 minutes adds
                // 7.5.
                result += pasDate.LeaveMinutesForDay() / 60.0m ; 
            }

            return result;

        }

        /// <summary>
        /// The same sum as the dated overload, over every held day with no window.
        /// </summary>
        public decimal ScheduledHours() {
            decimal result = 0;


            foreach (PayrollDate pasDate in PayrollDates) {
                foreach (PayrollDetail record in pasDate.RosteredRecords) {
                    result += record.Scheduled.HoursExcludingBreak();
                }
                result += pasDate.LeaveMinutesForDay() / 60.0m; 
          }

            return result;

        }

        public decimal ActualHours(DateTime weekending) {
            decimal result = 0;

            DateTime start = weekending.AddDays(-6);


            foreach (PayrollDate pasDate in PayrollDates.Where(o => DateUtilities.Between (o.CalendarDate , start , weekending))) {
                // Unapproved actuals add nothing, but the day's leave below is still counted, so a
                // week of leave only still gives a non-zero result.
                foreach (PayrollDetail record in pasDate.RosteredRecords.Where(o => o.Actual.IsApproved)) {
                    result += record.Actual.HoursExcludingBreak();
                }
                result += pasDate.LeaveMinutesForDay() / 60.0m;
            }

            return result;

        }
        public decimal ActualHours() {
            decimal result = 0;

            foreach (PayrollDate pasDate in PayrollDates) {
                foreach (PayrollDetail record in pasDate.RosteredRecords.Where(o => o.Actual.IsApproved)) {
                    result += record.Actual.HoursExcludingBreak();
                }
                result += pasDate.LeaveMinutesForDay() / 60.0m;
            }

            return result;

        }

        /// <summary>
        /// True as soon as any record on any held day is both valid and approved.
        /// </summary>
        public bool IsRostered () {
			foreach (PayrollDate pasDate in PayrollDates) {
				foreach (PayrollDetail record in pasDate.RosteredRecords) {
                    if (record.IsValid && record.IsApproved) return true;
                }
            }
            return false;


        }


        public bool IsRostered(DateTime weekending) {

            // Uses weekending.Date here, unlike the hour totals, which use weekending as given.
            // The filter below checks each record's own PayrollDate rather than the day being
            // looped over.
            DateTime startDate = weekending.Date.AddDays(-6);
            DateTime endDate = weekending.Date;

            foreach (PayrollDate pasDate in PayrollDates) {
                foreach (PayrollDetail record in pasDate.RosteredRecords.Where(o => DateUtilities.Between(o.PayrollDate.CalendarDate, startDate, endDate))) {
                    if (record.IsValid && record.IsApproved) return true;
                }
            }

            return false;

        }

        public bool IsTerminated(DateTime weekending) {
            // TerminationDate of DateTime.MinValue means "not terminated". The comparison is
            // strict: termination on 6 March with weekending 7 March gives true, but termination
            // on 7 March gives false.
            return (Employee != null && Employee.TerminationDate != DateTime.MinValue && Employee.TerminationDate < weekending.Date);
        }


        public override string ToString() {
            if (Employee != null) return Employee.ToString();
            return "Employee not configured";
        }
    }
}
