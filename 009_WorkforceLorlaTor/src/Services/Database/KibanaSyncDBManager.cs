/*
 * Reads hourly-wage change rows for a Kibana export from stored procedures and keeps the sync
 * watermark in the database. RetrieveList calls GetKibanaSyncData with an epoch value and turns
 * each row into a KibanaHourlyWageRecord through ReadCurrentRecord, which looks columns up by the
 * names in Columns. GetKibanaSyncTimestamp and GetLastKibanaSyncTimestamp each read a single epoch
 * number, and SetLastKibanaSyncTimestamp stores one. Every method opens its own connection from
 * GetConnection, logs and rethrows any failure after the connection is open, and closes the
 * connection before returning; the class keeps no instance state between calls.
 */
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Services.Exports.Kibana;
using Workforce.LorlaTor.Services.Interfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Kibana Sync Database 
    /// </summary>
    public class KibanaSyncDbManager : RENDALOR.Database.Core.BaseDBManager, Interfaces.IKibanaSyncManager
    {
        /// <summary>
        /// Shared by every instance; log4net names the logger after this type.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(KibanaSyncDbManager));

        /// <summary>
        /// KibanaSyncDbManager default contructer 
        /// </summary>
        public KibanaSyncDbManager()
        {

        }

        /// <summary>
        /// KibanaSyncDbManager contructer with connection string
        /// </summary>
        public KibanaSyncDbManager(string connectionString)
            : base(connectionString)
        {

        }

        /// <summary>
        /// Fetches the Kibana sync data that changed after the given time stamp
        /// </summary>
        /// <param name="timeStamp"> epoch time from the last time kibana sync was completed successfully </param>
        /// <returns> List of Kibana Records to be sent to the Kibana Logging System </returns>
        public IEnumerable<KibanaHourlyWageRecord> RetrieveList(Int64 timeStamp)
        {
            log.DebugFormat("RetrievingList with timestamp: {0}", timeStamp);

            // The list exists before the query runs, so an empty result set returns an empty list
            // rather than null.
            List<KibanaHourlyWageRecord> kibanaHourlyWageRecords = new List<KibanaHourlyWageRecord>();
            using (DbConnection cnn = GetConnection())
            {
                // Open is called before the try, so a failure to open the connection escapes
                // without passing through the catch below and is not logged here.
                cnn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "GetKibanaSyncData";
                        // The epoch value is bound unchanged as a 64-bit parameter; which rows
                        // count as changed after it is decided inside the stored procedure.
                        DBUtilities.CreateParameter(cmd, "@TimeStamp", DbType.Int64, timeStamp);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // The ordinal mapping is only built when there is at least one row, so
                            // an empty result skips that work.
                            if (reader.HasRows)
                            {
                                // The mapping is built once per call from the reader and the
                                // Columns list, and ReadCurrentRecord looks each field up through
                                // it by name, so every name it asks for must also appear in
                                // Columns.
                                DatabaseOrdinalMapping mapping = new DatabaseOrdinalMapping(reader, Columns);

                                while (reader.Read())
                                {
                                    // Records are added in the order the stored procedure returns
                                    // them.
                                    KibanaHourlyWageRecord record = ReadCurrentRecord(reader, mapping);
                                    kibanaHourlyWageRecords.Add(record);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error in RetrieveList:", ex);
                    // A bare throw keeps the original stack trace, so callers see the database
                    // error after it has been logged here.
                    throw;
                }
                finally
                {
                    cnn.Close();
                }
            }

            // The list is fully built before returning, so the connection is already closed when
            // the caller iterates it.
            return kibanaHourlyWageRecords;
        }

        /// <summary>
        /// Maps the reader's current row into a new record. Each ValueAs call passes a fallback as
        /// its third argument: an empty string for text, zero for numbers and false for flags; the
        /// three date fields are turned into UTC text.
        /// </summary>
        private static KibanaHourlyWageRecord ReadCurrentRecord(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            KibanaHourlyWageRecord record = new KibanaHourlyWageRecord();

            // Action keeps only the first character of the __Action text.
            record.Action = DBUtilities.ValueAs<string>(reader, mapping.GetColumnOrdinal("__Action"), String.Empty)[0];
            record.TableName = DBUtilities.ValueAs<string>(reader, mapping.GetColumnOrdinal("__TableName"), String.Empty);
            // __DateTime arrives as text and is parsed with DateTimeOffset.Parse, so an offset in
            // the text is honoured; the value is shifted to UTC and written with a four-digit
            // year, millisecond precision and a literal Z. For example, a time of 10:15 at offset
            // +02:00 is written as 08:15:00.000Z.
            record.TimeStamp = DateTimeOffset.Parse(DBUtilities.ValueAs<string>(reader, mapping.GetColumnOrdinal("__DateTime"), string.Empty)).UtcDateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
            // KibanaSyncIdent is read as a 64-bit integer with 0 as its fallback.
            record.KibanaSyncIdent = DBUtilities.ValueAs<Int64>(reader, mapping.GetColumnOrdinal("KibanaSyncIdent"), 0);
            record.RecordId = DBUtilities.ValueAs<string>(reader, mapping.GetColumnOrdinal("RecordId"), String.Empty);

            record.AreaDescription = DBUtilities.ValueAs<string>(reader, mapping.GetColumnOrdinal("AreaDescription"), String.Empty);
            record.LastName = DBUtilities.ValueAs<string>(reader, mapping.GetColumnOrdinal("LastName"), String.Empty);
            record.FirstName = DBUtilities.ValueAs<string>(reader, mapping.GetColumnOrdinal("FirstName"), String.Empty);
            // These two are DateTime values, so ToUniversalTime goes by their Kind: a Local or
            // Unspecified value is shifted from the machine's local zone, a Utc value is kept, and
            // the result uses the same Z-suffixed format as TimeStamp.
            record.WeekEndingDate = DBUtilities.ValueAs<DateTime>(reader, mapping.GetColumnOrdinal("WeekendingDate"), DateTime.MinValue).ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
            record.DateHour = DBUtilities.ValueAs<DateTime>(reader, mapping.GetColumnOrdinal("DateHour"), DateTime.MinValue).ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
        
            record.ActualsIndicator = DBUtilities.ValueAs<bool>(reader, mapping.GetColumnOrdinal("ActualsIndicator"), false) ;
            record.TotalWages = DBUtilities.ValueAs<decimal>(reader, mapping.GetColumnOrdinal("TotalWages"), 0.0M);
            record.Group = DBUtilities.ValueAs<string>(reader, mapping.GetColumnOrdinal("Group"), String.Empty);
            record.Site = DBUtilities.ValueAs<string>(reader, mapping.GetColumnOrdinal("Site"), String.Empty);
            record.RegId = DBUtilities.ValueAs<int>(reader, mapping.GetColumnOrdinal("RegId"), 0);
            record.WorkType = DBUtilities.ValueAs<string>(reader, mapping.GetColumnOrdinal("Worktype"), String.Empty);
            record.RecordType = DBUtilities.ValueAs<string>(reader, mapping.GetColumnOrdinal("RecordType"), String.Empty);
            record.RevenueGroup = DBUtilities.ValueAs<string>(reader, mapping.GetColumnOrdinal("RevenueGroup"), String.Empty);
            record.RevenueGroupNo = DBUtilities.ValueAs<int>(reader, mapping.GetColumnOrdinal("RevenueGroupNo"), 0);
            record.RevenueTotal = DBUtilities.ValueAs<decimal>(reader, mapping.GetColumnOrdinal("RevenueTotal"), 0.0M);

            return record;
        }
        /// <summary>
        /// Returns the epoch time for the last change to the system
        /// </summary>
        /// <returns> epoch time, this is a unit 64 bit number </returns>
        public Int64 GetKibanaSyncTimestamp()
        {
            log.Debug("GetKibanaSyncTimestamp");
            // Stays 0 when the procedure returns no rows.
            Int64 timeStamp = 0;

            using (DbConnection cnn = GetConnection())
            {
                cnn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "GetKibanaSyncTimestamp";

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // Every row overwrites timeStamp with its first column, so with
                            // several rows the last one read wins.
                            while (reader.Read())
                            {
                                timeStamp = DBUtilities.ValueAs<long>(reader, 0);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error in GetKibanaSyncTimestamp:", ex);
                    throw;
                }
                finally
                {
                    cnn.Close();
                }
            }

            return timeStamp;
        }

        /// <summary>
        ///Fetches the epoch time for the last time Sync was successfully completed.
        /// </summary>
        /// <returns> epoch time, this is a unit 64 bit number  </returns>
        public Int64 GetLastKibanaSyncTimestamp()
        {
            log.Debug("GetLastKibanaSyncTimestamp");
            // Stays 0 when the procedure returns no rows.
            Int64 timeStamp = 0;

            using (DbConnection cnn = GetConnection())
            {
                cnn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "GetLastKibanaSyncTimestamp";

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // As in GetKibanaSyncTimestamp, the first column of the last row read
                            // is kept.
                            while (reader.Read())
                            {
                                timeStamp = DBUtilities.ValueAs<long>(reader, 0);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error in GetLastKibanaSyncTimestamp:", ex);
                    throw;
                }
                finally
                {
                    cnn.Close();
                }
            }

            return timeStamp;
        }

        /// <summary>
        /// Sets  the epoch time for the last time Sync was successfully completed
        /// </summary>
        /// <param name="timeStamp"> epoch time from the last time kibana sync was completed successfully </param>
        /// <returns>  true id data is correctly written  </returns>
        public Boolean SetLastKibanaSyncTimestamp(Int64 timeStamp)
        {
            log.DebugFormat("SetLastKibanaSyncTimestamp with: {0}", timeStamp);
            // ret only becomes true after ExecuteNonQuery finishes, and any failure is logged and
            // rethrown, so the method either returns true or throws.
            Boolean ret = false;

            using (DbConnection cnn = GetConnection())
            {
                cnn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "SetLastKibanaSyncTimestamp";
                        // The epoch value is bound as the 64-bit @LastSync parameter of the stored
                        // procedure.
                        DBUtilities.CreateParameter(cmd, "@LastSync", DbType.Int64, timeStamp);

                        // The affected-row count is not read; finishing without an exception is
                        // what counts as success.
                        cmd.ExecuteNonQuery();
                        ret = true;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error in SetLastKibanaSyncTimestamp:", ex);
                    throw;
                }
                finally
                {
                    cnn.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// This is array containing database column names for Kibana Records, this mean that the application can pull all data from the SQL for bulk or single records.
        /// </summary>
        public static readonly string[] Columns = { "__Action",
                                                    "__TableName",
                                                    "__DateTime",
                                                    "KibanaSyncIdent",
                                                    "RecordId",
                                                    "AreaDescription",
                                                    "LastName",
                                                    "FirstName",
                                                    "WeekendingDate",
                                                    "DateHour",
                                                    "ActualsIndicator",
                                                    "TotalWages",
                                                    "Group",
                                                    "Site",
                                                    "RegId",
                                                    "Worktype",
                                                    "RecordType",
                                                    "RevenueGroup",
                                                    "RevenueGroupNo",
                                                    "RevenueTotal"};
    }
}
