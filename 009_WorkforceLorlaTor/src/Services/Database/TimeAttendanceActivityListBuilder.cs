/*
 * Works out which roster detail an employee's clock event belongs to. RetrieveActivities finds the
 * employee's roster details in an area with status 0, on the one or two roster dates that a clock
 * at the given time could fall on. It turns them into a flat list of timed activities, one for
 * each recorded start, end or break column, and sorts that list. RetrieveCurrentRosterDetail walks
 * the sorted list one roster detail at a time and returns the first one that none of its
 * activities rules out for the requested event type, or Guid.Empty. The only state kept is the
 * area manager given at construction, which supplies each area's start and end of day.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Globalization;

using RENDALOR.Database.Core;

using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Database access comes from BaseDBManager, through GetConnection; the area manager is needed
    /// only to work out which roster dates to search.
    /// </summary>
    public class TimeAttendanceActivityListBuilder : BaseDBManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TimeAttendanceActivityListBuilder));

        // ****************************************************************
        // * Fields
        // ****************************************************************
        private IAreaManager m_areaManager;
        #region Constructor / Finaliser

        /// <summary>
        /// Uses the base class's parameterless constructor for its connection settings; the
        /// overload below passes an explicit connection string instead.
        /// </summary>
        public TimeAttendanceActivityListBuilder(IAreaManager areaManager)
        {
            Initialise(areaManager);
        }
        public TimeAttendanceActivityListBuilder(IAreaManager areaManager, String connectionString)
            : base(connectionString)
        {
            Initialise(areaManager);
        }

        /// <summary>
        /// Shared by both constructors, so a builder can never be created without an area manager.
        /// </summary>
        private void Initialise(IAreaManager areaManager)
        {
            if (areaManager == null) throw new ArgumentNullException("areaManager");
            m_areaManager = areaManager;
        }
        #endregion

        #region Methods

        /// <summary>
        /// The flag starts true so that the first new roster detail id opens a group. When a new id
        /// arrives while the previous group's flag is still false, the loop stops and that previous
        /// id is returned. A group is skipped once any of its activities sets the flag. Empty input
        /// returns Guid.Empty. Leading activities whose id is Guid.Empty are passed over, because
        /// currentId also starts as Guid.Empty.
        /// </summary>
        public Guid RetrieveCurrentRosterDetail(IEnumerable<TimeAttendanceActivityTime> activities, DateTime activityTime, TimeAttendanceType activityType)
        {
            Boolean idFound = true;
            Guid currentId = Guid.Empty;

            // Must be sorted in ascending order by roster detail id then by activity time in descending order
            foreach (TimeAttendanceActivityTime activity in activities)
            {
                if (activity.RosterDetailId != currentId)
                {
                    if (!idFound) break;
                    currentId = activity.RosterDetailId;
                    idFound = false;
                }
                // Once a group has been ruled out, its remaining activities are not examined.
                if (!idFound)
                {
                    // The clock time wins; the actual time is used only when no clock time is
                    // present, with DateTime.MinValue meaning no time.
                    DateTime actualTime = activity.ClockTime;
                    if (actualTime == DateTime.MinValue) actualTime = activity.ActualTime;
                    switch (activityType)
                    {
                        // Example: a clock on at 09:00 rules out a roster detail whose clock on
                        // was recorded at 08:00. A detail with no recorded times is kept and
                        // returned.
                        case TimeAttendanceType.ClockOn:
                            if ((actualTime < activityTime) && (actualTime != DateTime.MinValue)) idFound = true;
                            break;
                        case TimeAttendanceType.ClockOff:
                            // A roster detail is ruled out by any activity after the requested
                            // time, or by a clock off that already has a time recorded.
                            if ((actualTime > activityTime) || ((activity.ActivityType == TimeAttendanceType.ClockOff) && (actualTime != DateTime.MinValue))) idFound = true;
                            break;
                        case TimeAttendanceType.BreakStart:
                            switch (activity.ActivityType)
                            {
                                case TimeAttendanceType.BreakStart:
                                case TimeAttendanceType.ClockOn:
                                    if (actualTime > activityTime) idFound = true;
                                    break;
                                case TimeAttendanceType.BreakEnd:
                                    // A first break end after the requested time only rules out
                                    // the detail if the same detail also has a first break start.
                                    // The search looks at the whole activity list, not just the
                                    // rows seen so far.
                                    if (actualTime > activityTime)
                                    {
                                        // find the break start time
                                        TimeAttendanceActivityTime clockOn = activities.FirstOrDefault(a => (a.RosterDetailId == currentId) && (a.ActivityType == TimeAttendanceType.BreakStart));
                                        if (clockOn != null)
                                        {
                                            idFound = true;
                                        }
                                    }
                                    break;
                                case TimeAttendanceType.SecondBreakStart:
                                case TimeAttendanceType.SecondBreakEnd:
                                case TimeAttendanceType.ClockOff:
                                    if ((actualTime < activityTime) && (actualTime != DateTime.MinValue)) idFound = true;
                                    break;
                                default:
                                    break;
                            }

                            break;
                        case TimeAttendanceType.BreakEnd:
                            switch (activity.ActivityType)
                            {
                                case TimeAttendanceType.BreakStart:
                                case TimeAttendanceType.BreakEnd:
                                case TimeAttendanceType.ClockOn:
                                    if (actualTime > activityTime) idFound = true;
                                    break;
                                case TimeAttendanceType.ClockOff:
                                    if ((actualTime < activityTime) && (actualTime != DateTime.MinValue)) idFound = true;
                                    break;
                                // A recorded second break end rules the detail out whatever its
                                // time.
                                case TimeAttendanceType.SecondBreakEnd:
                                    if (actualTime != DateTime.MinValue) idFound = true;
                                    break;
                                case TimeAttendanceType.SecondBreakStart:
                                    if (actualTime > activityTime)
                                    {
                                        // find the break end time
                                        TimeAttendanceActivityTime clockOn = activities.FirstOrDefault(a => (a.RosterDetailId == currentId) && (a.ActivityType == TimeAttendanceType.BreakEnd));
                                        if (clockOn != null)
                                        {
                                            idFound = true;
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }

                            break;
                        case TimeAttendanceType.SecondBreakStart:

                            break;
                        case TimeAttendanceType.SecondBreakEnd:

                            break;
                        default:
                            break;
                    }
                }
            }
            // Reaching here with the flag false means the last group was never ruled out, so its
            // id is the answer.
            if (!idFound) return currentId;
            return Guid.Empty;
        }

        /// <summary>
        /// Loads the candidate activities from the database and then applies the evaluation above
        /// to them.
        /// </summary>
        public Guid RetrieveCurrentRosterDetail(Guid employeeId, Guid areaId, DateTime activityTime, TimeAttendanceType activityType)
        {
            IEnumerable<TimeAttendanceActivityTime> retrievedActivities = RetrieveActivities(employeeId, areaId, activityTime, activityType);
            return RetrieveCurrentRosterDetail(retrievedActivities, activityTime, activityType);
        }

        /// <summary>
        /// Returns an empty sequence when no roster detail matches. A matching detail with no
        /// recorded times still yields one activity, so it can be chosen.
        /// </summary>
        public IEnumerable<TimeAttendanceActivityTime> RetrieveActivities(Guid employeeId, Guid areaId, DateTime activityTime, TimeAttendanceType activityType)
        {
            List<TimeAttendanceActivityTime> retrievedActivities = new List<TimeAttendanceActivityTime>();
            // A parenthesised list of quoted dates that is placed directly into the IN clause
            // below.
            string dateList = RetrievePossibleRosterDates(areaId, activityTime, activityType);
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand dbCommand = DBUtilities.CreateDefaultCommand(connection))
                    {
                        dbCommand.CommandText = @"SELECT RosterDetail.Id, ClockStartTime, ClockEndTime, ClockBreakStart1, ClockBreakEnd1, ClockBreakStart2, ClockBreakEnd2,
                                                ActualStartTime, ActualEndTime, ActualBreakStart1, ActualBreakEnd1, ActualBreakStart2, ActualBreakEnd2
                                            FROM RosterDetail
                                            INNER JOIN Roster ON Roster.Id = RosterDetail.RosterId
                                            WHERE AreaId = @AreaId
                                            AND EmployeeId = @EmployeeId
                                            AND Status = 0
                                            AND RosterDetailDate IN " + dateList + " ORDER BY RosterDetail.Id ASC";

                        DBUtilities.CreateParameter(dbCommand, "@AreaId", DbType.Guid, areaId);
                        DBUtilities.CreateParameter(dbCommand, "@EmployeeId", DbType.Guid, employeeId);

                        using (DbDataReader reader = dbCommand.ExecuteReader())
                        {
                            while (reader.Read()) retrievedActivities.AddRange(ReadCurrentActivityRecord(reader));
                        }
                    }
                }
                finally
                {
                    // Closes the connection even when the query or the reading throws.
                    connection.Close();
                }
            }

            // Order the list so it is sorted in Roster Detail ascending order then by the latest activity
            return retrievedActivities.OrderBy(o => o.RosterDetailId).ThenByDescending(o => o.ActualTime);
        }

        /// <summary>
        /// Retrieve the possible roster dates based on the activity time
        /// </summary>
        /// <param name="areaId"></param>
        /// <param name="activityTime"></param>
        /// <param name="activityType"></param>
        /// <returns></returns>
        private string RetrievePossibleRosterDates(Guid areaId, DateTime activityTime, TimeAttendanceType activityType)
        {
            // The area's day boundaries decide whether a clock near midnight belongs to the
            // previous roster date.
            Area area = m_areaManager.Retrieve(areaId);
            DateTime activityDate = activityTime.Date;
            DateTime startOfDayTime = area.StartOfDay(activityDate);
            DateTime endOfDayTime = area.EndOfDay(activityDate);

            if (activityType == TimeAttendanceType.ClockOn)
            {
                // Clock on is possible for current day and up to the previous day end of day time.
                if (activityTime < startOfDayTime) activityDate = activityDate.AddDays(-1);
                // Only one date is returned for a clock on. The format keeps a midnight time part,
                // because activityDate comes from Date.
                return "('" + activityDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "')";
            }
            
            // All other types must take into account that a clock is possible for the current and previous day
            List<DateTime> possibleRosterDates = new List<DateTime>();
            // The activity's own date is always a candidate; the previous date is added only when
            // the time falls inside the previous day's window.
            possibleRosterDates.Add(activityDate);
            DateTime dayEnd = endOfDayTime.AddDays(-1);
            DateTime dayStart = startOfDayTime.AddDays(-1);
            // Example: if the end of day for the 10th were 06:00 on the 11th, dayEnd is 06:00 on
            // the 10th. A clock at 03:00 on the 10th then also searches the 9th.
            if (activityTime >= dayStart && activityTime <= dayEnd) possibleRosterDates.Add(activityDate.AddDays(-1));

            string result = "(";
            Int32 idx = 0;
            foreach (DateTime possibleDate in possibleRosterDates)
            {
                if (idx > 0) result += ", ";
                // The invariant culture keeps the digits and separators the same whatever the
                // server locale is.
                result += "'" + possibleDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                idx++;
            }
            result += ")";

            return result;
        }


        /// <summary>
        /// Reads the current reader row into activities, one for each start, end or break column
        /// pair where either the clock or the actual value is not null. The order is clock on,
        /// clock off, first break start and end, then second break start and end.
        /// </summary>
        private static IEnumerable<TimeAttendanceActivityTime> ReadCurrentActivityRecord(DbDataReader reader)
        {
            List<TimeAttendanceActivityTime> retrievedActivities = new List<TimeAttendanceActivityTime>();

            Guid id = DBUtilities.ValueAsUniqueIdentifier(reader, "Id");
            Boolean hadValue = false;
            TimeAttendanceActivityTime activity;

            // Either column is enough to create the activity; the other one is read as well, so
            // one of the two times may be empty.
            if (!reader["ClockStartTime"].Equals(DBNull.Value) || !reader["ActualStartTime"].Equals(DBNull.Value))
            {
                activity = new TimeAttendanceActivityTime();
                activity.RosterDetailId = id;
                activity.ClockTime = DBUtilities.ValueAsDateTime(reader, "ClockStartTime");
                activity.ActivityType = TimeAttendanceType.ClockOn;
                activity.ActualTime = DBUtilities.ValueAsDateTime(reader, "ActualStartTime");
                retrievedActivities.Add(activity);
                hadValue = true;
            }
            if (!reader["ClockEndTime"].Equals(DBNull.Value) || !reader["ActualEndTime"].Equals(DBNull.Value))
            {
                activity = new TimeAttendanceActivityTime();
                activity.RosterDetailId = id;
                activity.ClockTime = DBUtilities.ValueAsDateTime(reader, "ClockEndTime");
                activity.ActivityType = TimeAttendanceType.ClockOff;
                activity.ActualTime = DBUtilities.ValueAsDateTime(reader, "ActualEndTime");
                retrievedActivities.Add(activity);
                hadValue = true;
            }
            if (!reader["ClockBreakStart1"].Equals(DBNull.Value) || !reader["ActualBreakStart1"].Equals(DBNull.Value))
            {
                activity = new TimeAttendanceActivityTime();
                activity.RosterDetailId = id;
                activity.ClockTime = DBUtilities.ValueAsDateTime(reader, "ClockBreakStart1");
                activity.ActivityType = TimeAttendanceType.BreakStart;
                activity.ActualTime = DBUtilities.ValueAsDateTime(reader, "ActualBreakStart1");
                retrievedActivities.Add(activity);
                hadValue = true;
            }
            if (!reader["ClockBreakEnd1"].Equals(DBNull.Value) || !reader["ActualBreakEnd1"].Equals(DBNull.Value))
            {
                activity = new TimeAttendanceActivityTime();
                activity.RosterDetailId = id;
                activity.ClockTime = DBUtilities.ValueAsDateTime(reader, "ClockBreakEnd1");
                activity.ActivityType = TimeAttendanceType.BreakEnd;
                activity.ActualTime = DBUtilities.ValueAsDateTime(reader, "ActualBreakEnd1");
                retrievedActivities.Add(activity);
                hadValue = true;
            }
            if (!reader["ClockBreakStart2"].Equals(DBNull.Value) || !reader["ActualBreakStart2"].Equals(DBNull.Value))
            {
                activity = new TimeAttendanceActivityTime();
                activity.RosterDetailId = id;
                activity.ClockTime = DBUtilities.ValueAsDateTime(reader, "ClockBreakStart2");
                activity.ActivityType = TimeAttendanceType.SecondBreakStart;
                activity.ActualTime = DBUtilities.ValueAsDateTime(reader, "ActualBreakStart2");
                retrievedActivities.Add(activity);
                hadValue = true;
            }
            if (!reader["ClockBreakEnd2"].Equals(DBNull.Value) || !reader["ActualBreakEnd2"].Equals(DBNull.Value))
            {
                activity = new TimeAttendanceActivityTime();
                activity.RosterDetailId = id;
                activity.ClockTime = DBUtilities.ValueAsDateTime(reader, "ClockBreakEnd2");
                activity.ActivityType = TimeAttendanceType.SecondBreakEnd;
                activity.ActualTime = DBUtilities.ValueAsDateTime(reader, "ActualBreakEnd2");
                retrievedActivities.Add(activity);
                hadValue = true;
            }
            // The placeholder carries only the id, so it lets the roster detail still be chosen
            // when nothing has been recorded against it yet.
            if (!hadValue)
            {
                // For the benefit of the evaluation we need the roster detail id
                activity = new TimeAttendanceActivityTime();
                activity.RosterDetailId = id;
                retrievedActivities.Add(activity);
            }

            return retrievedActivities;
        }
        #endregion
    }
}
