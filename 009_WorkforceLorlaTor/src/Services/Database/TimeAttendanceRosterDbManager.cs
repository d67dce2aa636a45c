using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using log4net;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The timesheet side of roster shifts: the scheduled, clocked and actual times of each
    /// RosterDetail row (its area is that of its Roster; DayOfWeekCodeId is its date's day of the
    /// week, Sunday = 1, as the roster's DaysOfOperation bits count), its approval, and the sundries
    /// (RosterSundry) allowed on it. Clocks read from a time clock are kept in TimeAttendanceLog.
    /// A shift whose status is Locked or Cancelled is locked; a roster that a user is editing has
    /// IsUserLocked set.
    /// </summary>
    public class TimeAttendanceRosterDbManager : BaseDBManager, ITimeAttendanceRosterManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TimeAttendanceRosterDbManager));

        public static readonly string[] Columns = new string[] { "Id", "RosterId", "EmployeeId", "RosterDetailDate", "DayOfWeekCodeId", "Status",
            "TillRequired", "IsApproved", "ApproveDateTime", "ApprovingUserId", "AuctionId",
            "SchedStartTime", "SchedEndTime", "SchedBreakStart1", "SchedBreakEnd1", "SchedBreakStart2", "SchedBreakEnd2",
            "SchedBreakStart3", "SchedBreakEnd3", "SchedBreakIsPaid1", "SchedBreakIsPaid2", "SchedBreakIsPaid3",
            "SchedEmployeeTypeId", "SchedClassificationCodeId", "SchedDutyCodeId",
            "ClockStartTime", "ClockEndTime", "ClockBreakStart1", "ClockBreakEnd1", "ClockBreakStart2", "ClockBreakEnd2",
            "ActualStartTime", "ActualEndTime", "ActualBreakStart1", "ActualBreakEnd1", "ActualBreakStart2", "ActualBreakEnd2",
            "ActualBreakStart3", "ActualBreakEnd3", "ActualBreakIsPaid1", "ActualBreakIsPaid2", "ActualBreakIsPaid3",
            "ActualEmployeeTypeId", "ActualClassificationCodeId", "ActualDutyCodeId" };

        private static readonly string[] DescriptionColumn = new string[] { "Description" };

        public TimeAttendanceRosterDbManager()
        {
        }

        public TimeAttendanceRosterDbManager(string connectionString)
            : base(connectionString)
        {
        }

        #region Reading
        /// <summary>
        /// The shifts with their roster's area, their employee (only shifts that have one when
        /// employeeJoin is INNER), their duties' descriptions and the employee's calendar day (ce,
        /// with its day type dt) on the shift's date, whose leave is that of the shift.
        /// </summary>
        private static string SelectRosterDetails(string employeeJoin)
        {
            return "SELECT " + "rd".ColumnSelectList(Columns) + ", " + "e".ColumnSelectList(EmployeeDbManager.Columns) + ", " +
                "a".ColumnSelectList(AreaDbManager.Columns) + ", " + "schedDuty".ColumnSelectList(DescriptionColumn) + ", " +
                "actDuty".ColumnSelectList(DescriptionColumn) + ", " + "ce".ColumnSelectList(CalendarDbManager.EmployeeColumns) + ", " +
                "dt".ColumnSelectList(DayTypeDbManager.Columns) +
                @" FROM RosterDetail rd
                   INNER JOIN Roster r ON r.Id = rd.RosterId
                   INNER JOIN Area a ON a.Id = r.AreaId
                   " + employeeJoin + @" JOIN Employee e ON e.Id = rd.EmployeeId
                   LEFT JOIN Code schedDuty ON schedDuty.Id = rd.SchedDutyCodeId
                   LEFT JOIN Code actDuty ON actDuty.Id = rd.ActualDutyCodeId
                   LEFT JOIN CalendarEmployee ce ON ce.EmployeeId = rd.EmployeeId AND ce.CalendarDate = rd.RosterDetailDate
                   LEFT JOIN DayType dt ON dt.Id = ce.DayTypeId";
        }

        /// <summary>
        /// The leave of the calendar day read with the shift (see SelectRosterDetails).
        /// </summary>
        private static Leave ReadLeave(DbDataReader reader, DatabaseOrdinalMapping mapping, DatabaseOrdinalMapping dayTypeMapping)
        {
            Leave leave = new Leave
            {
                IsFullDay = reader.ValueAs(mapping["IsFullDay"], false),
                StartTime = reader.ValueAs(mapping["StartTime"], 0),
                EndTime = reader.ValueAs(mapping["EndTime"], 0),
                IsPaid = reader.ValueAs(mapping["IsPaid"], false),
                IsPaidInAdvance = reader.ValueAs(mapping["IsPaidInAdvance"], false),
                IsPaidInWeekending = reader.ValueAs(mapping["IsPaidInWeekending"], DateTime.MinValue),
                IsCertificateRequired = reader.ValueAs(mapping["IsCertificateRequired"], false)
            };
            if (!reader.IsDBNull(dayTypeMapping["Id"]))
            {
                leave.DayType = DayTypeDbManager.ReadCurrentRow(reader, dayTypeMapping);
            }
            leave.Area.Id = reader.ValueAs(mapping["AreaId"], Guid.Empty);
            return leave;
        }

        private static RosterTimeSpan ReadSpan(DbDataReader reader, DatabaseOrdinalMapping mapping, string start, string end, string isPaid)
        {
            RosterTimeSpan span = new RosterTimeSpan(reader.ValueAs(mapping[start], DateTime.MinValue), reader.ValueAs(mapping[end], DateTime.MinValue));
            if (isPaid != null)
            {
                span.IsPaid = reader.ValueAs(mapping[isPaid], false);
            }
            return span;
        }

        public static RosterDetail ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            RosterDetail detail = new RosterDetail
            {
                Id = reader.ValueAs(mapping["Id"], Guid.Empty),
                RosterId = reader.ValueAs(mapping["RosterId"], Guid.Empty),
                RosterDetailDate = reader.ValueAs(mapping["RosterDetailDate"], DateTime.MinValue),
                Status = reader.ValueAs(mapping["Status"], TimeAttendanceRosterDetailStatus.None),
                UntilRequired = reader.ValueAs(mapping["TillRequired"], false),
                IsApproved = reader.ValueAs(mapping["IsApproved"], false),
                ApproveDateTime = reader.ValueAs(mapping["ApproveDateTime"], DateTime.MinValue),
                AuctionId = reader.ValueAs(mapping["AuctionId"], 0),
                ScheduledEmployeeTypeId = reader.ValueAs(mapping["SchedEmployeeTypeId"], Guid.Empty),
                ScheduledClassificationCodeId = reader.ValueAs(mapping["SchedClassificationCodeId"], Guid.Empty),
                ActualEmployeeTypeId = reader.ValueAs(mapping["ActualEmployeeTypeId"], Guid.Empty),
                ActualClassificationCodeId = reader.ValueAs(mapping["ActualClassificationCodeId"], Guid.Empty)
            };

            Guid approvingUserId = reader.ValueAs(mapping["ApprovingUserId"], Guid.Empty);
            if (approvingUserId != Guid.Empty)
            {
                detail.ApprovingUser = new SecurityUser { Id = approvingUserId };
            }

            detail.IsLocked = detail.Status == TimeAttendanceRosterDetailStatus.Locked || detail.Status == TimeAttendanceRosterDetailStatus.Cancelled;

            detail.Scheduled.Clock = ReadSpan(reader, mapping, "SchedStartTime", "SchedEndTime", null);
            detail.Scheduled.Break1 = ReadSpan(reader, mapping, "SchedBreakStart1", "SchedBreakEnd1", "SchedBreakIsPaid1");
            detail.Scheduled.Break2 = ReadSpan(reader, mapping, "SchedBreakStart2", "SchedBreakEnd2", "SchedBreakIsPaid2");
            detail.Scheduled.Break3 = ReadSpan(reader, mapping, "SchedBreakStart3", "SchedBreakEnd3", "SchedBreakIsPaid3");

            detail.Clock.Clock = ReadSpan(reader, mapping, "ClockStartTime", "ClockEndTime", null);
            detail.Clock.Break1 = ReadSpan(reader, mapping, "ClockBreakStart1", "ClockBreakEnd1", null);
            detail.Clock.Break2 = ReadSpan(reader, mapping, "ClockBreakStart2", "ClockBreakEnd2", null);

            detail.Actual.Clock = ReadSpan(reader, mapping, "ActualStartTime", "ActualEndTime", null);
            detail.Actual.Break1 = ReadSpan(reader, mapping, "ActualBreakStart1", "ActualBreakEnd1", "ActualBreakIsPaid1");
            detail.Actual.Break2 = ReadSpan(reader, mapping, "ActualBreakStart2", "ActualBreakEnd2", "ActualBreakIsPaid2");
            detail.Actual.Break3 = ReadSpan(reader, mapping, "ActualBreakStart3", "ActualBreakEnd3", "ActualBreakIsPaid3");
            detail.Actual.IsApproved = detail.IsApproved;

            return detail;
        }

        /// <summary>
        /// Reads the rows of a query built on SelectRosterDetails.
        /// </summary>
        private Collection<RosterDetail> ReadRosterDetails(string sql, Action<DbCommand> addParameters)
        {
            return new Collection<RosterDetail>(this.ReadList(sql, addParameters, reader => new
            {
                Detail = new DatabaseOrdinalMapping(reader, "rd", Columns),
                SchedDuty = new DatabaseOrdinalMapping(reader, "schedDuty", DescriptionColumn),
                ActDuty = new DatabaseOrdinalMapping(reader, "actDuty", DescriptionColumn),
                CalendarDay = new DatabaseOrdinalMapping(reader, "ce", CalendarDbManager.EmployeeColumns),
                DayType = new DatabaseOrdinalMapping(reader, "dt", DayTypeDbManager.Columns)
            }, (reader, columns) =>
            {
                DatabaseOrdinalMapping mapping = columns.Detail;
                RosterDetail detail = ReadCurrentRow(reader, mapping);
                detail.Area = AreaDbManager.ReadCurrentAreaRecord("a", reader);
                if (reader.ValueAs(mapping["EmployeeId"], Guid.Empty) != Guid.Empty)
                {
                    detail.Employee = EmployeeDbManager.ReadCurrentDBEmployee("e", reader);
                }
                detail.ScheduledDutyCode.Id = reader.ValueAs(mapping["SchedDutyCodeId"], Guid.Empty);
                detail.ScheduledDutyCode.Description = reader.ValueAs(columns.SchedDuty["Description"], string.Empty);
                detail.ActualDutyCode.Id = reader.ValueAs(mapping["ActualDutyCodeId"], Guid.Empty);
                detail.ActualDutyCode.Description = reader.ValueAs(columns.ActDuty["Description"], string.Empty);
                if (!reader.IsDBNull(columns.CalendarDay["Id"]))
                {
                    detail.NotAvailable = ReadLeave(reader, columns.CalendarDay, columns.DayType);
                }
                return detail;
            }));
        }

        public RosterDetail Retrieve(Guid id)
        {
            return ReadRosterDetails(SelectRosterDetails("LEFT") + " WHERE rd.Id=@Id", cmd => cmd.CreateParameter("@Id", DbType.Guid, id)).FirstOrDefault();
        }

        /// <summary>
        /// The timesheet of a day: the employees' shifts on rosterDate in the areas that the user
        /// (whose id the caller passes as employeeId) may see.
        /// </summary>
        public Collection<RosterDetail> RetrieveList(Guid employeeId, DateTime rosterDate)
        {
            return ReadRosterDetails(SelectRosterDetails("INNER") +
                            @" INNER JOIN dbo.UserDepartments(@UserId) ud ON ud.AreaId = a.Id
                               WHERE rd.RosterDetailDate=@RosterDate
                               ORDER BY e.LastName, e.FirstName, rd.SchedStartTime", cmd =>
            {
                cmd.CreateParameter("@UserId", DbType.Guid, employeeId);
                cmd.CreateParameter("@RosterDate", DbType.Date, rosterDate.Date);
            });
        }

        /// <summary>
        /// The timesheet of a week: the employees' shifts of the site's rosters for the week ending
        /// in the areas that the user (whose id the caller passes as employeeId) may see.
        /// </summary>
        public IEnumerable<RosterDetail> RetrieveList(Guid siteId, Guid employeeId, DateTime weekending)
        {
            return ReadRosterDetails(SelectRosterDetails("INNER") +
                            @" INNER JOIN dbo.UserDepartments(@UserId) ud ON ud.AreaId = a.Id
                               WHERE r.WeekendingDate=@Weekending AND a.SiteId=@SiteId
                               ORDER BY e.LastName, e.FirstName, rd.RosterDetailDate, rd.SchedStartTime", cmd =>
            {
                cmd.CreateParameter("@UserId", DbType.Guid, employeeId);
                cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                cmd.CreateParameter("@SiteId", DbType.Guid, siteId);
            });
        }

        /// <summary>
        /// The rosters that a user has locked for editing.
        /// </summary>
        public IEnumerable<Guid> RetrieveLockedRosters()
        {
            return this.ReadList("SELECT Id FROM Roster WHERE IsUserLocked=1", null, reader => reader.ValueAs(0, Guid.Empty));
        }

        /// <summary>
        /// The grace period that applies to the shift: the employee's own, else that of the shift's
        /// area, else an empty one (Id Guid.Empty).
        /// </summary>
        public GracePeriod RetrieveGracePeriod(RosterDetail rosterDetail)
        {
            return this.ReadFirst("SELECT TOP 1 " + GracePeriodDbManager.Columns.ColumnSelectList() +
                            @" FROM GracePeriod
                               WHERE (RefCode=@EmployeeCode AND RefId=@EmployeeId) OR (RefCode=@AreaCode AND RefId=@AreaId)
                               ORDER BY RefCode DESC", cmd =>
            {
                cmd.CreateParameter("@EmployeeCode", DbType.Int32, GracePeriodReferenceCode.Employee);
                cmd.CreateParameter("@EmployeeId", DbType.Guid, rosterDetail.Employee.Id);
                cmd.CreateParameter("@AreaCode", DbType.Int32, GracePeriodReferenceCode.Area);
                cmd.CreateParameter("@AreaId", DbType.Guid, rosterDetail.Area.Id);
            }, reader => GracePeriodDbManager.ReadCurrentRow(reader, new DatabaseOrdinalMapping(reader, GracePeriodDbManager.Columns))) ?? new GracePeriod();
        }

        /// <summary>
        /// The shifts of the group's areas between the dates (inclusive) that have sundries.
        /// </summary>
        public IEnumerable<Guid> RetrieveRecordsWithSundries(Guid groupId, DateTime startDate, DateTime endDate)
        {
            return this.ReadList(@"SELECT DISTINCT RosterSundry.RosterDetailId FROM RosterSundry
                                            INNER JOIN RosterDetail rd ON rd.Id = RosterSundry.RosterDetailId
                                            INNER JOIN Roster r ON r.Id = rd.RosterId
                                            INNER JOIN Area a ON a.Id = r.AreaId
                                            WHERE a.GroupId=@GroupId AND rd.RosterDetailDate BETWEEN @StartDate AND @EndDate", cmd =>
            {
                cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                cmd.CreateParameter("@StartDate", DbType.Date, startDate.Date);
                cmd.CreateParameter("@EndDate", DbType.Date, endDate.Date);
            }, reader => reader.ValueAs(0, Guid.Empty));
        }
        #endregion

        #region Writing
        private static void CreateDetailParameters(DbCommand cmd, Guid id, RosterDetail detail)
        {
            cmd.CreateParameter("@Id", DbType.Guid, id);
            cmd.CreateParameter("@RosterId", DbType.Guid, detail.RosterId);
            cmd.CreateParameter("@EmployeeId", DbType.Guid, detail.Employee == null ? null : detail.Employee.Id.NullIfDefault());
            cmd.CreateParameter("@RosterDetailDate", DbType.Date, detail.RosterDetailDate.Date);
            cmd.CreateParameter("@DayOfWeekCodeId", DbType.Int32, (int)detail.RosterDetailDate.DayOfWeek + 1);
            cmd.CreateParameter("@Status", DbType.Int32, detail.Status);
            cmd.CreateParameter("@TillRequired", DbType.Boolean, detail.UntilRequired);
            cmd.CreateParameter("@IsApproved", DbType.Boolean, detail.IsApproved);
            cmd.CreateParameter("@ApproveDateTime", DbType.DateTime, detail.ApproveDateTime.NullIfDefault());
            cmd.CreateParameter("@ApprovingUserId", DbType.Guid, detail.ApprovingUser == null ? null : detail.ApprovingUser.Id.NullIfDefault());
            cmd.CreateParameter("@AuctionId", DbType.Int32, detail.AuctionId.NullIfDefault());

            CreateSpanParameters(cmd, "@SchedStartTime", "@SchedEndTime", null, detail.Scheduled.Clock);
            CreateSpanParameters(cmd, "@SchedBreakStart1", "@SchedBreakEnd1", "@SchedBreakIsPaid1", detail.Scheduled.Break1);
            CreateSpanParameters(cmd, "@SchedBreakStart2", "@SchedBreakEnd2", "@SchedBreakIsPaid2", detail.Scheduled.Break2);
            CreateSpanParameters(cmd, "@SchedBreakStart3", "@SchedBreakEnd3", "@SchedBreakIsPaid3", detail.Scheduled.Break3);
            cmd.CreateParameter("@SchedEmployeeTypeId", DbType.Guid, detail.ScheduledEmployeeTypeId.NullIfDefault());
            cmd.CreateParameter("@SchedClassificationCodeId", DbType.Guid, detail.ScheduledClassificationCodeId.NullIfDefault());
            cmd.CreateParameter("@SchedDutyCodeId", DbType.Guid, detail.ScheduledDutyCode.Id.NullIfDefault());

            CreateSpanParameters(cmd, "@ClockStartTime", "@ClockEndTime", null, detail.Clock.Clock);
            CreateSpanParameters(cmd, "@ClockBreakStart1", "@ClockBreakEnd1", null, detail.Clock.Break1);
            CreateSpanParameters(cmd, "@ClockBreakStart2", "@ClockBreakEnd2", null, detail.Clock.Break2);

            CreateSpanParameters(cmd, "@ActualStartTime", "@ActualEndTime", null, detail.Actual.Clock);
            CreateSpanParameters(cmd, "@ActualBreakStart1", "@ActualBreakEnd1", "@ActualBreakIsPaid1", detail.Actual.Break1);
            CreateSpanParameters(cmd, "@ActualBreakStart2", "@ActualBreakEnd2", "@ActualBreakIsPaid2", detail.Actual.Break2);
            CreateSpanParameters(cmd, "@ActualBreakStart3", "@ActualBreakEnd3", "@ActualBreakIsPaid3", detail.Actual.Break3);
            cmd.CreateParameter("@ActualEmployeeTypeId", DbType.Guid, detail.ActualEmployeeTypeId.NullIfDefault());
            cmd.CreateParameter("@ActualClassificationCodeId", DbType.Guid, detail.ActualClassificationCodeId.NullIfDefault());
            cmd.CreateParameter("@ActualDutyCodeId", DbType.Guid, detail.ActualDutyCode.Id.NullIfDefault());
        }

        private static void CreateSpanParameters(DbCommand cmd, string start, string end, string isPaid, RosterTimeSpan span)
        {
            cmd.CreateParameter(start, DbType.DateTime, span.Start.NullIfDefault());
            cmd.CreateParameter(end, DbType.DateTime, span.End.NullIfDefault());
            if (isPaid != null)
            {
                cmd.CreateParameter(isPaid, DbType.Boolean, span.IsPaid);
            }
        }

        /// <summary>
        /// Inserts the shift under a new Id; a shift without a roster goes into its area's roster
        /// of the week (see CheckRosterExists).
        /// </summary>
        public void Create(RosterDetail rosterDetail)
        {
            if (rosterDetail.RosterId == Guid.Empty)
            {
                CheckRosterExists(rosterDetail);
            }

            rosterDetail.Id = Guid.NewGuid().ToComb();
            this.Execute("INSERT INTO RosterDetail (" + Columns.ColumnSelectList() + ") VALUES (" +
                            string.Join(", ", Columns.Select(o => "@" + o).ToArray()) + ")", cmd => CreateDetailParameters(cmd, rosterDetail.Id, rosterDetail));
        }

        public void Update(Guid id, RosterDetail rosterDetail)
        {
            this.Execute("UPDATE RosterDetail SET " +
                            string.Join(", ", Columns.Where(o => o != "Id").Select(o => o + "=@" + o).ToArray()) +
                            " WHERE Id=@Id", cmd => CreateDetailParameters(cmd, id, rosterDetail));
        }

        public void Delete(Guid id)
        {
            this.Execute("DELETE FROM RosterDetail WHERE Id=@Id", cmd => cmd.CreateParameter("@Id", DbType.Guid, id));
        }

        /// <summary>
        /// Keeps a clock read from a time clock and applies it to the employee's shift: the employee
        /// whose FaceID number (AlvotoFaceId) the record carries as its payroll number, in the
        /// employee's default area where that is an area of the kiosk (TerminalName) that read it,
        /// on the shift that LoadCurrentRosterDetail finds for the clock. A clock that finds no
        /// shift is only kept.
        /// </summary>
        public void Create(TimeAttendanceLog record)
        {
            this.Execute(@"INSERT INTO TimeAttendanceLog (ActivityDateTime, ActivityType, PayrollNumber, TerminalName, ApplicationCode)
                                            VALUES (@ActivityDateTime, @ActivityType, @PayrollNumber, @TerminalName, @ApplicationCode)", cmd =>
            {
                cmd.CreateParameter("@ActivityDateTime", DbType.DateTime, record.ActivityDateTime.NullIfDefault());
                cmd.CreateParameter("@ActivityType", DbType.Int32, record.ActivityType);
                cmd.CreateParameter("@PayrollNumber", DbType.String, record.PayrollNumber);
                cmd.CreateParameter("@TerminalName", DbType.String, record.TerminalName);
                cmd.CreateParameter("@ApplicationCode", DbType.String, record.ApplicationCode);
            });

            Guid employeeId = Guid.Empty;
            Guid areaId = Guid.Empty;
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"SELECT TOP 1 f.EmployeeId, e.DefaultAreaId FROM AlvotoFaceId f
                                            INNER JOIN Employee e ON e.Id = f.EmployeeId
                                            INNER JOIN KioskArea ka ON ka.AreaId = e.DefaultAreaId
                                            INNER JOIN KioskParam k ON k.Id = ka.KioskId
                                            WHERE CAST(f.FaceId AS varchar(20))=@PayrollNumber AND k.Name=@TerminalName";
                        cmd.CreateParameter("@PayrollNumber", DbType.String, record.PayrollNumber);
                        cmd.CreateParameter("@TerminalName", DbType.String, record.TerminalName);
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                employeeId = reader.ValueAs(0, Guid.Empty);
                                areaId = reader.ValueAs(1, Guid.Empty);
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
            if (employeeId == Guid.Empty)
            {
                return;
            }

            RosterDetail detail = LoadCurrentRosterDetail(employeeId, areaId, record.ActivityDateTime, record.ActivityType);
            if (detail == null)
            {
                log.WarnFormat("No shift of employee {0} for the clock at {1}", employeeId, record.ActivityDateTime);
                return;
            }
            switch (record.ActivityType)
            {
                case TimeAttendanceType.ClockOn:
                    StartShift(detail, record.ActivityDateTime);
                    break;
                case TimeAttendanceType.ClockOff:
                    EndShift(detail, record.ActivityDateTime);
                    break;
                case TimeAttendanceType.BreakStart:
                    StartBreak(detail, record.ActivityDateTime, (detail.Clock.Break1.Start == DateTime.MinValue ? detail.Scheduled.Break1 : detail.Scheduled.Break2).IsPaid);
                    break;
                case TimeAttendanceType.BreakEnd:
                    EndBreak(detail, record.ActivityDateTime);
                    break;
            }
        }

        /// <summary>
        /// The shift of the employee in the area that a clock of the given type at rosterDate
        /// belongs to (see TimeAttendanceActivityListBuilder.RetrieveCurrentRosterDetail), or null.
        /// </summary>
        public RosterDetail LoadCurrentRosterDetail(Guid employeeId, Guid areaId, DateTime rosterDate, TimeAttendanceType activityType)
        {
            Guid id = new TimeAttendanceActivityListBuilder(new AreaDbManager(ConnectionString), ConnectionString).RetrieveCurrentRosterDetail(employeeId, areaId, rosterDate, activityType);
            return id == Guid.Empty ? null : Retrieve(id);
        }

        /// <summary>
        /// Clocks the shift on: the clocked and the actual start.
        /// </summary>
        public void StartShift(RosterDetail rosterDetail, DateTime activityDateTime)
        {
            rosterDetail.Clock.Clock.Start = activityDateTime;
            rosterDetail.Actual.Clock.Start = activityDateTime;
            Update(rosterDetail.Id, rosterDetail);
        }

        /// <summary>
        /// Clocks the shift off: the clocked and the actual end.
        /// </summary>
        public void EndShift(RosterDetail rosterDetail, DateTime activityDateTime)
        {
            rosterDetail.Clock.Clock.End = activityDateTime;
            rosterDetail.Actual.Clock.End = activityDateTime;
            Update(rosterDetail.Id, rosterDetail);
        }

        /// <summary>
        /// Starts the first clocked break not yet started (of the two a clock keeps), clocked and actual.
        /// </summary>
        public void StartBreak(RosterDetail rosterDetail, DateTime activityDateTime, bool isBreakPaid)
        {
            if (rosterDetail.Clock.Break1.Start == DateTime.MinValue)
            {
                rosterDetail.Clock.Break1.Start = activityDateTime;
                rosterDetail.Actual.Break1.Start = activityDateTime;
                rosterDetail.Actual.Break1.IsPaid = isBreakPaid;
            }
            else if (rosterDetail.Clock.Break2.Start == DateTime.MinValue)
            {
                rosterDetail.Clock.Break2.Start = activityDateTime;
                rosterDetail.Actual.Break2.Start = activityDateTime;
                rosterDetail.Actual.Break2.IsPaid = isBreakPaid;
            }
            Update(rosterDetail.Id, rosterDetail);
        }

        /// <summary>
        /// Ends the clocked break that was started and not ended, clocked and actual.
        /// </summary>
        public void EndBreak(RosterDetail rosterDetail, DateTime activityDateTime)
        {
            if (rosterDetail.Clock.Break1.Start != DateTime.MinValue && rosterDetail.Clock.Break1.End == DateTime.MinValue)
            {
                rosterDetail.Clock.Break1.End = activityDateTime;
                rosterDetail.Actual.Break1.End = activityDateTime;
            }
            else if (rosterDetail.Clock.Break2.Start != DateTime.MinValue && rosterDetail.Clock.Break2.End == DateTime.MinValue)
            {
                rosterDetail.Clock.Break2.End = activityDateTime;
                rosterDetail.Actual.Break2.End = activityDateTime;
            }
            Update(rosterDetail.Id, rosterDetail);
        }

        /// <summary>
        /// Gives a new shift (RosterId Guid.Empty) a roster: see ForceRoster; a roster made for it
        /// is Inactive until the shift is saved.
        /// </summary>
        public void CheckRosterExists(RosterDetail rosterDetail)
        {
            ForceRoster(rosterDetail, RosterStatus.Inactive);
        }

        /// <summary>
        /// Makes sure that the shift's roster exists: a shift whose roster is missing goes into the
        /// roster of its area that covers its date, or into a new one of the given status for the
        /// week ending (by the group's start day of the week) on or after that date.
        /// </summary>
        public void ForceRoster(RosterDetail rosterDetail, RosterStatus rosterStatus)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "SELECT COUNT(*) FROM Roster WHERE Id=@Id";
                        cmd.CreateParameter("@Id", DbType.Guid, rosterDetail.RosterId);
                        if (Convert.ToInt32(cmd.ExecuteScalar(), System.Globalization.CultureInfo.InvariantCulture) > 0)
                        {
                            return;
                        }
                    }

                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"SELECT TOP 1 Id FROM Roster
                                            WHERE AreaId=@AreaId AND WeekStartingDate<=@RosterDate AND WeekendingDate>=@RosterDate
                                            ORDER BY WeekendingDate";
                        cmd.CreateParameter("@AreaId", DbType.Guid, rosterDetail.Area.Id);
                        cmd.CreateParameter("@RosterDate", DbType.Date, rosterDetail.RosterDetailDate.Date);
                        object rosterId = cmd.ExecuteScalar();
                        if (rosterId != null && rosterId != DBNull.Value)
                        {
                            rosterDetail.RosterId = rosterId is Guid ? (Guid)rosterId : new Guid(rosterId.ToString());
                            return;
                        }
                    }

                    IConfiguration siteConfiguration = new WorkforceDatabaseConfiguration(ConnectionString, rosterDetail.Area.GroupId);
                    DateTime weekending = DateUtilities.Weekending(rosterDetail.RosterDetailDate.Date, siteConfiguration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek));
                    Guid newRosterId = Guid.NewGuid().ToComb();
                    log.DebugFormat("Creating roster {0} of area {1} for the week ending {2:d}", newRosterId, rosterDetail.Area.Id, weekending);

                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"INSERT INTO Roster (Id, AreaId, WeekStartingDate, WeekendingDate, RosterStatusCodeId)
                                            VALUES (@Id, @AreaId, @WeekStartingDate, @WeekendingDate, @RosterStatusCodeId)";
                        cmd.CreateParameter("@Id", DbType.Guid, newRosterId);
                        cmd.CreateParameter("@AreaId", DbType.Guid, rosterDetail.Area.Id);
                        cmd.CreateParameter("@WeekStartingDate", DbType.Date, weekending.AddDays(-6));
                        cmd.CreateParameter("@WeekendingDate", DbType.Date, weekending);
                        cmd.CreateParameter("@RosterStatusCodeId", DbType.Int32, rosterStatus);
                        cmd.ExecuteNonQuery();
                    }
                    rosterDetail.RosterId = newRosterId;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Adds a sundry (an allowance penalty) to the shift; returns the Id of the new RosterSundry.
        /// </summary>
        public Guid AddRosterSundry(Guid rosterDetailId, Guid penaltyId)
        {
            return new RosterDetailDbManager(ConnectionString).AddRosterSundry(rosterDetailId, penaltyId);
        }

        public void ClearRosterSundries(Guid rosterDetailId)
        {
            this.Execute("DELETE FROM RosterSundry WHERE RosterDetailId=@RosterDetailId", cmd => cmd.CreateParameter("@RosterDetailId", DbType.Guid, rosterDetailId));
        }
        #endregion

        #region Not called by the program
        public void StartShift(KioskActivityRequest request)
        {
            throw new NotSupportedException();
        }

        public void EndShift(KioskActivityRequest request)
        {
            throw new NotSupportedException();
        }

        public void StartBreak(KioskActivityRequest request)
        {
            throw new NotSupportedException();
        }

        public void EndBreak(KioskActivityRequest request)
        {
            throw new NotSupportedException();
        }

        public void ManualBreak(Guid rosterDetailId, int breakNumber, KioskBreakRequest breakRequest)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<RosterDetail> RetrieveClockedOnList(Guid rosterId, DateTime date)
        {
            throw new NotSupportedException();
        }

        public RosterDetail CurrentShift(DateTime rosterDateTime, Guid employeeId, Guid siteId)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid rosterId, Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public Collection<RosterDetail> RetrieveList(Guid rosterId)
        {
            throw new NotSupportedException();
        }

        public Collection<RosterDetail> RetrieveList(Guid employeeId, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        public Collection<RosterDetail> RetrieveAvailableShiftsForKiosk(Guid employeeId, Guid kioskId, DateTime rosterDateTime)
        {
            throw new NotSupportedException();
        }

        public bool HasShift(Guid employeeId, DateTime weekending, PrintSchedule schedule, Guid siteId)
        {
            throw new NotSupportedException();
        }

        public bool HasShift(Guid employeeId, DateTime shiftDate, DateTime weekending, PrintSchedule schedule, Guid siteId)
        {
            throw new NotSupportedException();
        }

        public bool HasSundries(RosterDetail rosterDetail)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
