/*
 * Reads and writes wage rates (WageRate table) and their classifications (WageRateDetail table)
 * through ADO.NET commands on connections from GetConnection. Every database method follows one
 * pattern: open its own connection, run one parameterised command, log any exception as a warning
 * and rethrow it, and close the connection in finally. Create wraps the wage rate insert and the
 * seeding of its default classifications in a transaction scope. The Retrieve methods first read
 * flat rows with the static Read helpers. They then call Retrieve again to fill linked wage rates,
 * so loading a list can run one extra query per row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Implements IWageRateManager on top of BaseDBManager, which supplies GetConnection. Instances
    /// hold no state of their own beyond what the base class keeps, so each call stands alone.
    /// </summary>
    public class WageRateDbManager : BaseDBManager, IWageRateManager
    {
        #region Fields

        /// <summary>
        /// Wage rate column names used to build SELECT lists. Their names must match the names that
        /// ReadWageRate reads; with an alias of "wr", "Id" is read as "wrId".
        /// </summary>
        public static readonly string[] WageRateColumns;
        /// <summary>
        /// Classification column names. "ID" and "WageRateID" are spelled as the mapping-based
        /// ReadWageClassification looks them up.
        /// </summary>
        public static readonly string[] WageRateDetailColumns;

        /// <summary>
        /// Shared logger, created in the static constructor. Every catch block writes to it before
        /// rethrowing.
        /// </summary>
        private static readonly ILog log;

        #endregion

        #region Constructor/Deconstructor

        /// <summary>
        /// Leaves the connection settings to BaseDBManager's parameterless constructor.
        /// </summary>
        public WageRateDbManager()
        {
        }

        /// <summary>
        /// Passes the connection string to BaseDBManager; every GetConnection call in this class
        /// then uses it.
        /// </summary>
        public WageRateDbManager(string connectionString) : base(connectionString)
        {
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Builds a WageRate from the current reader row, using an ordinal mapping rather than
        /// column names. Every field falls back to a default (Guid.Empty, empty string, 0, false)
        /// when ValueAs does not return a value, so a missing or null column never throws here.
        /// </summary>
        public static WageRate ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            var wageRate = new WageRate();
            wageRate.Id = DBUtilities.ValueAs(reader, mapping["Id"], Guid.Empty);
            wageRate.Description = DBUtilities.ValueAs(reader, mapping["Description"], string.Empty);
            // The stored integer is cast straight to the enum; a value with no matching member
            // still casts and is kept as is.
            wageRate.DerivationMethodCode = (WageRateDerivationMethod)DBUtilities.ValueAs(reader, mapping["DerivationMethodCodeId"], 0);
            wageRate.IsActive = DBUtilities.ValueAs(reader, mapping["IsActive"], false);
            wageRate.UpdateNumber = DBUtilities.ValueAs(reader, mapping["UpdateNumber"], 0);
            wageRate.OpenAge = DBUtilities.ValueAs(reader, mapping["OpenAge"], 0);
            // WorkType and WageAward are dereferenced without a null check, so this relies on the
            // WageRate constructor creating both objects.
            wageRate.WorkType.Id = DBUtilities.ValueAs(reader, mapping["WorkTypeId"], 0);
            // A base rate becomes a placeholder that holds only its id. Guid.Empty means "no base
            // rate", and the property is then left as the constructor set it. Retrieve is what
            // later replaces the placeholder with a full record.
            Guid baseWageRateId = DBUtilities.ValueAs(reader, mapping["BaseWageRateId"], Guid.Empty);
            if (baseWageRateId != Guid.Empty)
            {
                wageRate.BaseWageRate = new WageRate();
                wageRate.BaseWageRate.Id = baseWageRateId;
            }
            // The junior classification gets the same treatment: an id-only placeholder, created
            // only for a non-empty id.
            Guid juniorWageRateDetailId = DBUtilities.ValueAs(reader, mapping["JuniorWageRateDetailId"], Guid.Empty);
            if (juniorWageRateDetailId != Guid.Empty)
            {
                wageRate.JuniorWageClassification = new WageClassification();
                wageRate.JuniorWageClassification.Id = juniorWageRateDetailId;
            }
            // 0m is the default, so a null loading reads the same as a stored zero.
            wageRate.DerivedBaseLevelLoading = DBUtilities.ValueAs(reader, mapping["DerivedBaseLevelLoading"], 0m);
            wageRate.WageAward.Id = DBUtilities.ValueAs(reader, mapping["WageAwardId"], Guid.Empty);
            wageRate.Option1 = DBUtilities.ValueAs(reader, mapping["Option1"], false);
            return wageRate;
        }

        /// <summary>
        /// Reads columns by their bare names, for queries that select the WageRate columns without
        /// an alias prefix.
        /// </summary>
        public static WageRate ReadWageRate(DbDataReader reader)
        {
            return ReadWageRate(string.Empty, reader);
        }

        /// <summary>
        /// Reads a WageRate by name, prefixing each column with tableAlias. With "wr", it reads
        /// "wrId", "wrDescription" and so on. It sets the same fields as ReadCurrentRow, in the
        /// same way, including the id-only placeholders for the base rate and the junior
        /// classification.
        /// </summary>
        public static WageRate ReadWageRate(string tableAlias, DbDataReader reader)
        {
            var wageRate = new WageRate();
            wageRate.Id = DBUtilities.ValueAsUniqueIdentifier(reader, tableAlias + "Id");
            wageRate.Description = DBUtilities.ValueAsString(reader, tableAlias + "Description");
            wageRate.DerivationMethodCode = (WageRateDerivationMethod)DBUtilities.ValueAsInt(reader, tableAlias + "DerivationMethodCodeId");
            wageRate.IsActive = DBUtilities.ValueAsBoolean(reader, tableAlias + "IsActive");
            wageRate.UpdateNumber = DBUtilities.ValueAsInt(reader, tableAlias + "UpdateNumber");
            wageRate.OpenAge = DBUtilities.ValueAsInt(reader, tableAlias + "OpenAge");
            wageRate.WorkType.Id = DBUtilities.ValueAsInt(reader, tableAlias + "WorkTypeId");
            // ValueAsUniqueIdentifier is compared against Guid.Empty, so a null column has to come
            // back as Guid.Empty here for the placeholder to be skipped.
            Guid baseWageRateId = DBUtilities.ValueAsUniqueIdentifier(reader, tableAlias + "BaseWageRateId");
            if (baseWageRateId != Guid.Empty)
            {
                wageRate.BaseWageRate = new WageRate();
                wageRate.BaseWageRate.Id = baseWageRateId;
            }
            Guid juniorWageRateDetailId = DBUtilities.ValueAsUniqueIdentifier(reader, tableAlias + "JuniorWageRateDetailId");
            if (juniorWageRateDetailId != Guid.Empty)
            {
                wageRate.JuniorWageClassification = new WageClassification();
                wageRate.JuniorWageClassification.Id = juniorWageRateDetailId;
            }
            wageRate.DerivedBaseLevelLoading = DBUtilities.ValueAsDecimal(reader, tableAlias + "DerivedBaseLevelLoading");
            wageRate.WageAward.Id = DBUtilities.ValueAsUniqueIdentifier(reader, tableAlias + "WageAwardId");
            wageRate.Option1 = DBUtilities.ValueAsBoolean(reader, tableAlias + "Option1");
            return wageRate;
        }

        #endregion

        #region Implementation of IWageRateManager

        /// <summary>
        /// Answers whether any wage rate already has exactly this description. It returns true as
        /// soon as one row exists; how many rows match does not matter.
        /// </summary>
        public bool IsDescriptionUsed(string description)
        {
            log.DebugFormat("Checking if there is a wage rate with the description {0}", description);

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // The description is passed as a parameter, so quotes in it cannot change
                        // the statement; whether case counts in the match depends on the database
                        // collation.
                        cmd.CommandText = "SELECT Id FROM WageRate WHERE Description=@Description";
                        DBUtilities.CreateParameter(cmd, "@Description", DbType.String, description);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // Read() is true if at least one row came back. The reader, the
                            // command and the connection are then disposed on the way out of the
                            // using blocks.
                            return reader.Read();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// True when another wage rate names this one in its BaseWageRateId, that is, when some
        /// other rate is built on it. Only wageRate.Id is used, and wageRate must not be null
        /// because the debug log reads its Id first.
        /// </summary>
        public bool IsBaseWageRate(WageRate wageRate)
        {
            log.DebugFormat("Checking if {0} is a base wage rate", wageRate.Id);

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "SELECT Id FROM WageRate WHERE BaseWageRateId=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, wageRate.Id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            return reader.Read();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites the classification row with key id, using the values in wageClassification.
        /// The row may be moved to another wage rate through WageRate.Id.
        /// </summary>
        public void UpdateClassification(Guid id, WageClassification wageClassification)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // UpdateNumber is raised by one in SQL from its stored value, so the
                        // number held in the object does not decide the new value. For example, a
                        // stored 3 becomes 4 whatever the object says.
                        cmd.CommandText = "UPDATE WageRateDetail SET\r\n" + "                                    WageRateID=@WageRateID,Category=@Category,Rate=@Rate,UpdateNumber=UpdateNumber+1,Description=@Description,PayrollCode=@PayrollCode\r\n                                    WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        DBUtilities.CreateParameter(cmd, "@WageRateID", DbType.Guid, wageClassification.WageRate.Id);
                        DBUtilities.CreateParameter(cmd, "@Category", DbType.Int32, wageClassification.Category);
                        DBUtilities.CreateParameter(cmd, "@Rate", DbType.Decimal, wageClassification.Rate);
                        DBUtilities.CreateParameter(cmd, "@UpdateNumber", DbType.Int32, wageClassification.UpdateNumber);
                        DBUtilities.CreateParameter(cmd, "@Description", DbType.String, wageClassification.Description);
                        // PayrollCode goes through NullIfDefault, as the optional ids in DbCreate
                        // do.
                        DBUtilities.CreateParameter(cmd, "@PayrollCode", DbType.String, DBUtilities.NullIfDefault(wageClassification.PayrollCode));
                        // The result of ExecuteScalar is discarded. An id that matches no row
                        // updates nothing, and no error is raised.
                        cmd.ExecuteScalar();

                        // The object takes the key it was saved under, so a caller that passed a
                        // different object id ends up with one that matches the row.
                        wageClassification.Id = id;
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts a new classification row and gives wageClassification a fresh id. The caller
        /// must have set WageRate.Id to an existing wage rate.
        /// </summary>
        public void CreateClassification(WageClassification wageClassification)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "INSERT INTO WageRateDetail (Id,\r\n" + "                                    WageRateID,Category,Rate,UpdateNumber,Description,PayrollCode\r\n                                    ) VALUES (\r\n                                    @Id, @WageRateID,@Category,@Rate,@UpdateNumber,@Description,@PayrollCode\r\n                                    )";

                        // The id is written to the object before the insert runs, so if the insert
                        // fails, the object still carries an id that was never stored.
                        wageClassification.Id = Guid.NewGuid().ToComb();
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, wageClassification.Id);
                        DBUtilities.CreateParameter(cmd, "@WageRateID", DbType.Guid, wageClassification.WageRate.Id);
                        DBUtilities.CreateParameter(cmd, "@Category", DbType.Int32, wageClassification.Category);
                        DBUtilities.CreateParameter(cmd, "@Rate", DbType.Decimal, wageClassification.Rate);
                        // Unlike UpdateClassification, the insert stores the caller's UpdateNumber
                        // as given.
                        DBUtilities.CreateParameter(cmd, "@UpdateNumber", DbType.Int32, wageClassification.UpdateNumber);
                        DBUtilities.CreateParameter(cmd, "@Description", DbType.String, wageClassification.Description);
                        DBUtilities.CreateParameter(cmd, "@PayrollCode", DbType.String, DBUtilities.NullIfDefault(wageClassification.PayrollCode));
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Seeds the default classifications for a newly inserted wage rate, chosen by work type
        /// and derivation method. It must run after DbCreate, because every row uses wageRate.Id as
        /// its WageRateID. Each row is inserted through CreateClassification on its own connection;
        /// inside Create these calls join the ambient transaction scope.
        /// </summary>
        private void CreateClassifications(WageRate wageRate)
        {
            // WorkType.Id is cast to WorkTypeCode. Ids that match none of the listed cases fall to
            // default, and no classifications are created for them.
            switch ((WorkTypeCode)wageRate.WorkType.Id)
            {
                case WorkTypeCode.Casual:
                case WorkTypeCode.PartTime:
                case WorkTypeCode.Fulltime:
                    // A derived rate with a junior classification gets eight rows, with categories
                    // 14 to 21. Category 21 is "Open Age", at rate 100.0, and the younger ages use
                    // 60.0 up to 95.0. For example, an 18-year-old row is created with category 18
                    // and rate 70.0. None of the new ids are written back to
                    // wageRate.JuniorWageClassification.
                    if (wageRate.DerivationMethodCode == WageRateDerivationMethod.Derived && wageRate.JuniorWageClassification != null)
                    {
                        //Create junior wage classifications
                        CreateClassification(new WageClassification(wageRate.Id, 14, 60.0M, "Age 14"));
                        CreateClassification(new WageClassification(wageRate.Id, 15, 60.0M, "Age 15"));
                        CreateClassification(new WageClassification(wageRate.Id, 16, 60.0M, "Age 16"));
                        CreateClassification(new WageClassification(wageRate.Id, 17, 60.0M, "Age 17"));
                        CreateClassification(new WageClassification(wageRate.Id, 18, 70.0M, "Age 18"));
                        CreateClassification(new WageClassification(wageRate.Id, 19, 85.0M, "Age 19"));
                        CreateClassification(new WageClassification(wageRate.Id, 20, 95.0M, "Age 20"));
                        CreateClassification(new WageClassification(wageRate.Id, 21, 100.0M, "Open Age"));
                    }
                    else if (wageRate.DerivationMethodCode == WageRateDerivationMethod.Derived)
                    {
                        // A derived rate without a junior classification still gets one row, in
                        // category 0 with a zero rate.
                        CreateClassification(new WageClassification(wageRate.Id, 0, 0.0M, "Dummy"));
                    }
                    else if (wageRate.DerivationMethodCode == WageRateDerivationMethod.Age)
                    {
                        // Age-based rates get a single category 0 row.
                        CreateClassification(new WageClassification(wageRate.Id, 0, 0.0M, "All Age"));
                    }
                    else if (wageRate.DerivationMethodCode == WageRateDerivationMethod.Classification)
                    {
                        // Classification-based rates start at category 1.
                        // GetNextCategoryForClassification then returns 2 for the next level.
                        CreateClassification(new WageClassification(wageRate.Id, 1, 0.0M, "Level 1"));
                    }
                    break;
                // Salary work types ignore the derivation method and always get a single category
                // 0 row.
                case WorkTypeCode.Salary:
                    CreateClassification(new WageClassification(wageRate.Id, 0, 0.0M, "Salary Dummy"));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Inserts the WageRate row and assigns wageRate.Id a fresh id first. The new id is set on
        /// the object even if the insert then fails.
        /// </summary>
        private void DbCreate(WageRate wageRate)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "INSERT INTO WageRate (\r\n" + "                                    Id, Description,DerivationMethodCodeID,IsActive,UpdateNumber,OpenAge,WorkTypeId,\r\n                                    BaseWageRateId,JuniorWageRateDetailId,DerivedBaseLevelLoading,WageAwardId,Option1\r\n                                    ) VALUES (\r\n                                    @Id, @Description,@DerivationMethodCodeID,@IsActive,@UpdateNumber,@OpenAge,@WorkTypeId,\r\n                                    @BaseWageRateId,@JuniorWageRateDetailId,@DerivedBaseLevelLoading,@WageAwardId,@Option1\r\n                                    )";

                        wageRate.Id = Guid.NewGuid().ToComb();
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, wageRate.Id);
                        DBUtilities.CreateParameter(cmd, "@Description", DbType.String, wageRate.Description);
                        // The enum is passed as the parameter value for an Int32 column; reads
                        // cast the stored integer back.
                        DBUtilities.CreateParameter(cmd, "@DerivationMethodCodeID", DbType.Int32, wageRate.DerivationMethodCode);
                        DBUtilities.CreateParameter(cmd, "@IsActive", DbType.Boolean, wageRate.IsActive);
                        DBUtilities.CreateParameter(cmd, "@UpdateNumber", DbType.Int32, wageRate.UpdateNumber);
                        DBUtilities.CreateParameter(cmd, "@OpenAge", DbType.Int32, wageRate.OpenAge);
                        DBUtilities.CreateParameter(cmd, "@WorkTypeId", DbType.Int32, wageRate.WorkType.Id);
                        // A missing base rate is stored as NULL. A present one goes through
                        // NullIfDefault, the same way as the junior classification below.
                        if (wageRate.BaseWageRate == null)
                        {
                            DBUtilities.CreateParameter(cmd, "@BaseWageRateId", DbType.Guid, DBNull.Value);
                        }
                        else
                        {
                            DBUtilities.CreateParameter(cmd, "@BaseWageRateId", DbType.Guid, DBUtilities.NullIfDefault(wageRate.BaseWageRate.Id));
                        }
                        if (wageRate.JuniorWageClassification == null)
                        {
                            DBUtilities.CreateParameter(cmd, "@JuniorWageRateDetailId", DbType.Guid, DBNull.Value);
                        }
                        else
                        {
                            DBUtilities.CreateParameter(cmd, "@JuniorWageRateDetailId", DbType.Guid, DBUtilities.NullIfDefault(wageRate.JuniorWageClassification.Id));
                        }
                        DBUtilities.CreateParameter(cmd, "@DerivedBaseLevelLoading", DbType.Decimal, wageRate.DerivedBaseLevelLoading);
                        // WageAward.Id is stored without a null conversion. Retrieve and the
                        // filtered RetrieveList inner join on WageAward, so a row whose award id
                        // has no WageAward row is left out of their results.
                        DBUtilities.CreateParameter(cmd, "@WageAwardId", DbType.Guid, wageRate.WageAward.Id);
                        DBUtilities.CreateParameter(cmd, "@Option1", DbType.Boolean, wageRate.Option1);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Creates a wage rate together with its seeded classifications, as one unit. If either
        /// step throws, Complete is never reached, and disposing the scope rolls back whatever
        /// enlisted. The two steps depend on their order: DbCreate sets the id that
        /// CreateClassifications uses.
        /// </summary>
        public void Create(WageRate wageRate)
        {
            using (System.Transactions.TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                DbCreate(wageRate);

                CreateClassifications(wageRate);

                scope.Complete();
            }
        }

        /// <summary>
        /// Updates the wage rate with key id; wageRate.Id itself is not read. The rate's
        /// classifications are not touched, even when the derivation method or work type changes.
        /// </summary>
        public void Update(Guid id, WageRate wageRate)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // As with classifications, UpdateNumber is incremented in SQL instead of
                        // being taken from the object.
                        cmd.CommandText = "UPDATE WageRate SET\r\n" + "                                    Description=@Description,DerivationMethodCodeID=@DerivationMethodCodeID,\r\n                                    IsActive=@IsActive,UpdateNumber=UpdateNumber+1,OpenAge=@OpenAge,WorkTypeId=@WorkTypeId,\r\n                                    BaseWageRateId=@BaseWageRateId,JuniorWageRateDetailId=@JuniorWageRateDetailId,\r\n                                    DerivedBaseLevelLoading=@DerivedBaseLevelLoading,WageAwardId=@WageAwardId,Option1=@Option1 WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Description", DbType.String, wageRate.Description);
                        DBUtilities.CreateParameter(cmd, "@DerivationMethodCodeID", DbType.Int32, wageRate.DerivationMethodCode);
                        DBUtilities.CreateParameter(cmd, "@IsActive", DbType.Boolean, wageRate.IsActive);
                        DBUtilities.CreateParameter(cmd, "@OpenAge", DbType.Int32, wageRate.OpenAge);
                        DBUtilities.CreateParameter(cmd, "@WorkTypeId", DbType.Int32, wageRate.WorkType.Id);
                        if (wageRate.BaseWageRate == null)
                        {
                            DBUtilities.CreateParameter(cmd, "@BaseWageRateId", DbType.Guid, DBNull.Value);
                        }
                        else
                        {
                            DBUtilities.CreateParameter(cmd, "@BaseWageRateId", DbType.Guid, DBUtilities.NullIfDefault(wageRate.BaseWageRate.Id));
                        }
                        if (wageRate.JuniorWageClassification == null)
                        {
                            DBUtilities.CreateParameter(cmd, "@JuniorWageRateDetailId", DbType.Guid, DBNull.Value);
                        }
                        else
                        {
                            DBUtilities.CreateParameter(cmd, "@JuniorWageRateDetailId", DbType.Guid, DBUtilities.NullIfDefault(wageRate.JuniorWageClassification.Id));
                        }
                        DBUtilities.CreateParameter(cmd, "@DerivedBaseLevelLoading", DbType.Decimal, wageRate.DerivedBaseLevelLoading);
                        DBUtilities.CreateParameter(cmd, "@WageAwardId", DbType.Guid, wageRate.WageAward.Id);
                        DBUtilities.CreateParameter(cmd, "@Option1", DbType.Boolean, wageRate.Option1);
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes one classification by id. An unknown id deletes nothing and raises no error.
        /// </summary>
        public void RemoveWageClassification(Guid id)
        {
            log.DebugFormat("Removing wage rate classification {0}", id);

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "DELETE FROM WageRateDetail WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        cmd.ExecuteScalar();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes only the WageRate row. Its WageRateDetail rows, and rates that name it as their
        /// base (see IsBaseWageRate), are not handled by this statement.
        /// </summary>
        public void Remove(Guid id)
        {
            log.DebugFormat("Removing wage rate: {0}", id);

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "DELETE FROM WageRate WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        cmd.ExecuteScalar();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns the wage rates of one work type under one award, each with its WorkType and
        /// WageAward filled in and its base rate fully loaded. A null workType or wageAward returns
        /// an empty collection without touching the database.
        /// </summary>
        public Collection<WageRate> RetrieveList(WorkType workType, WageAward wageAward)
        {
            var list = new Collection<WageRate>();

            if (workType != null && wageAward != null)
            {
                using (DbConnection connection = GetConnection())
                {
                    connection.Open();

                    try
                    {
                        using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                        {
                            // The wage rate columns are prefixed with "wr", so they can be read
                            // apart from the WorkType and WageAward columns that come back in the
                            // same row.
                            cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList("wr", WageRateColumns) + ","
                                                        + WorkTypeDbManager.WorkTypeColumns + ","
                                                        + WageAwardDbManager.WageAwardColumns + " FROM WageRate wr INNER JOIN WorkType ON WorkType.Id=wr.WorkTypeId\r\n" + "                                                    INNER JOIN WageAward ON WageAward.Id=wr.WageAwardId\r\n" + "                                                    WHERE WorkTypeId=@WorkTypeId AND WageAwardId=@WageAwardId";

                            DBUtilities.CreateParameter(cmd, "@WorkTypeId", DbType.Int32, workType.Id);
                            DBUtilities.CreateParameter(cmd, "@WageAwardId", DbType.Guid, wageAward.Id);

                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    //Read wage rate into list
                                    WageRate item = ReadWageRate("wr", reader);
                                    item.WorkType = WorkTypeDbManager.ReadCurrentDBWorkType(reader);
                                    item.WageAward = WageAwardDbManager.ReadCurrentDBWageAward(reader);
                                    // The base rate is loaded through Retrieve while this reader
                                    // is still open. Retrieve opens a second connection, so two
                                    // connections are held at once for each row that has a base
                                    // rate.
                                    if (reader["wrBaseWageRateId"] != DBNull.Value)
                                    {
                                        // Retrieve follows the base rate's own base in turn, so
                                        // every row loads the whole chain.
                                        item.BaseWageRate = Retrieve(DBUtilities.ValueAsUniqueIdentifier(reader, "wrBaseWageRateId"));
                                    }
                                    list.Add(item);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex.Message, ex);
                        throw;
                    }
                    finally
                    {
                        connection.Close();
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// The same as the overload above, but filtered only by work type. A null workType likewise
        /// gives an empty collection.
        /// </summary>
        public Collection<WageRate> RetrieveList(WorkType workType)
        {
            var list = new Collection<WageRate>();

            if (workType != null)
            {
                using (DbConnection connection = GetConnection())
                {
                    connection.Open();

                    try
                    {
                        using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                        {
                            cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList("wr", WageRateColumns) + ","
                                                        + WorkTypeDbManager.WorkTypeColumns + ","
                                                        + WageAwardDbManager.WageAwardColumns + " FROM WageRate wr INNER JOIN WorkType ON WorkType.Id=wr.WorkTypeId\r\n" + "                                                    INNER JOIN WageAward ON WageAward.Id=wr.WageAwardId\r\n" + "                                                    WHERE WorkTypeId=@WorkTypeId";

                            DBUtilities.CreateParameter(cmd, "@WorkTypeId", DbType.Int32, workType.Id);

                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    //Read wage rate into list
                                    WageRate item = ReadWageRate("wr", reader);
                                    item.WorkType = WorkTypeDbManager.ReadCurrentDBWorkType(reader);
                                    item.WageAward = WageAwardDbManager.ReadCurrentDBWageAward(reader);
                                    if (reader["wrBaseWageRateId"] != DBNull.Value)
                                    {
                                        item.BaseWageRate = Retrieve(DBUtilities.ValueAsUniqueIdentifier(reader, "wrBaseWageRateId"));
                                    }
                                    list.Add(item);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex.Message, ex);
                        throw;
                    }
                    finally
                    {
                        connection.Close();
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns every wage rate with its work type and its fully loaded base rate. WageAward is
        /// not joined here, so each item keeps only the award id set by ReadWageRate.
        /// </summary>
        public Collection<WageRate> RetrieveList()
        {
            var list = new Collection<WageRate>();

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // Only WorkType is inner joined, so rates whose work type id has no
                        // WorkType row are left out.
                        cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList("wr", WageRateColumns) + ","
                                                    + WorkTypeDbManager.WorkTypeColumns + " FROM WageRate wr INNER JOIN WorkType ON WorkType.Id=wr.WorkTypeId";
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                //Read wage rate into list
                                WageRate item = ReadWageRate("wr", reader);
                                item.WorkType = WorkTypeDbManager.ReadCurrentDBWorkType(reader);
                                if (reader["wrBaseWageRateId"] != DBNull.Value)
                                {
                                    item.BaseWageRate = Retrieve(DBUtilities.ValueAsUniqueIdentifier(reader, "wrBaseWageRateId"));
                                }
                                list.Add(item);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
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
        /// Reads a classification from unprefixed columns, for queries on WageRateDetail alone.
        /// </summary>
        public static WageClassification ReadWageClassification(DbDataReader reader)
        {
            return ReadWageClassification(string.Empty, reader);
        }

        /// <summary>
        /// Builds a classification from columns named tableAlias plus the field name. UpdateNumber
        /// is not read, so it stays at the object's default. WageRate = {Id = ...} is a nested
        /// initializer: it sets Id on the WageRate that the WageClassification constructor created,
        /// instead of making a new one.
        /// </summary>
        public static WageClassification ReadWageClassification(string tableAlias, DbDataReader reader)
        {
            return new WageClassification {Category = DBUtilities.ValueAsInt(reader, tableAlias + "Category"), Id = DBUtilities.ValueAsUniqueIdentifier(reader, tableAlias + "ID"), WageRate = {Id = DBUtilities.ValueAsUniqueIdentifier(reader, tableAlias + "WageRateId")}, Rate = DBUtilities.ValueAsDecimal(reader, tableAlias + "Rate"), Description = DBUtilities.ValueAsString(reader, tableAlias + "Description"), PayrollCode = DBUtilities.ValueAsString(reader, tableAlias + "PayrollCode")};
        }

        /// <summary>
        /// The ordinal-mapping form, with a default for each field. Unlike the by-name form, it
        /// also reads UpdateNumber.
        /// </summary>
        public static WageClassification ReadWageClassification(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new WageClassification {Id = DBUtilities.ValueAs(reader, mapping["ID"], Guid.Empty), Category = DBUtilities.ValueAs(reader, mapping["Category"], 0), WageRate = {Id = DBUtilities.ValueAs(reader, mapping["WageRateID"], Guid.Empty)}, Rate = DBUtilities.ValueAs(reader, mapping["Rate"], 0m), UpdateNumber = DBUtilities.ValueAs(reader, mapping["UpdateNumber"], 0), Description = DBUtilities.ValueAs(reader, mapping["Description"], string.Empty), PayrollCode = DBUtilities.ValueAs(reader, mapping["PayrollCode"], string.Empty)};
        }

        /// <summary>
        /// Returns every classification, each with its owning wage rate. The rows are read first
        /// from a join, and then each wage rate is replaced by a full Retrieve.
        /// </summary>
        public Collection<WageClassification> RetrieveWageClassificationList()
        {
            var list = new Collection<WageClassification>();

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // The inner join drops classification rows whose WageRateId has no wage
                        // rate.
                        cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList("wrd", WageRateDetailColumns) + ","
                                                    + StringUtilities.ColumnSelectList("wr", WageRateColumns) + " FROM WageRateDetail wrd \r\n" + "                                            INNER JOIN WageRate wr ON wr.Id = wrd.WageRateId";

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                //Read classification into list
                                WageClassification item = ReadWageClassification("wrd", reader);
                                // This partial WageRate is used only to carry the id to the loop
                                // below, where Retrieve replaces it.
                                item.WageRate = ReadWageRate("wr", reader);
                                list.Add(item);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
            //Populate wage rates
            foreach (WageClassification item in list)
            {
                item.WageRate = Retrieve(item.WageRate.Id);
            }
            return list;
        }

        /// <summary>
        /// The same as RetrieveWageClassificationList(), but limited to one wage rate. An unknown
        /// id gives an empty collection.
        /// </summary>
        public Collection<WageClassification> RetrieveWageClassificationList(Guid wageRateId)
        {
            var list = new Collection<WageClassification>();

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList("wrd", WageRateDetailColumns) + ","
                                                    + StringUtilities.ColumnSelectList("wr", WageRateColumns) + " FROM WageRateDetail wrd \r\n" + "                                            INNER JOIN WageRate wr ON wr.Id = wrd.WageRateId\r\n" + "                                            WHERE wrd.WageRateId=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, wageRateId);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                //Read classification into list
                                WageClassification item = ReadWageClassification("wrd", reader);
                                item.WageRate = ReadWageRate("wr", reader);
                                list.Add(item);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
            //Populate wage rates
            foreach (WageClassification item in list)
            {
                item.WageRate = Retrieve(item.WageRate.Id);
            }
            return list;
        }

        /// <summary>
        /// Returns the classification with this id, with its wage rate fully loaded, or null when
        /// there is no such row.
        /// </summary>
        public WageClassification RetrieveWageClassification(Guid id)
        {
            WageClassification item = null;

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // The column list has no alias, which matches the empty prefix that
                        // ReadWageClassification(reader) uses.
                        cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList(WageRateDetailColumns) + "  FROM WageRateDetail \r\n" + "                                            WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                item = ReadWageClassification(reader);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
            // The wage rate is filled in only after the connection is closed. A classification
            // whose wage rate row is gone ends up with a null WageRate, because Retrieve returns
            // null for it.
            if (item != null)
            {
                item.WageRate = Retrieve(item.WageRate.Id);
            }
            return item;
        }

        /// <summary>
        /// Finds a wage rate's classification by category, for example category 18 of an age-seeded
        /// rate. Only the first row is used; if no row matches, it returns null.
        /// </summary>
        public WageClassification RetrieveWageClassification(Guid wageRateId, int categoryId)
        {
            WageClassification item = null;

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList(WageRateDetailColumns) + " FROM WageRateDetail \r\n" + "                                            WHERE WageRateId=@Id AND Category=@Category";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, wageRateId);
                        DBUtilities.CreateParameter(cmd, "@Category", DbType.Int32, categoryId);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                item = ReadWageClassification(reader);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
            if (item != null)
            {
                item.WageRate = Retrieve(item.WageRate.Id);
            }
            return item;
        }

        /// <summary>
        /// Maps each classification id to the number of EmployeeEmployeeType rows that point at it.
        /// Classifications that no row uses are absent from the map, not present with zero.
        /// </summary>
        public Dictionary<Guid, int> RetrieveEmployeeCountsForWageClassification()
        {
            var list = new Dictionary<Guid, int>();

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "SELECT WageRateDetailID, COUNT(WageRateDetailID) \r\n" + "                                                FROM EmployeeEmployeeType GROUP BY WageRateDetailID";
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // GROUP BY yields each WageRateDetailID once, so Add never sees a
                                // duplicate key.
                                list.Add(reader.GetGuid(0), reader.GetInt32(1));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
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
        /// Maps each wage rate id to the number of its employees whose EmployStatusCodeId is 2. The
        /// wage rate is reached through the employee type, not through the classification.
        /// </summary>
        public Dictionary<Guid, int> RetrieveEmployeeCounts()
        {
            var list = new Dictionary<Guid, int>();

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "SELECT EmployeeType.WageRateID, COUNT(EmployeeId) FROM EmployeeEmployeeType \r\n" + "                                            INNER JOIN Employee ON Employee.ID = EmployeeEmployeeType.EmployeeID\r\n" + "                                            INNER JOIN EmployeeType ON EmployeeType.ID=EmployeeEmployeeType.EmployeeTypeID\r\n" + "                                            WHERE Employee.EmployStatusCodeId = 2\r\n" + "                                            GROUP BY EmployeeType.WageRateID";
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                list.Add(reader.GetGuid(0), reader.GetInt32(1));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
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
        /// Loads one wage rate with its award, work type, junior classification details and whole
        /// base rate chain, or returns null when id matches nothing. Since the query inner joins
        /// WorkType and WageAward, a rate missing either of those also returns null.
        /// </summary>
        public WageRate Retrieve(Guid id)
        {
            WageRate item = null;

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // WageRateDetail.* is left unprefixed and joined on the junior
                        // classification id. Its Rate and Description columns are read below by
                        // their bare names, apart from the "wr" wage rate columns.
                        cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList("wr", WageRateColumns) + ","
                                                    + WorkTypeDbManager.WorkTypeColumns + ","
                                                    + WageAwardDbManager.WageAwardColumns + ",WageRateDetail.* FROM WageRate wr\r\n" + "                                            INNER JOIN WorkType ON WorkType.Id=wr.WorkTypeId\r\n" + "                                            INNER JOIN WageAward ON WageAward.Id=wr.WageAwardId\r\n" + "                                            LEFT JOIN WageRateDetail ON WageRateDetail.Id=wr.JuniorWageRateDetailId \r\n" + "                                            WHERE wr.Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                item = ReadWageRate("wr", reader);
                                item.WageAward = WageAwardDbManager.ReadCurrentDBWageAward(reader);
                                item.WorkType = WorkTypeDbManager.ReadCurrentDBWorkType(reader);
                                if (reader["wrBaseWageRateId"] != DBNull.Value)
                                {
                                    item.BaseWageRate = new WageRate();
                                    item.BaseWageRate.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "wrBaseWageRateId");
                                }
                                // ReadWageRate has already created JuniorWageClassification when
                                // this id is set, and here its Rate and Description are filled
                                // from the joined row.
                                if (reader["wrJuniorWageRateDetailId"] != DBNull.Value)
                                {
                                    item.JuniorWageClassification.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "wrJuniorWageRateDetailId");
                                    item.JuniorWageClassification.Rate = DBUtilities.ValueAsDecimal(reader, "Rate");
                                    item.JuniorWageClassification.Description = DBUtilities.ValueAsString(reader, "Description");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }

                //Populate linked wage rates
                if (item != null && item.BaseWageRate != null)
                {
                    item.BaseWageRate = Retrieve(item.BaseWageRate.Id);
                }
            }
            return item;
        }

        /// <summary>
        /// Calls the GetWageRateFromAmount stored procedure and returns the classification id from
        /// the first column of its first row. Any work the procedure does beyond returning that id
        /// happens in the database.
        /// </summary>
        public Guid RetrieveWageRateDetailId(Guid employeeTypeId, decimal amount)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "GetWageRateFromAmount";
                        DBUtilities.CreateParameter(cmd, "@EmployeeTypeId", DbType.Guid, employeeTypeId);
                        DBUtilities.CreateParameter(cmd, "@Amount", DbType.Decimal, amount);
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return reader.GetGuid(0);
                            }
                            // When the procedure returns no row, this exception is raised. The
                            // catch below logs it and rethrows it to the caller.
                            throw new InvalidOperationException("Failed to create an appropriate WageRateDetail record");
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("Error in RetrieveWageRateDetailId:", ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// The id of the wage classification with the given payroll code, Guid.Empty if there is none.
        /// </summary>
        public Guid RetrieveWageRateDetailId(string payrollCode)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "SELECT Id FROM WageRateDetail WHERE PayrollCode=@PayrollCode";
                        DBUtilities.CreateParameter(cmd, "@PayrollCode", DbType.String, payrollCode);
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // If more than one classification has this payroll code, the
                            // database's first returned row wins.
                            return reader.Read() ? reader.GetGuid(0) : Guid.Empty;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("Error in RetrieveWageRateDetailId:", ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// True if a WageRate row with this id exists.
        /// </summary>
        public bool WageRateExists(Guid id)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "SELECT Id FROM WageRate WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            return reader.Read();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// The category that a new classification of the wage rate takes: one past its highest.
        /// </summary>
        public int GetNextCategoryForClassification(Guid wageRateId)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "SELECT MAX(Category) FROM WageRateDetail WHERE WageRateID=@WageRateID";
                        DBUtilities.CreateParameter(cmd, "@WageRateID", DbType.Guid, wageRateId);
                        object max = cmd.ExecuteScalar();
                        // MAX over no rows comes back as NULL, and the check for it gives 1.
                        // Otherwise the result is the highest category plus one: categories 1, 2
                        // and 5 give 6, and an age-seeded rate with 14 to 21 gives 22.
                        return (max == null || max == DBNull.Value) ? 1 : Convert.ToInt32(max) + 1;
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        #endregion
        /// <summary>
        /// Fills the static column lists and the logger once, before any member of the class is
        /// used.
        /// </summary>
        static WageRateDbManager()
        {
            WageRateColumns = new[] {"Id", "Description", "DerivationMethodCodeId", "IsActive", "UpdateNumber", "OpenAge", "WorkTypeId", "BaseWageRateId", "JuniorWageRateDetailId", "DerivedBaseLevelLoading", "WageAwardId", "Option1"};
            WageRateDetailColumns = new[] {"ID", "WageRateID", "Category", "Rate", "UpdateNumber", "Description", "PayrollCode"};
            log = LogManager.GetLogger(typeof (WageRateDbManager));
        }
    }
}
