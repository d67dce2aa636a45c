/*
 * The times of one side of a roster shift (scheduled, actual or clocked): the clock span from start
 * to end of the shift and up to three breaks, plus whether those times are approved. A new
 * instance holds unset spans, never null ones.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class RosterDateTime : ICloneable
    {
        public RosterDateTime()
        {
            Clock = new RosterTimeSpan();
            Break1 = new RosterTimeSpan();
            Break2 = new RosterTimeSpan();
            Break3 = new RosterTimeSpan();
        }

        public RosterTimeSpan Clock { get; set; }
        public RosterTimeSpan Break1 { get; set; }
        public RosterTimeSpan Break2 { get; set; }
        public RosterTimeSpan Break3 { get; set; }
        public bool IsApproved { get; set; }

        /// <summary>
        /// The shift has a start and an end.
        /// </summary>
        public bool IsValid
        {
            get { return Clock.IsValid; }
        }

        /// <summary>
        /// Total minutes of the breaks that are set.
        /// </summary>
        public int BreakMinutes()
        {
            double minutes = 0;

            foreach (RosterTimeSpan span in new[] { Break1, Break2, Break3 })
            {
                if (span != null && span.IsValid)
                {
                    minutes += span.Duration.TotalMinutes;
                }
            }

            return (int)minutes;
        }

        /// <summary>
        /// Hours from start to end of the shift less the breaks; 0 for a shift without times.
        /// </summary>
        public decimal HoursExcludingBreak()
        {
            if (!IsValid)
            {
                return 0;
            }

            return ((decimal)Clock.Duration.TotalMinutes - BreakMinutes()) / 60m;
        }

        /// <summary>
        /// A copy whose spans are separate instances from this one's.
        /// </summary>
        public RosterDateTime Clone()
        {
            RosterDateTime result = (RosterDateTime)MemberwiseClone();
            result.Clock = Clock.Clone();
            result.Break1 = Break1.Clone();
            result.Break2 = Break2.Clone();
            result.Break3 = Break3.Clone();
            return result;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// A copy moved onto another roster date (used when a roster is built from a template or an
        /// earlier roster). Each time keeps its time of day and is placed in the area's trading day
        /// that starts at areaStartOfDay on rosterDetailDate: a time of day before the start of that
        /// day falls on the next calendar day. Ends are kept after their starts and, when the area
        /// has operational minutes, no later than the end of its trading day. Unset times stay unset.
        /// </summary>
        public RosterDateTime Clone(DateTime weekending, DateTime rosterDetailDate, DateTime areaStartOfDay, int operationalMinutes)
        {
            RosterDateTime result = Clone();
            DateTime endOfDay = operationalMinutes > 0 ? areaStartOfDay.AddMinutes(operationalMinutes) : DateTime.MaxValue;

            foreach (RosterTimeSpan span in new[] { result.Clock, result.Break1, result.Break2, result.Break3 })
            {
                if (!span.IsValid)
                {
                    continue;
                }

                span.Start = Rebase(span.Start, rosterDetailDate, areaStartOfDay);
                span.End = Rebase(span.End, rosterDetailDate, areaStartOfDay);

                if (span.End <= span.Start)
                {
                    span.End = span.End.AddDays(1);
                }

                if (span.End > endOfDay)
                {
                    span.End = endOfDay;
                }
            }

            return result;
        }

        private static DateTime Rebase(DateTime time, DateTime rosterDetailDate, DateTime areaStartOfDay)
        {
            DateTime rebased = rosterDetailDate.Date.Add(time.TimeOfDay);

            if (rebased < areaStartOfDay)
            {
                rebased = rebased.AddDays(1);
            }

            return rebased;
        }
    }
}
