/*
 * Writes payroll export records as comma-separated text, with one fixed header row followed by one
 * row per record. The rows are joined with the platform newline and returned as a UTF-8 memory
 * stream positioned at the start. Each row has six columns, and the last two are left empty.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces.InfoTel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Workforce.LorlaTor.Core;

    public class InfoTelPayrollExporter
    {
        public Stream ExportPayroll(IEnumerable<PayrollExportRecord> records)
        {
            List<string> exportLines = new List<string>();

            exportLines.Add(HeaderLine());

            foreach (PayrollExportRecord record in records)
                exportLines.Add(DetailLine(record));

            // Join puts newlines only between lines, so the content has no trailing newline.
            string exportContent =
                string.Join(
                    Environment.NewLine,
                    exportLines);

            Stream exportStream = new MemoryStream(Encoding.UTF8.GetBytes(exportContent));
            exportStream.Position = 0;

            return exportStream;
        }

        private string HeaderLine()
        {
            List<string> pieces = new List<string>();

            pieces.Add("EMPCODE");
            pieces.Add("TIMEKEY");
            pieces.Add("HOURS");
            pieces.Add("DEPT");
            pieces.Add("T.B.A");
            pieces.Add("T.B.A");

            return string.Join(",", pieces);
        }

        private string DetailLine(PayrollExportRecord record)
        {
            List<string> pieces = new List<string>();

            pieces.Add(Enquote(record.EmployeeCode));
            pieces.Add(Enquote(record.ItemCode));
            // Invariant culture keeps a '.' decimal separator whatever the machine locale.
            pieces.Add(record.Quantity.ToString(CultureInfo.InvariantCulture));
            pieces.Add(Enquote(record.DepartmentCode));
            // These two empty fields line up with the two "T.B.A" header columns.
            pieces.Add(string.Empty);
            pieces.Add(string.Empty);

            return string.Join(",", pieces);
        }

        /// <summary>
        /// Quotes a value only when it contains a comma, so Smith, J becomes "Smith, J". Other
        /// values pass through unchanged.
        /// </summary>
        private string Enquote(
            string toEnquote)
        {
            string enquoted = toEnquote;

            if (enquoted.Contains(','))
                enquoted = string.Format("\"{0}\"", enquoted);

            return enquoted;
        }
    }
}
