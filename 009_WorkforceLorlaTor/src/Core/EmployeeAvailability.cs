/*
 * The periods of each week day in which an employee is not available. Each day's periods are
 * RosterTimeSpans placed on one fixed date that falls on that day (an end after midnight lies on
 * the next date), so only their times of day count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Workforce.LorlaTor.Core
{
    public class EmployeeAvailability
    {
        private Dictionary<DayOfWeek, Collection<RosterTimeSpan>> m_unavailable = new Dictionary<DayOfWeek, Collection<RosterTimeSpan>>();

        public EmployeeAvailability()
        {
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                m_unavailable.Add(day, new Collection<RosterTimeSpan>());
        }

        /// <summary>
        /// Builds the availability from stored records, whose times are coded as HHmm.
        /// </summary>
        public EmployeeAvailability(IEnumerable<EmployeeUnavailableRecord> records)
            : this()
        {
            if (records == null) return;

            foreach (EmployeeUnavailableRecord record in records)
                m_unavailable[record.DayOfWeek].Add(new RosterTimeSpan(record.StartTime, record.EndTime, ReferenceDate(record.DayOfWeek)));
        }

        /// <summary>
        /// The periods of the day in which the employee is not available; the collection is the
        /// one held here, so changes to it change this availability.
        /// </summary>
        public Collection<RosterTimeSpan> Availability(DayOfWeek dayOfWeek)
        {
            return m_unavailable[dayOfWeek];
        }

        /// <summary>
        /// True when no period of the day is marked unavailable.
        /// </summary>
        public bool IsAvailableForFullDay(DayOfWeek dayOfWeek)
        {
            return m_unavailable[dayOfWeek].Count == 0;
        }

        /// <summary>
        /// True when the time from start to end shares no period with the unavailable periods of
        /// date's week day; periods that only touch it do not count.
        /// </summary>
        public bool IsAvailable(DateTime date, DateTime start, DateTime end)
        {
            RosterTimeSpan shift = new RosterTimeSpan(start, end);
            TimeSpan offset = date.Date - ReferenceDate(date.DayOfWeek);

            foreach (RosterTimeSpan period in m_unavailable[date.DayOfWeek])
            {
                if (new RosterTimeSpan(period.Start + offset, period.End + offset).Intersects(shift))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The unavailable periods of the day as text, for example "Unavailable 09:00-12:00,
        /// 14:00-17:00", or "Available" when there are none.
        /// </summary>
        public string ToString(DayOfWeek dayOfWeek)
        {
            Collection<RosterTimeSpan> periods = m_unavailable[dayOfWeek];
            if (periods.Count == 0)
                return "Available";

            return "Unavailable " + string.Join(", ", periods.OrderBy(o => o.Start).Select(o => string.Format(CultureInfo.CurrentCulture, "{0:HH:mm}-{1:HH:mm}", o.Start, o.End)).ToArray());
        }

        /// <summary>
        /// The fixed date the periods of a week day are placed on: the first one of the calendar
        /// (1 January 0001 is a Monday) that falls on that day.
        /// </summary>
        private static DateTime ReferenceDate(DayOfWeek dayOfWeek)
        {
            return DateTime.MinValue.AddDays(((int)dayOfWeek - (int)DateTime.MinValue.DayOfWeek + 7) % 7);
        }
    }
}
