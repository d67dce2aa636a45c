/*
 * Reads and writes payroll activity rows for a group's week through parameterised SQL, using
 * connections from the base manager and mapping rows with ReadCurrentRecord. Each public method
 * opens its own connection, runs one command, and closes the connection in a finally block, so no
 * transaction spans two calls. Save is the composite path: it deletes the week's rows for one cost
 * type, stamps week and group onto the new activities, inserts them one by one, and then replaces
 * the week's payroll notes through the note manager. ProcessRecord acts as an approval state,
 * which UpdateApproval writes and the IsAny checks and Finalise read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Data.Common;
using RENDALOR.Database.Core;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using System.Collections.ObjectModel;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Database manager for tie to the database for payroll-activity information.
    /// </summary>
    public class PayrollActivityDbManager : BaseDBManager, IPayrollActivityManager
    {
        /// <summary>
        /// Shared by all instances; most failures are logged here at Warn level and then rethrown
        /// unchanged, so callers still see the original exception.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(PayrollActivityDbManager));
        /// <summary>
        /// Used only by Save, to replace the payroll notes for a week after its activities are
        /// rewritten.
        /// </summary>
        private INoteManager m_noteManager;

        /// <summary>
        /// Creates a new instance of a PayrollAactivityDBManager with no connection string.
        /// In this instance the connection string will be pulled in from the config file in
        /// the same way as RENDALOR.Database.Core.BaseDBManager.
        /// </summary>
        /// <param name="noteManager"></param>
        public PayrollActivityDbManager(INoteManager noteManager)
        {
            // The base class is built with its parameterless constructor here, so the connection
            // string comes from the base class's own default source.
            m_noteManager = noteManager;
        }

        /// <summary>
        /// Creates a new instance of a PayrollActivityDBManager. In this instance,
        /// the connect string will be taken from the constructor.
        /// </summary>
        public PayrollActivityDbManager(string connectionString, INoteManager noteManager) :
            base(connectionString)
        {
            // Stored for Save; the connection string is handed to the base class, which supplies
            // every connection through GetConnection.
            m_noteManager = noteManager;
        }

        /// <summary>
        /// Reads the current row of the reader into a PayrollActivity object.
        /// </summary>
        /// <param name="reader">The reader positioned on the row to be read.</param>
        public static PayrollActivity ReadCurrentRecord(DbDataReader reader)
        {
            // Rejecting null up front gives a clear argument error instead of a failure inside the
            // first DBUtilities call.
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            // Area, Employee and PayItemType use nested object initializers, which set Id on
            // objects the PayrollActivity constructor must already have created; the initializer
            // does not create them, so a null there would throw. Only the PayrollActivity table's
            // own columns are read here, and callers that join other tables fill the rest
            // afterwards. PayItemType ends up holding only its Id, which RetrieveList and Retrieve
            // then replace with a fully read PayItemType.
            PayrollActivity payrollActivity =
                new PayrollActivity()
                    {
                        Id = DBUtilities.ValueAsUniqueIdentifier(reader, "id"),
                        Area = { Id = DBUtilities.ValueAsUniqueIdentifier(reader, "areaid") },
                        RosterId = DBUtilities.ValueAsUniqueIdentifier(reader, "rosterid"),
                        RosterDetailId = DBUtilities.ValueAsUniqueIdentifier(reader, "rosterdetailid"),
                        Employee = { Id = DBUtilities.ValueAsUniqueIdentifier(reader, "employeeid") },
                        PayItemType = { Id = DBUtilities.ValueAsInt(reader, "PayItemTypeId") },
                        PayItemTargetId = DBUtilities.ValueAsInt(reader, "payitemtargetid"),
                        ActualIndicator = DBUtilities.ValueAsBoolean(reader, "actualsind"),
                        ApplicableFrom = DBUtilities.ValueAsDateTime(reader, "applicablefrom"),
                        ApplicableTo = DBUtilities.ValueAsDateTime(reader, "ApplicableTo"),
                        PayItemUnits = DBUtilities.ValueAsDecimal(reader, "payitemunits"),
                        PayItemRate = DBUtilities.ValueAsDecimal(reader, "payitemrate"),
                        ProcessRecord = DBUtilities.ValueAsInt(reader, "ProcessRecord"),
                        Weekending = DBUtilities.ValueAsDateTime(reader, "weekendingDate"),
                        ExtraIndicator = DBUtilities.ValueAsBoolean(reader, "ExtraInd"),
                        PayItemSubTargetId = DBUtilities.ValueAsInt(reader, "PayItemSubTargetid"),
                        BaseHourlyRate = DBUtilities.ValueAsDecimal(reader, "BaseHourlyRate"),
                        GroupId = DBUtilities.ValueAsUniqueIdentifier(reader, "GroupId"),
                        WageClassification = DBUtilities.ValueAsUniqueIdentifier(reader, "ClassificationId"),
                        PenaltyId = DBUtilities.ValueAsUniqueIdentifier(reader, "PenaltyId"),
                        EmployeeTypeWageRateId = DBUtilities.ValueAsUniqueIdentifier(reader, "EmployeeTypeWageRateId"),
                    };

            // The reader is left on the same row, so callers can keep reading joined columns from
            // it after this returns.
            return payrollActivity;
        }

        /// <summary>
        /// Changes the contents of the PayrollActivity record to AreaId (parameter) and approval mode matching approval(parameter)
        /// </summary>
        /// <param name="id">The id of the record to be changed.</param>
        /// <param name="approvalMode">0 -> not approved, 1 -> approved, 2 -> rejected</param>
        /// <param name="areaId"></param>
        public void UpdateApproval(Guid id, int approvalMode, Guid areaId)
        {
            // Unlike the other writers, this method has no catch block, so a failure here is not
            // logged by this class before it reaches the caller.
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {

                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // AreaId is overwritten together with the approval state, so a caller that
                        // only wants to change approval must pass the record's current area. A
                        // missing Id updates no rows and raises no error.
                        command.CommandText =
                            @"UPDATE PayrollActivity SET ProcessRecord=@ProcessRecord, AreaId=@AreaId WHERE Id=@Id";
                        // The approval codes 0, 1 and 2 from the summary are written straight into
                        // ProcessRecord; IsAnyUnprocessed and Finalise look for 0, and
                        // IsAnyUnallocated looks for 1.
                        command.CreateParameter("@ProcessRecord", DbType.Int32, approvalMode);
                        command.CreateParameter("@Id", DbType.Guid, id);
                        command.CreateParameter("@AreaId", DbType.Guid, areaId);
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
        /// Deletes the week's pay item type 4 rows for the group that still have ProcessRecord 0,
        /// leaving approved or rejected rows of that type in place.
        /// </summary>
        public void Finalise(WeeklyStatus weeklyStatus)
        {
            log.InfoFormat("Unfinalising payroll activity for week ending {0}",
                         weeklyStatus.Weekending.Date);

            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = @"DELETE FROM PayrollActivity 
                                            WHERE PayItemTypeId = 4
                                            AND WeekEndingDate = @Weekending AND GroupId=@GroupId
                                            AND ProcessRecord = 0";
                        // Only the date part of Weekending is sent, so a time of day on the status
                        // value has no effect on which rows match.
                        command.CreateParameter("@weekending", DbType.Date, weeklyStatus.Weekending.Date);
                        command.CreateParameter("@GroupId", DbType.Guid, weeklyStatus.GroupId);
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception exception)
                {
                    log.Warn(exception.Message, exception);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes the week's actual rows for the group whose pay item type allows unfinalising and
        /// has PayItemSubTargetId 0; rows of any other pay item type survive.
        /// </summary>
        public void Unfinalise(WeeklyStatus weeklyStatus)
        {
            log.DebugFormat("Unfinalising payroll activity for week ending {0}",
                         weeklyStatus.Weekending.Date);

            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // The inner join both filters rows by PayItemType flags and drops
                        // activities with no matching PayItemType row, since those never join.
                        command.CommandText = @"DELETE PayrollActivity FROM PayrollActivity
                                            INNER JOIN PayItemType ON PayItemType.Id=PayrollActivity.PayItemTypeId AND PayItemType.PayItemSubTargetId=0
                                            WHERE WeekendingDate=@weekending AND ActualsInd=1 AND GroupId=@GroupId AND PayItemType.CanBeUnfinalised=1";
                        command.CreateParameter("@weekending", DbType.Date, weeklyStatus.Weekending.Date);
                        command.CreateParameter("@GroupId", DbType.Guid, weeklyStatus.GroupId);
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception exception)
                {
                    log.Warn(exception.Message, exception);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts every activity through one command that is reused across rows, assigning each a
        /// new Id first. Each row is its own statement with no transaction, so if row n fails the
        /// rows before it stay in the table and the exception is rethrown after logging.
        /// </summary>
        private void BulkInsert(IEnumerable<PayrollActivity> activities)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // The IF guard skips the insert when a RosterDetailId is given but no
                        // RosterDetail row with that Id exists; rows with a null RosterDetailId
                        // are always attempted.
                        command.CommandText =
                                    @"  IF (@RosterDetailId IS NULL) OR EXISTS(SELECT Id FROM RosterDetail WHERE Id=@RosterDetailId)
                                                        INSERT INTO PayrollActivity (
                                                        Id, AreaId,RosterId,RosterDetailId,EmployeeId,PayItemTypeId,ActualsInd,
                                                        ApplicableFrom,ApplicableTo,PayItemUnits,PayItemRate,
                                                        PayItemAmount,ProcessRecord,weekendingDate,ExtraInd,
                                                        PayItemSubTargetId,BaseHourlyRate,PayItemTargetId,GroupId,ClassificationId,PenaltyId, EmployeeTypeWageRateId
                                                        ) VALUES (
                                                        @Id, @AreaId,@RosterId,@RosterDetailId,@EmployeeId,@PayItemTypeId, @ActualsInd,
                                                        @ApplicableFrom,@ApplicableTo,@PayItemUnits,@PayItemRate,
                                                        @PayItemAmount,@ProcessRecord,@weekendingDate,@ExtraInd,
                                                        @PayItemSubTargetId,@BaseHourlyRate,@PayItemTargetId,@GroupId,@ClassificationId,@PenaltyId, @EmployeeTypeWageRateId
                                                        );";

                        // The sequence is enumerated here once; Save has already enumerated it to
                        // stamp week and group, so it must yield the same objects both times for
                        // those values and the new Ids to stick.
                        foreach (PayrollActivity row in activities)
                        {
                            // Parameters are cleared before each row because the command is
                            // shared; without this the next row would add a second set of the same
                            // parameter names.
                            command.Parameters.Clear();
                            // The new Id is written back onto the activity so the caller can see
                            // which Id each inserted row received.
                            row.Id = Guid.NewGuid().ToComb();
                            command.CreateParameter("@Id", DbType.Guid, row.Id);
                            
                            command.CreateParameter("@AreaId", DbType.Guid, row.Area.Id);
                            // RosterId, RosterDetailId and PenaltyId go through NullIfDefault, so
                            // a default Guid is stored as NULL rather than as a zero Guid; for
                            // RosterDetailId that NULL is also what lets the IF guard pass.
                            command.CreateParameter("@RosterId", DbType.Guid, DBUtilities.NullIfDefault(row.RosterId));
                            command.CreateParameter("@RosterDetailId", DbType.Guid, DBUtilities.NullIfDefault(row.RosterDetailId));
                            command.CreateParameter("@EmployeeId", DbType.Guid, row.Employee.Id);
                            command.CreateParameter("@PayItemTypeId", DbType.Int32, row.PayItemType.Id);
                            command.CreateParameter("@ActualsInd", DbType.Boolean, row.ActualIndicator);
                            command.CreateParameter("@ApplicableFrom", DbType.DateTime, row.ApplicableFrom);
                            command.CreateParameter("@ApplicableTo", DbType.DateTime, row.ApplicableTo);
                            command.CreateParameter("@PayItemUnits", DbType.Decimal, row.PayItemUnits);
                            command.CreateParameter("@PayItemRate", DbType.Decimal, row.PayItemRate);
                            command.CreateParameter("@PayItemAmount", DbType.Decimal, row.PayItemAmount);
                            command.CreateParameter("@ProcessRecord", DbType.Int32, row.ProcessRecord);
                            // Only the date part of Weekending is stored, matching the date-only
                            // comparisons in the delete and retrieve queries.
                            command.CreateParameter("@weekendingDate", DbType.Date, row.Weekending.Date);
                            command.CreateParameter("@ExtraInd", DbType.Boolean, row.ExtraIndicator);
                            command.CreateParameter("@PayItemTargetId", DbType.Int32, row.PayItemTargetId);
                            command.CreateParameter("@PayItemSubTargetId", DbType.Int32, row.PayItemSubTargetId);
                            command.CreateParameter("@BaseHourlyRate", DbType.Decimal, row.BaseHourlyRate);
                            command.CreateParameter("@GroupId", DbType.Guid, row.GroupId); 
                            command.CreateParameter("@ClassificationId", DbType.Guid, row.WageClassification); 
                            command.CreateParameter("@PenaltyId", DbType.Guid, DBUtilities.NullIfDefault(row.PenaltyId));
                            command.CreateParameter("@EmployeeTypeWageRateId", DbType.Guid, row.EmployeeTypeWageRateId);

                            // A negative count from ExecuteNonQuery is treated as the row not
                            // being inserted, and the Id is reset to Guid.Empty so the caller can
                            // tell those activities apart from stored ones.
                            int result = command.ExecuteNonQuery();
                            if (result < 0)
                            {
                                row.Id = Guid.Empty;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    log.Warn(exception.Message, exception);
                    throw;
                }

                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Creates a payroll activity record.
        /// </summary>
        /// <param name="payrollActivity">The PayrollActivity record to be created.</param>
        public void Create(PayrollActivity payrollActivity)
        {
            // Stores a single activity with the same SQL and parameter mapping as BulkInsert, so a
            // column change has to be made in both places.
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // The Id is assigned before the command runs, so it stays on the object
                        // even if the insert then throws.
                        payrollActivity.Id = Guid.NewGuid().ToComb();
                        // As in BulkInsert, when RosterDetailId names a RosterDetail row that does
                        // not exist, the insert is skipped by the IF guard rather than failing on
                        // a reference.
                        command.CommandText =
                                    @"  IF (@RosterDetailId IS NULL) OR EXISTS(SELECT Id FROM RosterDetail WHERE Id=@RosterDetailId)
                                                        INSERT INTO PayrollActivity (
                                                        Id, AreaId,RosterId,RosterDetailId,EmployeeId,PayItemTypeId,ActualsInd,
                                                        ApplicableFrom,ApplicableTo,PayItemUnits,PayItemRate,
                                                        PayItemAmount,ProcessRecord,weekendingDate,ExtraInd,
                                                        PayItemSubTargetId,BaseHourlyRate,PayItemTargetId,GroupId,ClassificationId,PenaltyId, EmployeeTypeWageRateId
                                                        ) VALUES (
                                                        @Id, @AreaId,@RosterId,@RosterDetailId,@EmployeeId,@PayItemTypeId, @ActualsInd,
                                                        @ApplicableFrom,@ApplicableTo,@PayItemUnits,@PayItemRate,
                                                        @PayItemAmount,@ProcessRecord,@weekendingDate,@ExtraInd,
                                                        @PayItemSubTargetId,@BaseHourlyRate,@PayItemTargetId,@GroupId,@ClassificationId,@PenaltyId, @EmployeeTypeWageRateId
                                                        );";

                        command.CreateParameter("@Id", DbType.Guid, payrollActivity.Id);
                        command.CreateParameter("@AreaId", DbType.Guid, payrollActivity.Area.Id);
                        command.CreateParameter("@RosterId", DbType.Guid, DBUtilities.NullIfDefault(payrollActivity.RosterId));
                        // NullIfDefault turns a default Guid into NULL, which both stores NULL and
                        // satisfies the IS NULL branch of the guard.
                        command.CreateParameter("@RosterDetailId", DbType.Guid, DBUtilities.NullIfDefault(payrollActivity.RosterDetailId));
                        command.CreateParameter("@EmployeeId", DbType.Guid, payrollActivity.Employee.Id);
                        command.CreateParameter("@PayItemTypeId", DbType.Int32, payrollActivity.PayItemType.Id);
                        command.CreateParameter("@ActualsInd", DbType.Boolean, payrollActivity.ActualIndicator);
                        command.CreateParameter("@ApplicableFrom", DbType.DateTime, payrollActivity.ApplicableFrom);
                        command.CreateParameter("@ApplicableTo", DbType.DateTime, payrollActivity.ApplicableTo);
                        command.CreateParameter("@PayItemUnits", DbType.Decimal, payrollActivity.PayItemUnits);
                        command.CreateParameter("@PayItemRate", DbType.Decimal, payrollActivity.PayItemRate);
                        command.CreateParameter("@PayItemAmount", DbType.Decimal, payrollActivity.PayItemAmount);
                        command.CreateParameter("@ProcessRecord", DbType.Int32, payrollActivity.ProcessRecord);
                        command.CreateParameter("@weekendingDate", DbType.Date, payrollActivity.Weekending.Date);
                        command.CreateParameter("@ExtraInd", DbType.Boolean, payrollActivity.ExtraIndicator);
                        command.CreateParameter("@PayItemTargetId", DbType.Int32, payrollActivity.PayItemTargetId);
                        command.CreateParameter("@PayItemSubTargetId", DbType.Int32, payrollActivity.PayItemSubTargetId);
                        command.CreateParameter("@BaseHourlyRate", DbType.Decimal, payrollActivity.BaseHourlyRate);
                        command.CreateParameter("@GroupId", DbType.Guid, payrollActivity.GroupId);
                        command.CreateParameter("@ClassificationId", DbType.Guid, payrollActivity.WageClassification);
                        command.CreateParameter("@PenaltyId", DbType.Guid, DBUtilities.NullIfDefault(payrollActivity.PenaltyId));
                        command.CreateParameter("@EmployeeTypeWageRateId", DbType.Guid, payrollActivity.EmployeeTypeWageRateId);

                        int result = command.ExecuteNonQuery();
                        // A negative count clears the Id to Guid.Empty, marking the activity as
                        // not stored.
                        if (result < 0) payrollActivity.Id = Guid.Empty;
                    }
                }
                catch (Exception exception)
                {
                    log.Warn(exception.Message, exception);
                    throw;
                }

                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Delete all Payroll Activity records with the given week-ending date
        /// </summary>
        /// <param name="weeklyStatus"></param>
        /// <param name="costType"></param>
        public void Delete(WeeklyStatus weeklyStatus, CostType costType)
        {
            // Removes every row for the week and group of the given cost type; this is the first
            // step of Save, which then reinserts the week.
            log.DebugFormat("Removing payroll activity for week-ending={0} and costtype={1}",
                         weeklyStatus.Weekending, costType);

            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // WeekEndingDate is compared for equality with a date only, so rows are
                        // matched by the exact week-ending day, not by a range.
                        command.CommandText = @"DELETE FROM PayrollActivity WHERE WeekEndingDate=@WeekEndingDate AND GroupId=@GroupId AND ActualsInd=@ActualsInd";
                        command.CreateParameter("@WeekEndingDate", DbType.Date, weeklyStatus.Weekending.Date);
                        command.CreateParameter("@GroupId", DbType.Guid, weeklyStatus.GroupId);
                        // Only CostType.Actual maps to ActualsInd true; every other cost type maps
                        // to false, so all non-actual cost types share the same rows.
                        command.CreateParameter("@ActualsInd", DbType.Boolean, costType == CostType.Actual);
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception exception)
                {
                    log.Warn(exception.Message, exception);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes a payroll activity record.
        /// </summary>
        /// <param name="id">The Id of the PayrollActivity record to be deleted.</param>
        public void Delete(Guid id)
        {
            // Deletes at most one row by primary key; an unknown Id deletes nothing and raises no
            // error.
            log.InfoFormat("Removing payroll activity record {0}", id);
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = "DELETE FROM PayrollActivity WHERE Id=@Id";
                        command.CreateParameter("@Id", DbType.Guid, id);

                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception exception)
                {
                    log.Warn(exception.Message, exception);
                    throw;
                }

                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// To be used to opopulate Weekly Summary for given date range
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="groupId"></param>
        /// <param name="costType"></param>
        public Collection<PayrollActivity> RetrieveList(DateTime startDate, DateTime endDate, Guid groupId, CostType costType)
        {
            // Formats with the invariant culture, so the logged dates read the same on every
            // server locale.
            log.DebugFormat(CultureInfo.InvariantCulture,
                         "Retrieving payroll info for group {0} week ending start {1} - to {2} with costtype {3}",
                         groupId, startDate, endDate, costType);

            // Stays empty rather than null when no rows match.
            Collection<PayrollActivity> list = new Collection<PayrollActivity>();

            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // The inner joins mean an activity whose Area, Employee or PayItemType row
                        // is missing, or whose pay item type has PayItemSubTargetId other than 0,
                        // is left out of the list. The week-ending range is inclusive at both
                        // ends, and rows come back ordered by ApplicableFrom and then by
                        // FirstName.
                        command.CommandText =
                            @"SELECT PayrollActivity.*,Area.Description as ADescription,Area.SiteId as SiteId,Area.GroupId as GroupId, Employee.FirstName, Employee.LastName,Employee.PayrollReportingId,Employee.WorkTypeId,Employee.PayrollCycleId,EmployeeTypeWageRateId," + PayItemTypeDbManager.Columns +
                               @" FROM PayrollActivity 
                                            INNER JOIN Area ON Area.Id=PayrollActivity.AreaId 
                                            INNER JOIN Employee ON Employee.Id=PayrollActivity.EmployeeId
                                            INNER JOIN PayItemType ON PayItemType.Id=PayrollActivity.PayItemTypeId AND PayItemType.PayItemSubTargetId=0
                                            WHERE weekendingDate BETWEEN @StartDate AND @EndDate AND PayrollActivity.GroupId=@GroupId AND ActualsInd=@ActualsInd 
                                            ORDER BY ApplicableFrom, FirstName";

                        command.CreateParameter("@GroupId", DbType.Guid, groupId);

                        // Both ends are reduced to dates so that BETWEEN compares whole days; a
                        // time on startDate or endDate would otherwise narrow the range.
                        command.CreateParameter("@StartDate", DbType.Date, startDate.Date);
                        command.CreateParameter("@EndDate", DbType.Date, endDate.Date);
                        // Same mapping as Delete: only CostType.Actual selects the actual rows,
                        // and every other cost type selects the non-actual rows.
                        if (costType == CostType.Actual)
                            command.CreateParameter("@ActualsInd", DbType.Boolean, true);
                        else
                            command.CreateParameter("@ActualsInd", DbType.Boolean, false);

                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // ReadCurrentRecord fills the activity's own columns; the lines
                                // after it add the area, employee and pay item type details that
                                // only this joined query returns.
                                PayrollActivity row = ReadCurrentRecord(reader);

                                row.EmployeeTypeWageRateId = DBUtilities.ValueAsUniqueIdentifier(reader, "EmployeeTypeWageRateId");
                                row.Area.Description = DBUtilities.ValueAsString(reader, "ADescription");
                                row.Area.SiteId = DBUtilities.ValueAsUniqueIdentifier(reader, "SiteId");
                                row.Area.GroupId = DBUtilities.ValueAsUniqueIdentifier(reader, "GroupId");
                                row.Employee.FirstName = DBUtilities.ValueAsString(reader, "FirstName");
                                row.Employee.LastName = DBUtilities.ValueAsString(reader, "LastName");
                                // PayrollReportingId and PayrollCycleId are cast straight to their
                                // enums, so an integer with no matching member is kept as an
                                // unnamed enum value.
                                row.Employee.PayrollReporting =
                                    (PayrollReporting)DBUtilities.ValueAsInt(reader, "PayrollReportingId");
                                row.Employee.WorkTypeId = DBUtilities.ValueAsInt(reader, "WorkTypeId");
                                row.Employee.PayrollCycle = (PayrollCycle)DBUtilities.ValueAsInt(reader, "PayrollCycleId");
                                // Replaces the PayItemType that ReadCurrentRecord built from its
                                // Id alone with a full read of the joined PayItemType columns.
                                row.PayItemType = PayItemTypeDbManager.ReadCurrentRow(reader);
                                list.Add(row);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    log.Warn(exception.Message, exception);
                    throw;
                }

                finally
                {
                    connection.Close();
                }

            }

            return list;
        }

        /// <summary>
        /// To be used to opopulate Weekly Summary 
        /// </summary>
        /// <param name="weeklyStatus"></param>
        /// <param name="costType"></param>
        public Collection<PayrollActivity> RetrieveList(WeeklyStatus weeklyStatus, CostType costType)
        {
            log.DebugFormat("Retrieving payroll info for group {0} week ending {1} with costtype {2}",
                         weeklyStatus.GroupId, weeklyStatus.Weekending, costType);

            return RetrieveList(weeklyStatus.Weekending.AddDays(-6), weeklyStatus.Weekending, weeklyStatus.GroupId, costType);
        }

        /// <summary>
        /// Retrieve a Payroll Activity object.
        /// </summary>
        /// <param name="id">The Id of the PayrollActivity object to retrieve</param>
        public PayrollActivity Retrieve(Guid id)
        {
            // Returns the matching activity with its full PayItemType, or null when no row
            // matches.
            log.DebugFormat("Retrieving payroll info for Id {0}", id);

            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // Because of the inner join, an activity whose pay item type is missing or
                        // has PayItemSubTargetId other than 0 is not found and the method returns
                        // null for it.
                        command.CommandText = @"SELECT *, " + PayItemTypeDbManager.Columns + @" FROM PayrollActivity
                                            INNER JOIN PayItemType ON PayItemType.Id=PayrollActivity.PayItemTypeId AND PayItemType.PayItemSubTargetId=0
                                            WHERE PayrollActivity.Id=@Id";
                        command.CreateParameter("@Id", DbType.Guid, id);

                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            // Only the first row is read; the query filters on the primary key, so
                            // more than one row is not expected.
                            if (reader.Read())
                            {
                                PayrollActivity row = ReadCurrentRecord(reader);
                                row.PayItemType = PayItemTypeDbManager.ReadCurrentRow(reader);

                                // Returning from inside the using blocks still disposes the reader
                                // and command and runs the finally block that closes the
                                // connection.
                                return row;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    log.Warn(exception.Message, exception);
                    throw;
                }

                finally
                {
                    connection.Close();
                }
            }
            // Reached only when the query returns no row.
            return null;
        }

        /// <summary>
        /// Get the approved payroll for the given roster
        /// </summary>
        /// <param name="rosterId"></param>
        /// <param name="useActual">True for actual, False for external</param>
        /// <returns></returns>
        public Collection<PayrollActivity> RetrieveRosterPayroll(Guid rosterId, bool useActual)
        {
            // Collects the roster's rows for one cost type, without joins, so each PayItemType
            // carries only its Id.
            log.DebugFormat("Retrieving payroll info for rosterId {0} and using actual is {1}",
                         rosterId, useActual);

            Collection<PayrollActivity> list = new Collection<PayrollActivity>();

            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // Rows with a null RosterDetailId are excluded, so activities not tied to
                        // a roster detail never appear here. The order by id follows Guid
                        // ordering, not insertion order.
                        command.CommandText =
                            @"SELECT * FROM PayrollActivity
                                            WHERE RosterId=@RosterId AND ActualsInd = @CostType 
                                            AND RosterDetailId IS NOT NULL
                                            ORDER BY id ASC";
                        command.CreateParameter("@RosterId", DbType.Guid, rosterId);
                        // useActual is bound directly to ActualsInd: true selects actual rows,
                        // false selects the others.
                        command.CreateParameter("@costtype", DbType.Boolean, useActual);


                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                list.Add(ReadCurrentRecord(reader));
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    log.Warn(exception.Message, exception);
                    throw;
                }

                finally
                {
                    connection.Close();
                }
            }
            // The count is logged after the connection is closed; an empty list is returned, not
            // null, when nothing matches.
            log.DebugFormat("Returned {0} payroll activity records", list.Count);
            return list;
        }

        /// <summary>
        /// Save the weekly payroll activities.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="weeklyPayroll"></param>
        /// <param name="weeklyStatus"></param>
        public void Save(PayrollContainer container, IEnumerable<PayrollActivity> weeklyPayroll, WeeklyStatus weeklyStatus)
        {
            // Clears the week's existing rows for this cost type first, so saving the same week
            // again replaces its rows rather than adding duplicates. Delete and BulkInsert use
            // separate connections with no shared transaction, so a failure in the insert leaves
            // the week partly or fully emptied.
            Delete(weeklyStatus, container.CostType);

            // Every activity is stamped with the status's week ending and group, overriding
            // whatever values it had, so the rows land in the week that Delete just cleared.
            foreach (PayrollActivity activity in weeklyPayroll)
            {
                activity.Weekending = weeklyStatus.Weekending;
                activity.GroupId = weeklyStatus.GroupId;
            }

            // Each activity receives a new Id here, or Guid.Empty when its insert reports a
            // negative count.
            BulkInsert(weeklyPayroll);
            
            // Notes are deleted and recreated only after the activities insert without throwing;
            // an empty PayrollNotes collection leaves the week with no payroll notes.
            m_noteManager.DeletePayrollNotes(weeklyStatus.Weekending, weeklyStatus.GroupId);
            foreach (string note in container.PayrollNotes)
            {
                m_noteManager.CreatePayrollNote(weeklyStatus.Weekending, weeklyStatus.GroupId, note);
            }
        }

        /// <summary>
        /// Returns true as soon as one row exists for the week and group with ProcessRecord 1,
        /// ActualsInd set and no AreaId. Like the other two checks below it, failures propagate
        /// without being logged here.
        /// </summary>
        public bool IsAnyUnallocated(WeeklyStatus weeklyStatus)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // Weekending is bound as DbType.DateTime holding only the date part, so it
                        // matches week-ending values stored at midnight.
                        command.CommandText = @"SELECT Id FROM PayrollActivity WHERE ProcessRecord=1 AND ActualsInd=1 AND AreaId IS NULL AND GroupId=@GroupId AND WeekendingDate=@Weekending";
                        command.CreateParameter("@GroupId", DbType.Guid, weeklyStatus.GroupId);
                        command.CreateParameter("@Weekending", DbType.DateTime, weeklyStatus.Weekending.Date);
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            // Read returns true when at least one matching row exists, so only
                            // existence is tested and the Ids are never read.
                            return reader.Read();
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns true when the week and group have an actual row still in ProcessRecord 0,
        /// counting every pay item type except 9.
        /// </summary>
        public bool IsAnyUnprocessed(WeeklyStatus weeklyStatus)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // PayItemTypeId 9 is excluded here and is the only type checked by
                        // IsAnySalaryAdjustmentsNotApproved, so the two checks together cover
                        // every unprocessed actual row once.
                        command.CommandText = @"SELECT Id FROM PayrollActivity WHERE ProcessRecord=0 AND ActualsInd=1 AND PayItemTypeId<>9 AND GroupId=@GroupId AND WeekendingDate=@Weekending";
                        command.CreateParameter("@GroupId", DbType.Guid, weeklyStatus.GroupId);
                        command.CreateParameter("@Weekending", DbType.DateTime, weeklyStatus.Weekending.Date);
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            return reader.Read();
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns true when the week and group have an actual row of pay item type 9 still in
        /// ProcessRecord 0.
        /// </summary>
        public bool IsAnySalaryAdjustmentsNotApproved(WeeklyStatus weeklyStatus)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        // Same filter as IsAnyUnprocessed except for the pay item type test, which
                        // here selects type 9 only.
                        command.CommandText = @"SELECT Id FROM PayrollActivity WHERE ProcessRecord=0 AND ActualsInd=1 AND PayItemTypeId=9 AND GroupId=@GroupId AND WeekendingDate=@Weekending";
                        command.CreateParameter("@GroupId", DbType.Guid, weeklyStatus.GroupId);
                        command.CreateParameter("@Weekending", DbType.DateTime, weeklyStatus.Weekending.Date);
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            return reader.Read();
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }
    }
}
