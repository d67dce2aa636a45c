/*
 * Stores and loads leave entitlement rules in a SQL database. Each rule is one LeaveEntitlement
 * row plus two sets of DayType links, held in LeaveEntitlementApplicableHours and
 * LeaveEntitlementLeaveTypes, and employees are tied to rules through EmployeeLeaveEntitlement
 * rows. Every private helper opens its own connection, runs one command and closes it. The
 * multi-step writes, Persist and Delete, group those helpers under a TransactionScope and call
 * Complete only after every step has returned. Reads fill a list from one joined query, close that
 * connection, and then run one or two more queries per entitlement to attach its DayType lists.
 * The column arrays drive both the SELECT lists and the ordinal mappings that the row readers
 * index by column name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Transactions;

using log4net;

using RENDALOR.Database.Core;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

using Workforce.LorlaTor.Core.Extensions;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Implements ILeaveEntitlementManager over the connections returned by
    /// BaseDBManager.GetConnection. This class declares no instance fields of its own, so every
    /// method depends only on its arguments and the base class.
    /// </summary>
    public class LeaveEntitlementDbManager : BaseDBManager, ILeaveEntitlementManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LeaveEntitlementDbManager));

        /// <summary>
        /// Column names of EmployeeLeaveEntitlement read by ReadEmployeeLeaveEntitlement. The same
        /// array builds the ELE select list and its ordinal mapping, so the two always agree, and
        /// every name here must exist in the table.
        /// </summary>
        public static readonly string[] EmployeeLeaveEntitlementColumns = new string[] { "Id",
            "EmployeeId", "StartDate", "LeaveEntitlementId" };

        /// <summary>
        /// Column names of LeaveEntitlement, shared by the select lists and ordinal mappings in
        /// RetrieveList, Retrieve and RetrieveLeaveEntitlements. ReadCurrentRow looks up each of
        /// these names in the mapping, so every name it uses must stay here. The field is public
        /// and not readonly, so reassigning it changes every query in this class.
        /// </summary>
        public static string[] Columns = new string[] { "Id",
            "Description", "DayTypeId", "RuleType", "RuleAmount", 
            "RuleMinLimit", "RuleMaxLimit", "PayrollCycle", "PaymentLoadingPercentage",
            "IsOrdinaryHours", "IsOvertimeHours" };

        /// <summary>
        /// Calls the parameterless base constructor, so the connection GetConnection hands out is
        /// whatever BaseDBManager sets up by default.
        /// </summary>
        public LeaveEntitlementDbManager()
        {
            log.Debug("LeaveEntitlementDbManager constructor");
        }

        /// <summary>
        /// Hands the connection string to BaseDBManager. The log message does not include the
        /// string itself.
        /// </summary>
        public LeaveEntitlementDbManager(string connectionString)
            : base(connectionString)
        {
            log.Debug("LeaveEntitlementDbManager constructor with connection string:");
        }

        /// <summary>
        /// Builds an EmployeeLeaveEntitlement from the current reader row using the ELE-prefixed
        /// mapping. Entitlement = { Id = ... } sets Id on the Entitlement object the new instance
        /// already holds; it does not create one, so it throws if that property starts out null.
        /// RetrieveLeaveEntitlements later replaces this Id-only entitlement with a fully read one.
        /// </summary>
        public static EmployeeLeaveEntitlement ReadEmployeeLeaveEntitlement(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            EmployeeLeaveEntitlement obj = new EmployeeLeaveEntitlement
            {
                Id = reader.ValueAs<Guid>(mapping["Id"], Guid.Empty),
                Entitlement = { Id = reader.ValueAs<Guid>(mapping["LeaveEntitlementId"], Guid.Empty) },
                EmployeeId = reader.ValueAs<Guid>(mapping["EmployeeId"], Guid.Empty),
                StartDate = reader.ValueAs<DateTime>(mapping["StartDate"], DateTime.MinValue)
            };
            return obj;
        }

        /// <summary>
        /// Maps the current row to a LeaveEntitlement. DayType = { Id = ... } only sets the Id of
        /// the existing DayType object, so its other fields keep their constructed values unless
        /// the caller assigns a full DayType, as RetrieveList and RetrieveLeaveEntitlements do.
        /// RuleType and PayrollCycle are read as byte, so stored values must lie in 0–255. The byte
        /// is cast straight to LeaveEntitlementRuleType, so a number with no named member still
        /// becomes an enum value.
        /// </summary>
        public static LeaveEntitlement ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            LeaveEntitlement entitlement = new LeaveEntitlement
            {
                Id = reader.ValueAs<Guid>(mapping["Id"], Guid.Empty),
                Description = reader.ValueAs<String>(mapping["Description"], String.Empty),
                DayType = { Id = reader.ValueAs<int>(mapping["DayTypeId"], 0) },

                RuleType = (LeaveEntitlementRuleType)reader.ValueAs<byte>(mapping["RuleType"], (byte)0),
                RuleAmount = reader.ValueAs<decimal>(mapping["RuleAmount"], 0M),
                RuleMinimumLimit = reader.ValueAs<decimal>(mapping["RuleMinLimit"], 0M),
                RuleMaximumLimit = reader.ValueAs<decimal>(mapping["RuleMaxLimit"], 0M),

                PayrollCycleId = reader.ValueAs<byte>(mapping["PayrollCycle"], (byte)0),
                PaymentLoadingPercentage = reader.ValueAs<decimal>(mapping["PaymentLoadingPercentage"], 0M),

                IsOrdinaryHours = reader.ValueAs<bool>(mapping["IsOrdinaryHours"], false),
                IsOvertimeHours = reader.ValueAs<bool>(mapping["IsOvertimeHours"], false)
            };
            return entitlement;
        }

        /// <summary>
        /// Overwrites every stored field of the row whose Id equals entitlement.Id. If no row
        /// matches, the UPDATE changes nothing and, because the affected-row count is discarded, no
        /// error is raised. Persist sends only non-empty Ids here.
        /// </summary>
        private void DbUpdate(LeaveEntitlement entitlement)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"UPDATE LeaveEntitlement SET 
                                                    Description=@Description, RuleType=@RuleType, DayTypeId=@DayTypeId,
                                                    RuleAmount=@RuleAmount, RuleMinLimit=@RuleMinLimit, RuleMaxLimit=@RuleMaxLimit,
                                                    PayrollCycle=@PayrollCycle, 
                                                    PaymentLoadingPercentage=@PaymentLoadingPercentage , IsOrdinaryHours=@IsOrdinaryHours, 
                                                    IsOvertimeHours=@IsOvertimeHours
                                            WHERE Id=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", System.Data.DbType.Guid, entitlement.Id);
                        DBUtilities.CreateParameter(cmd, "@Description", System.Data.DbType.String, entitlement.Description);
                        DBUtilities.CreateParameter(cmd, "@DayTypeId", System.Data.DbType.Int32, entitlement.DayType.Id);
                        // RuleType is bound as its enum value with type Int32, while
                        // ReadCurrentRow reads the same column back as a byte.
                        DBUtilities.CreateParameter(cmd, "@RuleType", System.Data.DbType.Int32, entitlement.RuleType);
                        DBUtilities.CreateParameter(cmd, "@RuleAmount", DbType.Decimal, entitlement.RuleAmount);
                        // The two limits and PayrollCycleId pass through NullIfDefault before
                        // binding. DbInsert applies the same conversions, so both paths store
                        // these three fields alike.
                        DBUtilities.CreateParameter(cmd, "@RuleMinLimit", DbType.Decimal, entitlement.RuleMinimumLimit.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@RuleMaxLimit", DbType.Decimal, entitlement.RuleMaximumLimit.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@PayrollCycle", DbType.Int32, entitlement.PayrollCycleId.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@PaymentLoadingPercentage", DbType.Decimal, entitlement.PaymentLoadingPercentage);
                        DBUtilities.CreateParameter(cmd, "@IsOrdinaryHours", DbType.Boolean, entitlement.IsOrdinaryHours);
                        DBUtilities.CreateParameter(cmd, "@IsOvertimeHours", DbType.Boolean, entitlement.IsOvertimeHours);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    // Closing in finally releases the connection even when ExecuteNonQuery throws,
                    // and the using block then disposes it. Every helper below repeats this
                    // pattern.
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Always assigns a new Id before inserting, replacing whatever the caller set. The object
        /// is changed in place, so Persist's later SetApplicableHours and SetLeaveHours calls write
        /// their link rows under this new Id.
        /// </summary>
        private void DbInsert(LeaveEntitlement entitlement)
        {
            entitlement.Id = Guid.NewGuid().ToComb();
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // The column list and the VALUES list pair up by position, so a column
                        // added to one must be added at the same place in the other.
                        cmd.CommandText = @"INSERT INTO LeaveEntitlement (
                                                Id,Description,DayTypeId,RuleType,RuleAmount,RuleMinLimit,
                                                RuleMaxLimit,PayrollCycle,PaymentLoadingPercentage,
                                                IsOrdinaryHours,IsOvertimeHours
                                            ) VALUES (
                                                @Id,@Description,@DayTypeId,@RuleType,@RuleAmount,@RuleMinLimit,
                                                @RuleMaxLimit,@PayrollCycle,@PaymentLoadingPercentage,
                                                @IsOrdinaryHours,@IsOvertimeHours
                                            )";

                        DBUtilities.CreateParameter(cmd, "@Id", System.Data.DbType.Guid, entitlement.Id);
                        DBUtilities.CreateParameter(cmd, "@Description", System.Data.DbType.String, entitlement.Description);
                        DBUtilities.CreateParameter(cmd, "@DayTypeId", System.Data.DbType.Int32, entitlement.DayType.Id);
                        DBUtilities.CreateParameter(cmd, "@RuleType", System.Data.DbType.Int32, entitlement.RuleType);
                        DBUtilities.CreateParameter(cmd, "@RuleAmount", DbType.Decimal, entitlement.RuleAmount);
                        DBUtilities.CreateParameter(cmd, "@RuleMinLimit", DbType.Decimal, entitlement.RuleMinimumLimit.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@RuleMaxLimit", DbType.Decimal, entitlement.RuleMaximumLimit.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@PayrollCycle", DbType.Int32, entitlement.PayrollCycleId.NullIfDefault());
                        DBUtilities.CreateParameter(cmd, "@PaymentLoadingPercentage", DbType.Decimal, entitlement.PaymentLoadingPercentage);
                        DBUtilities.CreateParameter(cmd, "@IsOrdinaryHours", DbType.Boolean, entitlement.IsOrdinaryHours);
                        DBUtilities.CreateParameter(cmd, "@IsOvertimeHours", DbType.Boolean, entitlement.IsOvertimeHours);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Removes every LeaveEntitlementApplicableHours row that points at entitlement.Id; finding
        /// none is not an error. SetApplicableHours calls it first, so afterwards the table holds
        /// exactly the current list. Delete calls it before removing the header row.
        /// </summary>
        private void ClearHours(LeaveEntitlement entitlement)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM LeaveEntitlementApplicableHours WHERE LeaveEntitlementId=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", System.Data.DbType.Guid, entitlement.Id);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Counterpart of ClearHours for LeaveEntitlementLeaveTypes, used by SetLeaveHours and
        /// Delete.
        /// </summary>
        private void ClearLeaveHours(LeaveEntitlement entitlement)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM LeaveEntitlementLeaveTypes WHERE LeaveEntitlementId=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", System.Data.DbType.Guid, entitlement.Id);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Inserts one link row with its own new Id. It does not check for an existing link with
        /// the same DayTypeId, so a list holding the same DayType twice writes two rows unless the
        /// table rejects the second.
        /// </summary>
        private void AddHour(Guid entitlementId, int dayTypeId)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"INSERT INTO LeaveEntitlementApplicableHours (Id, LeaveEntitlementId, DayTypeId) VALUES (@Id, @LeaveEntitlementId, @DayTypeId)";

                        DBUtilities.CreateParameter(cmd, "@Id", System.Data.DbType.Guid, Guid.NewGuid().ToComb());
                        DBUtilities.CreateParameter(cmd, "@LeaveEntitlementId", System.Data.DbType.Guid, entitlementId);
                        DBUtilities.CreateParameter(cmd, "@DayTypeId", System.Data.DbType.Int32, dayTypeId);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Counterpart of AddHour for LeaveEntitlementLeaveTypes. SetLeaveHours calls it once per
        /// DayType in entitlement.LeaveHours.
        /// </summary>
        private void AddLeaveHour(Guid entitlementId, int dayTypeId)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"INSERT INTO LeaveEntitlementLeaveTypes (Id, LeaveEntitlementId, DayTypeId) VALUES (@Id, @LeaveEntitlementId, @DayTypeId)";

                        DBUtilities.CreateParameter(cmd, "@Id", System.Data.DbType.Guid, Guid.NewGuid().ToComb());
                        DBUtilities.CreateParameter(cmd, "@LeaveEntitlementId", System.Data.DbType.Guid, entitlementId);
                        DBUtilities.CreateParameter(cmd, "@DayTypeId", System.Data.DbType.Int32, dayTypeId);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Loads the DayTypes linked to the entitlement through LeaveEntitlementLeaveTypes, reading
        /// each row with DayTypeDbManager.ReadCurrentRow. The inner join drops links whose
        /// DayTypeId has no DayType row. There is no ORDER BY, so the order is whatever the
        /// database returns. An entitlement with no links yields an empty list, not null.
        /// </summary>
        public IEnumerable<DayType> RetrieveLeaveHours(LeaveEntitlement entitlement)
        {
            List<DayType> dayTypes = new List<DayType>();

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"SELECT " + "DT".ColumnSelectList(DayTypeDbManager.Columns) + @" FROM LeaveEntitlementLeaveTypes INNER JOIN DayType DT ON DT.Id=LeaveEntitlementLeaveTypes.DayTypeId
                                         WHERE LeaveEntitlementLeaveTypes.LeaveEntitlementId=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", System.Data.DbType.Guid, entitlement.Id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // The DT-prefixed mapping is built once from the reader's columns,
                            // before the loop, and reused for every row.
                            DatabaseOrdinalMapping mapping = new DatabaseOrdinalMapping(reader, "DT", DayTypeDbManager.Columns);
                            while (reader.Read())
                            {
                                dayTypes.Add(DayTypeDbManager.ReadCurrentRow(reader, mapping));
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            return dayTypes;
        }

        /// <summary>
        /// Same shape as RetrieveLeaveHours, but over LeaveEntitlementApplicableHours. The read
        /// methods in this class call it only when RuleType is PercentOfHoursWorked.
        /// </summary>
        public IEnumerable<DayType> RetrieveApplicableHours(LeaveEntitlement entitlement)
        {
            List<DayType> dayTypes = new List<DayType>();

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"SELECT " + "DT".ColumnSelectList(DayTypeDbManager.Columns) + @" FROM LeaveEntitlementApplicableHours INNER JOIN DayType DT ON DT.Id=LeaveEntitlementApplicableHours.DayTypeId
                                         WHERE LeaveEntitlementApplicableHours.LeaveEntitlementId=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", System.Data.DbType.Guid, entitlement.Id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            DatabaseOrdinalMapping mapping = new DatabaseOrdinalMapping(reader, "DT", DayTypeDbManager.Columns);
                            while (reader.Read())
                            {
                                dayTypes.Add(DayTypeDbManager.ReadCurrentRow(reader, mapping));
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            return dayTypes;
        }

        /// <summary>
        /// Replaces the stored applicable-hour links with entitlement.ApplicableHours: it clears
        /// first, then calls AddHour once per entry. An empty collection leaves no rows. An
        /// exception in any step skips Complete, so the scope is disposed without completing.
        /// </summary>
        private void SetApplicableHours(LeaveEntitlement entitlement)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                ClearHours(entitlement);

                foreach (DayType dayType in entitlement.ApplicableHours)
                {
                    AddHour(entitlement.Id, dayType.Id);
                }

                scope.Complete();
            }
        }

        /// <summary>
        /// The same replace-all step for entitlement.LeaveHours against LeaveEntitlementLeaveTypes.
        /// </summary>
        private void SetLeaveHours(LeaveEntitlement entitlement)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                ClearLeaveHours(entitlement);

                foreach (DayType dayType in entitlement.LeaveHours)
                {
                    AddLeaveHour(entitlement.Id, dayType.Id);
                }

                scope.Complete();
            }
        }

        /// <summary>
        /// Saves the header row and both link sets. An empty Id marks a new entitlement: DbInsert
        /// gives it an Id, which the two link steps then use. Any other Id is updated in place.
        /// Applicable hours are written for every RuleType, but the read methods load them back
        /// only for PercentOfHoursWorked.
        /// </summary>
        public void Persist(LeaveEntitlement entitlement)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                if (entitlement.Id == Guid.Empty)
                {
                    DbInsert(entitlement);
                }
                else
                {
                    DbUpdate(entitlement);
                }

                SetApplicableHours(entitlement);
                SetLeaveHours(entitlement);

                scope.Complete();
            }
        }

        /// <summary>
        /// Returns every entitlement that has a matching DayType, each with its full DayType, its
        /// leave hours and, for PercentOfHoursWorked only, its applicable hours. The child lists
        /// cost extra round trips. For example, 10 entitlements of which 4 use PercentOfHoursWorked
        /// take 1 + 10 + 4 = 15 queries, each on its own connection.
        /// </summary>
        public IEnumerable<LeaveEntitlement> RetrieveList()
        {
            List<LeaveEntitlement> list = new List<LeaveEntitlement> ();

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // The INNER JOIN leaves out any LeaveEntitlement whose DayTypeId has no
                        // DayType row. No ORDER BY is given.
                        cmd.CommandText = @"SELECT " + "LE".ColumnSelectList(Columns) + ", " + "DT".ColumnSelectList(DayTypeDbManager.Columns) +
                         @" FROM LeaveEntitlement LE
                                               INNER JOIN DayType DT ON DT.Id=LE.DayTypeId";

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // Two mappings over the same reader, one per table prefix, so a name
                            // found in both column arrays resolves to the right table's column.
                            DatabaseOrdinalMapping mapping = new DatabaseOrdinalMapping(reader, "LE", Columns);
                            DatabaseOrdinalMapping mappingDayType = new DatabaseOrdinalMapping(reader, "DT", DayTypeDbManager.Columns);
                            while (reader.Read())
                            {
                                LeaveEntitlement obj = ReadCurrentRow(reader, mapping);

                                // Replaces the Id-only DayType set by ReadCurrentRow with the
                                // fully read one.
                                obj.DayType = DayTypeDbManager.ReadCurrentRow(reader, mappingDayType);

                                list.Add(obj);
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            // Runs after the reader and connection are closed, since each call below opens its own
            // connection and reader.
            foreach (LeaveEntitlement obj in list)
            {
                obj.SetLeaveHours(RetrieveLeaveHours(obj));

                if (obj.RuleType == LeaveEntitlementRuleType.PercentOfHoursWorked)
                {
                    obj.SetApplicableHours(RetrieveApplicableHours(obj));
                } 
            }

            return list;
        }

        /// <summary>
        /// Loads one entitlement by Id, or returns null when no row matches. It does not join
        /// DayType, so the returned DayType carries only the Id read from DayTypeId. Leave hours
        /// are always attached; applicable hours only for PercentOfHoursWorked.
        /// </summary>
        public LeaveEntitlement Retrieve( Guid id )
        {
            LeaveEntitlement obj = null;

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"SELECT " + Columns.ColumnSelectList() + @" FROM LeaveEntitlement WHERE Id=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", System.Data.DbType.Guid, id );

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // Uses the unprefixed mapping constructor to match the unprefixed
                                // select list above. Only the first row is read.
                                obj = ReadCurrentRow(reader, new DatabaseOrdinalMapping(reader, Columns));
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            if (obj != null)
            {
                obj.SetLeaveHours(RetrieveLeaveHours(obj));

                if (obj.RuleType == LeaveEntitlementRuleType.PercentOfHoursWorked)
                {
                    obj.SetApplicableHours(RetrieveApplicableHours(obj));
                }    
            }

            return obj;
        }

        /// <summary>
        /// Returns the employee's assignments with the newest StartDate first, each with its full
        /// LeaveEntitlement and DayType. Only employee.Id is used, and an employee with no rows
        /// yields an empty list. An entitlement linked by several assignment rows is read into
        /// separate objects, and its child lists are queried once per assignment.
        /// </summary>
        public IEnumerable<EmployeeLeaveEntitlement> RetrieveLeaveEntitlements( Employee employee )
        {
            List<EmployeeLeaveEntitlement> list = new List<EmployeeLeaveEntitlement> ();

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"SELECT " + "ELE".ColumnSelectList(EmployeeLeaveEntitlementColumns) + ", " + 
                            "LE".ColumnSelectList(Columns) + ", " + "DT".ColumnSelectList(DayTypeDbManager.Columns) + @" FROM EmployeeLeaveEntitlement ELE 
                                                   INNER JOIN LeaveEntitlement LE ON LE.Id=ELE.LeaveEntitlementId
                                                   INNER JOIN DayType DT ON DT.Id = LE.DayTypeId
                                                  WHERE ELE.EmployeeId=@EmployeeId ORDER BY ELE.StartDate DESC";

                        DBUtilities.CreateParameter(cmd, "@EmployeeId", System.Data.DbType.Guid, employee.Id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            DatabaseOrdinalMapping mapping = new DatabaseOrdinalMapping(reader, "ELE", EmployeeLeaveEntitlementColumns);
                            DatabaseOrdinalMapping mappingLE = new DatabaseOrdinalMapping(reader, "LE", Columns);
                            DatabaseOrdinalMapping mappingDayType = new DatabaseOrdinalMapping(reader, "DT", DayTypeDbManager.Columns);

                            while (reader.Read())
                            {
                                EmployeeLeaveEntitlement obj = ReadEmployeeLeaveEntitlement(reader, mapping);

                                // Replaces the placeholder entitlement, which held only
                                // LeaveEntitlementId, with the fully read one. Its Id comes from
                                // LE.Id, which the join makes equal to that value.
                                obj.Entitlement = ReadCurrentRow(reader, mappingLE);
                                obj.Entitlement.DayType = DayTypeDbManager.ReadCurrentRow(reader, mappingDayType);

                                list.Add(obj);
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            foreach (EmployeeLeaveEntitlement obj in list)
            {
                obj.Entitlement.SetLeaveHours(RetrieveLeaveHours(obj.Entitlement));

                if (obj.Entitlement.RuleType == LeaveEntitlementRuleType.PercentOfHoursWorked)
                {
                    obj.Entitlement.SetApplicableHours(RetrieveApplicableHours(obj.Entitlement));
                } 
            }

            return list;
        }

        /// <summary>
        /// Deletes only the header row. Delete removes both link sets before calling it.
        /// </summary>
        private void DeleteHeader(Guid id)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM LeaveEntitlement WHERE Id=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", System.Data.DbType.Guid, id);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

		/// <summary>
		/// Reports whether any EmployeeLeaveEntitlement row references the entitlement:
		/// reader.Read() is true when at least one row comes back. Returning inside try still runs
		/// the finally block and the using disposals. Delete does not call this check.
		/// </summary>
		public bool IsLinkedToEmployee( LeaveEntitlement entitlement )
		{
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"SELECT Id FROM EmployeeLeaveEntitlement WHERE LeaveEntitlementId=@Id";

                        DBUtilities.CreateParameter(cmd, "@Id", System.Data.DbType.Guid, entitlement.Id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            return reader.Read();
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
		}

        /// <summary>
        /// Removes both link sets, then the header row, inside one scope. Link rows go first
        /// because they reference the header's Id. EmployeeLeaveEntitlement rows are not touched
        /// here. Complete runs only if all three deletes return.
        /// </summary>
        public void Delete(LeaveEntitlement entitlement)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                ClearHours(entitlement);
                ClearLeaveHours(entitlement);

                DeleteHeader(entitlement.Id);

                scope.Complete();
            }
        }

    }
}
