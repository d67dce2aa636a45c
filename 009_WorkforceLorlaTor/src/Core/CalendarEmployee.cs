/*
 * One day of an employee's calendar: leave or unavailability (NotAvailable) on a date, with the
 * standard week category, the employee's comments, its approval and the week it is paid in.
 * EmployeeId is the id of Employee. ToAuditLog turns calendar days into leave audit entries.
 */
using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Core
{
    public class CalendarEmployee
    {
        public CalendarEmployee()
        {
            Id = Guid.Empty;
            CalendarDate = DateTime.MinValue;
            Employee = new SimpleEmployee();
            NotAvailable = new Leave();
            Category = new WorkingHoursCategory();
            UserComments = string.Empty;
            Status = EmployeeLeaveRequestApprovalStatus.Unapproved;
            ApprovedDate = DateTime.MinValue;
            ProcessedInWeekending = DateTime.MinValue;
        }

        public Guid Id { get; set; }
        public DateTime CalendarDate { get; set; }
        public SimpleEmployee Employee { get; set; }

        public Guid EmployeeId
        {
            get { return Employee.Id; }
            set { Employee.Id = value; }
        }

        public Leave NotAvailable { get; set; }
        public WorkingHoursCategory Category { get; set; }
        public string UserComments { get; set; }
        public EmployeeLeaveRequestApprovalStatus Status { get; set; }

        public bool IsApproved
        {
            get { return Status == EmployeeLeaveRequestApprovalStatus.Approved; }
        }

        public SecurityUser ApprovedBy { get; set; }
        public DateTime ApprovedDate { get; set; }
        public DateTime ProcessedInWeekending { get; set; }
        public decimal LeaveHours { get; set; }

        /// <summary>
        /// One audit entry per calendar day: its day type and certificate flag, the employee and
        /// comments, and the period taken - the whole date (from and to at midnight) for full-day
        /// leave, else the date at the leave's start and end times.
        /// </summary>
        public static IEnumerable<EmployeeLeaveAuditLog> ToAuditLog(IEnumerable<CalendarEmployee> calendarDays)
        {
            List<EmployeeLeaveAuditLog> logs = new List<EmployeeLeaveAuditLog>();

            foreach (CalendarEmployee day in calendarDays)
            {
                EmployeeLeaveAuditLog log = new EmployeeLeaveAuditLog();
                log.Employee = day.Employee;
                log.DayType = day.NotAvailable.DayType;
                log.IsCertificateRequired = day.NotAvailable.IsCertificateRequired;
                log.Comment = day.UserComments;
                log.RequestedDateTime = DateTime.Now;
                log.User = day.ApprovedBy;

                if (day.NotAvailable.IsFullDay)
                {
                    log.FromDateTime = day.CalendarDate.Date;
                    log.ToDateTime = day.CalendarDate.Date;
                }
                else
                {
                    log.FromDateTime = day.CalendarDate.Date.AddHours(day.NotAvailable.StartTime / 100).AddMinutes(day.NotAvailable.StartTime % 100);
                    log.ToDateTime = day.CalendarDate.Date.AddHours(day.NotAvailable.EndTime / 100).AddMinutes(day.NotAvailable.EndTime % 100);
                }

                logs.Add(log);
            }

            return logs;
        }
    }
}
