/*
 * Writes payroll export records as comma-separated lines, one per record in input order, with the
 * same narration text on every line. Disposing the writer also closes the output stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Greentree
{
    public class GreentreePayrollCSVExporter
    {
        /// <summary>
        /// Thirteen fields: the literal GL, employee code, item code, the date as dd-MMM-yy and the
        /// quantity (both in invariant culture), narration, an empty field, site code joined
        /// directly to department code (site "01" and department "BAR" give "01BAR"), then five
        /// empty fields.
        /// </summary>
        static string WriteDetail(PayrollExportRecord record, string narrationText)
        {
            var parts = new List<string>();
            parts.Add("GL");
            parts.Add(record.EmployeeCode);
            parts.Add(record.ItemCode);
            parts.Add(record.RosterDetailDate.ToString("dd-MMM-yy", CultureInfo.InvariantCulture));
            parts.Add(record.Quantity.ToString(CultureInfo.InvariantCulture));
            parts.Add(narrationText);
            parts.Add(string.Empty); //AccountCode mid-field
            parts.Add(string.Format("{0}{1}", record.SiteCode, record.DepartmentCode));
            parts.Add(string.Empty); //AccountCode start-field
            parts.Add(string.Empty); //AccountCode end-field

            parts.Add(String.Empty);
            parts.Add(String.Empty);
            parts.Add(String.Empty);

            return String.Join(",", parts);
        }

        public void Export(Stream outStream, IEnumerable<PayrollExportRecord> activity, String narrationText)
        {
            using (var sw = new StreamWriter(outStream))
            {
                foreach (var record in activity)
                {
                    sw.WriteLine(WriteDetail(record, narrationText));
                }
            }
        }
    }
}
