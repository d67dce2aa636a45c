using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;

using RENDALOR.Database.Core;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Rosters (also schedules, templates and shift sets) in table Roster, each of one area for one
    /// week; their shifts are kept by RosterDetailDbManager.
    /// </summary>
    public class RosterDbManager : BaseDBManager, IRosterManager
    {
        public static readonly string[] Columns = new[]
                                                  {
                                                      "Id", "AreaId", "Description", "Notes", "WeekendingDate", "RosterStatusCodeId",
                                                      "IsActive", "IsActivated", "IsUserLocked", "StandardWorkingWeek", "BasedUponRosterId",
                                                      "TargetWageCostPct", "TargetWageAmount", "TargetApplyTypeId", "TargetAvgAge",
                                                      "DaysOfOperation", "OperationalMinutes", "AreaStartOfDay", "RevenueAmount"
                                                  };

        public RosterDbManager()
        {
        }

        public RosterDbManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Reads a roster selected with "r".ColumnSelectList(Columns) and its area selected with
        /// "a".ColumnSelectList(AreaDbManager.Columns).
        /// </summary>
        public static Roster ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new Roster
                   {
                       Id = reader.ValueAs(mapping["Id"], Guid.Empty),
                       Area = AreaDbManager.ReadCurrentAreaRecord("a", reader),
                       Description = reader.ValueAs(mapping["Description"], string.Empty),
                       Notes = reader.ValueAs(mapping["Notes"], string.Empty),
                       Weekending = reader.ValueAs(mapping["WeekendingDate"], DateTime.MinValue),
                       RosterStatus = reader.ValueAs(mapping["RosterStatusCodeId"], RosterStatus.None),
                       IsActive = reader.ValueAs(mapping["IsActive"], false),
                       IsActivated = reader.ValueAs(mapping["IsActivated"], false),
                       IsUserLocked = reader.ValueAs(mapping["IsUserLocked"], false),
                       StandardWorkingWeek = reader.ValueAs(mapping["StandardWorkingWeek"], 0),
                       BasedUponRosterId = reader.ValueAs(mapping["BasedUponRosterId"], Guid.Empty),
                       TargetWageCostPercent = reader.ValueAs(mapping["TargetWageCostPct"], 0m),
                       TargetWageAmount = reader.ValueAs(mapping["TargetWageAmount"], 0m),
                       TargetApplyTypeId = reader.ValueAs(mapping["TargetApplyTypeId"], default(TargetType)),
                       TargetAverageAge = reader.ValueAs(mapping["TargetAvgAge"], 0),
                       DaysOfOperation = reader.ValueAs(mapping["DaysOfOperation"], 0),
                       OperationalMinutes = reader.ValueAs(mapping["OperationalMinutes"], 0),
                       AreaStartOfDay = reader.ValueAs(mapping["AreaStartOfDay"], DateTime.MinValue),
                       RevenueAmount = reader.ValueAs(mapping["RevenueAmount"], 0m)
                   };
        }

        /// <summary>
        /// The rosters (with their areas) that match the condition, latest week first. condition
        /// adds its parameters to the command and returns the WHERE condition.
        /// </summary>
        private Collection<Roster> RetrieveRosters(Func<DbCommand, string> condition)
        {
            return new Collection<Roster>(this.ReadList(cmd => cmd.CommandText = "SELECT " + "r".ColumnSelectList(Columns) + ", " + "a".ColumnSelectList(AreaDbManager.Columns) +
                                          @" FROM Roster r INNER JOIN Area a ON a.Id = r.AreaId
                                            WHERE " + condition(cmd) + " ORDER BY r.WeekendingDate DESC, r.Description",
                reader => new DatabaseOrdinalMapping(reader, "r", Columns), ReadCurrentRow));
        }

        /// <summary>
        /// "r.RosterStatusCodeId IN (@Status0, ...)" with a parameter for each status; no condition
        /// (all statuses) when none is given.
        /// </summary>
        private static string StatusCondition(DbCommand cmd, RosterStatus[] status)
        {
            if (status == null || status.Length == 0)
            {
                return string.Empty;
            }

            for (int i = 0; i < status.Length; i++)
            {
                cmd.CreateParameter("@Status" + i, DbType.Int32, status[i]);
            }

            return " AND r.RosterStatusCodeId IN (" + string.Join(", ", status.Select((o, i) => "@Status" + i).ToArray()) + ")";
        }

        private void SetStatus(Roster roster, RosterStatus status, bool isActivated)
        {
            this.Execute("UPDATE Roster SET RosterStatusCodeId=@RosterStatus, IsActivated=@IsActivated WHERE Id=@Id", cmd =>
                {
                    cmd.CreateParameter("@Id", DbType.Guid, roster.Id);
                    cmd.CreateParameter("@RosterStatus", DbType.Int32, status);
                    cmd.CreateParameter("@IsActivated", DbType.Boolean, isActivated);
                });

            roster.RosterStatus = status;
            roster.IsActivated = isActivated;
        }

        private void SetUserLock(Roster roster, bool isUserLocked)
        {
            this.Execute("UPDATE Roster SET IsUserLocked=@IsUserLocked WHERE Id=@Id", cmd =>
                {
                    cmd.CreateParameter("@Id", DbType.Guid, roster.Id);
                    cmd.CreateParameter("@IsUserLocked", DbType.Boolean, isUserLocked);
                });

            roster.IsUserLocked = isUserLocked;
        }

        /// <summary>
        /// Completes the roster; lockCompleted also locks it against changes (see LockRoster).
        /// </summary>
        public void Complete(Roster roster, bool lockCompleted)
        {
            SetStatus(roster, RosterStatus.Completed, roster.IsActivated);

            if (lockCompleted)
            {
                LockRoster(roster);
            }
        }

        /// <summary>
        /// The roster is being worked: its actual times count from now on.
        /// </summary>
        public void Activate(Roster roster)
        {
            SetStatus(roster, RosterStatus.BeingWorked, true);
        }

        /// <summary>
        /// The roster goes back to being a schedule.
        /// </summary>
        public void DeActivate(Roster roster)
        {
            SetStatus(roster, RosterStatus.Schedule, false);
        }

        public WeeklyRosterStatus RetrieveRosterCycleStatus(Guid groupId, DateTime firstWeekending, DateTime lastWeekending)
        {
            return RetrieveRosterCycleStatus(groupId, Guid.Empty, firstWeekending, lastWeekending);
        }

        /// <summary>
        /// The state of the weekly rosters (not templates or shift sets) of the group, or of one of
        /// its sites, whose weeks end from firstWeekending to lastWeekending: none, all completed,
        /// being worked (any activated or completed), or else being scheduled.
        /// </summary>
        public WeeklyRosterStatus RetrieveRosterCycleStatus(Guid groupId, Guid siteId, DateTime firstWeekending, DateTime lastWeekending)
        {
            return this.Run(@"SELECT COUNT(*) AS Rosters,
                                                SUM(CASE WHEN r.RosterStatusCodeId = @Completed THEN 1 ELSE 0 END) AS Completed,
                                                SUM(CASE WHEN r.RosterStatusCodeId = @Completed OR r.IsActivated = 1 THEN 1 ELSE 0 END) AS Worked
                                            FROM Roster r INNER JOIN Area a ON a.Id = r.AreaId
                                            WHERE a.GroupId=@GroupId AND (@SiteId IS NULL OR a.SiteId=@SiteId)
                                            AND r.WeekendingDate BETWEEN @FirstWeekending AND @LastWeekending
                                            AND r.RosterStatusCodeId NOT IN (@Template, @Shift)", cmd =>
            {
                cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                cmd.CreateParameter("@SiteId", DbType.Guid, siteId.NullIfDefault());
                cmd.CreateParameter("@FirstWeekending", DbType.Date, firstWeekending.Date);
                cmd.CreateParameter("@LastWeekending", DbType.Date, lastWeekending.Date);
                cmd.CreateParameter("@Completed", DbType.Int32, RosterStatus.Completed);
                cmd.CreateParameter("@Template", DbType.Int32, RosterStatus.Template);
                cmd.CreateParameter("@Shift", DbType.Int32, RosterStatus.Shift);
            }, cmd =>
            {
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    reader.Read();
                    int rosters = reader.ValueAs(0, 0);
                    int completed = reader.ValueAs(1, 0);
                    int worked = reader.ValueAs(2, 0);

                    if (rosters == 0) return WeeklyRosterStatus.NotStarted;
                    if (completed == rosters) return WeeklyRosterStatus.Completed;
                    if (worked > 0) return WeeklyRosterStatus.Activated;
                    return WeeklyRosterStatus.Pending;
                }
            });
        }

        public Collection<Roster> RetrieveAreaList(Guid areaId, DateTime weekending, params RosterStatus[] status)
        {
            return RetrieveRosters(cmd =>
                {
                    cmd.CreateParameter("@AreaId", DbType.Guid, areaId);
                    cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                    return "r.AreaId=@AreaId AND r.WeekendingDate=@Weekending" + StatusCondition(cmd, status);
                });
        }

        public Collection<Roster> RetrieveAreaList(Guid areaId, params RosterStatus[] status)
        {
            return RetrieveRosters(cmd =>
                {
                    cmd.CreateParameter("@AreaId", DbType.Guid, areaId);
                    return "r.AreaId=@AreaId" + StatusCondition(cmd, status);
                });
        }

        /// <summary>
        /// The group's rosters of the week.
        /// </summary>
        public Collection<Roster> RetrieveList(Guid groupId, DateTime weekending)
        {
            return RetrieveRosters(cmd =>
                {
                    cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                    cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                    return "a.GroupId=@GroupId AND r.WeekendingDate=@Weekending";
                });
        }

        /// <summary>
        /// The rosters of the week of one of the group's sites.
        /// </summary>
        public IEnumerable<Roster> RetrieveList(Guid groupId, Guid siteId, DateTime weekending)
        {
            return RetrieveRosters(cmd =>
                {
                    cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                    cmd.CreateParameter("@SiteId", DbType.Guid, siteId);
                    cmd.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                    return "a.GroupId=@GroupId AND a.SiteId=@SiteId AND r.WeekendingDate=@Weekending";
                });
        }

        public Collection<Roster> RetrieveList(Guid groupId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The group's rosters of the given status, of every week.
        /// </summary>
        public Collection<Roster> RetrieveList(Guid groupId, RosterStatus status)
        {
            return RetrieveRosters(cmd =>
                {
                    cmd.CreateParameter("@GroupId", DbType.Guid, groupId);
                    cmd.CreateParameter("@RosterStatus", DbType.Int32, status);
                    return "a.GroupId=@GroupId AND r.RosterStatusCodeId=@RosterStatus";
                });
        }

        /// <summary>
        /// RosterSummary holds nothing yet, so there is nothing to read into it.
        /// </summary>
        public RosterSummary RetrieveRosterSummary(Area site, Guid groupId, DateTime weekending, int numberOfWeeks)
        {
            return new RosterSummary();
        }

        /// <summary>
        /// Inserts the roster under a new id.
        /// </summary>
        public void Create(Roster roster)
        {
            roster.Id = Guid.NewGuid().ToComb();

            this.Execute(@"INSERT INTO Roster (
                            Id, AreaId, Description, Notes, WeekStartingDate, WeekendingDate, RosterStatusCodeId, IsActive, IsActivated,
                            IsUserLocked, StandardWorkingWeek, BasedUponRosterId, TargetWageCostPct, TargetWageAmount, TargetApplyTypeId,
                            TargetAvgAge, DaysOfOperation, OperationalMinutes, AreaStartOfDay, RevenueAmount
                        ) VALUES (
                            @Id, @AreaId, @Description, @Notes, @WeekStartingDate, @WeekendingDate, @RosterStatus, @IsActive, @IsActivated,
                            @IsUserLocked, @StandardWorkingWeek, @BasedUponRosterId, @TargetWageCostPct, @TargetWageAmount, @TargetApplyTypeId,
                            @TargetAvgAge, @DaysOfOperation, @OperationalMinutes, @AreaStartOfDay, @RevenueAmount
                        )", cmd =>
                {
                    AddParameters(cmd, roster.Id, roster);
                    cmd.CreateParameter("@AreaId", DbType.Guid, roster.Area.Id);
                    cmd.CreateParameter("@WeekStartingDate", DbType.Date, roster.Weekstarting.NullIfDefault());
                    cmd.CreateParameter("@WeekendingDate", DbType.Date, roster.Weekending.NullIfDefault());
                    cmd.CreateParameter("@IsActivated", DbType.Boolean, roster.IsActivated);
                    cmd.CreateParameter("@IsUserLocked", DbType.Boolean, roster.IsUserLocked);
                    cmd.CreateParameter("@BasedUponRosterId", DbType.Guid, roster.BasedUponRosterId.NullIfDefault());
                });
        }

        /// <summary>
        /// The parameters of the columns that Create and Update both write.
        /// </summary>
        private static void AddParameters(DbCommand cmd, Guid rosterId, Roster roster)
        {
            cmd.CreateParameter("@Id", DbType.Guid, rosterId);
            cmd.CreateParameter("@Description", DbType.String, roster.Description);
            cmd.CreateParameter("@Notes", DbType.String, roster.Notes);
            cmd.CreateParameter("@RosterStatus", DbType.Int32, roster.RosterStatus);
            cmd.CreateParameter("@IsActive", DbType.Boolean, roster.IsActive);
            cmd.CreateParameter("@StandardWorkingWeek", DbType.Int32, roster.StandardWorkingWeek);
            cmd.CreateParameter("@TargetWageCostPct", DbType.Decimal, roster.TargetWageCostPercent);
            cmd.CreateParameter("@TargetWageAmount", DbType.Currency, roster.TargetWageAmount);
            cmd.CreateParameter("@TargetApplyTypeId", DbType.Int32, roster.TargetApplyTypeId);
            cmd.CreateParameter("@TargetAvgAge", DbType.Int32, roster.TargetAverageAge);
            cmd.CreateParameter("@DaysOfOperation", DbType.Int32, roster.DaysOfOperation);
            cmd.CreateParameter("@OperationalMinutes", DbType.Int32, roster.OperationalMinutes);
            cmd.CreateParameter("@AreaStartOfDay", DbType.DateTime, roster.AreaStartOfDay.NullIfDefault());
            cmd.CreateParameter("@RevenueAmount", DbType.Currency, roster.RevenueAmount);
        }

        /// <summary>
        /// Creates the roster of the area for the week, with the wage targets and trading hours of
        /// the site target (when there is one), under a name of its own.
        /// </summary>
        public Roster Create(Area area, DateTime weekending, RosterStatus rosterStatus, SiteTarget siteTarget)
        {
            var roster = new Roster { Area = area, Weekending = weekending.Date, RosterStatus = rosterStatus, IsActive = true };

            if (siteTarget != null)
            {
                roster.TargetWageCostPercent = siteTarget.TargetWageCostPercentage;
                roster.TargetWageAmount = siteTarget.TargetWageAmount;
                roster.TargetApplyTypeId = siteTarget.TargetApplyTypeId;
                roster.TargetAverageAge = siteTarget.TargetAverageAge;
                roster.DaysOfOperation = siteTarget.DaysOfOperation;
                roster.OperationalMinutes = siteTarget.OperationalMinutes;
                roster.AreaStartOfDay = siteTarget.AreaStartOfDay;
            }

            roster.Description = GenerateUniqueRosterName(roster);
            Create(roster);
            return roster;
        }

        /// <summary>
        /// Saves what the roster editor changes: description, notes, status, targets, trading
        /// hours and the week's revenue. Activation and the user lock have their own methods.
        /// </summary>
        public void Update(Guid rosterId, Roster roster)
        {
            this.Execute(@"UPDATE Roster SET
                            Description=@Description, Notes=@Notes, RosterStatusCodeId=@RosterStatus, IsActive=@IsActive,
                            StandardWorkingWeek=@StandardWorkingWeek, TargetWageCostPct=@TargetWageCostPct, TargetWageAmount=@TargetWageAmount,
                            TargetApplyTypeId=@TargetApplyTypeId, TargetAvgAge=@TargetAvgAge, DaysOfOperation=@DaysOfOperation,
                            OperationalMinutes=@OperationalMinutes, AreaStartOfDay=@AreaStartOfDay, RevenueAmount=@RevenueAmount
                        WHERE Id=@Id", cmd => AddParameters(cmd, rosterId, roster));
        }

        public Roster Retrieve(Guid rosterId)
        {
            return RetrieveRosters(cmd =>
                {
                    cmd.CreateParameter("@Id", DbType.Guid, rosterId);
                    return "r.Id=@Id";
                }).FirstOrDefault();
        }

        /// <summary>
        /// The roster of the area for the week, or null.
        /// </summary>
        public Roster Retrieve(Guid areaId, DateTime weekending)
        {
            return RetrieveAreaList(areaId, weekending).FirstOrDefault();
        }

        public bool IsRosterUserLocked(Guid rosterId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The area's name with the week ending (a template: its standard working week; a shift
        /// set: "Shifts"), numbered " (2)", " (3)", ... when the area has a roster of that name.
        /// </summary>
        public string GenerateUniqueRosterName(Roster roster)
        {
            string name;
            switch (roster.RosterStatus)
            {
                case RosterStatus.Template:
                    name = string.Format(CultureInfo.CurrentCulture, "{0} Template Week {1}", roster.Area.Description, roster.StandardWorkingWeek);
                    break;
                case RosterStatus.Shift:
                    name = string.Format(CultureInfo.CurrentCulture, "{0} Shifts", roster.Area.Description);
                    break;
                default:
                    name = string.Format(CultureInfo.CurrentCulture, "{0} {1:d}", roster.Area.Description, roster.Weekending);
                    break;
            }

            var names = new HashSet<string>(this.ReadList("SELECT Description FROM Roster WHERE AreaId=@AreaId AND Description LIKE @Name", cmd =>
            {
                cmd.CreateParameter("@AreaId", DbType.Guid, roster.Area.Id);
                cmd.CreateParameter("@Name", DbType.String, name + "%");
            }, reader => reader.ValueAs(0, string.Empty)), StringComparer.OrdinalIgnoreCase);

            string unique = name;
            for (int number = 2; names.Contains(unique); number++)
            {
                unique = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", name, number);
            }

            return unique;
        }

        /// <summary>
        /// Deletes the roster with its shifts and their sundries.
        /// </summary>
        public void Delete(Guid rosterId)
        {
            this.Execute(@"DELETE FROM RosterSundry WHERE RosterDetailId IN (SELECT Id FROM RosterDetail WHERE RosterId=@Id);
                      DELETE FROM RosterDetail WHERE RosterId=@Id;
                      DELETE FROM Roster WHERE Id=@Id", cmd => cmd.CreateParameter("@Id", DbType.Guid, rosterId));
        }

        /// <summary>
        /// The actual revenue of the roster's area on the trading days of its week.
        /// </summary>
        public decimal CalculateActualRosterRevenue(Roster roster)
        {
            return new RevenueDbManager(ConnectionString).RetrieveRosterRevenueList(roster).Sum(o => o.ActualRevenueAmount);
        }

        public decimal CalculateEstimatedRosterRevenue(Roster roster)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unlocks the roster for other users.
        /// </summary>
        public void UnlockRoster(Roster roster)
        {
            SetUserLock(roster, false);
        }

        /// <summary>
        /// Locks the roster: it is not opened for editing or activated until unlocked.
        /// </summary>
        public void LockRoster(Roster roster)
        {
            SetUserLock(roster, true);
        }

        public int CountTerminatedOrPendingRosteredEmployees(Guid siteId, DateTime weekending)
        {
            throw new NotSupportedException();
        }
    }
}
