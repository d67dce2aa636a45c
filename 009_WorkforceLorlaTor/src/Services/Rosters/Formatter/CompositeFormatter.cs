/*
 * Fans every IFormatter call out to a list of child formatters, so a single pass over a roster can
 * produce several output formats at once. Each Start, End, Reset and Footer call goes to the
 * children in the order they were added, which keeps their call sequences in step. Build then asks
 * each child for its result and copies every piece of formatted text into one RosterExportData,
 * first child first. The composite reports an empty MimeType of its own; each text keeps its own
 * type.
 */
using System.Collections.Generic;

namespace Workforce.LorlaTor.Services.Rosters.Formatter
{
    public class CompositeFormatter : IFormatter
    {
        /// <summary>
        /// Duplicates are allowed: a formatter added twice receives every call twice and
        /// contributes its text twice to Build.
        /// </summary>
        private List<IFormatter> m_formatters = new List<IFormatter>();

        public void AddFormatter(IFormatter formatter)
        {
            m_formatters.Add(formatter);
        }

        public void RemoveFormatter(IFormatter formatter)
        {
            // List.Remove drops only the first matching entry and does nothing when the formatter
            // is not in the list.
            m_formatters.Remove(formatter);
        }

        #region IFormatter Members

        #region Attributes

        /// <summary>
        /// Empty because the composite has no single format; each child's MIME type travels on its
        /// FormattedText entries instead.
        /// </summary>
        public string MimeType { get { return string.Empty; } }

        #endregion

        public void Reset()
        {
            foreach (var f in m_formatters) f.Reset();
        }

        public void EndDayOfWeek()
        {
            foreach (var f in m_formatters) f.EndDayOfWeek();
        }

        public void EndDocument()
        {
            foreach (var f in m_formatters) f.EndDocument();
        }

        public void EndEmployee()
        {
            foreach (var f in m_formatters) f.EndEmployee();
        }

        public void EndHeader()
        {
            foreach (var f in m_formatters) f.EndHeader();
        }

        public void EndBody()
        {
            foreach (var f in m_formatters) f.EndBody();
        }

        public void EndPayrollDetail()
        {
            foreach (var f in m_formatters) f.EndPayrollDetail();
        }

        public void Footer()
        {
            foreach (var f in m_formatters) f.Footer();
        }

        public void StartDayOfWeek(System.DayOfWeek dayOfWeek)
        {
            foreach (var f in m_formatters) f.StartDayOfWeek(dayOfWeek);
        }

        public void StartDocument()
        {
            foreach (var f in m_formatters) f.StartDocument();
        }

        public void StartBody()
        {
            foreach (var f in m_formatters) f.StartBody();
        }

        public void StartEmployee(Workforce.LorlaTor.Core.Employee employee)
        {
            foreach (var f in m_formatters) f.StartEmployee(employee);
        }

        public void StartHeader(System.DateTime weekending, string venueName)
        {
            foreach (var f in m_formatters) f.StartHeader(weekending, venueName);
        }

        public void StartPayrollDetail(Workforce.LorlaTor.Services.PayrollEngine.PayrollDetail detail)
        {
            foreach (var f in m_formatters) f.StartPayrollDetail(detail);
        }

        public void StartDayOfWeekHeader()
        {
            foreach (var f in m_formatters) f.StartDayOfWeekHeader();
        }

        public void EndDayOfWeekHeader()
        {
            foreach (var f in m_formatters) f.EndDayOfWeekHeader();
        }

        public void StartPayrollDate(Workforce.LorlaTor.Services.PayrollEngine.PayrollDate payrollDate)
        {
            foreach (var f in m_formatters) f.StartPayrollDate(payrollDate);
        }

        public void EndPayrollDate()
        {
            foreach (var f in m_formatters) f.EndPayrollDate();
        }

        public void StartTitle()
        {
            foreach (var f in m_formatters) f.StartTitle();
        }

        public void EndTitle()
        {
            foreach (var f in m_formatters) f.EndTitle();
        }

        /// <summary>
        /// With no children this returns a newly constructed RosterExportData with nothing added.
        /// With two children producing one text each, the result holds two entries in child order.
        /// </summary>
        public RosterExportData Build()
        {
            RosterExportData result = new RosterExportData();

            RosterExportData tempData;
            foreach (var f in m_formatters)
            {
                // Called once per child for each composite Build; each text and its MIME type are
                // re-added through AddFormattedText.
                tempData = f.Build();

                foreach (FormattedText text in tempData.FormattedText)
                {
                    result.AddFormattedText(text.Text, text.MimeType);
                }
            }

            return result;
        }

        #endregion
    }
}
