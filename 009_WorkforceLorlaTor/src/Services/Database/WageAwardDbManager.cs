/*
 * Stores and loads WageAward records (an Id and a Description) in the WageAward table, and counts
 * the WageRate rows that reference an award. Each instance method opens its own connection from
 * BaseDBManager, runs one parameterised command and closes the connection in a finally block. Save
 * is the public entry point for inserts and updates: it picks the private Create or Update by
 * whether the Id is still Guid.Empty. Retrieve and RetrieveList read rows through
 * ReadCurrentDBWageAward, which expects the aliased names in WageAwardColumns. ReadCurrentRow is a
 * second reader that uses the Columns array through a DatabaseOrdinalMapping.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using log4net;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core.Extensions;

namespace Workforce.LorlaTor.Services.Database
{
    public class WageAwardDbManager : BaseDBManager, IWageAwardManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WageAwardDbManager));

        public WageAwardDbManager()
        {
            log.Debug("Constructing WageAwardDBManager");
        }

        public WageAwardDbManager(string connectionString) : base(connectionString) { }

        /// <summary>
        /// Bare column names for a DatabaseOrdinalMapping used with ReadCurrentRow. The keys "Id"
        /// and "Description" looked up there must be present here.
        /// </summary>
        public static String[] Columns = new[]
            {
                "Id", "Description" 
            };

        /// <summary>
        /// The aliases WageAwardID and WageAwardDescription are the names ReadCurrentDBWageAward
        /// reads, so any query whose rows go to that method must select this list.
        /// </summary>
        public static readonly string WageAwardColumns =
            @"WageAward.Id As WageAwardID,WageAward.Description AS WageAwardDescription";

        /// <summary>
        /// Reads current wageaward
        /// </summary>
        /// <param name="reader">DbDataReader object for reading the results from database</param>
        /// <returns>WageAward object</returns>
        /// <exception cref="ArgumentNullException">reader is null</exception>
        public static WageAward ReadCurrentDBWageAward(DbDataReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            var wAward = new WageAward
            {
                Id = DBUtilities.ValueAsUniqueIdentifier(reader, "WageAwardID"),
                Description = DBUtilities.ValueAsString(reader, "WageAwardDescription")
            };

            return wAward;
        }

        /// <summary>
        /// Maps the current row through ordinal lookups, passing Guid.Empty and an empty string as
        /// the fallback values to ValueAs. Read must already have positioned the reader on a row.
        /// </summary>
        public static WageAward ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new WageAward
            {
                Id = DBUtilities.ValueAs<Guid>(reader, mapping["Id"], Guid.Empty),
                Description = DBUtilities.ValueAs(reader, mapping["Description"], string.Empty)
            };
        }

        #region Write Methods

        /// <summary>
        /// Deletes a wageAward in the DB.
        /// </summary>
        /// <exception cref="Exception">Throws an Exception if an error has occurred writing to the database.</exception>
        public void Delete(Guid id)
        {
            // A missing id deletes nothing and raises no error, because the affected-row count is
            // ignored. Only the WageAward row is removed; LinkedWageRateCount reports how many
            // WageRate rows still refer to the award.
            log.DebugFormat("Deleting WageAward record with id {0}", id);
            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "DELETE FROM WageAward WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@id", DbType.Guid, id);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and rethrown unchanged, and the finally block still
                    // closes the connection.
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Guid.Empty marks an unsaved award. An award with Id Guid.Empty is inserted and given a
        /// new Id, while one with any other Id is updated in place. A non-empty Id with no matching
        /// row updates zero rows, so nothing is inserted.
        /// </summary>
        public void Save(WageAward wageAward)
        {
            if (wageAward.Id == Guid.Empty)
                Create(wageAward);
            else
                Update(wageAward);
        }

        private void Create(WageAward wageAward)
        {
            log.Debug("Writing new WageAward record");

            // The Id is set before the connection opens, so the caller's object holds the new key
            // even if the insert then fails.
            wageAward.Id = Guid.NewGuid().ToComb();

            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "INSERT INTO WageAward (Id, Description) " +
                                        "VALUES (@Id, @Description)";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, wageAward.Id);
                        DBUtilities.CreateParameter(cmd, "@Description", DbType.String, wageAward.Description);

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
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Returns the award with the given Id, or null; the finally block closes the connection on
        /// both the early return and the fall-through. There is no catch block, so failures
        /// propagate without a log entry here.
        /// </summary>
        public WageAward Retrieve(Guid id)
        {
            log.DebugFormat("Retrieving WageAward with Id {0}", id);
            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "SELECT " + WageAwardColumns + @" FROM WageAward
                                            WHERE WageAward.Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return ReadCurrentDBWageAward(reader);
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
            log.Debug("Return null");
            return null;
        }

        /// <summary>
        /// Returns every WageAward row in whatever order the database yields, since there is no
        /// ORDER BY. An empty table gives an empty collection.
        /// </summary>
        public Collection<WageAward> RetrieveList()
        {
            log.Debug("RetrievingWageAward list");
            var wageAwards = new Collection<WageAward>();

            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "SELECT " + WageAwardColumns + " FROM WageAward";

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                wageAwards.Add(ReadCurrentDBWageAward(reader));
                            }
                            return wageAwards;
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
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Writes only Description, keyed by the award's own Id, which Save has already checked is
        /// not Guid.Empty.
        /// </summary>
        private void Update(WageAward wageAward)
        {
            log.Debug("Updating wageAward record");

            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"UPDATE wageAward SET
                                             Description=@Description
                                             WHERE Id=@Id";

                        DBUtilities.CreateParameter(cmd, "@Description", DbType.String, wageAward.Description);
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, wageAward.Id);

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
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Counts the WageRate rows whose WageAwardId equals id; zero means no rate refers to the
        /// award. COUNT(*) always returns one row, so ExecuteScalar yields a value, which is
        /// converted using the invariant culture.
        /// </summary>
        public int LinkedWageRateCount(Guid id)
        {
            log.Debug("Checking for linked wage rates");

            int count = 0;

            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"SELECT COUNT(*) AS CT FROM WageRate
                                            WHERE WageAwardId=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        count = Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
            return count;
        }
        #endregion
    }
}
