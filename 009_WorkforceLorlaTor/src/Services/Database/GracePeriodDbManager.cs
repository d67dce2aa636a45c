/*
 * Stores grace periods: rows that attach clock-on, clock-off, total-length and increment values to
 * a referenced record identified by RefCode and RefId. Each method opens its own connection from
 * the base class, runs one command, logs and rethrows any failure, and closes the connection in a
 * finally block. No method here uses a transaction. Reads build their select list from the Columns
 * array and map the reader's ordinals through DatabaseOrdinalMapping, and ReadCurrentRow then
 * turns each row into a GracePeriod. PersistForReference and LinkGracePeriod choose between
 * Create, Update and deleting by reference.
 */
using System;
using System.Linq;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using System.Data.Common;
using Workforce.LorlaTor.Services.Interfaces;
using System.Collections.ObjectModel;

namespace Workforce.LorlaTor.Services.Database
{
    public class GracePeriodDbManager : BaseDBManager, IGracePeriodManager
    {
         /// <summary>
         /// Every SELECT takes its column order from this array via ColumnSelectList, and
         /// DatabaseOrdinalMapping is built from it too. ReadCurrentRow looks values up by these
         /// exact names, so a column added to the table must be added here and read there with the
         /// same spelling.
         /// </summary>
         public readonly static string[] Columns={"Id","RefCode","RefID","ClockOn","ClockOff","TotalLength","StartIncrement",
             "EndIncrement","BreakLengthIncrement"};
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(GracePeriodDbManager));
       
        public GracePeriodDbManager() { }
        public GracePeriodDbManager(string connectionString): base (connectionString) 
        {
           
        }

        /// <summary>
        /// Saves the grace period only when its reference code is not None; otherwise nothing is
        /// written. An empty Id means the period has never been stored, so Create inserts it and
        /// gives it an Id. Any other Id is passed to Update, which overwrites that row. For
        /// example, a period with a code set and an empty Id is inserted on the first call. A
        /// second call with the same object updates that row, because Create stored the new Id on
        /// the object.
        /// </summary>
        public void LinkGracePeriod(GracePeriod gracePeriod)
        {
            log.Debug("Linking grace period to refereced table");

            if (gracePeriod.ReferenceCode!=GracePeriodReferenceCode.None)
            {
                if (gracePeriod.Id==Guid.Empty)
                {
                    Create(gracePeriod);
                }
                else
                {
                    Update(gracePeriod.Id, gracePeriod);
                }
            }
        }
        /// <summary>
        /// Inserts a new row and writes a freshly generated Id back onto the caller's object. Any
        /// Id already on the object is replaced, so calling this twice with one object yields two
        /// rows.
        /// </summary>
        public void Create(GracePeriod gracePeriod)
        {
            log.Debug("Creating grace period record");

            using (var conn=GetConnection())
            {
                conn.Open();
                try
                {
                    using (var command = conn.CreateDefaultCommand())
                    {
                        command.CommandText = "INSERT INTO GracePeriod ( \r\n" +
                                             "Id, RefCode,RefId,ClockOn,ClockOff,TotalLength,StartIncrement,EndIncrement,BreakLengthIncrement\r\n" +
                                             ") VALUES (\r\n" +
                                             "@Id, @RefCode,@RefId,@ClockOn,@ClockOff,@TotalLength,@StartIncrement,@EndIncrement,@BreakLengthIncrement\r\n" +
                                            ")"; 
                        gracePeriod.Id = Guid.NewGuid().ToComb();
                        command.CreateParameter("@Id", System.Data.DbType.Guid, gracePeriod.Id);
                        command.CreateParameter("@RefCode", System.Data.DbType.Int32, gracePeriod.ReferenceCode);
                        command.CreateParameter("@RefId", System.Data.DbType.Guid, gracePeriod.ReferenceId);
                        command.CreateParameter("@ClockOn", System.Data.DbType.Int32, gracePeriod.ClockOn);
                        command.CreateParameter("@ClockOff", System.Data.DbType.Int32, gracePeriod.ClockOff);
                        command.CreateParameter("@TotalLength", System.Data.DbType.Int32, gracePeriod.TotalLength);
                        command.CreateParameter("@StartIncrement", System.Data.DbType.Int32, gracePeriod.StartIncrement);
                        command.CreateParameter("@EndIncrement", System.Data.DbType.Int32, gracePeriod.EndIncrement);
                        command.CreateParameter("@BreakLengthIncrement", System.Data.DbType.Int32, gracePeriod.BreakLengthIncrement);
                        command.ExecuteNonQuery();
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
        /// Builds a GracePeriod from the current row, which the caller must already have read. The
        /// mapping turns each name from Columns into the reader's ordinal. Each value goes through
        /// ValueAs with a fallback: Guid.Empty for the two Ids, None for the code, 0 for the clock
        /// and length values, and a short 0 for the three increments.
        /// </summary>
        public static GracePeriod ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new GracePeriod()
            {
                Id = reader.ValueAs(mapping["Id"], Guid.Empty),
                ReferenceCode = reader.ValueAs(mapping["RefCode"], GracePeriodReferenceCode.None),
                ReferenceId = reader.ValueAs(mapping["RefID"], System.Guid.Empty),

                ClockOn = reader.ValueAs(mapping["ClockOn"], 0),
                ClockOff = reader.ValueAs(mapping["ClockOff"], 0),
                TotalLength = reader.ValueAs(mapping["TotalLength"], 0),
                StartIncrement =  reader.ValueAs(mapping["StartIncrement"],(short)0),
                EndIncrement =  reader.ValueAs(mapping["EndIncrement"], (short)0),
                BreakLengthIncrement = reader.ValueAs(mapping["BreakLengthIncrement"], (short)0)
            };
        }

        /// <summary>
        /// Finds a grace period by RefId alone; RefCode is not part of the filter. If several rows
        /// match, only the first one returned is read. No match gives null.
        /// </summary>
        public GracePeriod RetrieveByReference(Guid referenceId)
        {
            log.DebugFormat("Retrieving GravePeriod record from database with ReferenceId {0}",referenceId);

            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = conn.CreateDefaultCommand())
                    {
                        command.CommandText = string.Format("SELECT {0} FROM GracePeriod WHERE RefId=@Id",Columns.ColumnSelectList());
                        command.CreateParameter("@Id", System.Data.DbType.Guid,referenceId);

                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // Returning here still runs the finally block, so the connection
                                // is closed on success as well.
                                return ReadCurrentRow(reader, new DatabaseOrdinalMapping(reader, Columns));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message,ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
            log.Debug("Returned no records");
            return null;
        }

        /// <summary>
        /// Works like RetrieveByReference but is keyed on the row's own Id, and gives null when
        /// nothing is found.
        /// </summary>
        public GracePeriod Retrieve(Guid id)
        {
            log.DebugFormat("Retrieving GravePeriod record from database with Id {0}",id);

            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = conn.CreateDefaultCommand())
                    {
                        command.CommandText = string.Format("SELECT {0} FROM GracePeriod WHERE Id=@Id",Columns.ColumnSelectList());
                        command.CreateParameter("@Id", System.Data.DbType.Guid, id);

                        using (var reader = command.ExecuteReader())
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
                    log.Warn(ex.Message,ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
            log.Debug("Returned no records");
            return null;
        }
        /// <summary>
        /// Reads every grace period in the table, with no filter or ordering. An empty table gives
        /// an empty collection.
        /// </summary>
        public Collection<GracePeriod> RetrieveList()
        {
            log.Debug("Retrieving all GracePeriods from database");

            var gracePeriods = new Collection<GracePeriod>();
            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = conn.CreateDefaultCommand())
                    {
                        command.CommandText = string.Format("SELECT {0} FROM GracePeriod", Columns.ColumnSelectList());

                        using (var reader = command.ExecuteReader())
                        {
                            // The mapping depends only on the result's columns, so it is built
                            // once before the loop and reused for every row.
                            var mapping=new DatabaseOrdinalMapping(reader,Columns);

                            while (reader.Read())
                            {
                                gracePeriods.Add(ReadCurrentRow(reader,mapping));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message,ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }

            return gracePeriods;
        
        }
        /// <summary>
        /// Overwrites every stored field except Id on the row chosen by the id argument;
        /// gracePeriod.Id is not used here. If no row has that id, nothing changes and no error is
        /// raised, because the affected-row count is not checked.
        /// </summary>
        public void Update(Guid id, GracePeriod gracePeriod)
        {
            log.DebugFormat("Updating GracePeriod with Id {0}",id);

            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = conn.CreateDefaultCommand())
                    {
                        command.CommandText = "UPDATE GracePeriod SET\r\n" +
                                            "RefCode=@RefCode,RefId=@RefId,\r\n" +
                                            "ClockOn=@ClockOn,ClockOff=@ClockOff,TotalLength=@TotalLength,\r\n" +
                                            "StartIncrement=@StartIncrement,EndIncrement=@EndIncrement,BreakLengthIncrement=@BreakLengthIncrement\r\n" +
                                            "WHERE Id=@Id";
                        command.CreateParameter("@Id", System.Data.DbType.Guid, id);
                        command.CreateParameter("@RefCode", System.Data.DbType.Int32, gracePeriod.ReferenceCode);
                        command.CreateParameter("@RefId", System.Data.DbType.Guid, gracePeriod.ReferenceId);
                        command.CreateParameter("@ClockOn", System.Data.DbType.Int32,gracePeriod.ClockOn);
                        command.CreateParameter("@ClockOff", System.Data.DbType.Int32, gracePeriod.ClockOff);
                        command.CreateParameter("@TotalLength", System.Data.DbType.Int32, gracePeriod.TotalLength);
                        command.CreateParameter("@StartIncrement", System.Data.DbType.Int32, gracePeriod.StartIncrement);
                        command.CreateParameter("@EndIncrement", System.Data.DbType.Int32, gracePeriod.EndIncrement);
                        command.CreateParameter("@BreakLengthIncrement", System.Data.DbType.Int32, gracePeriod.BreakLengthIncrement);
                        command.ExecuteNonQuery();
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
        /// Removes one row by its own Id. An Id that matches no row is not an error.
        /// </summary>
        public void Delete(Guid id)
        {
            log.DebugFormat("Deleting gracePeriod {0}",id);

            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = conn.CreateDefaultCommand())
                    {
                        command.CommandText = "DELETE FROM GracePeriod WHERE Id=@Id";
                        command.CreateParameter("@Id", System.Data.DbType.Guid, id);
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message,ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Keeps the grace period of the area or employee referenceId: saved while it refers to it,
        /// deleted once it has been switched off (its ReferenceId cleared).
        /// </summary>
        public void PersistForReference(Guid referenceId, GracePeriodReferenceCode referenceCode, GracePeriod gracePeriod)
        {
            // The switch-off test reads the object's ReferenceId, but the delete uses the
            // referenceId and referenceCode arguments. Callers therefore pass the owner's Id here
            // rather than the cleared one. On the save path these arguments are unused, and
            // LinkGracePeriod still skips a period whose code is None.
            if (gracePeriod.ReferenceId == Guid.Empty)
            {
                Delete(referenceId, referenceCode);
            }
            else
            {
                LinkGracePeriod(gracePeriod);
            }
        }

        /// <summary>
        /// Removes every row that has both this RefId and this RefCode, so the same reference Id
        /// stored under another code is kept. Finding no matching row is not an error.
        /// </summary>
        public void Delete(Guid referenceId, GracePeriodReferenceCode referenceCode)
        {
            log.Debug("Deleting GracePeriod with referenceId "+referenceId);

            using (var conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = conn.CreateDefaultCommand())
                    {
                        command.CommandText = "DELETE FROM GracePeriod WHERE RefId=@Id AND RefCode=@Code";
                        command.CreateParameter("@Id", System.Data.DbType.Guid, referenceId);
                        // The code is cast to int so the parameter value matches its declared
                        // Int32 type.
                        command.CreateParameter("@Code", System.Data.DbType.Int32, (int)referenceCode);
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message,ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }
}
