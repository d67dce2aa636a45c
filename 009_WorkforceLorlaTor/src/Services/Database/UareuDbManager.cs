/*
 * Stores and loads UareU device settings (FAR, threshold, image DPI, minutia count and owning
 * kiosk) in the UareU table, using connections from BaseDBManager. Every instance method opens its
 * own connection, runs one parameterised command and closes the connection in a finally block, so
 * no connection or transaction is shared between calls. Rows become objects through two static
 * readers. ReadCurrentRow looks columns up through a DatabaseOrdinalMapping built from Columns,
 * and ReadCurrentDevice reads the aliased names in UareUColumns, so each reader must be paired
 * with its matching select list. Create generates the new Id itself, while Update and both deletes
 * take the key from their arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using log4net;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    public class UareuDbManager : BaseDBManager, IUareuManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(UareuDbManager));

        public UareuDbManager()
        {
        }

        /// <summary>
        /// Passes the connection string to BaseDBManager, which GetConnection draws on in every
        /// method here.
        /// </summary>
        public UareuDbManager(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Inserts one row for device; a failed insert is logged and rethrown, and the connection
        /// is still closed.
        /// </summary>
        public void Create(UareU device)
        {
            using (var conn = GetConnection())
            {
                log.Debug("Creating new UareU device");
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"INSERT INTO UareU (Id, FAR, Threshold, ImageDPI, MinutiaCount, KioskId) 
                                        VALUES (@Id, @FAR, @Threshold, @ImageDPI, @MinutiaCount, @KioskId)";

                        // This is set before the parameters are built because @Id reads device.Id.
                        // Any Id already on device is replaced, and the caller's object keeps the
                        // generated Id even if the insert then fails.
                        device.Id = Guid.NewGuid().ToComb();

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, device.Id);
                        DBUtilities.CreateParameter(cmd, "@FAR", DbType.Int32, device.Far);
                        DBUtilities.CreateParameter(cmd, "@Threshold", DbType.Int32, device.Threshold);
                        DBUtilities.CreateParameter(cmd, "@ImageDPI", DbType.Int32, device.ImageDpi);
                        DBUtilities.CreateParameter(cmd, "@MinutiaCount", DbType.Int32, device.MinutiaCount);
                        DBUtilities.CreateParameter(cmd, "@KioskId", DbType.Guid, device.KioskId);

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and rethrown with a bare throw, so the caller sees
                    // the original stack trace; the finally block below still closes the
                    // connection.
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
        /// Removes the row whose Id matches. An id with no row affects zero rows and completes
        /// without error, because the affected count from ExecuteNonQuery is ignored.
        /// </summary>
        public void Delete(Guid id)
        {
            log.DebugFormat("Deleting UareU record with id {0}", id);
            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = @"DELETE FROM UareU WHERE Id=@Id";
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
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites every stored column of the row keyed by id with the values on device. The key
        /// comes from the id argument, so device.Id is neither read nor changed. If no row has that
        /// id, nothing is written and no error is raised.
        /// </summary>
        public void Update(Guid id, UareU device)
        {
            log.DebugFormat("Updating UareU device with id {0}", id);
            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText =
                            @"UPDATE UareU SET 
                                                    FAR=@FAR, 
                                                    Threshold=@Threshold, 
                                                    ImageDPI=@ImageDPI, 
                                                    MinutiaCount=@MinutiaCount, 
                                                    KioskId=@KioskId WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        DBUtilities.CreateParameter(cmd, "@FAR", DbType.Int32, device.Far);
                        DBUtilities.CreateParameter(cmd, "@Threshold", DbType.Int32, device.Threshold);
                        DBUtilities.CreateParameter(cmd, "@ImageDPI", DbType.Int32, device.ImageDpi);
                        DBUtilities.CreateParameter(cmd, "@MinutiaCount", DbType.Int32, device.MinutiaCount);
                        DBUtilities.CreateParameter(cmd, "@KioskId", DbType.Guid, device.KioskId);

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
        /// The aliases UareUId and UKioskId are the names ReadCurrentDevice reads, so they must
        /// stay in step with it. Id and KioskID are qualified with the table name.
        /// </summary>
        public static readonly string UareUColumns = "UareU.Id as UareUId, FAR, Threshold, ImageDPI, MinutiaCount, UareU.KioskID as UKioskId";

        /// <summary>
        /// Bare column names used in the select lists of RetrieveList and Retrieve and in the
        /// DatabaseOrdinalMapping that ReadCurrentRow indexes. Every key looked up there must
        /// appear here.
        /// </summary>
        public static readonly String[] Columns = new[]
            {
                "Id", "FAR", "Threshold", "ImageDPI", "MinutiaCount", "KioskId"
            };

        /// <summary>
        /// Builds a UareU from the reader's current row by fetching each column's ordinal from
        /// mapping, so Read must already have positioned the reader on a row. Guid.Empty and 0 are
        /// passed as fallback values for Id and the integer columns; KioskId is read with no
        /// fallback argument.
        /// </summary>
        public static UareU ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new UareU
            {
                Id = DBUtilities.ValueAs<Guid>(reader, mapping["Id"], Guid.Empty),
                Far = DBUtilities.ValueAs(reader, mapping["FAR"], 0),
                Threshold = DBUtilities.ValueAs(reader, mapping["Threshold"], 0),
                ImageDpi = DBUtilities.ValueAs(reader, mapping["ImageDPI"], 0),
                MinutiaCount = DBUtilities.ValueAs(reader, mapping["MinutiaCount"], 0),
                KioskId = DBUtilities.ValueAs<Guid>(reader, mapping["KioskId"])
            };
        }

        /// <summary>
        /// Reads a row produced with the UareUColumns aliases. When UareUId is DBNull, it returns a
        /// new UareU with default field values instead of null, so the caller always gets an
        /// object.
        /// </summary>
        public static UareU ReadCurrentDevice(DbDataReader reader)
        {
            log.Debug("Reading current UareU device from database");

            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            var uareu = new UareU();
            // The check is against DBNull.Value because a missing device arrives as a database
            // null, not as a C# null.
            if (!reader["UareUId"].Equals(DBNull.Value))
            {
                uareu.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "UareUId");
                uareu.Far = DBUtilities.ValueAsInt(reader, "FAR");
                uareu.Threshold = DBUtilities.ValueAsInt(reader, "Threshold");
                uareu.ImageDpi = DBUtilities.ValueAsInt(reader, "ImageDPI");
                uareu.MinutiaCount = DBUtilities.ValueAsInt(reader, "MinutiaCount");
                uareu.KioskId = DBUtilities.ValueAsUniqueIdentifier(reader, "UKioskId");
            }

            return uareu;
        }

        /// <summary>
        /// Returns every device whose kiosk belongs to an Area with the given GroupId. The query
        /// joins UareU to KioskParam on KioskId, then KioskParam.SiteId to Area. The list is empty
        /// when nothing matches. There is no catch block, so errors propagate without being logged
        /// here, although the connection is still closed.
        /// </summary>
        public IEnumerable<UareU> RetrieveList(Guid groupId)
        {
            var result = new List<UareU>();

            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        var groupIdArg = "GroupId";

                        // With Columns as defined, this yields "SELECT UareU.Id, UareU.FAR,
                        // UareU.Threshold, UareU.ImageDPI, UareU.MinutiaCount, UareU.KioskId ".
                        // The first prefix is written literally because string.Join only puts the
                        // separator between items.
                        cmd.CommandText =
                            "SELECT UareU." + string.Join(", UareU.", Columns) + " " +
                            @"FROM UareU INNER JOIN KioskParam ON KioskParam.Id = UareU.KioskId
                                                   INNER JOIN Area ON Area.Id = KioskParam.SiteId
                                                   WHERE Area.GroupId=@" + groupIdArg;

                        DBUtilities.CreateParameter(cmd, "@" + groupIdArg, DbType.Guid, groupId);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // The ordinal mapping is built once from the reader's columns and
                            // reused for every row.
                            DatabaseOrdinalMapping mapping = new DatabaseOrdinalMapping(reader, Columns);
                            while (reader.Read())
                            {
                                result.Add(ReadCurrentRow(reader, mapping));
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the device with the given Id, or null when no row matches; only the first row is
        /// read. The finally block closes the connection even on the early return. Errors here are
        /// logged at Debug level before being rethrown.
        /// </summary>
        public UareU Retrieve(Guid id)
        {
            log.DebugFormat("Retrieving UareU device with id {0}", id);
            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        string columns = StringUtilities.ColumnSelectList(Columns);
                        cmd.CommandText = "SELECT " + columns + " FROM UareU WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return ReadCurrentRow(reader, new DatabaseOrdinalMapping(reader, Columns));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Debug(ex.Message, ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }

            return null;
        }

        /// <exception cref="Exception">A managed.DAL error has occurred.</exception> 
        public void DeleteKioskUareU(Guid kioskId)
        {
            // Removes every UareU row tied to kioskId, not just one. A kiosk with no device
            // affects zero rows without error.
            log.DebugFormat("Deleting kiosk UareU device from kioskId {0}", kioskId);
            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "DELETE FROM UareU WHERE KioskId=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, kioskId);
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

        /// <exception cref="Exception">A managed.DAL error has occurred.</exception> 
        public UareU RetrieveKioskUareU(Guid kioskId)
        {
            // Finds the device by its kiosk rather than its own Id and reads it through
            // ReadCurrentDevice, so the select must use UareUColumns for the aliases to match.
            // Only the first matching row is returned, and no match gives null.
            log.DebugFormat("Retrieving kiosk UareU device where kioskId is {0}", kioskId);

            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "SELECT " + UareUColumns + " FROM UareU WHERE KioskId=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, kioskId);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return ReadCurrentDevice(reader);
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
                    conn.Close();
                }
            }

            return null;
        }
    }
}
