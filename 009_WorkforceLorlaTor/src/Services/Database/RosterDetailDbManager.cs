using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;

using RENDALOR.Database.Core;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The shifts of the rosters in table RosterDetail (scheduled, clocked and actual times) and the
    /// sundries added to them in table RosterSundry. A shift's area is its roster's area.
    /// </summary>
    public class RosterDetailDbManager : BaseDBManager, IRosterDetailManager
    {
        /// <summary>
        /// The columns of the scheduled side (see AddTimes).
        /// </summary>
        private static readonly string[] ScheduledColumns = new[]
                                                            {
                                                                "SchedStartTime", "SchedEndTime", "SchedBreakStart1", "SchedBreakEnd1", "SchedBreakIsPaid1",
                                                                "SchedBreakStart2", "SchedBreakEnd2", "SchedBreakIsPaid2", "SchedBreakStart3", "SchedBreakEnd3",
                                                                "SchedBreakIsPaid3", "SchedEmployeeTypeId", "SchedClassificationCodeId", "SchedDutyCodeId"
                                                            };

        private static readonly string[] ActualColumns = new[]
                                                         {
                                                             "ActualStartTime", "ActualEndTime", "ActualBreakStart1", "ActualBreakEnd1", "ActualBreakIsPaid1",
                                                             "ActualBreakStart2", "ActualBreakEnd2", "ActualBreakIsPaid2", "ActualBreakStart3", "ActualBreakEnd3",
                                                             "ActualBreakIsPaid3", "ActualEmployeeTypeId", "ActualClassificationCodeId", "ActualDutyCodeId"
                                                         };

        public static readonly string[] Columns = new[]
                                                  {
                                                      "Id", "RosterId", "EmployeeId", "RosterDetailDate", "Status", "TillRequired", "IsApproved", "AuctionId",
                                                      "ClockStartTime", "ClockEndTime", "ClockBreakStart1", "ClockBreakEnd1", "ClockBreakStart2", "ClockBreakEnd2"
                                                  }.Concat(ScheduledColumns).Concat(ActualColumns).ToArray();

        public RosterDetailDbManager()
        {
        }

        public RosterDetailDbManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Reads a shift selected with "rd".ColumnSelectList(Columns), its roster's area with
        /// "a".ColumnSelectList(AreaDbManager.Columns), its employee with
        /// "emp".ColumnSelectList(EmployeeDbManager.Columns) and the descriptions of its duties as
        /// SchedDutyDescription and ActualDutyDescription.
        /// </summary>
        public static RosterDetail ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            var detail = new RosterDetail
                         {
                             Id = reader.ValueAs(mapping["Id"], Guid.Empty),
                             RosterId = reader.ValueAs(mapping["RosterId"], Guid.Empty),
                             RosterDetailDate = reader.ValueAs(mapping["RosterDetailDate"], DateTime.MinValue),
                             Employee = EmployeeDbManager.ReadCurrentDBEmployee("emp", reader),
                             Area = AreaDbManager.ReadCurrentAreaRecord("a", reader),
                             Status = reader.ValueAs(mapping["Status"], TimeAttendanceRosterDetailStatus.None),
                             UntilRequired = reader.ValueAs(mapping["TillRequired"], false),
                             IsApproved = reader.ValueAs(mapping["IsApproved"], false),
                             AuctionId = reader.ValueAs(mapping["AuctionId"], 0),
                             Scheduled = ReadTimes(reader, mapping, "Sched"),
                             Clock = ReadTimes(reader, mapping, "Clock"),
                             Actual = ReadTimes(reader, mapping, "Actual"),
                             ScheduledEmployeeTypeId = reader.ValueAs(mapping["SchedEmployeeTypeId"], Guid.Empty),
                             ScheduledClassificationCodeId = reader.ValueAs(mapping["SchedClassificationCodeId"], Guid.Empty),
                             ActualEmployeeTypeId = reader.ValueAs(mapping["ActualEmployeeTypeId"], Guid.Empty),
                             ActualClassificationCodeId = reader.ValueAs(mapping["ActualClassificationCodeId"], Guid.Empty)
                         };

            detail.ScheduledDutyCode.Id = reader.ValueAs(mapping["SchedDutyCodeId"], Guid.Empty);
            detail.ScheduledDutyCode.Description = DBUtilities.ValueAsString(reader, "SchedDutyDescription");
            detail.ActualDutyCode.Id = reader.ValueAs(mapping["ActualDutyCodeId"], Guid.Empty);
            detail.ActualDutyCode.Description = DBUtilities.ValueAsString(reader, "ActualDutyDescription");
            return detail;
        }

        /// <summary>
        /// One side's start, end and breaks (as many as the side has columns for).
        /// </summary>
        private static RosterDateTime ReadTimes(DbDataReader reader, DatabaseOrdinalMapping mapping, string side)
        {
            var times = new RosterDateTime();
            times.Clock.Start = reader.ValueAs(mapping[side + "StartTime"], DateTime.MinValue);
            times.Clock.End = reader.ValueAs(mapping[side + "EndTime"], DateTime.MinValue);

            RosterTimeSpan[] breaks = { times.Break1, times.Break2, times.Break3 };
            for (int i = 1; i <= breaks.Length && mapping[side + "BreakStart" + i] >= 0; i++)
            {
                breaks[i - 1].Start = reader.ValueAs(mapping[side + "BreakStart" + i], DateTime.MinValue);
                breaks[i - 1].End = reader.ValueAs(mapping[side + "BreakEnd" + i], DateTime.MinValue);

                if (mapping[side + "BreakIsPaid" + i] >= 0)
                {
                    breaks[i - 1].IsPaid = reader.ValueAs(mapping[side + "BreakIsPaid" + i], false);
                }
            }

            return times;
        }

        /// <summary>
        /// The shifts that match the condition, by date and start. condition adds its parameters to
        /// the command and returns the WHERE condition on RosterDetail rd, Roster r and Area a.
        /// </summary>
        private Collection<RosterDetail> RetrieveShifts(Func<DbCommand, string> condition)
        {
            return new Collection<RosterDetail>(this.ReadList(cmd => cmd.CommandText = "SELECT " + "rd".ColumnSelectList(Columns) + ", " + "a".ColumnSelectList(AreaDbManager.Columns) + ", " +
                                          "emp".ColumnSelectList(EmployeeDbManager.Columns) +
                                          @", sd.Description AS SchedDutyDescription, ad.Description AS ActualDutyDescription
                                            FROM RosterDetail rd
                                            INNER JOIN Roster r ON r.Id = rd.RosterId
                                            INNER JOIN Area a ON a.Id = r.AreaId
                                            LEFT JOIN Employee emp ON emp.Id = rd.EmployeeId
                                            LEFT JOIN Code sd ON sd.Id = rd.SchedDutyCodeId
                                            LEFT JOIN Code ad ON ad.Id = rd.ActualDutyCodeId
                                            WHERE " + condition(cmd) + " ORDER BY rd.RosterDetailDate, rd.SchedStartTime, rd.ActualStartTime",
                reader => new DatabaseOrdinalMapping(reader, "rd", Columns), ReadCurrentRow));
        }

        /// <summary>
        /// The parameters of one side's columns (ScheduledColumns or ActualColumns, side "Sched" or
        /// "Actual"): its times, employee type, classification and duty.
        /// </summary>
        private static void AddTimes(DbCommand cmd, string side, RosterDateTime times, Guid employeeTypeId, Guid classificationId, ICode duty)
        {
            cmd.CreateParameter("@" + side + "StartTime", DbType.DateTime, times.Clock.Start.NullIfDefault());
            cmd.CreateParameter("@" + side + "EndTime", DbType.DateTime, times.Clock.End.NullIfDefault());

            RosterTimeSpan[] breaks = { times.Break1, times.Break2, times.Break3 };
            for (int i = 1; i <= breaks.Length; i++)
            {
                cmd.CreateParameter("@" + side + "BreakStart" + i, DbType.DateTime, breaks[i - 1].Start.NullIfDefault());
                cmd.CreateParameter("@" + side + "BreakEnd" + i, DbType.DateTime, breaks[i - 1].End.NullIfDefault());
                cmd.CreateParameter("@" + side + "BreakIsPaid" + i, DbType.Boolean, breaks[i - 1].IsPaid);
            }

            cmd.CreateParameter("@" + side + "EmployeeTypeId", DbType.Guid, employeeTypeId.NullIfDefault());
            cmd.CreateParameter("@" + side + "ClassificationCodeId", DbType.Guid, classificationId.NullIfDefault());
            cmd.CreateParameter("@" + side + "DutyCodeId", DbType.Guid, duty.Id.NullIfDefault());
        }

        /// <summary>
        /// The parameters of the columns that every save of a shift writes: who works it, on which
        /// day of the week, its status and whether it runs until required.
        /// </summary>
        private static void AddShift(DbCommand cmd, Guid rosterDetailId, RosterDetail rosterDetail)
        {
            cmd.CreateParameter("@Id", DbType.Guid, rosterDetailId);
            cmd.CreateParameter("@EmployeeId", DbType.Guid, rosterDetail.Employee.Id.NullIfDefault());
            cmd.CreateParameter("@RosterDetailDate", DbType.Date, rosterDetail.RosterDetailDate.Date.NullIfDefault());
            cmd.CreateParameter("@DayOfWeekCodeId", DbType.Int32, (int)rosterDetail.RosterDetailDate.DayOfWeek + 1);
            cmd.CreateParameter("@Status", DbType.Int32, rosterDetail.Status);
            cmd.CreateParameter("@TillRequired", DbType.Boolean, rosterDetail.UntilRequired);
        }

        private static string SetList(IEnumerable<string> columns)
        {
            return string.Join(", ", columns.Select(o => o + "=@" + o).ToArray());
        }

        public void SetAuctionId(Guid rosterDetailId, int auctionId)
        {
            this.Execute("UPDATE RosterDetail SET AuctionId=@AuctionId WHERE Id=@Id", cmd =>
                {
                    cmd.CreateParameter("@Id", DbType.Guid, rosterDetailId);
                    cmd.CreateParameter("@AuctionId", DbType.Int32, auctionId.NullIfDefault());
                });
        }

        /// <summary>
        /// The shifts of the site's rosters from startDate to endDate.
        /// </summary>
        public IEnumerable<RosterDetail> RetrieveRosterDetail(Guid siteId, DateTime startDate, DateTime endDate)
        {
            return RetrieveShifts(cmd =>
                {
                    cmd.CreateParameter("@SiteId", DbType.Guid, siteId);
                    cmd.CreateParameter("@StartDate", DbType.Date, startDate.Date);
                    cmd.CreateParameter("@EndDate", DbType.Date, endDate.Date);
                    return "a.SiteId=@SiteId AND rd.RosterDetailDate BETWEEN @StartDate AND @EndDate";
                });
        }

        public IEnumerable<RosterDetail> RetrieveRosterDetail(IEnumerable<Guid> areaList, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        public EmployeeRosterNoteCollection RetrieveRosterNotes(Guid employeeId, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        public EmployeeRosterNoteCollection RetrieveRosterNotes(DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        public EmployeeRosterNote RetrieveRosterNotes(Employee employee, int year, int month)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds a sundry (a penalty of the Sundry classification) to the shift; returns its id.
        /// </summary>
        public Guid AddRosterSundry(Guid rosterDetailId, Guid penaltyId)
        {
            Guid id = Guid.NewGuid().ToComb();
            this.Execute("INSERT INTO RosterSundry (Id, RosterDetailId, PenaltyId) VALUES (@Id, @RosterDetailId, @PenaltyId)", cmd =>
                {
                    cmd.CreateParameter("@Id", DbType.Guid, id);
                    cmd.CreateParameter("@RosterDetailId", DbType.Guid, rosterDetailId);
                    cmd.CreateParameter("@PenaltyId", DbType.Guid, penaltyId);
                });
            return id;
        }

        public void RemoveRosterSundry(Guid id)
        {
            throw new NotSupportedException();
        }

        public void RemoveRosterSundry(Guid rosterDetailId, Guid penaltyId)
        {
            this.Execute("DELETE FROM RosterSundry WHERE RosterDetailId=@RosterDetailId AND PenaltyId=@PenaltyId", cmd =>
                {
                    cmd.CreateParameter("@RosterDetailId", DbType.Guid, rosterDetailId);
                    cmd.CreateParameter("@PenaltyId", DbType.Guid, penaltyId);
                });
        }

        /// <summary>
        /// Saves the shift as worked: its actual times, employee type, classification, duty and
        /// approval. The scheduled side stays as it was.
        /// </summary>
        public void UpdateActuals(Guid rosterDetailId, RosterDetail rosterDetail)
        {
            this.Execute(@"UPDATE RosterDetail SET EmployeeId=@EmployeeId, RosterDetailDate=@RosterDetailDate, DayOfWeekCodeId=@DayOfWeekCodeId,
                            Status=@Status, TillRequired=@TillRequired, IsApproved=@IsApproved, " + SetList(ActualColumns) + @"
                        WHERE Id=@Id", cmd =>
                {
                    AddShift(cmd, rosterDetailId, rosterDetail);
                    cmd.CreateParameter("@IsApproved", DbType.Boolean, rosterDetail.IsApproved);
                    AddTimes(cmd, "Actual", rosterDetail.Actual, rosterDetail.ActualEmployeeTypeId, rosterDetail.ActualClassificationCodeId, rosterDetail.ActualDutyCode);
                });
        }

        /// <summary>
        /// Saves the shift as scheduled: its scheduled times, employee type, classification and
        /// duty. The actual side and the approval stay as they were.
        /// </summary>
        public void UpdateScheduled(Guid rosterDetailId, RosterDetail rosterDetail)
        {
            this.Execute(@"UPDATE RosterDetail SET EmployeeId=@EmployeeId, RosterDetailDate=@RosterDetailDate, DayOfWeekCodeId=@DayOfWeekCodeId,
                            Status=@Status, TillRequired=@TillRequired, " + SetList(ScheduledColumns) + @"
                        WHERE Id=@Id", cmd =>
                {
                    AddShift(cmd, rosterDetailId, rosterDetail);
                    AddTimes(cmd, "Sched", rosterDetail.Scheduled, rosterDetail.ScheduledEmployeeTypeId, rosterDetail.ScheduledClassificationCodeId, rosterDetail.ScheduledDutyCode);
                });
        }

        public Collection<RosterDetail> RetrieveShiftsOnDay(Guid employeeId, DateTime endDate, int daysPrior)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<RosterDetail> RetrieveShiftsForRoster(Guid rosterId, Guid employeeId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The shifts of the roster.
        /// </summary>
        public Collection<RosterDetail> Retrieve(Guid rosterId)
        {
            return RetrieveShifts(cmd =>
                {
                    cmd.CreateParameter("@RosterId", DbType.Guid, rosterId);
                    return "rd.RosterId=@RosterId";
                });
        }

        public RosterDetail RetrieveRosterDetail(Guid rosterDetailId)
        {
            return RetrieveShifts(cmd =>
                {
                    cmd.CreateParameter("@Id", DbType.Guid, rosterDetailId);
                    return "rd.Id=@Id";
                }).FirstOrDefault();
        }

        public Collection<RosterDetail> RetrieveRosterDetail(Employee employee, DateTime rosterDate)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The employee's shifts in the areas that start (as scheduled or as worked) on the day of
        /// rosterDate.
        /// </summary>
        public IEnumerable<RosterDetail> RetrieveRosterDetailStartBased(IEnumerable<Guid> areaList, Employee employee, DateTime rosterDate)
        {
            Guid[] areas = areaList.ToArray();
            if (areas.Length == 0)
            {
                return new Collection<RosterDetail>();
            }

            return RetrieveShifts(cmd =>
                {
                    for (int i = 0; i < areas.Length; i++)
                    {
                        cmd.CreateParameter("@Area" + i, DbType.Guid, areas[i]);
                    }

                    cmd.CreateParameter("@EmployeeId", DbType.Guid, employee.Id);
                    cmd.CreateParameter("@DayStart", DbType.DateTime, rosterDate.Date);
                    cmd.CreateParameter("@DayEnd", DbType.DateTime, rosterDate.Date.AddDays(1));
                    return "rd.EmployeeId=@EmployeeId AND r.AreaId IN (" + string.Join(", ", areas.Select((o, i) => "@Area" + i).ToArray()) + @")
                            AND ((rd.SchedStartTime >= @DayStart AND rd.SchedStartTime < @DayEnd)
                                OR (rd.ActualStartTime >= @DayStart AND rd.ActualStartTime < @DayEnd))";
                });
        }

        public void Update(Guid rosterDetailId, RosterDetail rosterDetail)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds the shift to the roster under a new id, with both its scheduled and its actual side.
        /// </summary>
        public void Create(Roster roster, RosterDetail rosterDetail)
        {
            rosterDetail.Id = Guid.NewGuid().ToComb();
            rosterDetail.RosterId = roster.Id;

            this.Execute(@"INSERT INTO RosterDetail (
                            Id, RosterId, EmployeeId, RosterDetailDate, DayOfWeekCodeId, Status, TillRequired, IsApproved, AuctionId, " +
                            string.Join(", ", ScheduledColumns.Concat(ActualColumns).ToArray()) + @"
                        ) VALUES (
                            @Id, @RosterId, @EmployeeId, @RosterDetailDate, @DayOfWeekCodeId, @Status, @TillRequired, @IsApproved, @AuctionId, " +
                            string.Join(", ", ScheduledColumns.Concat(ActualColumns).Select(o => "@" + o).ToArray()) + @"
                        )", cmd =>
                {
                    AddShift(cmd, rosterDetail.Id, rosterDetail);
                    cmd.CreateParameter("@RosterId", DbType.Guid, roster.Id);
                    cmd.CreateParameter("@IsApproved", DbType.Boolean, rosterDetail.IsApproved);
                    cmd.CreateParameter("@AuctionId", DbType.Int32, rosterDetail.AuctionId.NullIfDefault());
                    AddTimes(cmd, "Sched", rosterDetail.Scheduled, rosterDetail.ScheduledEmployeeTypeId, rosterDetail.ScheduledClassificationCodeId, rosterDetail.ScheduledDutyCode);
                    AddTimes(cmd, "Actual", rosterDetail.Actual, rosterDetail.ActualEmployeeTypeId, rosterDetail.ActualClassificationCodeId, rosterDetail.ActualDutyCode);
                });
        }

        /// <summary>
        /// Removes the shift with its sundries.
        /// </summary>
        public void Delete(Guid id)
        {
            this.Execute(@"DELETE FROM RosterSundry WHERE RosterDetailId=@Id;
                      DELETE FROM RosterDetail WHERE Id=@Id", cmd => cmd.CreateParameter("@Id", DbType.Guid, id));
        }

        /// <summary>
        /// The shifts of the group's rosters from startDate to endDate.
        /// </summary>
        public IEnumerable<RosterDetail> RetrieveRosterDetailForGroup(Guid groupId, DateTime startDate, DateTime endDate)
        {
            return RetrieveShifts(cmd =>
                {
                    cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                    cmd.CreateParameter("@StartDate", DbType.Date, startDate.Date);
                    cmd.CreateParameter("@EndDate", DbType.Date, endDate.Date);
                    return "a.GroupId=@GroupId AND rd.RosterDetailDate BETWEEN @StartDate AND @EndDate";
                });
        }
    }
}
