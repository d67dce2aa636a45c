/*
 * Represents one leave booking: the day type taken, a full or part day with start and end times
 * held as ints, the paid, paid-in-advance and certificate flags, and the area its costs go to.
 * PartDayLeaveMinutes derives the length of paid part-day leave. All Description overloads funnel
 * into the sequence overload to build a multi-line readable summary. Clone returns a copy whose
 * day type, area and time span are separate instances from the original's.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Core
{
    public class Leave : ICloneable
    {
        private int id;
        private RosterTimeSpan leaveDateTimeSpan;
        private bool isFullDay;
        private int startTime;
        private int endTime;
        private bool isPaid;
        private bool isPaidInAdvance;
        private DateTime isPaidInWeekending;
        private bool isCertificateRequired;
        private Area area;
        private DayType dayType;

        /// <summary>
        /// Creates the reference members up front because Description and Clone dereference
        /// DayType, Area and LeaveDateTimeSpan without checking for null.
        /// </summary>
        public Leave()
        {
            DayType = new DayType();
            LeaveDateTimeSpan = new RosterTimeSpan();
            Area = new Area();
            IsPaidInWeekending = System.DateTime.MinValue;
        }

        /// <summary>
        /// This is the primary Key
        /// </summary>
        public int Id { get { return id; } set { id = value; } }

        public RosterTimeSpan LeaveDateTimeSpan { get { return leaveDateTimeSpan; } set { leaveDateTimeSpan = value; } }
        public bool IsFullDay { get { return isFullDay; } set { isFullDay = value; } }
        public int StartTime { get { return startTime; } set { startTime = value; } }
        public int EndTime { get { return endTime; } set { endTime = value; } }
        /// <summary>
        /// Only paid part-day leave yields minutes, while full-day or unpaid leave returns 0. The
        /// value is the span between the converted end and start times, so converted values of
        /// 09:00 and 12:30 give 210.
        /// </summary>
        public decimal PartDayLeaveMinutes
        {
            get
            {
                if (IsFullDay == false && IsPaid == true)
                {
                    // the minutes are denoted by that stored in our ints
                    TimeSpan timeLeaveTakenForTheDay = DateUtilities.ToDateTime(EndTime).Subtract(DateUtilities.ToDateTime(StartTime));
                    return (decimal)timeLeaveTakenForTheDay.TotalMinutes;
                }

                return 0;
            }
        }

        public bool IsPaid { get { return isPaid; } set { isPaid = value; } }
        public bool IsPaidInAdvance { get { return isPaidInAdvance; } set { isPaidInAdvance = value; } }
        public DateTime IsPaidInWeekending { get { return isPaidInWeekending; } set { isPaidInWeekending = value; } }
        public bool IsCertificateRequired { get { return isCertificateRequired; } set { isCertificateRequired = value; } }

        public Area Area { get { return area; } set { area = value; } }
        public DayType DayType { get { return dayType; } set { dayType = value; } }

        /// <summary>
        /// Gives the summary for a single date, with no employee name line.
        /// </summary>
        public string Description(DateTime leaveDate)
        {
            return this.Description(null, leaveDate);
        }

        public string Description(Employee employee, DateTime leaveDate)
        {
            List<DateTime> dates = new List<DateTime>();
            dates.Add(leaveDate);
            return Description(employee, dates);
        }

        /// <summary>
        /// Builds the summary line by line: an optional name line, then wording that depends on
        /// whether the day type is leave and, if so, whether it is a paid-leave type.
        /// </summary>
        public string Description(Employee employee, IEnumerable<DateTime> leaveDate)
        {
            StringBuilder leaveData = new StringBuilder();

            if (employee != null)
            {
                leaveData.AppendLine(string.Format(CultureInfo.CurrentCulture, "{0} {1}", employee.FirstName, employee.LastName));
            }

            string dateOfLeave = string.Empty;
            // More than one date becomes the phrase "the range of days selected", exactly one date
            // gives its long date form, and an empty sequence leaves the date text empty.
            if (leaveDate.Count() > 1)
                dateOfLeave = "the range of days selected";
            else if (leaveDate.Any())
                dateOfLeave = leaveDate.FirstOrDefault().ToLongDateString();

            if (DayType.IsLeave)
            {
                // Paid leave reads PAID, paid-in-advance leave reads PAID (in Advance), and
                // anything unpaid reads UNPAID whatever IsPaidInAdvance holds.
                var strType = "UNPAID";

                if (IsPaid)
                {
                    strType = "PAID";
                    if (IsPaidInAdvance)
                        strType += " (in Advance)";
                }

                // a detailed leave level
                if (DayType.IsLeavePaid)
                {
                    leaveData.AppendLine(string.Format(CultureInfo.CurrentCulture, "Is on {0} '{1}'", strType, DayType.Description));
                    leaveData.AppendLine(string.Format(CultureInfo.CurrentCulture, "On {0}", dateOfLeave));
                    // Part-day leave adds its start and end times in short time form.
                    if (IsFullDay == false)
                    {
                        leaveData.AppendLine(string.Format(CultureInfo.CurrentCulture, "from {0} to {1}",
                                                           DateUtilities.ToDateTime(StartTime).ToShortTimeString(),
                                                           DateUtilities.ToDateTime(EndTime).ToShortTimeString()));
                    }

                    // This line uses Append rather than AppendLine, so the summary then ends
                    // without a trailing line break. An area with an empty description adds no
                    // line at all.
                    if (IsPaid && !string.IsNullOrEmpty(Area.Description))
                    {
                        leaveData.Append(string.Format(CultureInfo.CurrentCulture, "With costs allocated to '{0}'", Area.Description));
                    }
                }
                else
                {
                    // Leave day types that are not paid-leave types get one short line combining
                    // the day type description and the date text, with no paid status or times.
                    leaveData.AppendLine(string.Format(CultureInfo.CurrentCulture, "Is {0} On {1}", DayType.Description, dateOfLeave));
                }
            }
            else
            {
                leaveData.AppendLine("Is not on LEAVE");
                leaveData.AppendLine(string.Format(CultureInfo.CurrentCulture, "On {0}", dateOfLeave));
            }

            return leaveData.ToString();
        }

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies the value fields, then the three reference members are replaced
        /// by their own clones so the copy does not share those instances with the original.
        /// </summary>
        public object Clone()
        {
            Leave leave = (Leave)MemberwiseClone();
            leave.DayType = (DayType)DayType.Clone();
            leave.Area = (Area)Area.Clone();
            leave.LeaveDateTimeSpan = LeaveDateTimeSpan.Clone();
            return leave;
        }
        #endregion
    }
}
