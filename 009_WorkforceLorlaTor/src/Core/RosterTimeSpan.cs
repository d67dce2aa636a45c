/*
 * A period of a roster (a shift, a break, a leave span): a start and an end date-time and whether
 * the period is paid. An unset span has both ends at DateTime.MinValue. Holds the span arithmetic
 * the roster editors and the payroll engine use: length, overlap, intersection and containment.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class RosterTimeSpan : ICloneable
    {
        /// <summary>
        /// An unset span: both ends DateTime.MinValue, unpaid.
        /// </summary>
        public RosterTimeSpan()
        {
            Start = DateTime.MinValue;
            End = DateTime.MinValue;
        }

        public RosterTimeSpan(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// Places two hhmm times (e.g. 930 and 1730) on the given date. An end at or before the start
        /// lies on the next day, so 2200 to 0600 spans midnight and equal times span a whole day.
        /// </summary>
        public RosterTimeSpan(int startTime, int endTime, DateTime date)
        {
            Start = date.Date.AddHours(startTime / 100).AddMinutes(startTime % 100);
            End = date.Date.AddHours(endTime / 100).AddMinutes(endTime % 100);

            if (End <= Start)
            {
                End = End.AddDays(1);
            }
        }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool IsPaid { get; set; }

        /// <summary>
        /// Both ends are set.
        /// </summary>
        public bool IsValid
        {
            get { return Start != DateTime.MinValue && End != DateTime.MinValue; }
        }

        /// <summary>
        /// The length of the span, End - Start.
        /// </summary>
        public TimeSpan Duration
        {
            get { return End - Start; }
        }

        /// <summary>
        /// True when the two spans share at least one instant; spans that only touch (one ends where
        /// the other starts) overlap, so a zero-length span at either end of this one overlaps it.
        /// </summary>
        public bool Overlaps(RosterTimeSpan other)
        {
            if (other == null)
            {
                return false;
            }

            return Start <= other.End && other.Start <= End;
        }

        /// <summary>
        /// True when the two spans share a period of time; spans that only touch do not intersect.
        /// </summary>
        public bool Intersects(RosterTimeSpan other)
        {
            if (other == null)
            {
                return false;
            }

            return Start < other.End && other.Start < End;
        }

        /// <summary>
        /// The period both spans share, or null when they share no period of time.
        /// </summary>
        public RosterTimeSpan Intersection(RosterTimeSpan other)
        {
            if (!Intersects(other))
            {
                return null;
            }

            RosterTimeSpan result = new RosterTimeSpan(
                Start > other.Start ? Start : other.Start,
                End < other.End ? End : other.End);
            result.IsPaid = IsPaid;
            return result;
        }

        /// <summary>
        /// True when the other span lies between this span's start and end, ends included (this span
        /// covers it).
        /// </summary>
        public bool Between(RosterTimeSpan other)
        {
            if (other == null)
            {
                return false;
            }

            return Start <= other.Start && other.End <= End;
        }

        /// <summary>
        /// True when the other span lies strictly inside this one, touching neither end, so taking it
        /// out leaves a piece of this span on both sides.
        /// </summary>
        public bool Contains(RosterTimeSpan other)
        {
            if (other == null)
            {
                return false;
            }

            return Start < other.Start && other.End < End;
        }

        /// <summary>
        /// Applies a grace period's break rule to this break: a break that runs no longer than the
        /// allowed length (totalLength minutes) plus the grace minutes counts as exactly the allowed
        /// length; a longer break is rounded up to the next whole increment of minutes. The start
        /// stays, the end moves.
        /// </summary>
        public void AssertDurationGracePeriodRule(int totalLength, int increment, int grace)
        {
            int minutes = (int)Duration.TotalMinutes;

            if (totalLength > 0 && minutes <= totalLength + grace)
            {
                minutes = totalLength;
            }
            else if (increment > 0 && minutes % increment != 0)
            {
                minutes += increment - (minutes % increment);
            }

            End = Start.AddMinutes(minutes);
        }

        public RosterTimeSpan Clone()
        {
            return (RosterTimeSpan)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
