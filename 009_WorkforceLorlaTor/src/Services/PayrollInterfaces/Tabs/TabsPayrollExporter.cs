/*
 * Writes payroll export records to a stream as one mXML document, but only after checking every
 * record. The header carries the pay date, followed by one PayDetails element per record and the
 * closing footer. Records with a missing department, a missing employee code or an ERR item code
 * add messages to Messages, and no output is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Tabs
{
    public class TabsPayrollExporter
    {
        /// <summary>
        /// Never cleared, so messages from earlier ExportPayroll calls on the same instance remain
        /// in Messages.
        /// </summary>
        private List<PayrollMessage> m_messages = new List<PayrollMessage>();

        /// <summary>
        /// Opens the root element without closing it, so WriteFooter must always come last to close
        /// it.
        /// </summary>
        private static string WritePayrollHeader(DateTime weekending)
        {
            var sb = new StringBuilder();
            sb.Append("<mXML>")
                .Append("<Identity><SystemId>CE</SystemId><SiteCode>0</SiteCode></Identity>")
                .AppendFormat("<PayDate>{0:yyyy-MM-dd}</PayDate>", weekending);
            return sb.ToString();
        }

        /// <summary>
        /// Codes are trimmed of padding. Hours use the "f" format, so 7.5 becomes "7.50" with the
        /// default two decimals. Rate and amount use four decimals, so 12.5 becomes "12.5000".
        /// </summary>
        private static string WritePayrollDetail(PayrollExportRecord record)
        {
            var sb = new StringBuilder();
            sb.Append("<PayDetails>")
                .AppendFormat("<EmployeeCode>{0}</EmployeeCode>", record.EmployeeCode.Trim())
                .AppendFormat("<LocationId>{0}</LocationId>", record.DepartmentCode.Trim())
                .AppendFormat("<PayItemCode>{0}</PayItemCode>", record.ItemCode)
                .AppendFormat("<Hours>{0:f}</Hours>", record.Quantity)
                .AppendFormat("<HourlyRate>{0:0.0000}</HourlyRate>", record.Rate)
                .AppendFormat("<TotalAmount>{0:0.0000}</TotalAmount>", record.Amount);
            sb.Append("</PayDetails>");
            return sb.ToString();
        }

        private static string WriteFooter()
        {
            return "</mXML>";
        }

        public bool ExportPayroll(Stream output, IEnumerable<PayrollExportRecord> records)
        {
            // This query is lazy and is enumerated twice, by the loop and by Any, so records must
            // support being enumerated more than once.
            var errors = records
                .Where(o => o.DepartmentCode == DepartmentCode.EmptyCode.Code || string.IsNullOrEmpty(o.EmployeeCode)
                || o.ItemCode == "ERR");
            // One record can add several messages. For example, an empty department combined with
            // item code ERR adds two messages for that employee.
            foreach (var payrollExportRecord in errors)
            {
                if (payrollExportRecord.DepartmentCode == DepartmentCode.EmptyCode.Code)
                {
                    m_messages.Add(new PayrollMessage(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Department code not found for area {0}", payrollExportRecord.AreaId), payrollExportRecord.EmployeeName));
                }
                if (string.IsNullOrEmpty(payrollExportRecord.EmployeeCode))
                {
                    m_messages.Add(new PayrollMessage("Payroll Employee code not found", payrollExportRecord.EmployeeName));
                }
                if (payrollExportRecord.ItemCode == "ERR")
                {
                    m_messages.Add(new PayrollMessage("Payroll Code not found for penalty", payrollExportRecord.EmployeeName));
                }
            }

            // If any record fails a check, nothing is written to the stream.
            if (errors.Any()) return false;

            // An empty record set writes nothing and still returns true.
            if (records.Any())
            {
                // Disposing the writer also closes the output stream. The pay date comes only from
                // the first record.
                using (var sw = new StreamWriter(output))
                {
                    sw.WriteLine(WritePayrollHeader(records.First().PeriodEnding));
                    foreach (var record in records)
                    {
                        sw.WriteLine(WritePayrollDetail(record));
                    }
                    sw.WriteLine(WriteFooter());
                }
            }

            return true;
        }

        /// <summary>
        /// These messages explain why ExportPayroll returned false.
        /// </summary>
        public IEnumerable<PayrollMessage> Messages
        {
            get { return m_messages; }
        }
    }
}
