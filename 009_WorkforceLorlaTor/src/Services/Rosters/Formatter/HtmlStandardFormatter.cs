using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Rosters.Formatter
{
    /// <summary>
    /// A roster web page: a table with a column per day of the week (in the order the header
    /// gives them) and a row per employee, each cell listing the employee's shifts on that day.
    /// </summary>
    public class HtmlStandardFormatter : AbstractFormatter
    {
        private List<DayOfWeek> m_days = new List<DayOfWeek>();
        private Dictionary<DayOfWeek, StringBuilder> m_cells = new Dictionary<DayOfWeek, StringBuilder>();
        private DayOfWeek m_currentDay;

        public override string MimeType
        {
            get { return "text/html"; }
        }

        public override void Reset()
        {
            base.Reset();
            m_days.Clear();
            m_cells.Clear();
        }

        public override void StartDocument()
        {
            Text.Append("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"/></head><body>");
        }

        public override void StartHeader(DateTime weekending, string venueName)
        {
            Text.AppendFormat(CultureInfo.InvariantCulture, "<h1>{0}</h1><h2>Week ending {1}</h2>",
                WebUtility.HtmlEncode(venueName), weekending.ToString("dddd dd MMMM yyyy", CultureInfo.InvariantCulture));
        }

        public override void StartBody()
        {
            Text.Append("<table border=\"1\">");
        }

        public override void StartDayOfWeekHeader()
        {
            m_days.Clear();
            Text.Append("<tr><th>Employee</th>");
        }

        public override void StartDayOfWeek(DayOfWeek dayOfWeek)
        {
            m_days.Add(dayOfWeek);
            Text.AppendFormat("<th>{0}</th>", CultureInfo.InvariantCulture.DateTimeFormat.GetDayName(dayOfWeek));
        }

        public override void EndDayOfWeekHeader()
        {
            Text.Append("</tr>");
        }

        public override void StartEmployee(Employee employee)
        {
            m_cells.Clear();
            Text.AppendFormat("<tr><td>{0}</td>", WebUtility.HtmlEncode(employee.ToString()));
        }

        public override void StartPayrollDate(PayrollDate payrollDate)
        {
            m_currentDay = payrollDate.CalendarDate.DayOfWeek;
            if (!m_cells.ContainsKey(m_currentDay))
                m_cells.Add(m_currentDay, new StringBuilder());
        }

        public override void StartPayrollDetail(PayrollDetail detail)
        {
            m_cells[m_currentDay].AppendFormat("<div>{0}</div>", WebUtility.HtmlEncode(ShiftText(detail)));
        }

        public override void EndEmployee()
        {
            foreach (DayOfWeek day in m_days)
            {
                StringBuilder cell;
                Text.AppendFormat("<td>{0}</td>", m_cells.TryGetValue(day, out cell) ? cell.ToString() : "&nbsp;");
            }
            Text.Append("</tr>");
        }

        public override void EndBody()
        {
            Text.Append("</table>");
        }

        public override void EndDocument()
        {
            Text.Append("</body></html>");
        }
    }
}
