/*
 * Stores and reads security group rows in the SecUserGroup table, and counts rows in SecUser. Each
 * public instance method gets its own connection from GetConnection, builds one command through
 * DBUtilities with named parameters, runs it and releases the connection, so no connection or
 * transaction spans two calls. Reads go through the static ReadCurrentRow, which maps a reader row
 * whose column names carry an alias prefix; Retrieve and RetrieveList build their select lists
 * from Columns with the same "secGroup" alias they pass to it. Create assigns a fresh Id and
 * Update increments UpdateNumber, and both write these values back onto the caller's object. All
 * methods except RetrieveList log a failure as a warning and rethrow it.
 */
using RENDALOR.Database.Core;
using log4net;
using System;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Workforce.LorlaTor.Services.Database
{
    using Workforce.LorlaTor.Core.Extensions;

    /// <summary>
    /// Manages persistence of SecurityGroup entities
    /// </summary>
    public class SecurityGroupDbManager : BaseDBManager, Workforce.LorlaTor.Services.Interfaces.ISecurityGroupManager
    {
        /// <summary>
        /// Name of columns, when pulling a list from the database
        /// </summary>
        public static readonly string[] Columns =
            new string[] { "Id", "Description", "AccessKey", "UpdateNumber" };

        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(SecurityGroupDbManager));

        /// <summary>
        /// Initialises a new instance of the <see cref="SecurityGroupDbManager" /> class.
        /// </summary>
        public SecurityGroupDbManager()
        {
            // The parameterless form relies on the base class's parameterless constructor, so
            // which database GetConnection later reaches is decided there.
            SecurityGroupDbManager.log.Debug("Constructing SecurityGroupDbManager");
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="SecurityGroupDbManager" /> class.
        /// </summary>
        /// <param name="connectionString">A valid database connection string</param>
        public SecurityGroupDbManager(string connectionString)
            : base(connectionString)
        {
            // The connection string goes only to the base class; this class never reads it and
            // gets connections solely through GetConnection.
            SecurityGroupDbManager.log.Debug("Constructing SecurityGroupDbManager");
        }

        /// <summary>
        /// Creates a new security group record in the database
        /// </summary>
        /// <param name="group">The security group to be created</param>
        public void Create(Workforce.LorlaTor.Core.SecurityGroup group)
        {
            SecurityGroupDbManager.log.Debug("Creating new security group");

            // Open is called outside the try, so a failure to open skips the catch and is not
            // logged here, but it still propagates and the using block still disposes the
            // connection.
            using (var conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (var sql = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // The new Id is set on the caller's object before the insert and replaces
                        // any Id it already had, so group.Id is how the caller learns the key; if
                        // the insert then throws, the object keeps that Id although no row was
                        // written.
                        group.Id = Guid.NewGuid().ToComb();

                        sql.CommandText = @"INSERT INTO SecUserGroup (
                                        Id, Description,AccessKey,UpdateNumber
                                        ) VALUES (
                                        @Id, @Description, @AccessKey,@UpdateNumber
                                        )";

                        // Each parameter pairs with its placeholder by name. UpdateNumber is
                        // stored exactly as the caller set it and is not incremented on create.
                        DBUtilities.CreateParameter(sql, "@Id", System.Data.DbType.Guid, group.Id);
                        DBUtilities.CreateParameter(sql, "@Description", System.Data.DbType.String, group.Description);
                        DBUtilities.CreateParameter(sql, "@AccessKey", System.Data.DbType.Binary, group.AccessKey);
                        DBUtilities.CreateParameter(sql, "@UpdateNumber", System.Data.DbType.Int32, group.UpdateNumber);
                        sql.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // The bare throw rethrows the same exception with its original stack trace,
                    // after the message and exception are logged.
                    SecurityGroupDbManager.log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    // The explicit Close runs whether the insert succeeded or threw, before the
                    // using block disposes the connection.
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Retrieves the current record from the supplied prefix and reader
        /// </summary>
        /// <param name="prefix">Table name prefix</param>
        /// <param name="reader">An open reader</param>
        /// <returns>The current security group record</returns>
        public static Workforce.LorlaTor.Core.SecurityGroup ReadCurrentRow(string prefix, System.Data.Common.DbDataReader reader)
        {
            // Needs no connection or instance state, only a reader already positioned on a row.
            // Column names are the prefix followed directly by the field name; for example, prefix
            // "secGroup" reads secGroupId, secGroupDescription, secGroupUpdateNumber and
            // secGroupAccessKey, so the calling query must select columns under exactly those
            // names.
            log.Debug("Reading current security group record from recordset");

            // Only the reader is checked. A null prefix concatenates as an empty string in C#, so
            // the bare names Id, Description and so on would be looked up.
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            var group = new Workforce.LorlaTor.Core.SecurityGroup();

            group.Id = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "Id");
            group.Description = DBUtilities.ValueAsString(reader, prefix + "Description");
            group.UpdateNumber = DBUtilities.ValueAsInt(reader, prefix + "UpdateNumber");
            // GetBytes copies up to 128 bytes from offset 0 of the column into the array already
            // held by group.AccessKey, also from offset 0. The new SecurityGroup must therefore
            // already own a buffer of at least 128 bytes. The returned byte count is not used, so
            // a shorter stored value leaves the rest of the buffer as it was.
            reader.GetBytes(reader.GetOrdinal(prefix + "AccessKey"), 0, group.AccessKey, 0, 128);

            return group;
        }

        /// <summary>
        /// Checks to see if a security group exists with that name
        /// </summary>
        /// <param name="groupName">Name of security group</param>
        /// <returns><c>True</c> if it exists; <c>False</c> if it does not</returns>
        public bool Exists(string groupName)
        {
            SecurityGroupDbManager.log.DebugFormat("Checking to see if security group {0} exists", groupName);

            using (var conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (var sql = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // The lookup matches groupName against the Description column, using the
                        // database's own comparison rules for strings.
                        sql.CommandText = @"SELECT Description FROM SecUserGroup WHERE Description=@Description";

                        DBUtilities.CreateParameter(sql, "@Description", System.Data.DbType.String, groupName);

                        using (var reader = sql.ExecuteReader())
                        {
                            // Read returns true when at least one row matches, so duplicate
                            // descriptions still give true. Returning from inside the using blocks
                            // disposes the reader and command, and the finally block still closes
                            // the connection.
                            return reader.Read();
                        }
                    }
                }
                catch (Exception ex)
                {
                    SecurityGroupDbManager.log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Retrieves a security group with the supplied id
        /// </summary>
        /// <param name="id">The id of a specific security group</param>
        /// <returns>The security group if found, otherwise a null</returns>
        public Workforce.LorlaTor.Core.SecurityGroup Retrieve(Guid id)
        {
            SecurityGroupDbManager.log.DebugFormat("Retrieving security group with id {0}", id);

            using (var conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (var sql = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // The select list comes from Columns under the alias secGroup, the same
                        // alias given to ReadCurrentRow below, so the prefixed names it looks up
                        // line up with the query.
                        sql.CommandText = @"SELECT " + Workforce.LorlaTor.Core.StringUtilities.ColumnSelectList("secGroup", Columns)
                                        + @" FROM SecUserGroup secGroup WHERE ID=@Id";

                        DBUtilities.CreateParameter(sql, "@Id", System.Data.DbType.Guid, id);

                        using (var reader = sql.ExecuteReader())
                        {
                            // Only the first matching row is read; if several rows shared an ID,
                            // the rest would be ignored.
                            if (reader.Read())
                            {
                                return SecurityGroupDbManager.ReadCurrentRow("secGroup", reader);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    SecurityGroupDbManager.log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }

            // Reached only when no row matched. A found row returns from inside the using blocks,
            // and any exception is rethrown before this point.
            SecurityGroupDbManager.log.Debug("Returned no records");
            return null;
        }

        /// <summary>
        /// Retrieves a list of security groups
        /// </summary>
        /// <returns>A collection</returns>
        public Collection<Workforce.LorlaTor.Core.SecurityGroup> RetrieveList()
        {
            SecurityGroupDbManager.log.Debug("Retrieving list of security groups");

            // The collection exists before the connection is opened, so an empty table gives an
            // empty collection rather than null.
            var collection = new Collection<Workforce.LorlaTor.Core.SecurityGroup>();

            using (var conn = this.GetConnection())
            {
                conn.Open();
                // There is no try or catch here, so errors reach the caller without being logged;
                // the using blocks still dispose the reader, command and connection. The query has
                // no ORDER BY, so rows come back in whatever order the database returns them.
                using (var sql = DBUtilities.CreateDefaultCommand(conn))
                {
                    sql.CommandText = @"SELECT " + Workforce.LorlaTor.Core.StringUtilities.ColumnSelectList("secGroup", Columns)
                                    + @" FROM SecUserGroup secGroup";

                    using (var reader = sql.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            collection.Add(SecurityGroupDbManager.ReadCurrentRow("secGroup", reader));
                        }
                    }
                }
            }

            return collection;
        }

        /// <summary>
        /// Updates a security group with the supplied id
        /// </summary>
        /// <param name="id">The id of an existing security group</param>
        /// <param name="group">The security group to be updated</param>
        public void Update(Guid id, Workforce.LorlaTor.Core.SecurityGroup group)
        {
            SecurityGroupDbManager.log.DebugFormat("Updating security group with id {0}", id);

            using (var conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    // The new number is derived from the caller's object, not from the stored row.
                    // For example, group.UpdateNumber 3 writes 4 to the row. Because the WHERE
                    // clause matches only on ID, the stored value is replaced regardless of what
                    // it held before.
                    var newUpdateNumber = group.UpdateNumber + 1;

                    using (var sql = DBUtilities.CreateDefaultCommand(conn))
                    {
                        sql.CommandText = @"UPDATE SecUserGroup SET
                                        Description=@Description, AccessKey=@AccessKey,UpdateNumber=@UpdateNumber
                                        WHERE ID=@Id";
                        DBUtilities.CreateParameter(sql, "@Description", System.Data.DbType.String, group.Description);
                        DBUtilities.CreateParameter(sql, "@AccessKey", System.Data.DbType.Binary, group.AccessKey);
                        DBUtilities.CreateParameter(sql, "@UpdateNumber", System.Data.DbType.Int32, newUpdateNumber);
                        DBUtilities.CreateParameter(sql, "@Id", System.Data.DbType.Guid, id);
                        sql.ExecuteNonQuery();

                        // The object changes only after ExecuteNonQuery returns, so on an
                        // exception it keeps its old UpdateNumber and Id. The id argument
                        // overrides any Id the object carried. The affected-row count is not
                        // checked, so an unknown id leaves the table unchanged yet still updates
                        // the object.
                        group.UpdateNumber = newUpdateNumber;
                        group.Id = id;
                    }
                }
                catch (Exception ex)
                {
                    SecurityGroupDbManager.log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Counts the number of security groups in the database
        /// </summary>
        /// <returns>The number of security groups</returns>
        public int CountNumberOfGroups()
        {
            SecurityGroupDbManager.log.Debug("Counting number of security groups");

            using (var conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (var sql = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // COUNT(ID) counts rows whose ID is not null and returns 0 for an empty
                        // table. The scalar is converted with the invariant culture, so the result
                        // does not depend on the thread's culture settings.
                        sql.CommandText = @"SELECT COUNT(ID) FROM SecUserGroup";

                        return Convert.ToInt32(sql.ExecuteScalar(), CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    SecurityGroupDbManager.log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Counts the number of users in all security groups
        /// </summary>
        /// <returns>The number of users in all security groups</returns>
        public int CountNumberOfUsers()
        {
            SecurityGroupDbManager.log.Debug("Counting number of users for all security groups");

            using (var conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (var sql = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // All rows of SecUser are counted, whatever their SecUserGroupId, so the
                        // total is not limited to users linked to an existing group.
                        sql.CommandText = @"SELECT COUNT(ID) FROM SecUser";

                        return Convert.ToInt32(sql.ExecuteScalar(), CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    SecurityGroupDbManager.log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Counts the number of users associated with a security group
        /// </summary>
        /// <param name="id">The id of the security group</param>
        /// <returns>The number of users associated with the security group</returns>
        public int CountNumberOfUsers(Guid id)
        {
            SecurityGroupDbManager.log.DebugFormat("Counting number of users for security group {0}", id);

            using (var conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (var sql = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // Only users whose SecUserGroupId equals the given id are counted; an id
                        // with no users, or one that matches no group, gives 0 rather than an
                        // error.
                        sql.CommandText = @"SELECT COUNT(ID) FROM SecUser WHERE SecUserGroupId=@Id";
                        DBUtilities.CreateParameter(sql, "@Id", System.Data.DbType.Guid, id);

                        return Convert.ToInt32(sql.ExecuteScalar(), CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    SecurityGroupDbManager.log.Warn(ex.Message, ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Deletes the security group with the specified id from the database
        /// </summary>
        /// <param name="id">The id of the security group</param>
        public void Delete(Guid id)
        {
            SecurityGroupDbManager.log.DebugFormat("Deleting security group with id {0}", id);

            using (var conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (var sql = DBUtilities.CreateDefaultCommand(conn))
                    {
                        // Only the SecUserGroup row is deleted; nothing here touches SecUser rows
                        // that reference it. A missing id matches no row and raises no error.
                        sql.CommandText = @"DELETE FROM SecUserGroup WHERE ID=@Id";
                        DBUtilities.CreateParameter(sql, "@Id", System.Data.DbType.Guid, id);
                        sql.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    SecurityGroupDbManager.log.Warn(ex.Message, ex);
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
