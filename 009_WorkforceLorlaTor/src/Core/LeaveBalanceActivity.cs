/*
 * Holds one change to an employee's leave balance: the amount, the day type it applies to (stored
 * as a numeric id), who made it and when, and the week-ending date and group it belongs to. It
 * also records whether the change was entered by hand. The class only carries data, and its
 * constructor fills in non-null defaults.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class LeaveBalanceActivity
    {
        private Guid id;
        private bool isManualAdjustment;
        private Guid employeeId;
        private SecurityUser securityUser;
        private int dayType;
        private decimal amount;
        private string reason;
        private DateTime processedTime;
        private DateTime weekendingDate;
        private Guid groupId;


        /// <summary>
        /// Starts the reference and date members at empty or minimum values so callers can read
        /// SecurityUser and Reason without null checks. Id and the numeric members keep their zero
        /// defaults.
        /// </summary>
        public LeaveBalanceActivity()
        {
            EmployeeId = Guid.Empty;
            WeekendingDate = DateTime.MinValue;
            GroupId = Guid.Empty;
            SecurityUser = new SecurityUser();
            ProcessedTime = DateTime.MinValue;
            Reason = string.Empty;
        }

        public Guid Id { get { return id; } set { id = value; } }
        public bool IsManualAdjustment { get { return isManualAdjustment; } set { isManualAdjustment = value; } }
        public Guid EmployeeId { get { return employeeId; } set { employeeId = value; } }
        public SecurityUser SecurityUser { get { return securityUser; } set { securityUser = value; } }
        public int DayTypeId { get { return dayType; } set { dayType = value; } }
        public decimal Amount { get { return amount; } set { amount = value; } }
        public string Reason { get { return reason; } set { reason = value; } }
        public DateTime ProcessedTime { get { return processedTime; } set { processedTime = value; } }
        public DateTime WeekendingDate { get { return weekendingDate; } set { weekendingDate = value; } }
        public Guid GroupId { get { return groupId; } set { groupId = value; } }
    }
}
