/*
 * Declares recording and reading of LeaveBalanceActivity entries per employee or per balance over
 * a date range. Deletion and saving are tied to a WeeklyStatus.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ILeaveBalanceActivityManager
    {
        void Insert(LeaveBalanceActivity activity);
        IEnumerable<LeaveBalanceActivity> RetrieveList(Guid employeeId, DateTime startDate, DateTime endDate);
        IEnumerable<LeaveBalanceActivity> RetrieveList(EmployeeLeaveBalance balance, DateTime startDate, DateTime endDate);
        void Delete(WeeklyStatus weeklyStatus);
        /// <summary>
        /// Takes the acting user, a PayrollContainer and the activity entries together with the
        /// weekly status.
        /// </summary>
        void Save(SecurityUser user, PayrollContainer container, IEnumerable<LeaveBalanceActivity> leaveBalanceActivity, WeeklyStatus weeklyStatus);
    }
}
