using System;
using System.Globalization;

using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Rosters.Formatter
{
    /// <summary>
    /// A short plain text roster for an SMS: a line naming the week, then one line per shift,
    /// "Mon 01/07 09:00 - 17:00 Area".
    /// </summary>
    public class SmsTextFormatter : AbstractFormatter
    {
        private DateTime m_date;

        public override string MimeType
        {
            get { return "text/plain"; }
        }

        public override void StartHeader(DateTime weekending, string venueName)
        {
            Text.AppendFormat(CultureInfo.InvariantCulture, "{0} roster W/E {1}",
                venueName, weekending.ToString("dd/MM", CultureInfo.InvariantCulture)).AppendLine();
        }

        public override void StartPayrollDate(PayrollDate payrollDate)
        {
            m_date = payrollDate.CalendarDate;
        }

        public override void StartPayrollDetail(PayrollDetail detail)
        {
            Text.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}",
                m_date.ToString("ddd dd/MM", CultureInfo.InvariantCulture), ShiftText(detail)).AppendLine();
        }

        public override RosterExportData Build()
        {
            RosterExportData data = new RosterExportData();
            data.AddFormattedText(Text.ToString().TrimEnd(), MimeType);
            return data;
        }
    }
}
