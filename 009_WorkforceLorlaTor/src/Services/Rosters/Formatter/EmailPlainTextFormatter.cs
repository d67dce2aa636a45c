using System;
using System.Globalization;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Rosters.Formatter
{
    /// <summary>
    /// The plain text body of a roster email: the venue and week, then for each employee their
    /// name and a line per rostered day with its shifts.
    /// </summary>
    public class EmailPlainTextFormatter : AbstractFormatter
    {
        public override string MimeType
        {
            get { return "text/plain"; }
        }

        public override void StartHeader(DateTime weekending, string venueName)
        {
            Text.AppendFormat(CultureInfo.InvariantCulture, "Roster for {0} week ending {1}",
                venueName, weekending.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)).AppendLine();
            Text.AppendLine();
        }

        public override void StartEmployee(Employee employee)
        {
            Text.AppendLine(employee.ToString());
        }

        public override void EndEmployee()
        {
            Text.AppendLine();
        }

        public override void StartPayrollDate(PayrollDate payrollDate)
        {
            Text.Append("  ").Append(payrollDate.CalendarDate.ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        public override void StartPayrollDetail(PayrollDetail detail)
        {
            Text.Append("  ").Append(ShiftText(detail));
        }

        public override void EndPayrollDate()
        {
            Text.AppendLine();
        }
    }
}
