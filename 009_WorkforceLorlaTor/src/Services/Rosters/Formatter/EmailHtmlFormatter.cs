using System;
using System.Globalization;
using System.Net;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Rosters.Formatter
{
    /// <summary>
    /// The HTML body of a roster email: a heading with the venue and week, and for each employee
    /// a table with a row per rostered day and its shifts.
    /// </summary>
    public class EmailHtmlFormatter : AbstractFormatter
    {
        public override string MimeType
        {
            get { return "text/html"; }
        }

        public override void StartDocument()
        {
            Text.Append("<html><body>");
        }

        public override void StartHeader(DateTime weekending, string venueName)
        {
            Text.AppendFormat(CultureInfo.InvariantCulture, "<h2>Roster for {0} week ending {1}</h2>",
                WebUtility.HtmlEncode(venueName), weekending.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
        }

        public override void StartEmployee(Employee employee)
        {
            Text.AppendFormat("<h3>{0}</h3><table>", WebUtility.HtmlEncode(employee.ToString()));
        }

        public override void EndEmployee()
        {
            Text.Append("</table>");
        }

        public override void StartPayrollDate(PayrollDate payrollDate)
        {
            Text.AppendFormat("<tr><td>{0}</td><td>",
                payrollDate.CalendarDate.ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        public override void StartPayrollDetail(PayrollDetail detail)
        {
            Text.AppendFormat("<div>{0}</div>", WebUtility.HtmlEncode(ShiftText(detail)));
        }

        public override void EndPayrollDate()
        {
            Text.Append("</td></tr>");
        }

        public override void EndDocument()
        {
            Text.Append("</body></html>");
        }
    }
}
