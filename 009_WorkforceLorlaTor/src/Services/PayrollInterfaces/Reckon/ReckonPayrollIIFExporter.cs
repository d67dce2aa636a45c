using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Reckon
{
    /// <summary>
    /// Writes time activities as a Reckon IIF (Intuit interchange) file: the tab-separated !TIMEACT
    /// header, then one line per record in the header's column order, the date as dd/MM/yyyy. Nothing
    /// is written when a record lacks its employee or payroll item; the messages then say which.
    /// </summary>
    public class ReckonPayrollIIFExporter
    {
        private const string Header = "!TIMEACT\tDATE\tJOB\tEMP\tITEM\tPITEM\tDURATION\tPROJ\tNOTE\tXFERTOPAYROLL\tBILLINGSTATUS";
        private const string DateFormat = "dd/MM/yyyy";

        private readonly List<PayrollMessage> m_messages = new List<PayrollMessage>();

        public IEnumerable<PayrollMessage> Messages
        {
            get { return m_messages; }
        }

        public bool ExportPayroll(Stream output, IEnumerable<ReckonExportRecord> records)
        {
            m_messages.Clear();

            foreach (ReckonExportRecord record in records)
            {
                if (string.IsNullOrEmpty(record.Emp))
                    m_messages.Add(new PayrollMessage("Employee name not found", record.PItem));
                if (string.IsNullOrEmpty(record.PItem))
                    m_messages.Add(new PayrollMessage("Payroll Code not found", record.Emp));
            }

            if (m_messages.Any())
                return false;

            using (var writer = new StreamWriter(output))
            {
                writer.WriteLine(Header);

                foreach (ReckonExportRecord record in records)
                {
                    writer.WriteLine(string.Join("\t", new string[]
                                                           {
                                                               record.RecordType,
                                                               record.Date.ToString(DateFormat, CultureInfo.InvariantCulture),
                                                               record.JobNumber,
                                                               record.Emp,
                                                               record.Item,
                                                               record.PItem,
                                                               record.Duration,
                                                               record.Proj,
                                                               record.Note,
                                                               record.XFerToPayroll,
                                                               record.BillingStatus
                                                           }));
                }
            }

            return true;
        }
    }
}
