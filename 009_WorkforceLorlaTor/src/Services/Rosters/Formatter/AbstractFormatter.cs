using System;
using System.Globalization;
using System.Text;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Rosters.Formatter
{
    /// <summary>
    /// Base of the roster formatters: every step does nothing unless a formatter overrides it,
    /// the text is written into Text, and Build hands it back under the formatter's mime type.
    /// </summary>
    public abstract class AbstractFormatter : IFormatter
    {
        protected const string DateFormat = "ddd dd/MM/yyyy";
        protected const string TimeFormat = "HH:mm";

        private StringBuilder m_text = new StringBuilder();

        protected StringBuilder Text
        {
            get { return m_text; }
        }

        public abstract string MimeType { get; }

        public virtual RosterExportData Build()
        {
            RosterExportData data = new RosterExportData();
            data.AddFormattedText(m_text.ToString(), MimeType);
            return data;
        }

        public virtual void Reset()
        {
            m_text.Length = 0;
        }

        /// <summary>
        /// The shift as "09:00 - 17:00 Area".
        /// </summary>
        protected static string ShiftText(PayrollDetail detail)
        {
            return String.Format(CultureInfo.InvariantCulture, "{0} - {1} {2}",
                detail.StartTime.ToString(TimeFormat, CultureInfo.InvariantCulture),
                detail.EndTime.ToString(TimeFormat, CultureInfo.InvariantCulture),
                detail.Area == null ? String.Empty : detail.Area.Description).TrimEnd();
        }

        public virtual void EndDayOfWeek() { }
        public virtual void EndDocument() { }
        public virtual void EndEmployee() { }
        public virtual void EndHeader() { }
        public virtual void EndBody() { }
        public virtual void EndPayrollDetail() { }
        public virtual void Footer() { }
        public virtual void StartDayOfWeek(DayOfWeek dayOfWeek) { }
        public virtual void StartDocument() { }
        public virtual void StartBody() { }
        public virtual void StartEmployee(Employee employee) { }
        public virtual void StartHeader(DateTime weekending, string venueName) { }
        public virtual void StartPayrollDetail(PayrollDetail detail) { }
        public virtual void StartDayOfWeekHeader() { }
        public virtual void EndDayOfWeekHeader() { }
        public virtual void StartPayrollDate(PayrollDate payrollDate) { }
        public virtual void EndPayrollDate() { }
        public virtual void StartTitle() { }
        public virtual void EndTitle() { }
    }
}
