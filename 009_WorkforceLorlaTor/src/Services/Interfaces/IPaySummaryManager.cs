/*
 * Declares payroll summaries for a group and weekending: insert, update, delete, and listing that
 * can be narrowed to one Area, plus generation of summary data for a group.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IPaySummaryManager
    {
        void Delete(DateTime weekending, Guid groupId);
        Collection<PayrollSummary> RetrieveList(Guid groupId, DateTime weekending);
        Collection<PayrollSummary> RetrieveList(Guid groupId, DateTime weekending, Area area);                                                  
        void Update(PayrollSummary summary);
        void Insert(PayrollSummary summary);
        void GenerateSummaryData(Guid groupId);                                
    }
}
