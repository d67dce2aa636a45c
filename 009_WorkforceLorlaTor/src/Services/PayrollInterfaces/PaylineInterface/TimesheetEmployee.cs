using System.Collections.Generic;
using System.Linq;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.PaylineInterface
{
    /// <summary>
    /// An employee on a Payline timesheet, with the cost accounts the employee is paid in.
    /// </summary>
    public class TimesheetEmployee
    {
        private readonly List<CostCenter> m_costCenters = new List<CostCenter>();

        public TimesheetEmployee(string employeeId)
        {
            EmployeeId = employeeId;
        }

        public string EmployeeId { get; private set; }

        public IEnumerable<CostCenter> CostCenters
        {
            get { return m_costCenters; }
        }

        /// <summary>
        /// The employee's cost center of the code, added when the employee has none of it yet.
        /// </summary>
        public CostCenter AddCostCenter(string costAccountCode)
        {
            CostCenter costCenter = m_costCenters.FirstOrDefault(o => o.CostAccountCode == costAccountCode);
            if (costCenter == null)
            {
                costCenter = new CostCenter(costAccountCode);
                m_costCenters.Add(costCenter);
            }

            return costCenter;
        }
    }
}
