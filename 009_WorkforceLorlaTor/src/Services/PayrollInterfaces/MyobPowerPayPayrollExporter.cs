using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    /// <summary>
    /// Writes the payroll for MYOB PowerPay: a tab-separated header, then per record the employee code,
    /// period ending (dd/MM/yyyy), location code, department code, item code, quantity, rate and amount.
    /// Nothing is written when a record lacks its employee, department or item code; the messages
    /// then say which.
    /// </summary>
    public class MyobPowerPayPayrollExporter
    {
        #region Private Variables
        private const string DateFormat = "dd/MM/yyyy";
        private List<PayrollMessage> m_messages = new List<PayrollMessage>();
        #endregion

        #region Payroll General
        private static string WritePayrollHeader()
        {
            return "Employee Code\tPay Date\tLocation Code\tDepartment Code\tItem Code\tQuantity\tRate\tAmount";
        }

        private static string WritePayrollDetail(PayrollExportRecord record)
        {
            return string.Join("\t", new string[]
                                         {
                                             record.EmployeeCode,
                                             record.PeriodEnding.ToString(DateFormat, CultureInfo.InvariantCulture),
                                             record.SiteCode,
                                             record.DepartmentCode,
                                             record.ItemCode,
                                             record.Quantity.ToString("0.00", CultureInfo.InvariantCulture),
                                             record.Rate.ToString("0.0000", CultureInfo.InvariantCulture),
                                             record.Amount.ToString("0.00", CultureInfo.InvariantCulture)
                                         });
        }
        #endregion

        #region Export Payroll

        public bool ExportPayroll(Stream output, IEnumerable<PayrollExportRecord> records)
        {
            m_messages.Clear();

            foreach (PayrollExportRecord record in records)
            {
                if (string.IsNullOrEmpty(record.EmployeeCode))
                    m_messages.Add(new PayrollMessage("Payroll Employee code not found", record.EmployeeName));
                if (string.IsNullOrEmpty(record.DepartmentCode))
                    m_messages.Add(new PayrollMessage("Department code not found", record.EmployeeName));
                if (string.IsNullOrEmpty(record.ItemCode))
                    m_messages.Add(new PayrollMessage("Payroll Code not found for penalty", record.EmployeeName));
            }

            if (m_messages.Any())
                return false;

            using (StreamWriter sw = new StreamWriter(output))
            {
                sw.WriteLine(WritePayrollHeader());

                foreach (PayrollExportRecord record in records)
                {
                    sw.WriteLine(WritePayrollDetail(record));
                }
            }

            return true;
        }

        public IEnumerable<PayrollMessage> Messages
        {
            get { return m_messages; }
        }

        #endregion
    }
}
