using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.MyobAccountRight
{
    /// <summary>
    /// Writes the payroll as a MYOB AccountRight timesheet import file: a tab-separated header, then per
    /// record the employee's last and first name, payroll category (item code), job (the department
    /// code when includeDepartmentCodes, else empty), notes, date (dd/MM/yyyy), units and the employee's
    /// card id (employee code). Nothing is written when a record lacks its employee or item code; the
    /// messages then say which.
    /// </summary>
    public class MyobAccountRightPayrollExporter
    {
        private const string Header = "Emp. Co./Last Name\tEmp. First Name\tPayroll Category\tJob\tNotes\tDate\tUnits\tEmp. Card ID";
        private const string DateFormat = "dd/MM/yyyy";

        private readonly List<PayrollMessage> m_messages = new List<PayrollMessage>();

        public IEnumerable<PayrollMessage> Messages
        {
            get { return m_messages; }
        }

        public bool ExportPayroll(Stream output, bool includeDepartmentCodes, IEnumerable<PayrollExportRecord> records)
        {
            m_messages.Clear();

            foreach (PayrollExportRecord record in records)
            {
                if (string.IsNullOrEmpty(record.EmployeeCode))
                    m_messages.Add(new PayrollMessage("Payroll Employee code not found", record.EmployeeName));
                if (string.IsNullOrEmpty(record.ItemCode))
                    m_messages.Add(new PayrollMessage("Payroll Code not found", record.EmployeeName));
            }

            if (m_messages.Any())
                return false;

            using (var writer = new StreamWriter(output))
            {
                writer.WriteLine(Header);

                foreach (PayrollExportRecord record in records)
                {
                    writer.WriteLine(string.Join("\t", new string[]
                                                           {
                                                               record.LastName,
                                                               record.FirstName,
                                                               record.ItemCode,
                                                               includeDepartmentCodes ? record.DepartmentCode : string.Empty,
                                                               string.Empty,
                                                               record.RosterDetailDate.ToString(DateFormat, CultureInfo.InvariantCulture),
                                                               record.Quantity.ToString("0.00", CultureInfo.InvariantCulture),
                                                               record.EmployeeCode
                                                           }));
                }
            }

            return true;
        }
    }
}
