using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IPayrollActivityManager
    {
        /// <summary>
        /// Determines whether the weekly status has any unallocated payroll activity
        /// assocated with it.
        /// </summary>
        bool IsAnyUnallocated(WeeklyStatus weeklyStatus);
        bool IsAnyUnprocessed(WeeklyStatus weeklyStatus);
        bool IsAnySalaryAdjustmentsNotApproved(WeeklyStatus weeklyStatus);
        void UpdateApproval(Guid id, int approvalMode, Guid areaId);

        Collection<PayrollActivity> RetrieveRosterPayroll(Guid rosterId, bool useActual);

        /// <summary>
        /// Retrieves a list of payroll activity using the supplied weekly status.
        /// </summary>
        /// <param name="weeklyStatus">The weekly status to use for the retrieval.</param>
        /// <returns>A collection of payroll activity.</returns>
        Collection<PayrollActivity> RetrieveList(WeeklyStatus weeklyStatus, CostType costType);

        Collection<PayrollActivity> RetrieveList(DateTime startDate, DateTime endDate, Guid groupId, CostType costType);

        /// <summary>
        /// Creates the entry.
        /// </summary>
        /// <param name="payrollActivity">The payroll activity.</param>
        void Create(PayrollActivity payrollActivity);

        void Delete(WeeklyStatus weeklyStatus, CostType costType);
        void Delete(Guid id);

        PayrollActivity Retrieve(Guid id);

        void Unfinalise(WeeklyStatus weeklyStatus);
        void Finalise(WeeklyStatus weeklyStatus);

        /// <summary>
        /// Saves the specified container information.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="weeklyPayroll">The weekly payroll.</param>
        /// <param name="weeklyStatus">The weekly status.</param>
        void Save(PayrollContainer container, System.Collections.Generic.IEnumerable<PayrollActivity> weeklyPayroll, 
            WeeklyStatus weeklyStatus);
    }
}
