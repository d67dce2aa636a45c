/*
 * Stores and loads tracking categories and their options in two tables, scoped to one application
 * through the ApplicationId property. Create and Delete run both of their statements inside one
 * transaction scope that is completed only after the last statement succeeds; if any statement
 * throws, the scope is disposed without Complete and rolled back. RetrieveList and Retrieve read
 * category rows first, then call RetrieveTrackingCategoryOptionList on the same open connection to
 * attach each category's options. The static Read methods map a reader row to an object either by
 * prefixed column name or through a DatabaseOrdinalMapping; ApplicationId is 0 until set.
 */
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Exports;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Database.Core;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Each public instance method opens and closes its own connection; only
    /// RetrieveTrackingCategoryOptionList works on a connection handed in by its caller.
    /// </summary>
    public class TrackingCategoryDbManager : RENDALOR.Database.Core.BaseDBManager, Interfaces.ITrackingCategoryManager
    {
        /// <summary>
        /// One logger shared by all instances, named after this type.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(TrackingCategoryDbManager));
        /// <summary>
        /// The same three names serve both tables: RetrieveList and Retrieve select them from
        /// TrackingCategory with alias tc, and RetrieveTrackingCategoryOptionList selects them from
        /// TrackingCategoryOption with alias tco.
        /// </summary>
        private static readonly string[] Columns = { "Id", "Name", "Active"};

        /// <summary>
        /// Inserted with every new category and used in the WHERE of RetrieveList, Retrieve, Exists
        /// and the category delete; Update matches on Id alone, and option rows are reached only
        /// through TrackingCategoryId.
        /// </summary>
        public int ApplicationId { get; set; }
        
        public TrackingCategoryDbManager()
        {
            log.Debug("TrackingCategoryDbManager constructor");
        }

        public TrackingCategoryDbManager(string connectionString): base(connectionString)
        {
            log.Debug("TrackingCategoryDbManager constructor with connection string");
        }

        /// <summary>
        /// Reads the columns named tablePrefix followed by Id, Name and Active, so the prefix must
        /// match the alias used when the select list was built; both callers here pass tc to each.
        /// </summary>
        public static TrackingCategory ReadCurrentRow(string tablePrefix, DbDataReader reader)
        {
            TrackingCategory trackingCategory = new TrackingCategory();
            trackingCategory.Id = DBUtilities.ValueAsUniqueIdentifier(reader, tablePrefix + "Id");
            trackingCategory.Name = DBUtilities.ValueAsString(reader, tablePrefix + "Name");
            trackingCategory.Active = DBUtilities.ValueAsBoolean(reader, tablePrefix + "Active");
            return trackingCategory;
        }

        public void Create(TrackingCategory trackingCategory)
        {
            // The connection is opened inside the scope so its commands can take part in the
            // scope's transaction.
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                using (DbConnection cnn = GetConnection())
                {
                    cnn.Open();

                    try
                    {
                        using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                        {
                            // ApplicationId comes from this manager, not from the category object.
                            cmd.CommandText = @"INSERT INTO TrackingCategory (Id,Name,Active,ApplicationId)
                                            VALUES(@Id,@Name,@Active,@ApplicationId)";

                            DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, trackingCategory.Id);
                            DBUtilities.CreateParameter(cmd, "@Name", DbType.String, trackingCategory.Name);
                            DBUtilities.CreateParameter(cmd, "@Active", DbType.Boolean, trackingCategory.Active);
                            DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);

                            cmd.ExecuteNonQuery();
                        }

                        // The option rows are inserted only after the category row, on the same
                        // connection and inside the same scope.
                        using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                        {
                            
                            cmd.CommandText = @"INSERT INTO TrackingCategoryOption (Id,Name,Active,TrackingCategoryId)
                                            VALUES(@Id,@Name,@Active,@TrackingCategoryId)";

                            // The parameters are created once with placeholder values; the loop
                            // overwrites Id, Name and Active for each option and reruns the same
                            // command, while TrackingCategoryId stays fixed. With three options
                            // the command runs three times.
                            DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, Guid.Empty);
                            DBUtilities.CreateParameter(cmd, "@Name", DbType.String, String.Empty);
                            DBUtilities.CreateParameter(cmd, "@Active", DbType.Boolean, false);
                            DBUtilities.CreateParameter(cmd, "@TrackingCategoryId", DbType.Guid, trackingCategory.Id);

                            // With no options the loop does nothing and only the category row is
                            // inserted and committed.
                            foreach (TrackingCategoryOption trackingCategoryOption in trackingCategory.TrackingCategoryOptions)
                            {
                                cmd.Parameters["@Id"].Value = trackingCategoryOption.Id;
                                cmd.Parameters["@Name"].Value = trackingCategoryOption.Name;
                                cmd.Parameters["@Active"].Value = trackingCategoryOption.Active;
                                cmd.ExecuteNonQuery();
                            }
                        }

                        // Reached only when every insert succeeded; if one throws, the scope is
                        // disposed without Complete and both inserts are rolled back.
                        scope.Complete();
                    }
                    finally
                    {
                        cnn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Runs without a transaction scope as a single statement; only Name and Active change, the
        /// row is matched by Id alone, and nothing signals when no row matches because the
        /// affected-row count is not read.
        /// </summary>
        public void Update(TrackingCategory trackingCategory)
        {
            using (DbConnection cnn = GetConnection())
            {
                cnn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                    {
                        cmd.CommandText = @"UPDATE TrackingCategory SET 
                                            Name=@Name,Active=@Active
                                            WHERE Id=@Id";

                        DBUtilities.CreateParameter(cmd, "@Name", DbType.String, trackingCategory.Name);
                        DBUtilities.CreateParameter(cmd, "@Active", DbType.Boolean, trackingCategory.Active);
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, trackingCategory.Id);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    cnn.Close();
                }
            }
        }

        public void Delete(Guid id)
        {
            // Both deletes share one scope, so the options and their category are removed together
            // or not at all.
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                using (DbConnection cnn = GetConnection())
                {
                    cnn.Open();

                    try
                    {
                        using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                        {
                            // Options are deleted first so no option rows are left pointing at a
                            // removed category; this statement matches on TrackingCategoryId only.
                            cmd.CommandText = @"DELETE FROM TrackingCategoryOption WHERE TrackingCategoryId=@TrackingCategoryId";
                            DBUtilities.CreateParameter(cmd, "@TrackingCategoryId", DbType.Guid, id);
                            cmd.ExecuteNonQuery();
                        }

                        using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                        {
                            // The category delete also requires ApplicationId to match.
                            cmd.CommandText = @"DELETE FROM TrackingCategory WHERE Id=@Id AND ApplicationId=@ApplicationId";
                            DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                            DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);
                            cmd.ExecuteNonQuery();
                        }
                        scope.Complete();
                    }
                    finally
                    {
                        cnn.Close();
                    }
                }
            }
        }

        public IEnumerable<TrackingCategory> RetrieveList()
        {
            // An application with no categories yields an empty list.
            List<TrackingCategory> trackingCategories = new List<TrackingCategory>();
            using (DbConnection cnn = GetConnection())
            {
                cnn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                    {
                        cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList("tc", Columns) + " FROM TrackingCategory tc WHERE ApplicationId=@ApplicationId";
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                trackingCategories.Add(ReadCurrentRow("tc", reader));
                            }
                        }
                    }

                    // Options are loaded only after the category reader has been disposed, so just
                    // one reader is open on the connection at a time; this costs one extra query
                    // per category, e.g. four queries in total for three categories.
                    foreach (TrackingCategory trackingCategory in trackingCategories)
                    {
                        RetrieveTrackingCategoryOptionList(cnn, trackingCategory);
                    }
                }
                finally
                {
                    cnn.Close();
                }
            }

            return trackingCategories;
        }

        public TrackingCategory Retrieve(Guid id)
        {
            using (DbConnection cnn = GetConnection())
            {
                cnn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                    {
                        // Both Id and ApplicationId must match, so an Id belonging to another
                        // application gives null.
                        cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList("tc", Columns) + " FROM TrackingCategory tc WHERE ApplicationId=@ApplicationId AND Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                TrackingCategory trackingCategory = ReadCurrentRow("tc", reader);
                                // The reader is closed before the option query runs on the same
                                // connection, keeping one reader open at a time as in
                                // RetrieveList.
                                reader.Close();
                                RetrieveTrackingCategoryOptionList(cnn, trackingCategory);

                                // Returning here still runs the finally below, so the connection
                                // is closed.
                                return trackingCategory;
                            }
                        }
                    }
                }
                finally
                {
                    cnn.Close();
                }
            }

            // Reached when no row matched.
            return null;
        }

        /// <summary>
        /// Only the category's Id and this manager's ApplicationId are used; Name, Active and the
        /// options play no part.
        /// </summary>
        public Boolean Exists(TrackingCategory trackingCategory)
        {
            using (DbConnection cnn = GetConnection())
            {
                cnn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                    {
                        cmd.CommandText = "SELECT Id FROM TrackingCategory WHERE Id=@Id AND ApplicationId=@ApplicationId";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, trackingCategory.Id);
                        DBUtilities.CreateParameter(cmd, "@ApplicationId", DbType.Int32, ApplicationId);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // True when at least one row comes back.
                            return reader.Read();
                        }
                    }
                }
                finally
                {
                    cnn.Close();
                }
            }
        }

        /// <summary>
        /// Passes an empty prefix, so columns are read by their bare names.
        /// </summary>
        public static TrackingCategoryOption ReadTrackingCategoryOption(DbDataReader reader)
        {
            return ReadTrackingCategoryOption(String.Empty, reader);
        }

        /// <summary>
        /// Column names are tableAlias followed by ID, Name and Active;
        /// RetrieveTrackingCategoryOptionList passes tco.
        /// </summary>
        public static TrackingCategoryOption ReadTrackingCategoryOption(string tableAlias, DbDataReader reader)
        {
            TrackingCategoryOption trackingCategoryOption = new TrackingCategoryOption();
            trackingCategoryOption.Id = DBUtilities.ValueAsUniqueIdentifier(reader, tableAlias + "ID");
            trackingCategoryOption.Name = DBUtilities.ValueAsString(reader, tableAlias + "Name");
            trackingCategoryOption.Active = DBUtilities.ValueAsBoolean(reader, tableAlias + "Active");

            return trackingCategoryOption;
        }

        /// <summary>
        /// Looks columns up through the mapping's indexer instead of by name, with Guid.Empty, an
        /// empty string and false as the fallbacks passed to ValueAs.
        /// </summary>
        public static TrackingCategoryOption ReadTrackingCategoryOption(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            TrackingCategoryOption trackingCategoryOption = new TrackingCategoryOption();
            trackingCategoryOption.Id = DBUtilities.ValueAs<Guid>(reader, mapping["ID"], Guid.Empty);
            trackingCategoryOption.Name = DBUtilities.ValueAs<string>(reader, mapping["Name"], String.Empty);
            trackingCategoryOption.Active = DBUtilities.ValueAs<bool>(reader, mapping["Active"], false);

            return trackingCategoryOption;
        }

        /// <summary>
        /// Runs on the caller's already open connection and leaves it open; both callers close
        /// their own reader before calling. Each option read is appended to the given category with
        /// AddTrackingCategoryOption.
        /// </summary>
        private void RetrieveTrackingCategoryOptionList(DbConnection cnn, TrackingCategory trackingCategory)
        {
            try
            {
                using (DbCommand cmd = DBUtilities.CreateDefaultCommand(cnn))
                {
                    cmd.CommandText = @"SELECT " + StringUtilities.ColumnSelectList("tco", Columns) + @" FROM TrackingCategoryOption tco 
                                            WHERE TrackingCategoryId=@trackingCategoryId";

                    DBUtilities.CreateParameter(cmd, "@trackingCategoryId", DbType.Guid, trackingCategory.Id);

                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            TrackingCategoryOption trackingCategoryOption = ReadTrackingCategoryOption("tco", reader);
                            trackingCategory.AddTrackingCategoryOption(trackingCategoryOption);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged as a warning with its message and rethrown, so the
                // caller's finally still closes the connection.
                log.Warn(ex.Message, ex);
                throw;
            }
        }
    }
}
