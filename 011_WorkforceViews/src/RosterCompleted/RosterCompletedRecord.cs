/*
 * Holds one row of completed roster data as a struct with public mutable fields, so each
 * assignment copies it. A default instance has empty Guids, null strings, zero numbers,
 * DateTime.MinValue times and IsApproved false.
 */
using System;

namespace Workforce.Views.RosterCompleted
{
    public struct RosterCompletedRecord
    {
        public Guid EmployeeId;
        public Guid WageCategoryId;
        public DayOfWeek DayofWeek;
        public String Employee;
        public String WageCategory;
        public String Classification;
        public Decimal HourlyBaseRate;
        public Decimal WageAmountTotal;
        public DateTime StartTime;
        public DateTime EndTime;
        public Int32 BreakMinutes;
        public Decimal HoursWorked;
        public Boolean IsApproved;
    }
}
