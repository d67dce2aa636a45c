/*
 * Reads and writes rows of the RosterExport table, keyed by week-ending date, group, site, export
 * type and an optional employee. Each public method is self-contained: it opens its own connection
 * from BaseDBManager, builds a parameterized command through DBUtilities, runs it, and closes the
 * connection in a finally block. The Remove overloads and Clear delete rows at different scopes,
 * from one exact record up to a whole area's week. Set chains Remove and Create inside one
 * transaction scope to replace a record. RetrieveList reads the matching rows back into
 * RosterExport objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using RENDALOR.Database.Core;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Holds no instance state beyond what BaseDBManager provides, so calls do not depend on each
    /// other except where Set chains Remove and Create.
    /// </summary>
    public class RosterExportDbManager : BaseDBManager, IRosterExportManager
    {
        /// <summary>
        /// Shared by all instances; only Update and Create write to it, at debug level.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(RosterExportDbManager));

        public RosterExportDbManager() : base() { }

        /// <summary>
        /// The connection string goes straight to BaseDBManager, which hands out connections
        /// through GetConnection.
        /// </summary>
        public RosterExportDbManager(string connectionString) : base(connectionString) { }

        /// <summary>
        /// Deletes every row for the week, group, export type and site, whatever the employee,
        /// including rows whose EmployeeId is NULL.
        /// </summary>
        public void Clear(DateTime weekending, Guid groupId, RosterExportType exportType, Guid siteId)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                // The using block already disposes the connection; the finally closes it
                // explicitly even when ExecuteNonQuery throws.
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "DELETE FROM RosterExport WHERE WeekendingDate=@Weekending AND GroupId=@GroupId AND ExportType=@ExportType AND SiteId=@SiteId";
                        // Taking .Date drops the time of day, so a value at 17:30 on the
                        // week-ending day matches the row stored for midnight of that day.
                        DBUtilities.CreateParameter(cmd, "@Weekending", DbType.Date, weekending.Date);
                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, groupId);
                        // The enum is cast to int but typed as Byte, which matches RetrieveList
                        // reading this column back with GetByte.
                        DBUtilities.CreateParameter(cmd, "@ExportType", DbType.Byte, (int)exportType);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);
                        cmd.ExecuteNonQuery();
                    }
                } finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes the employee's rows for that week and group across every export type and every
        /// site.
        /// </summary>
        public void Remove(Guid employeeId, DateTime weekending, Guid groupId)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "DELETE FROM RosterExport WHERE WeekendingDate=@Weekending AND GroupId=@GroupId AND EmployeeId=@EmployeeId";
                        DBUtilities.CreateParameter(cmd, "@Weekending", DbType.Date, weekending.Date);
                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, groupId);
                        DBUtilities.CreateParameter(cmd, "@EmployeeId", DbType.Guid, employeeId);
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Same as the three-argument overload but limited to one site, so other sites' rows for
        /// the employee are kept.
        /// </summary>
        public void Remove(Guid employeeId, DateTime weekending, Guid groupId, Guid siteId)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "DELETE FROM RosterExport WHERE WeekendingDate=@Weekending AND GroupId=@GroupId AND EmployeeId=@EmployeeId AND SiteId=@SiteId";
                        DBUtilities.CreateParameter(cmd, "@Weekending", DbType.Date, weekending.Date);
                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, groupId);
                        DBUtilities.CreateParameter(cmd, "@EmployeeId", DbType.Guid, employeeId);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes the week's rows for every employee who appears in a roster detail of that area's
        /// roster for the same week, across all groups, sites and export types.
        /// </summary>
        public void Remove(DateTime weekending, Guid areaId)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // The subquery reuses @Weekending for both tables, so only rosters of the
                        // same week select employees. Rows with a NULL EmployeeId are never
                        // matched by IN and stay.
                        cmd.CommandText = @"DELETE FROM RosterExport WHERE WeekendingDate=@Weekending AND EmployeeId IN 
                                                    (SELECT EmployeeId FROM RosterDetail INNER JOIN Roster ON Roster.Id=RosterDetail.RosterId 
                                                    WHERE Roster.AreaId=@AreaId AND Roster.WeekendingDate=@Weekending)";
                        DBUtilities.CreateParameter(cmd, "@Weekending", DbType.Date, weekending.Date);
                        DBUtilities.CreateParameter(cmd, "@AreaId", DbType.Guid, areaId);
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Unlike Clear, this ignores export type, so every type and every employee's row for the
        /// week, group and site is removed.
        /// </summary>
        public void Remove(DateTime weekending, Guid groupId, Guid siteId)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "DELETE FROM RosterExport WHERE WeekendingDate=@Weekending AND GroupId=@GroupId AND SiteId=@SiteId";
                        DBUtilities.CreateParameter(cmd, "@Weekending", DbType.Date, weekending.Date);
                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, groupId);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Matches all five key columns, so it targets the one record that Create would insert for
        /// this object.
        /// </summary>
        public void Remove(RosterExport rosterExport)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "DELETE FROM RosterExport WHERE WeekendingDate=@Weekending AND GroupId=@GroupId AND ExportType=@ExportType AND EmployeeId=@EmployeeId AND SiteId=@SiteId";
                        DBUtilities.CreateParameter(cmd, "@Weekending", DbType.Date, rosterExport.WeekendingDate.Date);
                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, rosterExport.GroupId);
                        DBUtilities.CreateParameter(cmd, "@ExportType", DbType.Byte, (int)rosterExport.ExportType);
                        DBUtilities.CreateParameter(cmd, "@EmployeeId", DbType.Guid, rosterExport.EmployeeId);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, rosterExport.SiteId);
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Only changes an existing row; if no row matches the key, nothing is written and no row
        /// is added. The SET rewrites EmployeeId and ExportType with the same values the WHERE
        /// matched on, so in effect only Status and StatusMessage change.
        /// </summary>
        public void Update(RosterExport rosterExport)
        {
            log.Debug("Updating existing roster export record");
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // A plain EmployeeId=@EmployeeId is never true when either side is NULL in
                        // SQL, so the extra IS NULL branch lets a record without an employee be
                        // found when the parameter is also NULL.
                        cmd.CommandText = @"UPDATE RosterExport SET EmployeeId=@EmployeeId, ExportType=@ExportType, Status=@Status, StatusMessage=@StatusMessage
                                            WHERE WeekendingDate=@WeekendingDate AND GroupId=@GroupId AND SiteId=@SiteId AND ExportType=@ExportType
                                            AND (EmployeeId=@EmployeeId OR (EmployeeId IS NULL AND @EmployeeId IS NULL))";
                        DBUtilities.CreateParameter(cmd, "@WeekendingDate", DbType.Date, rosterExport.WeekendingDate);
                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, rosterExport.GroupId);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, rosterExport.SiteId);
                        // This value goes through DBUtilities.NullIfDefault, the same helper
                        // Create uses, so the matched value and the stored value are formed the
                        // same way.
                        DBUtilities.CreateParameter(cmd, "@EmployeeId", DbType.Guid, DBUtilities.NullIfDefault(rosterExport.EmployeeId));
                        DBUtilities.CreateParameter(cmd, "@ExportType", DbType.Int16, rosterExport.ExportType);
                        DBUtilities.CreateParameter(cmd, "@Status", DbType.Int16, rosterExport.Status);
                        DBUtilities.CreateParameter(cmd, "@StatusMessage", DbType.String, DBUtilities.NullIfDefault(rosterExport.StatusMessage));
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Replaces a record: Remove clears any row with the same key first so Create does not add
        /// a second one.
        /// </summary>
        public void Set(RosterExport rosterExport)
        {
            using (var scope = TransactionScopeBuilder.CreateDefault())
            {
                // If Remove or Create throws, Complete is never reached and the scope is disposed
                // without completing.
                Remove(rosterExport);
                Create(rosterExport);
                // Completing after both calls means the delete and the insert are committed
                // together.
                scope.Complete();
            }
        }

        /// <summary>
        /// Inserts unconditionally, with no check for an existing row with the same key; callers
        /// that need replace semantics go through Set.
        /// </summary>
        public void Create(RosterExport rosterExport)
        {
            log.Debug("Creating new roster export record");
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = @"INSERT INTO RosterExport(WeekendingDate,GroupId,EmployeeId,ExportType,Status,StatusMessage,SiteId) 
                                                VALUES(@WeekendingDate,@GroupId,@EmployeeId,@ExportType,@Status,@StatusMessage,@SiteId)";
                        DBUtilities.CreateParameter(cmd, "@WeekendingDate", DbType.Date, rosterExport.WeekendingDate);
                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, rosterExport.GroupId);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, rosterExport.SiteId);
                        // EmployeeId and StatusMessage both pass through NullIfDefault, the same
                        // form Update uses when matching a row.
                        DBUtilities.CreateParameter(cmd, "@EmployeeId", DbType.Guid, DBUtilities.NullIfDefault(rosterExport.EmployeeId));
                        DBUtilities.CreateParameter(cmd, "@ExportType", DbType.Byte, rosterExport.ExportType);
                        DBUtilities.CreateParameter(cmd, "@Status", DbType.Byte, rosterExport.Status);
                        DBUtilities.CreateParameter(cmd, "@StatusMessage", DbType.String, DBUtilities.NullIfDefault(rosterExport.StatusMessage));
                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns a list filled before the connection closes; it is empty, never null, when no row
        /// matches.
        /// </summary>
        public IEnumerable<RosterExport> RetrieveList(DateTime weekending, Guid groupId, Guid siteId, RosterExportType exportType)
        {
            List<RosterExport> rosterExports = new List<RosterExport>();
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // The reader below uses column positions, so the order of this SELECT list
                        // must stay in step with the ordinals 0 to 6.
                        cmd.CommandText = @"SELECT WeekendingDate, GroupId, EmployeeId, ExportType, Status, StatusMessage,SiteId FROM RosterExport 
                                            WHERE WeekendingDate=@Weekending AND GroupId=@GroupId AND ExportType=@ExportType AND SiteId=@SiteId";
                        DBUtilities.CreateParameter(cmd, "@Weekending", DbType.Date, weekending.Date);
                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, groupId);
                        DBUtilities.CreateParameter(cmd, "@ExportType", DbType.Byte, (int)exportType);
                        DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, siteId);
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // Each row becomes a fresh RosterExport; nothing is shared between
                            // items.
                            while (reader.Read())
                            {
                                RosterExport rosterExport = new RosterExport();

                                rosterExport.WeekendingDate = reader.GetDateTime(0);
                                rosterExport.GroupId = reader.GetGuid(1);
                                // EmployeeId and StatusMessage are the nullable columns; when
                                // NULL, the object keeps its default value for that property.
                                if (!reader.IsDBNull(2)) rosterExport.EmployeeId = reader.GetGuid(2);
                                // ExportType and Status are stored as single bytes and cast
                                // straight to their enums, so a stored value with no matching enum
                                // member still casts.
                                rosterExport.ExportType = (RosterExportType)reader.GetByte(3);
                                rosterExport.Status = (RosterExportStatus)reader.GetByte(4);
                                if (!reader.IsDBNull(5)) rosterExport.StatusMessage = reader.GetString(5);
                                rosterExport.SiteId = reader.GetGuid(6);

                                rosterExports.Add(rosterExport);
                            }
                        }
                    }
                } finally
                {
                    connection.Close();
                }
            }
            // The rows are already copied into the list, so the caller can enumerate it after the
            // connection is closed.
            return rosterExports;
        }
    }
}
