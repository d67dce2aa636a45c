/*
 * Records leave-balance activity rows and keeps the per-employee, per-day-type totals in
 * EmployeeLeaveBalance in step with them. Insert writes one activity row and then adds its amount
 * to the Accrued, Taken or Adjusted column of the matching balance row, chosen by the sign of the
 * amount and its manual flag. Delete undoes a week's non-manual activity for one group: it sums
 * the rows before removing them, then subtracts those sums from the balances. Save runs Delete and
 * then a series of Insert calls inside one transaction scope, so a week's activity can be replaced
 * as a unit. The RetrieveList overloads read activities, each joined to its security user.
 */
using System;
using System.Collections.Generic;
using RENDALOR.Database.Core;
using System.Data.Common;
using System.Data;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using System.Transactions;
using log4net;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Each public and private helper opens, uses and closes its own connection, so none of the
    /// balance updates shares a connection with another.
    /// </summary>
    public class LeaveBalanceActivityDbManager : BaseDBManager, ILeaveBalanceActivityManager
    {
        /// <summary>
        /// Column names for LeaveBalanceActivity. They build the "LBA" select list and are also
        /// passed to DatabaseOrdinalMapping to look up reader ordinals, so a column added here must
        /// exist in the table and be read in ReadCurrentRow.
        /// </summary>
        public static string[] Columns = new string[]
        {   "Id", 
            "EmployeeId", 
            "DayTypeId", 
            "Amount", 
            "SecUserId", 
            "Reason", 
            "IsManualAdjustment", 
            "WeekendingDate",
            "GroupId",
            "ProcessedTime"
        };

        private static readonly ILog log = LogManager.GetLogger(typeof(LeaveBalanceActivityDbManager));

        public LeaveBalanceActivityDbManager()
        {
            log.Debug("LeaveBalanceActivityDbManager constructor");
        }

        /// <summary>
        /// The connection string is passed to BaseDBManager. The parameterless constructor relies
        /// on the base class's own default.
        /// </summary>
        public LeaveBalanceActivityDbManager(string connectionString)
            : base(connectionString)
        {
            log.Debug("LeaveBalanceActivityDbManager constructor with connection string:");
        }
        /// <summary>
        /// Builds one activity from the current reader row using ordinals resolved through mapping.
        /// Each field is given a fallback (Guid.Empty, 0, 0.0m, false, DateTime.MinValue or an
        /// empty string) through ValueAs. SecurityUser is not set here, so callers that join
        /// SecUser fill it in themselves.
        /// </summary>
        public static LeaveBalanceActivity ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new LeaveBalanceActivity
            {
                Id = DBUtilities.ValueAs<Guid>(reader, mapping["Id"], Guid.Empty),
                EmployeeId = DBUtilities.ValueAs<Guid>(reader, mapping["EmployeeId"], Guid.Empty),
                DayTypeId = DBUtilities.ValueAs<int>(reader, mapping["DayTypeId"], 0),
                Amount = DBUtilities.ValueAs<decimal>(reader, mapping["Amount"], 0.0m),
                IsManualAdjustment = DBUtilities.ValueAs<bool>(reader, mapping["IsManualAdjustment"], false),
                WeekendingDate = DBUtilities.ValueAs<DateTime>(reader, mapping["WeekendingDate"], DateTime.MinValue),
                GroupId = DBUtilities.ValueAs<Guid>(reader, mapping["GroupId"], Guid.Empty),
                ProcessedTime = DBUtilities.ValueAs<DateTime>(reader, mapping["ProcessedTime"], DateTime.MinValue),
            	Reason = DBUtilities.ValueAs<string>(reader, mapping["Reason"], string.Empty)
            };
        }
        /// <summary>
        /// Returns the activities for one employee and one day type whose WeekendingDate falls in
        /// the range, with both ends included and the newest week first. The list is fully read
        /// before the connection closes, so callers can enumerate it afterwards.
        /// </summary>
        public IEnumerable<LeaveBalanceActivity> RetrieveList(EmployeeLeaveBalance balance, DateTime startDate, DateTime endDate)
        {
            List<LeaveBalanceActivity> output = new List<LeaveBalanceActivity>();
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {

                        // The INNER JOIN drops any activity whose SecUserId has no SecUser row.
                        // Both tables' columns are selected with "LBA" and "SU" prefixes so the
                        // two ordinal maps below can tell them apart.
                        command.CommandText =
                        @"SELECT " + StringUtilities.ColumnSelectList("LBA", Columns) + ", " + StringUtilities.ColumnSelectList("SU", SecurityUserDbManager.Columns) + @" FROM LeaveBalanceActivity LBA 
                                                    INNER JOIN SecUser SU ON SU.Id = LBA.SecUserId 
                                                    WHERE EmployeeId=@EmployeeId AND DayTypeId=@DayTypeId
                                                    AND LBA.WeekendingDate >= @StartDate AND LBA.WeekendingDate <= @EndDate
                                                    ORDER BY Weekendingdate desc";

                        command.CreateParameter("@EmployeeId", DbType.Guid, balance.EmployeeId);
                        command.CreateParameter("@DayTypeId", DbType.Int32, balance.DayType.Id);
                        command.CreateParameter("@StartDate", DbType.DateTime, startDate);
                        command.CreateParameter("@EndDate", DbType.DateTime, endDate);
                        using (var reader = command.ExecuteReader())
                        {
                            // The ordinal maps are built once from the reader's schema and reused
                            // for every row, rather than looked up by name on each Read.
                            DatabaseOrdinalMapping activityMap = new DatabaseOrdinalMapping(reader, "LBA", Columns);
                            DatabaseOrdinalMapping userMap = new DatabaseOrdinalMapping(reader, "SU", SecurityUserDbManager.Columns);
                            while (reader.Read())
                            {
                                // The same reader row holds the activity's columns and its user's
                                // columns, so both objects are built from one Read call.
                                LeaveBalanceActivity lbo = ReadCurrentRow(reader, activityMap);
                                lbo.SecurityUser = SecurityUserDbManager.ReadCurrentRow(reader, userMap);
                                output.Add(lbo);
                            }
                        }
                    }
                }
                finally
                {
                    // Close runs even if the query or a row read throws. The using block then
                    // disposes the connection.
                    connection.Close();
                }
            }
            return output;
        }
        /// <summary>
        /// Works like the overload above but covers every day type for the employee. It filters on
        /// LBA.EmployeeId only, within the same inclusive WeekendingDate range, newest first.
        /// </summary>
        public IEnumerable<LeaveBalanceActivity> RetrieveList(Guid employeeId, DateTime startDate, DateTime endDate)
        {
            List<LeaveBalanceActivity> output = new List<LeaveBalanceActivity>();
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {

                        command.CommandText =
                        @"SELECT " + StringUtilities.ColumnSelectList("LBA", Columns) + "," + StringUtilities.ColumnSelectList("SU", SecurityUserDbManager.Columns) + @" FROM LeaveBalanceActivity LBA
                                                INNER JOIN SecUser SU ON SU.Id = LBA.SecUserId
                                                WHERE LBA.EmployeeId=@EmployeeId
                                                AND LBA.WeekendingDate >= @StartDate AND LBA.WeekendingDate <= @EndDate
                                                ORDER BY Weekendingdate desc";

                        command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                        command.CreateParameter("@StartDate", DbType.DateTime, startDate);
                        command.CreateParameter("@EndDate", DbType.DateTime, endDate);

                        using (var reader = command.ExecuteReader())
                        {
                            DatabaseOrdinalMapping activityMap = new DatabaseOrdinalMapping(reader, "LBA", Columns);
                            DatabaseOrdinalMapping userMap = new DatabaseOrdinalMapping(reader, "SU", SecurityUserDbManager.Columns);
                            while (reader.Read())
                            {
                                LeaveBalanceActivity lbo = ReadCurrentRow(reader, activityMap);
                                lbo.SecurityUser = SecurityUserDbManager.ReadCurrentRow(reader, userMap);
                                output.Add(lbo);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            return output;
        }
        /// <summary>
        /// Sums non-manual activity for one week and group, per employee and day type, keeping only
        /// positive amounts when isAccrual is true and only negative ones otherwise. Rows with an
        /// Amount of exactly zero fall into neither set. For example, rows of +8, +4 and -3 for the
        /// same employee and day type give an accrual sum of 12 and a taken sum of -3.
        /// </summary>
        private IEnumerable<BalanceAmount> GetBalanceAmounts(WeeklyStatus status, bool isAccrual)
        {
            List<BalanceAmount> output = new List<BalanceAmount>();
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {

                        // IsManualAdjustment=0 leaves manual adjustments out of both sums, so
                        // Delete never reverses their effect on the balances.
                        command.CommandText = @"SELECT DayTypeId, EmployeeId, SUM(Amount) FROM LeaveBalanceActivity 
                                            WHERE IsManualAdjustment=0 AND WeekendingDate=@Weekending AND GroupId=@GroupId";

                        if (isAccrual)
                        {
                            command.CommandText += " AND Amount > 0";
                        }
                        else
                        {
                            command.CommandText += " AND Amount < 0";
                        }
                        // GROUP BY is appended last, after the sign filter, so that the WHERE
                        // clause is complete before it.
                        command.CommandText += " GROUP BY EmployeeId, DayTypeId";
                        command.CreateParameter("@Weekending", DbType.DateTime, status.Weekending);
                        command.CreateParameter("@GroupId", DbType.Guid, status.GroupId);
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                BalanceAmount balance = new BalanceAmount();
                                // The ordinals follow the SELECT order: DayTypeId, EmployeeId,
                                // then the unnamed SUM.
                                balance.DayTypeId = reader.GetInt32(0);
                                balance.EmployeeId = reader.GetGuid(1);
                                balance.Amount = reader.GetDecimal(2);
                                output.Add(balance);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            return output;
        }
        /// <summary>
        /// Adds the signed amount to Adjusted on the balance row for this employee and day type. If
        /// no row exists, it inserts one with Accrued and Taken set to 0.
        /// </summary>
        private void AdjustAdjustmentBalance(BalanceAmount balance)
        {
            // The Id is made before the MERGE and is only used if the NOT MATCHED branch inserts a
            // new balance row.
            Guid managerId = Guid.NewGuid().ToComb();
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // The MERGE matches on DayTypeId and EmployeeId, so there is at most one
                        // balance row per pair. A repeat call adds to the existing row rather than
                        // inserting a second one.
                        command.CommandText = @"MERGE INTO EmployeeLeaveBalance as Target
                                            USING
                                            (
                                                VALUES (@DayTypeId, @EmployeeId, @Amount)
                                            )
                                            AS Source(DayTypeId, EmployeeId, Amount)
                                            ON Source.DayTypeId=Target.DayTypeId AND Source.EmployeeId=Target.EmployeeId
                                            WHEN MATCHED THEN
                                                UPDATE SET 
                                                    Target.Adjusted = Target.Adjusted + Source.Amount
                                            WHEN NOT MATCHED THEN
                                                INSERT (Id, DayTypeId, EmployeeId, Accrued, Taken, Adjusted) VALUES(@Id, Source.DayTypeId, Source.EmployeeId, 0, 0, source.Amount);";
                      
                        command.CreateParameter("@Id", DbType.Guid, managerId);
                        command.CreateParameter("@Amount", DbType.Decimal, balance.Amount);
                        command.CreateParameter("@DayTypeId", DbType.Int32, balance.DayTypeId);
                        command.CreateParameter("@EmployeeId", DbType.Guid, balance.EmployeeId);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Adds the amount to Accrued through the same upsert. Delete calls it with a negated sum
        /// to subtract accruals again.
        /// </summary>
        private void AdjustAccrueBalance(BalanceAmount balance)
        {
            Guid managerId = Guid.NewGuid().ToComb();
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // A new balance row starts with Accrued equal to the amount and Taken and
                        // Adjusted at 0.
                        command.CommandText = @"MERGE INTO EmployeeLeaveBalance as Target
                                            USING
                                            (
                                                VALUES (@DayTypeId, @EmployeeId, @Amount)
                                            )
                                            AS Source(DayTypeId, EmployeeId, Amount)
                                            ON Source.DayTypeId=Target.DayTypeId AND Source.EmployeeId=Target.EmployeeId
                                            WHEN MATCHED THEN
                                                UPDATE SET 
                                                    Target.Accrued = Target.Accrued + Source.Amount
                                            WHEN NOT MATCHED THEN
                                                INSERT (Id, DayTypeId, EmployeeId, Accrued, Taken, Adjusted) VALUES(@Id, Source.DayTypeId, Source.EmployeeId, Source.Amount, 0, 0);";

                        command.CreateParameter("@Id", DbType.Guid, managerId);
                        command.CreateParameter("@Amount", DbType.Decimal, balance.Amount);
                        command.CreateParameter("@DayTypeId", DbType.Int32, balance.DayTypeId);
                        command.CreateParameter("@EmployeeId", DbType.Guid, balance.EmployeeId);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Adds the amount to Taken through the same upsert. Insert passes a positive value to
        /// increase it, while Delete passes a negative sum to reduce it.
        /// </summary>
        private void AdjustTakenBalance(BalanceAmount balance)
        {
            Guid managerId = Guid.NewGuid().ToComb();
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // A new balance row starts with Taken equal to the amount and Accrued and
                        // Adjusted at 0.
                        command.CommandText = @"MERGE INTO EmployeeLeaveBalance as Target
                                            USING
                                            (
                                                VALUES (@DayTypeId, @EmployeeId, @Amount)
                                            )
                                            AS Source(DayTypeId, EmployeeId, Amount)
                                            ON Source.DayTypeId=Target.DayTypeId AND Source.EmployeeId=Target.EmployeeId
                                            WHEN MATCHED THEN
                                                UPDATE SET 
                                                    Target.Taken = Target.Taken + Source.Amount
                                            WHEN NOT MATCHED THEN
                                                INSERT (Id, DayTypeId, EmployeeId, Accrued, Taken, Adjusted) VALUES(@Id, Source.DayTypeId, Source.EmployeeId, 0, Source.Amount, 0);";

                        command.CreateParameter("@Id", DbType.Guid, managerId);
                        command.CreateParameter("@Amount", DbType.Decimal, balance.Amount);
                        command.CreateParameter("@DayTypeId", DbType.Int32, balance.DayTypeId);
                        command.CreateParameter("@EmployeeId", DbType.Guid, balance.EmployeeId);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Removes every activity row for the week and group. The filter has no IsManualAdjustment
        /// condition, so manual rows are removed as well.
        /// </summary>
        private void DeleteActivity(WeeklyStatus status)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = @"DELETE FROM LeaveBalanceActivity WHERE WeekendingDate=@Date AND GroupId=@GroupId";
                        command.CreateParameter("@Date", DbType.DateTime, status.Weekending);
                        command.CreateParameter("@GroupId", DbType.Guid, status.GroupId);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Undoes one week's non-manual activity for a group: it reverses the accrued and taken
        /// sums on the balances and then deletes the rows. The work runs inside a transaction scope
        /// that commits only when Complete is reached.
        /// </summary>
        public void Delete(WeeklyStatus weeklyStatus)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                // The sums must be read before DeleteActivity, because they come from the very
                // rows it removes.
                IEnumerable<BalanceAmount> accrualValues = GetBalanceAmounts(weeklyStatus, true);
                BalanceAmount amount;

                foreach (BalanceAmount accrual in accrualValues)
                {
                    amount = accrual;
                    // Accrual sums are positive, so negating them turns the upsert into a
                    // subtraction. For example, a sum of 12 becomes -12 and Accrued drops by 12.
                    amount.Amount = amount.Amount * -1;//Undo this.
                    AdjustAccrueBalance(amount);
                }

                // Taken sums are negative, while Insert stored Taken as positive values. Adding,
                // say, -8 (from rows of -3 and -5) removes the 3 and 5 that Insert added earlier.
                IEnumerable<BalanceAmount> takenValues = GetBalanceAmounts(weeklyStatus, false);

                foreach (BalanceAmount taken in takenValues)
                {
                    amount = taken;
                    // No negation required here, the taken amount is negative.
                    AdjustTakenBalance(amount);
                }
                // Runs last so the balances are corrected from the rows before they disappear.
                DeleteActivity(weeklyStatus);
                // If an exception skips this call, disposing the scope rolls back the balance
                // changes and the delete together.
                scope.Complete();
            }

        }
        /// <summary>
        /// Writes one activity row. It always generates a new Id instead of using activity.Id, and
        /// activity.SecurityUser must not be null because its Id is read.
        /// </summary>
        private void DbInsert(LeaveBalanceActivity activity)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = @"INSERT INTO LeaveBalanceActivity (
                                                Id, EmployeeId, DayTypeId, Amount, IsManualAdjustment, WeekendingDate, GroupId, SecUserId, Reason, ProcessedTime
                                            ) VALUES (
                                                @Id, @EmployeeId, @DayTypeId, @Amount, @IsManualAdjustment, @WeekendingDate, @GroupId, @SecUserId, @Reason, @ProcessedTime
                                            )";
                        command.CreateParameter("@Id", DbType.Guid, Guid.NewGuid().ToComb());
                        command.CreateParameter("@EmployeeId", DbType.Guid, activity.EmployeeId);
                        command.CreateParameter("@DayTypeId", DbType.Int32, activity.DayTypeId);
                        command.CreateParameter("@Amount", DbType.Decimal, activity.Amount);
                        command.CreateParameter("@IsManualAdjustment", DbType.Boolean, activity.IsManualAdjustment);
                        command.CreateParameter("@WeekendingDate", DbType.DateTime, activity.WeekendingDate);
                        command.CreateParameter("@GroupId", DbType.Guid, activity.GroupId);
                        command.CreateParameter("@SecUserId", DbType.Guid, activity.SecurityUser.Id);
                        command.CreateParameter("@Reason", DbType.String, activity.Reason);
                        command.CreateParameter("@ProcessedTime", DbType.DateTime, activity.ProcessedTime);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Stores the activity and then applies its amount to one balance column. The method opens
        /// no transaction scope itself, so the two writes are atomic only when the caller supplies
        /// one, as Save does.
        /// </summary>
        public void Insert(LeaveBalanceActivity activity)
        {
            DbInsert(activity);
            // Adjust balance        
            BalanceAmount amount = new BalanceAmount();
            amount.Amount = activity.Amount;
            amount.EmployeeId = activity.EmployeeId;
            amount.DayTypeId = activity.DayTypeId;
            // Non-manual amounts are split by sign into Taken or Accrued. Manual adjustments
            // always go, with their sign kept, to Adjusted.
            if (!activity.IsManualAdjustment)
            {
                // A negative amount is stored in Taken as a positive number. For example, -4 adds
                // 4 to Taken.
                if (amount.Amount < 0)
                {
                    amount.Amount = Math.Abs(amount.Amount);
                    AdjustTakenBalance(amount);
                }
                else
                {
                    // An amount of zero also lands here. It adds nothing, but it can still create
                    // a balance row with all zeros.
                    AdjustAccrueBalance(amount);
                }
            }
            else
            {
                // The amount is passed with its sign, so a negative manual adjustment lowers
                // Adjusted.
                AdjustAdjustmentBalance(amount);
            }
        }
        /// <summary>
        /// Replaces a week's activity for a group. It reverses and deletes what was stored for
        /// weeklyStatus, then inserts each given activity with the acting user and one shared
        /// processing time. A later Delete finds these rows only if each activity's WeekendingDate
        /// and GroupId match weeklyStatus.
        /// </summary>
        public void Save(SecurityUser user, PayrollContainer container, IEnumerable<LeaveBalanceActivity> leaveBalanceActivity, WeeklyStatus weeklyStatus)
        {
            // The time is taken once, so every row saved in this call gets the same ProcessedTime.
            DateTime now = DateTime.Now;
            // Commit everything
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                // Clearing the week first means that calling Save again for the same week does not
                // count its amounts twice in the balances.
                Delete(weeklyStatus);
                foreach (LeaveBalanceActivity activity in leaveBalanceActivity)
                {
                	// This overwrites the Id on each activity's existing SecurityUser object, so
                	// the caller's objects are changed. SecurityUser must already be set on each
                	// activity.
                	activity.SecurityUser.Id = user.Id;
                	activity.ProcessedTime = now;
                    Insert(activity);
                }
                // If any Insert throws first, everything done within this scope, including the
                // Delete, is rolled back when the scope is disposed.
                scope.Complete();
            }
        }
    }
}
