/*
 * Provides date and time helpers for timesheets and reporting: parsing loose time-of-day text,
 * converting between DateTime and hhmm integers such as 1830, finding week-ending days and
 * July-based financial years and weeks, rounding to fixed intervals, counting intervals between
 * dates, and Unix-epoch conversion. Several methods build on each other: WeekNumber combines
 * Weekending and DateDiff, the integer Between overload uses EncodeTime, and the minute-based
 * NextTimeInterval overloads forward to the TimeSpan ones. Only ParseDateTime reads the clock.
 */
using System;
using System.Globalization;
using System.Resources;

namespace RENDALOR.Common.Extensions
{
    /// <summary>
    /// Different values represting datetime interval.
    /// </summary>
    public enum DateInterval
    {
        Day,
        Hour,
        Minute,
        Month,
        Quarter,
        Second,
        Week,
        Year
    }

    public static class DateExtensions
    {
        /// <summary>
        /// Returns DateTime.MinValue for every input it can't read, so callers test for that value
        /// instead of catching exceptions.
        /// </summary>
        public static DateTime ParseDateTime(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return DateTime.MinValue;
            }

            DateTime outp;
            // Anything DateTime.TryParse accepts is returned as parsed, so the shorthand rules
            // below only apply to text it rejects.
            if (DateTime.TryParse(input, out outp))
            {
                return outp;
            }

            // Convert.ToInt32 throws on non-digit text. The catch below turns that into MinValue.
            try
            {
                int hours = 0;
                int minutes = 0;
                bool afterMidday = false;

                // Colons are dropped, so "9:30p" and "930p" are read the same way.
                string inp = input.Replace(":", string.Empty);
                // A final 'p' or '*' marks an afternoon time and a final 'a' a morning time, with
                // either case accepted. Any marker is removed before the digits are read.
                string check4pm = StringExtensions.Right(inp, 1).ToLowerInvariant();
                if (check4pm == "*" || check4pm == "p")
                {
                    afterMidday = true;
                    inp = StringExtensions.Left(inp, inp.Length - 1);
                }
                else if (check4pm == "a")
                {
                    inp = StringExtensions.Left(inp, inp.Length - 1);
                }

                // A lone marker such as "p" leaves nothing to read, and more than 7 digits is
                // rejected.
                if (string.IsNullOrEmpty(inp) || inp.Length > 7)
                {
                    return DateTime.MinValue;
                }

                // One or two digits are hours only, so "9p" gives 21:00.
                if (inp.Length <= 2)
                {
                    hours = Convert.ToInt32(inp);
                }
                else if (inp.Length == 3)
                {
                    // Three digits are one hour digit and two minute digits: "930" gives 9:30, and
                    // "930p" gives 21:30.
                    hours = Convert.ToInt32(StringExtensions.Left(inp, 1));
                    minutes = Convert.ToInt32(StringExtensions.Right(inp, 2));
                }
                else if (inp.Length == 4)
                {
                    hours = Convert.ToInt32(StringExtensions.Left(inp, 2));
                    minutes = Convert.ToInt32(StringExtensions.Right(inp, 2));
                }
                else
                {
                    // Five to seven digits: hours come from the first two characters and minutes
                    // from the two characters starting at index 3.
                    hours = Convert.ToInt32(StringExtensions.Left(inp, 2));
                    minutes = Convert.ToInt32(StringExtensions.Mid(inp, 3, 2));
                }

                // Afternoon hours below 12 gain 12. A 12 without the afternoon marker becomes
                // midnight, so "12a" and "12" both give 0:00 and "12p" stays 12:00. 24 also
                // becomes 0.
                if (hours < 12 && afterMidday != false)
                {
                    hours += 12;
                }
                else if (hours == 12)
                {
                    if (!afterMidday)
                    {
                        hours = 0;
                    }
                }
                else if (hours == 24)
                {
                    hours = 0;
                }


                // Whatever is still out of range after the adjustment, such as minutes of 75 or
                // hours of 30, is rejected.
                if (minutes >= 60 || minutes < 0 || hours >= 24 || hours < 0)
                {
                    return DateTime.MinValue;
                }

                // The time is placed on today's date with seconds set to zero.
                DateTime dd = DateTime.Now;
                DateTime tt = new DateTime(dd.Year, dd.Month, dd.Day, hours, minutes, 0);
                return tt;
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns the number or the the day of the week using the SQL standard ie 1 = Sunday
        /// </summary>
        /// <param name="source">DateTime extended object.</param>
        /// <returns>Day of the weeks number.</returns>
        public static int SqlDayOfWeek(this DateTime source)
        {
            // DayOfWeek counts Sunday as 0, so adding 1 gives Sunday 1 through Saturday 7.
            return ((int)source.DayOfWeek) + 1;
        }

        public static int SqlDayOfWeek(this DayOfWeek source)
        {
            return ((int)source) + 1;
        }

        /// <summary>
        /// Returns a new date corrolating to the weekending with the same day of the week
        /// as the source date, but with the same time as the source date.
        /// </summary>
        /// <param name="source">The date to rebase.</param>
        /// <param name="weekending">The weeke</param>
        /// <returns>A new datetime</returns>
        public static DateTime RebaseDate(this DateTime source, DateTime weekending)
        {
            // MinValue passes straight through, so an unset date stays unset.
            if (source == DateTime.MinValue)
            {
                return DateTime.MinValue;
            }

            //Get the day of the week from the source date
            DayOfWeek day = source.DayOfWeek;
            DateTime rebased = DateTime.MinValue;

            // Searches the seven days that end on weekending. Every weekday appears exactly once
            // among them, so a match is always found.
            for (int i = -6; i <= 0; i++)
            {//loop between 0 and -6 by adding initial number to input date

                rebased = weekending.AddDays(i);
                if (rebased.DayOfWeek == day)
                {
                    //This date should of the weekending with the same day of the
                    //week as the source date, but with the source date's time.

                    rebased = new DateTime(rebased.Year, rebased.Month, rebased.Day, source.Hour, source.Minute, source.Second, source.Millisecond);
                    // The date comes from the week and the time of day from source; weekending's
                    // own time is not used.
                    break;
                }
            }
            return rebased;
        }

        /// <summary>
        /// Returns the date within the week ending date that falls on the given day of the week
        /// </summary>
        /// <param name="weekending"></param>
        /// <param name="dayOfWeek"></param>
        /// <returns></returns>
        public static DateTime DateInWeekending(this DateTime weekending, DayOfWeek dayOfWeek)
        {
            // Steps back from the week-ending day, at most six days. The result keeps weekending's
            // time of day.
            for (int i = 0; i < 7; i++)
            {
                if (weekending.AddDays(i * -1).DayOfWeek == dayOfWeek)
                {
                    return weekending.AddDays(i * -1);
                }
            }

            // Seven consecutive days cover every DayOfWeek, so the loop always returns before
            // reaching this line.
            throw new System.InvalidProgramException("Should always be able to find a day within the week-ending");
        }

        /// <summary>
        /// Decodes encoded time into datetime
        /// </summary>
        /// <param name="code">e.g. 1830</param>
        /// <returns>Encoded datetime</returns>
        public static DateTime EncodeTime(this DateTime source, int code)
        {
            // Zero-padding to 4 digits lets short codes split cleanly: 930 becomes "0930", giving
            // 9 hours and 30 minutes.
            string str = Convert.ToString(code, CultureInfo.CurrentCulture);
            str = str.PadLeft(4, '0');
            int hrs = Convert.ToInt32(str.Substring(0, 2), CultureInfo.InvariantCulture);
            int mts = Convert.ToInt32(str.Substring(2, 2), CultureInfo.InvariantCulture);

            // Adds the parts to the start of the source's day. Minutes above 59 carry over, so a
            // code of 1075 gives 11:15.
            return source.Date.AddHours(hrs).AddMinutes(mts);
        }

        /// <summary>
        /// Decodes datetime into encoded number e.g. 1830
        /// </summary>
        /// <returns>e.g. 1830</returns>
        public static int DecodeTime(this DateTime source)
        {
            // The reverse of EncodeTime: 18:30 gives 1830. Seconds and smaller parts are dropped.
            return source.Hour * 100 + source.Minute;
        }

        /// <summary>
        /// Gets the week-ending date (the day before the given start day of the week) on or after the given date.
        /// </summary>
        /// <param name="source">Given DateTime</param>
        /// <param name="startDayOfWeek">e.g. DayOfWeek.Saturday or DayOfWeek.Sunday</param>
        /// <returns>The  datetime</returns>
        public static DateTime Weekending(this DateTime source, DayOfWeek startDayOfWeek)
        {
            // Stops at MaxValue, where adding a day would overflow.
            if (source == DateTime.MaxValue)
                return source;

            DayOfWeek dw = DayOfWeek.Sunday;
            // The week ends on the day before the start day. For a Sunday start that is Saturday;
            // for other days it is one enum value back, so a Monday start ends on Sunday.
            switch (startDayOfWeek)
            {
                case DayOfWeek.Sunday:
                    dw = DayOfWeek.Saturday;
                    break;

                default:
                    dw = startDayOfWeek - 1;
                    break;
            }

            // Moves forward at most six days and keeps the time of day. A date already on the
            // ending day is returned unchanged.
            while (source.DayOfWeek != dw)
            {
                source = source.AddDays(1);
            }

            return source;
        }
        
        /// <summary>
        /// Checks whether date supplied is between some dates.
        /// </summary>
        /// <param name="source">DateTime extended object.</param>
        /// <param name="start">Start Date range.</param>
        /// <param name="end">End Date range.</param>
        /// <returns>Boolean - Inclusive of start and end date.</returns>
        public static bool Between(this DateTime source, DateTime startDate, DateTime endDate)
        {
            // Both ends are included, and times of day count.
            return (source >= startDate && source <= endDate);
        }

        /// <summary>
        /// Checks whether date supplied is between some dates. Uses decoded times for arguments 2 and 3.
        /// </summary>
        /// <param name="source">DateTime extended object.</param>
        /// <param name="start">Decoded Time</param>
        /// <param name="end">Decoded Time</param>
        /// <returns>Boolean - Inclusive of start and end date.</returns>
        public static bool Between(this DateTime source, DateTime baseDate, int startEncoding, int endEncoding)
        {
            // Both hhmm codes are placed on baseDate's day. For example, 900 and 1730 make the
            // range 9:00 to 17:30 on that day, including both ends.
            return Between(source, EncodeTime(baseDate, startEncoding), EncodeTime(baseDate, endEncoding));
        }

        /// <summary>
        /// Rounds up/down to a date time increment
        /// </summary>
        /// <param name="span">Length of the rounding interval (must not be zero)</param>
        /// <remarks>
        /// i.e.
        /// DateTime now = new DateTime(2008, 08, 08, 11, 51, 00);
        /// now.Round(new System.TimeSpan(0, 15, 0));
        /// will give you the nearest quarter hour which will be 2008, 08, 08, 11, 45, 00
        /// </remarks>
        public static DateTime Round(this DateTime date, TimeSpan span)
        {
            if (span.Ticks == 0)
            {// prevents div by 0
                return date;
            }

            // Adding half a span before the integer division moves any remainder of at least half
            // a span up to the next boundary. With a 15-minute span, 11:51 is 6 minutes past 11:45
            // and rounds down to 11:45, while 11:53 rounds up to 12:00.
            long ticks = (date.Ticks + (span.Ticks / 2) + 1) / span.Ticks;
            // Creating the DateTime from ticks gives DateTimeKind.Unspecified, whatever the
            // input's kind was.
            return new DateTime(ticks * span.Ticks);
        }

        /// <summary>
        /// Rounds down to a date time increment
        /// </summary>
        /// <param name="span">Length of the rounding interval (must not be zero)</param>
        /// <remarks>
        /// i.e. 
        /// DateTime now = new DateTime(2008, 08, 08, 11, 51, 00);
        /// now.Floor(new System.TimeSpan(0, 15, 0));
        /// will give you 2008, 08, 08, 11, 45 00 as that is the previous quarter hour to 11:51
        /// </remarks>
        public static DateTime Floor(this DateTime date, TimeSpan span)
        {
            if (span.Ticks == 0)
            {// prevents div by 0
                return date;
            }

            // Ticks are never negative, so integer division always drops the remainder downwards.
            long ticks = (date.Ticks / span.Ticks);
            return new DateTime(ticks * span.Ticks);
        }

        /// <summary>
        /// Rounds up to a date time increment
        /// </summary>
        /// <param name="span">Length of the rounding interval (must not be zero)</param>
        /// <remarks>
        /// i.e.
        /// DateTime now = new DateTime(2008, 08, 08, 11, 51, 00);
        /// now.Ceil(new System.TimeSpan(0, 15, 0));
        /// will give you 2008, 08, 08, 12, 00 00 as that is the next quarter hour to 11:51
        /// </remarks>
        public static DateTime Ceil(this DateTime date, TimeSpan span)
        {
            if (span.Ticks == 0)
            {// prevents div by 0
                return date;
            }

            // Adding one tick less than a span rounds up without moving a time that is already on
            // a boundary: 12:00 stays 12:00 and 11:51 becomes 12:00.
            long ticks = (date.Ticks + span.Ticks - 1) / span.Ticks;
            return new DateTime(ticks * span.Ticks);
        }

        /// <summary>
        /// The DateDiff function returns the number of date or time intervals between two date or time values.
        /// </summary>
        /// <param name="then">Then Date value.</param>
        /// <param name="interval">Date interval value.</param>
        /// <param name="now">Now Date value.</param>
        /// <returns>Number of intervals in long</returns>
        public static long DateDiff(this DateTime then, DateInterval interval, DateTime now)
        {
            long diffValue = 0;
            // Works on the raw tick difference. The kind of each date is ignored, and the result
            // is negative when now is before then.
            TimeSpan ts = new TimeSpan(now.Ticks - then.Ticks);

            switch (interval)
            {
                case DateInterval.Day:
                    // Whole days only; a remaining part of a day is dropped.
                    diffValue = ts.Days;
                    break;
                case DateInterval.Hour:
                    diffValue = (long)ts.TotalHours;
                    break;
                case DateInterval.Minute:
                    diffValue = (long)ts.TotalMinutes;
                    break;
                case DateInterval.Month:
                    // Months are counted as 30 days, so 59 days gives 0 and 60 gives 2.
                    diffValue = ts.Days / 30;
                    break;

                case DateInterval.Quarter:
                    // A quarter is counted as 90 days: 95 days gives 95 / 30 = 3, then 3 / 3 = 1.
                    diffValue = (long)(ts.Days / 30 / 3);
                    break;
                case DateInterval.Second:
                    diffValue = (long)ts.TotalSeconds;
                    break;
                case DateInterval.Week:
                    // Unlike the other intervals, weeks round up: 10 days give 2 and 14 days give
                    // 2.
                    diffValue = (long)Math.Ceiling(ts.Days / 7d);
                    break;
                case DateInterval.Year:
                    // Years are counted as 365 days, so leap days are not allowed for.
                    diffValue = ts.Days / 365;
                    break;
            }
            return diffValue;
        }

        public static DateTime ToDateTime(this int source)
        {

            string s = source.ToString(CultureInfo.InvariantCulture);
            DateTime dt;
            if (source != 0)
            {
                // The padding width of 7 minus the digit count makes short codes split into hours
                // and minutes: 930 becomes "0930", giving 09:30, and 5 becomes "000005", giving
                // 00:05. A 4-digit code such as 1830 is left unchanged.
                s = s.PadLeft(7 - s.Length, '0');
                // The time is placed on a fixed base day, so only the hours and minutes carry
                // meaning.
                dt = new DateTime(2000, 1, 1, Convert.ToInt32(StringExtensions.Left(s, 2), CultureInfo.InvariantCulture),
                                  Convert.ToInt32(StringExtensions.Right(s, 2), CultureInfo.InvariantCulture), 0);
            }
            else
            {
                // Zero takes this path and gives midnight on the same base day.
                dt = new DateTime(2000, 1, 1, 0, 0, 0);
            }
            return dt;
        }

        public static int ToInteger(this DateTime source)
        {
            // Same hhmm encoding as DecodeTime: 13:30 gives 1330.
            return source.Hour * 100 + source.Minute;
        }

        /// <summary>
        /// Converts a value from a TimeSpan into formatted int in 24hr time. I.e. 1330 for 1330hrs
        /// </summary>
        /// <param name="source">TimeSpan</param>
        /// <returns>Length of a working day in an int</returns>
        public static int ToInteger(this TimeSpan source)
        {
            // Uses the Hours and Minutes parts only, so whole days in the span are lost: one day
            // and two hours gives 200.
            return (source.Hours * 100) + source.Minutes;
        }

        public static string DisplayHoursAndMinutes(decimal time)
        {
            // The whole part is hours and the fraction is part of an hour. 7.5 gives "7:30".
            // Fractions of a minute are dropped and minutes are zero-padded, so 7.05 gives
            // "7:03".
            int hours = (int)time;
            int minutes = (int)((time - hours) * 60);
            return string.Format(CultureInfo.CurrentCulture, "{0}:{1:00}", hours, minutes);
        }

        /// <summary>
        /// Converts a value in minutes to "hhh:mm" format
        /// </summary>
        /// <param name="totalMinutes">Number of minutes</param>
        /// <returns>It returns a value in the format "hhh:mm". i.e. 8:35</returns>
        /// <remarks>
        /// So to convert 90 minutes into hh:mm format, say y = 90.MinutesToDuration()
        /// </remarks>
        public static string MinutesToDuration(this int totalMinutes)
        {
            // Works on the absolute value and puts the sign back in front, so -90 gives "-01:30".
            int value = Math.Abs(totalMinutes);
            int hours = value / 60;
            int minutes = value % 60;
            if (totalMinutes < 0)
            {
                // The "###00" format pads hours to at least two digits and allows more, so 605
                // minutes gives "10:05" and 6000 gives "100:00".
                return string.Format(CultureInfo.CurrentCulture, "-{0}:{1}", hours.ToString("###00", CultureInfo.InvariantCulture),
                                     minutes.ToString("00", CultureInfo.InvariantCulture));
            }

            return string.Format(CultureInfo.CurrentCulture, "{0}:{1}", hours.ToString("###00", CultureInfo.InvariantCulture),
                                 minutes.ToString("00", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Calculates what financial week the date is. Taking into account that the financial year starts in July.
        /// </summary>
        /// <returns></returns>
        public static int WeekNumber(this DateTime date, DayOfWeek startDayOfWeek)
        {
            //Get Weekending
            DateTime weekending = Weekending(date, startDayOfWeek);

            //Get Financial Year Start
            int year;
            // The financial year is chosen from the week-ending date, not from date itself, so a
            // late-June day whose week ends in July counts in the new year. July through December
            // belong to the year they fall in; January through June belong to the previous year.
            if (weekending.Month < 7)
                year = weekending.Year - 1;
            else
                year = weekending.Year;

            DateTime fyStarting = new DateTime(year, 7, 1);

            //Get Financial Year Start Weekending
            DateTime fyWeekending = Weekending(fyStarting, startDayOfWeek);

            //Financial Week = Difference between FYWeekending and Weekending + 1
            int diff = (int)fyWeekending.DateDiff(DateInterval.Week, weekending);

            // Both dates fall on the same weekday, so their difference is whole weeks and the
            // rounding up in DateDiff changes nothing. Week 1 is the week that ends on or after 1
            // July.
            return diff + 1;
        }

        /// <summary>
        /// Returns the start of the financial year the date falls in. Taking into account that the financial year starts in July.
        /// </summary>
        /// <returns></returns>
        public static DateTime FinancialYearStart(this DateTime dateTime)
        {
            int year;
            // January through June belong to the financial year that started the previous July;
            // for example, March maps to 1 July of the previous year. The result is at midnight.
            if (dateTime.Month < 7)
                year = dateTime.Year - 1;
            else
                year = dateTime.Year;

            DateTime fyStarting = new DateTime(year, 7, 1);
            return fyStarting;
        }

        /// <summary>
        /// When the two dates are equal, date2 is returned. Minimum does the same.
        /// </summary>
        public static DateTime Maximum(DateTime date1, DateTime date2)
        {
            if (date1 > date2)
                return date1;

            return date2;
        }

        public static DateTime Minimum(DateTime date1, DateTime date2)
        {
            if (date1 < date2)
                return date1;

            return date2;
        }

        /// <summary>
        /// Compares the calendar fields down to the minute. Seconds of 30 or more push dateTime's
        /// minute up by one before the minute comparison, and smallDateTime's seconds are never
        /// looked at.
        /// </summary>
        public static int CompareToSmallDateTime(this DateTime dateTime, DateTime smallDateTime)
        {
            if (dateTime.Year > smallDateTime.Year)
                return 1;
            else if (dateTime.Year < smallDateTime.Year)
                return -1;

            if (dateTime.Month > smallDateTime.Month)
                return 1;
            else if (dateTime.Month < smallDateTime.Month)
                return -1;
            
            if (dateTime.Day > smallDateTime.Day)
                return 1;
            else if (dateTime.Day < smallDateTime.Day)
                return -1;
            
            if (dateTime.Hour > smallDateTime.Hour)
                return 1;
            else if (dateTime.Hour < smallDateTime.Hour)
                return -1;
            
            // The extra minute is added only after the year, month, day and hour have already been
            // compared, so it can only change the minute comparison.
            int minute = dateTime.Minute;
            if (dateTime.Second > 29)
                minute++;
            if (minute > smallDateTime.Minute)
                return 1;
            else if (minute < smallDateTime.Minute)
                return -1;

            return 0;
        }

        /// <summary>
        /// Provides the next time bracket for an interval supplied. E.g. 15 Minutes
        /// 1st December 2008 17:57:15.192 will give 1st December 2008 18:00:00:00
        /// </summary>
        /// <param name="source"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        public static DateTime NextTimeIntervalUp(this DateTime source, TimeSpan d)
        {
            // Same rounding up as Ceil: with a 15-minute span, 17:57:15 gives 18:00. A zero span
            // makes the division throw DivideByZeroException; the long overloads check for zero
            // before calling here.
            return new DateTime(((source.Ticks + d.Ticks - 1) / d.Ticks) * d.Ticks);
        }
        
        /// <summary>
        /// Provides the next time bracket for an interval supplied. E.g. 15 Minutes
        /// 1st December 2008 17:57:15.192 will give 1st December 2008 17:45:00:00
        /// </summary>
        /// <param name="source"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        public static DateTime NextTimeIntervalDown(this DateTime source, TimeSpan d)
        {
            // Truncates down to the previous boundary: 17:57:15 with 15 minutes gives 17:45.
            return new DateTime((source.Ticks / d.Ticks) * d.Ticks);
        }

        public static DateTime NextTimeIntervalUp(this DateTime source, long interval)
        {
            // The interval is in minutes. Zero returns the source unchanged instead of dividing by
            // zero.
            if(interval == 0)
            {
                return source;
            }

            // For example, an interval of 15 becomes a 15-minute TimeSpan.
            return NextTimeIntervalUp(source, TimeSpan.FromMinutes(interval));
        }

        public static DateTime NextTimeIntervalDown(this DateTime source, long interval)
        {
            if (interval == 0)
            {
                return source;
            }

            return NextTimeIntervalDown(source, TimeSpan.FromMinutes(interval));
        }

        public static int ToUnixEpoch(this DateTime source)
        {
            // The date's Kind is not considered; its clock value is measured from midnight at the
            // start of 1970 as given.
            var dt = (source - new DateTime(1970, 1, 1));
            // The cast drops fractional seconds, and the result must fit in an int.
            return (int)dt.TotalSeconds;
        }

        public static DateTime ToUnixDateTime(this int unixTime)
        {
            // The result is marked as UTC, while ToUnixEpoch accepts a date of any kind.
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            return dt.AddSeconds(unixTime);
        }
    }
}
