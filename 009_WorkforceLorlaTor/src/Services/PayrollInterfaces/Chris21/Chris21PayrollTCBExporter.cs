using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Chris21
{
    /// <summary>
    /// Writes a Chris21 time card batch (TCB): one comma-separated line per record with staff member
    /// number, date (ddMMyyyy), adjustment code, hours, cost centre, area and the leave start and end
    /// dates (empty when not leave). Nothing is written when a record lacks its staff member number or
    /// adjustment code; the messages then say which.
    /// </summary>
    public class Chris21PayrollTCBExporter
    {
        private const string DateFormat = "ddMMyyyy";

        private readonly List<PayrollMessage> m_messages = new List<PayrollMessage>();

        public IEnumerable<PayrollMessage> Messages
        {
            get { return m_messages; }
        }

        public bool ExportPayroll(Stream output, IEnumerable<Chris21ExportRecord> records)
        {
            m_messages.Clear();

            foreach (Chris21ExportRecord record in records)
            {
                if (string.IsNullOrEmpty(record.StaffMemberNumber))
                    m_messages.Add(new PayrollMessage("Payroll Employee code not found", record.AreaCode));
                if (string.IsNullOrEmpty(record.AdjustmentCode))
                    m_messages.Add(new PayrollMessage("Payroll Code not found", record.StaffMemberNumber));
            }

            if (m_messages.Any())
                return false;

            using (var writer = new StreamWriter(output))
            {
                foreach (Chris21ExportRecord record in records)
                {
                    writer.WriteLine(string.Join(",", new string[]
                                                          {
                                                              record.StaffMemberNumber,
                                                              FormatDate(record.Date),
                                                              record.AdjustmentCode,
                                                              record.Hours,
                                                              record.CostCentreCode,
                                                              record.AreaCode,
                                                              FormatDate(record.LeaveStartDate),
                                                              FormatDate(record.LeaveEndDate)
                                                          }));
                }
            }

            return true;
        }

        private static string FormatDate(DateTime date)
        {
            return date == DateTime.MinValue ? string.Empty : date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }
    }
}
