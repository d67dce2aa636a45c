using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.PayGlobal
{
    /// <summary>
    /// Reads the shifts worked in the week ending on weekending at every site of the group for the
    /// PayGlobal export: one record per shift with its actual start and end, the hours less breaks,
    /// and the employee, department and location codes. Leave is not exported.
    /// </summary>
    public class PayGlobalImporter
    {
        private readonly IPayrollInterface m_payrollInterface;
        private readonly IAreaManager m_areaManager;
        private readonly IRosterDetailManager m_rosterDetailManager;

        public PayGlobalImporter(IPayrollInterface payrollInterface, IAreaManager areaManager, IRosterDetailManager rosterDetailManager)
        {
            if (payrollInterface == null)
                throw new ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;

            if (areaManager == null)
                throw new ArgumentNullException("areaManager");
            m_areaManager = areaManager;

            if (rosterDetailManager == null)
                throw new ArgumentNullException("rosterDetailManager");
            m_rosterDetailManager = rosterDetailManager;
        }

        public IEnumerable<PayrollExportRecord> Import(Guid groupId, DateTime weekending)
        {
            var records = new List<PayrollExportRecord>();
            DateTime startDate = weekending.Date.AddDays(-6);

            foreach (Area site in m_areaManager.RetrieveSiteList(groupId))
            {
                string siteCode = m_payrollInterface.LocationCodeManager.LocationCode(site.Id);

                foreach (RosterDetail detail in m_rosterDetailManager.RetrieveRosterDetail(site.Id, startDate, weekending.Date)
                    .Where(o => o.Actual.IsValid && !o.IsLeave)
                    .OrderBy(o => o.Employee.LastName).ThenBy(o => o.Employee.FirstName).ThenBy(o => o.Actual.Clock.Start))
                {
                    var record = new PayrollExportRecord();
                    record.PeriodEnding = weekending;
                    record.EmployeeCode = m_payrollInterface.EmployeeCodeManager.EmployeeCode(detail.Employee.Id);
                    record.FirstName = detail.Employee.FirstName;
                    record.LastName = detail.Employee.LastName;
                    record.AreaId = detail.Area.Id;
                    record.DepartmentCode = m_payrollInterface.DepartmentCodeManager.DepartmentCode(detail.Area.Id).Code;
                    record.SiteCode = siteCode;
                    record.RosterDetailDate = detail.RosterDetailDate;
                    record.ApplicableFrom = detail.Actual.Clock.Start;
                    record.ApplicableTo = detail.Actual.Clock.End;
                    record.Quantity = detail.Actual.HoursExcludingBreak();
                    records.Add(record);
                }
            }

            return records;
        }
    }
}
