/*
 * Stores and reads employee fingerprint templates in two tables. Fingerprints holds each template
 * row, and EmployeeFP links an employee's Id to a fingerprint Id. Every public method opens its
 * own connection from the base class, runs its commands, logs and rethrows any failure, and closes
 * the connection in a finally block. Writes that touch both tables (creating one fingerprint, or
 * deleting one or all of an employee's) run in a single transaction, so the template row and its
 * link are committed or rolled back together. Reads go through the link table and turn each row
 * into a Fingerprint with ReadFingerprint.
 */
using System;
using System.Linq;
using RENDALOR.Database.Core;
using System.Data;
using System.Data.Common;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Core.Extensions;
using System.Collections.ObjectModel;

namespace Workforce.LorlaTor.Services.Database
{
    public class FingerprintDbManager : BaseDBManager,IFingerprintManager
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(FingerprintDbManager));

        public FingerprintDbManager() {               
            log.Debug("Constructing FingerPrintDBManager");
        }

        public FingerprintDbManager(string connectionString)
            : base(connectionString)
        {
              log.DebugFormat("Constructing FingerPrintDBManager with connection string: {0}",connectionString);
        }

        /// <summary>
        /// Adds up FingerMask across all of the employee's stored fingerprints, so rows with masks
        /// 1 and 4 give 5. An employee with no rows gives 0, because Sum over an empty sequence is
        /// 0. Each call opens a connection through RetrieveFingerprints.
        /// </summary>
        public int RetrieveEnrolledFingerMask(Guid employeeId)
        {
            log.DebugFormat("Retrieving Enrolled FingerMasks from employeeId {0}",employeeId);

            return RetrieveFingerprints(employeeId).Sum(o => o.FingerMask);
        }
            
        /// <summary>
        /// Writes the EmployeeFP link row on the caller's connection and transaction, so it commits
        /// or rolls back together with the fingerprint row that Create has just inserted.
        /// </summary>
        private static void AddEmployeeFingerprint(DbTransaction transaction, Guid employeeId, Guid fingerPrintId)
        {
           log.DebugFormat("Adding employee fingerpring record for employeeId {0}",employeeId);

           using(var command = transaction.Connection.CreateCommand()) {
               // The command is created from the connection, not the transaction, so it must be
               // given the transaction explicitly to run inside the pending unit of work.
               command.Transaction = transaction;
               command.CommandText = "INSERT INTO EmployeeFp (EmployeeID,FPId) VALUES(@EmployeeId,@FPID)";
               command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
               command.CreateParameter("@FPID", DbType.Guid, fingerPrintId);
               command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Inserts the template and its employee link as one unit of work. The caller's finger
        /// object is changed in place: its Id is replaced with a newly generated one before the
        /// insert. After a successful call finger.Id holds the stored key, and any Id it had before
        /// is discarded.
        /// </summary>
        public void Create(Guid employeeId, Fingerprint finger)
        {
            log.DebugFormat("Creating fingerprint record for employeeId {0}",employeeId);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            using (DbCommand command = transaction.Connection.CreateCommand())
                            {
                                // The Id must be set before @Id is bound and before
                                // AddEmployeeFingerprint runs, because both read it.
                                finger.Id=System.Guid.NewGuid().ToComb();
                                command.Transaction = transaction;

                                command.CommandText = "INSERT INTO Fingerprints (\r\n" +
                                            "Id, Features,FingerID,FingerMask\r\n" +
                                            ") VALUES (\r\n" +
                                            "@Id, @Features,@FingerID,@FingerMask\r\n" +
                                            ")";
                                command.CreateParameter("@Id",DbType.Guid,finger.Id);
                                command.CreateParameter("@Features", System.Data.DbType.Binary,finger.Features );
                                command.CreateParameter("@FingerID", System.Data.DbType.Int32, finger.FingerId);
                                command.CreateParameter("@FingerMask", System.Data.DbType.Int32, finger.FingerMask);
                                command.ExecuteNonQuery();

                                // Runs after the fingerprint insert and before Commit. If it
                                // fails, the catch below rolls back the fingerprint row as well,
                                // so no template is left stored without a link.
                                AddEmployeeFingerprint(transaction,employeeId,finger.Id);

                                transaction.Commit();
                            }
                        }
                        catch (Exception ex)
                        {
                            // On any failure the first exception is logged, a rollback is
                            // attempted, and that first exception is rethrown. An
                            // InvalidOperationException from Rollback (raised, for example, when
                            // the transaction is already completed) is only logged, so it never
                            // hides the first error.
                            log.Warn(ex.Message, ex);

                            try
                            {
                                transaction.Rollback();
                            }
                            catch (InvalidOperationException ieex)
                            {
                                log.Warn(ieex.Message,ieex);
                            }
                            throw;
                        }   
                    }
                       
                }
                finally
                {
                    // Close runs even when an exception escapes; the using block then disposes the
                    // connection as well.
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Maps the current reader row to a Fingerprint by column name, so the caller must already
        /// have called Read. A null reader throws ArgumentNullException. Features is cast straight
        /// to byte[], so a NULL Features column fails with an InvalidCastException instead of
        /// giving null.
        /// </summary>
        public static Fingerprint ReadFingerprint(DbDataReader reader)
        {
            log.Debug("Reading current fingerprint row");

            if (reader == null)
            {
                log.Debug("Need a valid reader object");

                throw new ArgumentNullException("reader", "Need a valid reader object");
            }
            return new Fingerprint
            {
                Id = reader.ValueAsUniqueIdentifier("Id"),
                FingerId = reader.ValueAsInt("FingerID"),
                FingerMask = reader.ValueAsInt("FingerMask"),
                Features = (byte[])reader["Features"]
            };
        }

        /// <summary>
        /// Returns every fingerprint linked to the employee through EmployeeFP, ordered by
        /// FingerId. An unknown employee, or one with no links, gives an empty collection, never
        /// null.
        /// </summary>
        public Collection<Fingerprint> RetrieveFingerprints(Guid employeeId)
        {
            log.DebugFormat("Retrieving fingerprints for employeeId {0}",employeeId);

            Collection<Fingerprint> results = new Collection<Fingerprint>();
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = conn.CreateDefaultCommand())
                    {
                        command.CommandText = "SELECT ID,Features,FingerID,FingerMask \r\n" +
                                            "FROM FingerPrints WHERE ID IN (SELECT FpId FROM EmployeeFP WHERE EmployeeId=@EmployeeId)\r\n"+
                                            "ORDER BY FingerId";
                        command.CreateParameter("@EmployeeId", System.Data.DbType.Guid,employeeId);
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                results.Add(ReadFingerprint(reader));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and rethrown unchanged; the finally block still closes
                    // the connection.
                    log.Warn(ex.Message,ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }

            return results;
        }

         /// <summary>
         /// Looks a fingerprint up by its own Id, whichever employee it is linked to. Only the
         /// first row is read. With no match, control leaves the using blocks and null is returned.
         /// </summary>
         public Fingerprint Retrieve(Guid id)
        {
            log.DebugFormat("Retrieving fingerprint with id {0}",id);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = conn.CreateDefaultCommand())
                    {

                        command.CommandText = "SELECT ID,Features,FingerID,FingerMask \r\n" +
                                            "FROM FingerPrints WHERE ID =@ID";
                        command.CreateParameter("@ID", System.Data.DbType.Guid, id);
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // Returning from inside the reader block still runs the finally
                                // block, so the connection is closed on the success path too.
                                return ReadFingerprint(reader);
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
        /// Finds the employee's fingerprint for one finger. If several linked rows share that
        /// FingerId, only the first row the database returns is used, and no ORDER BY fixes which
        /// one that is. No match gives null.
        /// </summary>
        public Fingerprint Retrieve(Guid employeeId, int fingerId)
        {
            log.DebugFormat("Retrieving fingerprints from employeeId {0} and fingerId {1}",employeeId,fingerId);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand command = conn.CreateDefaultCommand())
                    {
                        command.CommandText = "SELECT ID,Features,FingerID,FingerMask \r\n" +
                                            "FROM FingerPrints WHERE ID IN (SELECT FpId FROM EmployeeFP WHERE EmployeeId=@EmployeeId)\r\n" +
                                            "AND FingerId=@FingerId";
                        command.CreateParameter("@EmployeeId", System.Data.DbType.Guid, employeeId);
                        command.CreateParameter("@FingerId", System.Data.DbType.Int32, fingerId);
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return ReadFingerprint(reader);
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
        /// Removes only the single link between this employee and this fingerprint, inside the
        /// caller's transaction.
        /// </summary>
        private static void DeleteEmployeeFingerprint(DbTransaction transaction, Guid employeeId, Guid fingerPrintId)
        {
            log.DebugFormat("Deleting employee fingerprints records for employeeId {0} and fingerPrintId {1}",employeeId,fingerPrintId);

            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.CommandText = "DELETE FROM EmployeeFP WHERE EmployeeId=@EmployeeId AND FPId=@FPId";
                command.Transaction = transaction;
                command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                command.CreateParameter("@FPId", DbType.Guid, fingerPrintId);
                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Removes every link row of the employee inside the caller's transaction. Delete(Guid)
        /// calls it only after the fingerprint rows themselves are gone.
        /// </summary>
        private static void DeleteEmployeeFingerprints(DbTransaction transaction, Guid employeeId)
        {
            log.DebugFormat("Deleting employee fingerprints records for employeeId {0}",employeeId);

            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.CommandText = "DELETE FROM EmployeeFP WHERE EmployeeId=@EmployeeId";
                command.Transaction = transaction;
                command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Deletes all of an employee's fingerprints and their links in one transaction. Unlike
        /// Create, a failed Rollback here is logged and then rethrown, so the caller sees the
        /// rollback's InvalidOperationException instead of the first error.
        /// </summary>
        public void Delete(Guid employeeId)
        {
            log.DebugFormat("Deleting fingerprints for employeeId {0}",employeeId);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            using (DbCommand command = transaction.Connection.CreateCommand())
                            {
                                command.Transaction = transaction;
                                // The fingerprint rows must go first. The subquery finds them
                                // through EmployeeFP, so deleting the links first would leave it
                                // nothing to match and leave the templates behind.
                                command.CommandText =  "DELETE FROM FingerPrints WHERE ID IN\r\n" +
                                                        "(SELECT FPId FROM EmployeeFP WHERE EmployeeId=@EmployeeId)";
                    
                                command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                                command.ExecuteNonQuery();

                                DeleteEmployeeFingerprints(transaction, employeeId);

                                transaction.Commit();
                            }
                        }
                        catch (Exception ex)
                        {
                             log.Warn(ex.Message,ex);
                             try
                            {
                                transaction.Rollback();
                            }
                             catch (InvalidOperationException ieex)
                            {
                                log.Warn(ieex.Message,ieex);
                                throw;
                            }
                             throw;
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
        /// Deletes the employee's fingerprint for one finger. The lookup runs on its own connection
        /// before the transaction starts. If it finds nothing, or a row with an empty Id, the
        /// method returns without error and opens no further connection.
        /// </summary>
        public void Delete(Guid employeeId, int fingerId)
        {
            log.DebugFormat("Deleting finger print record for employeeId {0} and fingerId of {1}",employeeId,fingerId);

            var finger=Retrieve(employeeId, fingerId);
            if (finger!=null && finger.Id!=Guid.Empty) {
                using (DbConnection conn = GetConnection())
                {
                    conn.Open();
                    try
                    {
                        using (DbTransaction transaction = conn.BeginTransaction())
                        {
                            try
                            {
                                using (var command = transaction.Connection.CreateCommand())
                                {
                                    command.Transaction=transaction;
                                    // Deletes by the looked-up Id and then removes the matching
                                    // link row, both in the same transaction. A rollback failure
                                    // is rethrown, as in Delete(Guid).
                                    command.CommandText="DELETE FROM FingerPrints WHERE Id=@Id";
                                    command.CreateParameter("@Id", DbType.Guid,finger.Id);
                                    command.ExecuteNonQuery();

                                    DeleteEmployeeFingerprint(transaction, employeeId, finger.Id);

                                    transaction.Commit();
                                }

                            }
                            catch (Exception ex)
                            {
                                log.Warn(ex.Message,ex);
                                try
                                {
                                    transaction.Rollback();
                                }
                                catch (InvalidOperationException ieex)
                                {
                                    log.Warn(ieex.Message,ieex);
                                    throw;
                                }
                                throw;
                            }
                        }

                    }
                    finally
                    {
                        conn.Close();
                    }
                }

            }
        }
    }
}
