/*
 * Reads a SQL Server table's structure from the system tables and INFORMATION_SCHEMA views into a
 * DbTable, and answers one-off questions about live constraints, indexes, column ids and row
 * counts. Import drives the load in a fixed order: columns first, then foreign keys with their
 * rules and referenced columns, check constraints, indexes from sp_helpindex, and column extended
 * properties, each step adding to the same DbTable. Every query opens its own SqlConnection from
 * the stored connection string and closes it in a finally block. Where a reader is still open and
 * more data is needed, a second connection runs the inner query. The database name stored by
 * Import filters the INFORMATION_SCHEMA queries by catalog, so it must be set before those steps
 * run.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;

using RENDALOR.Database.Comparator.Core;
using RENDALOR.Database.Comparator.Interfaces;
using DbColumn = RENDALOR.Database.Comparator.Core.DbColumn;

using log4net;

namespace RENDALOR.Database.Comparator.Engines.MSSQL
{
    /// <summary>
    /// Implements IDbTableImporter for SQL Server. Its only state is the connection string and the
    /// database name. Every method builds its own connection, so one instance can serve many calls
    /// in a row. DbName carries over from the last Import into later calls such as
    /// ConstraintForeignKeys.
    /// </summary>
    public class MSSQLTableImporter : IDbTableImporter
    {
        // log4net logger reference
        private static readonly ILog log = LogManager.GetLogger(typeof(MSSQLTableImporter));

        public MSSQLTableImporter(string connectionString)
        {
            log.Debug("MSSQLTableImporter constructor");
            // Assigning the string to a DbConnectionStringBuilder parses it, so a malformed
            // connection string throws here rather than at the first query. The builder itself is
            // not kept.
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;

            this.ConnectionString = connectionString;
            // DbName has no catalog until Import or the DbName setter assigns one.
            // ConstraintForeignKeys, ReferentialConstraints, ForeignConstraintInfo and
            // CheckConstraints all filter by it.
            this.m_dbName = string.Empty;
            this.m_generator = new MSSQLGenerator();
        }

        #region Interface
        /// <summary>
        /// Imports the definition of the table from the database as a DbTable definition
        /// </summary>
        public DbTable Import(string tableName, string databaseName, string collation)
        {
            log.DebugFormat("Start import for table: {0} in database: {1} with collation {2}", tableName, databaseName, collation);
            DbTable table = new DbTable();
            // The caller's collation is stored on the table as given. Each column's own collation
            // comes separately from syscolumns in ImportQuery.
            table.Collation = collation;
            // Must be set before ReferentialConstraints and CheckConstraints run, because they
            // keep only INFORMATION_SCHEMA rows whose catalog equals DbName. The value also stays
            // for later calls on this instance.
            this.m_dbName = databaseName;
            // The trimmed name is what every later query receives as its table parameter. The
            // start and end log lines show the name as it was passed in.
            table.TableName = tableName.Trim(); // Remove \n chars!

            // Import columns
            ImportQuery(table);
            // ImportQuery must run first: Indexes copies descending order onto columns it looks up
            // in table.Columns, and ExtendedProperties attaches properties to those same columns.
            // ReferentialConstraints and CheckConstraints only fill their own lists, so their
            // relative order does not matter.
            ReferentialConstraints(table);
            CheckConstraints(table);
            // Indexes fills in the name, fill factor and columns of table.PrimaryKey. ImportQuery
            // has already set that key's IsClustered flag from the column rows.
            Indexes(table);
            ExtendedProperties(table);

            log.DebugFormat("End import of table: {0}", tableName);
            return table;
        }

        /// <summary>
        /// Returns the column id for a database table's column using how it is indexed in the system tables
        /// </summary>
        public int ColumnId(string tableName, string columnName)
        {
            log.DebugFormat("Retrieve column id for column: {0} in table: {1}", columnName, tableName);
            // Stays 0 when nothing matches, because ExecuteScalar returns null for an empty result
            // and Convert.ToInt32 turns null into 0. Real colid values start at 1, so 0 means an
            // unknown table or column.
            int columnId = 0;

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // Object_Id resolves the name, optionally schema-qualified, in the
                        // connection's current database. The colid returned is the value
                        // ColumnForeignKeys expects as its columnId.
                        cmd.CommandText =
                            "SELECT colid FROM syscolumns " +
                            "WHERE Id = Object_Id(@tableName) AND Name = @columnName";
                        cmd.Parameters.AddWithValue("@tableName", tableName);
                        cmd.Parameters.AddWithValue("@columnName", columnName);

                        try
                        {
                            columnId = Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("ColumnId for column: {0} in table: {1}", columnName, tableName), e);
                            // A bare throw rethrows the original exception with its stack trace
                            // after logging, so callers still see the server's failure. The other
                            // methods follow the same log-then-rethrow pattern.
                            throw;
                        }
                    }
                }
                finally
                {
                    // The finally block closes the connection even when the query throws, and the
                    // surrounding using disposes it afterwards.
                    cn.Close();
                }
            }

            return columnId;
        }

        /// <summary>
        /// Returns an array of DbReferentialConstraint s for a column table usage
        /// </summary>
        public Collection<ReferentialConstraint> TableForeignKeys(string tableName, string columnName)
        {
            // There is actually no way to identify which constraints are column related in a direct fashion
            // as no xtype value exists for a constraint/column relationship, use references instead
            // we need to know which references relate specifically to our column relationship

            Collection<ReferentialConstraint> results = new Collection<ReferentialConstraint>();
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // The innermost select turns the column name into its colid.
                        // sys.foreign_key_columns then yields every foreign key on this table
                        // whose referencing column has that colid, and sysobjects turns those ids
                        // into names. A multi-column key appears once, because IN matches each
                        // sysobjects row at most once. A missing column makes the inner select
                        // null, so nothing matches.
                        cmd.CommandText =
                            @"SELECT name FROM sysobjects
                                            WHERE id 
                                            IN
                                            (
                                                SELECT constraint_object_id FROM sys.foreign_key_columns WHERE parent_object_id=OBJECT_ID(@dbTable)
                                                AND parent_column_id = 
                                                (
                                                      SELECT colid FROM syscolumns (NOLOCK) WHERE id=object_id(@dbTable) AND name=@columnName
                                                )
                                            )";
                        cmd.Parameters.AddWithValue("@dbTable", tableName);
                        cmd.Parameters.AddWithValue("@columnName", columnName);

                        try
                        {
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    ReferentialConstraint constraint = new ReferentialConstraint();
                                    constraint.ConstraintName = reader.GetString(0);
                                    // ForeignKeyTable is simply the table passed in, since the
                                    // query only finds keys whose parent is that table. Only the
                                    // name and this table are filled.
                                    constraint.ForeignKeyTable = tableName;
                                    results.Add(constraint);
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            // Only the server's message is logged here, without the table or
                            // column names, before the exception is rethrown.
                            log.Error(e.Message, e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }

            return results;
        }

        /// <summary>
        /// Returns an array of DbReferentialConstraints for constraints referencing a specific column
        /// referencing most likely a primary or unique key
        /// </summary>
        public Collection<ReferentialConstraint> ColumnForeignKeys(string tableName, int columnId)
        {
            log.DebugFormat("Retrieving column foreign keys for column: {0} in table: {1}", columnId.ToString(), tableName);
            Collection<ReferentialConstraint> results = new Collection<ReferentialConstraint>();
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // sysforeignkeys holds one row per column pair of each foreign key: rkeyid
                        // and rkey are the referenced table and column, and fkeyid is the
                        // referencing table. sysobjects is joined twice to name the constraint and
                        // the referencing table. Example: if Orders.CustomerId references column 1
                        // of Customers, calling with ('Customers', 1) returns that key with
                        // ForeignKeyTable 'Orders'.
                        cmd.CommandText =
                            "SELECT sysobjects.name, FKT.name FROM sysforeignkeys " +
                            "INNER JOIN sysobjects ON sysobjects.id = sysforeignkeys.constid " +
                            "INNER JOIN sysobjects FKT ON FKT.id = sysforeignkeys.fkeyid " +
                            "WHERE rkeyid = Object_id(@tableName) AND rkey = @columnId";
                        cmd.Parameters.AddWithValue("@tableName", tableName);
                        cmd.Parameters.AddWithValue("@columnId", columnId);
                        
                        try
                        {
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    ReferentialConstraint constraint = new ReferentialConstraint();
                                    // Reading by index and calling ToString turns a DBNull into an
                                    // empty string instead of throwing.
                                    constraint.ConstraintName = reader[0].ToString();
                                    constraint.ForeignKeyTable = reader[1].ToString();
                                    results.Add(constraint);
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("FK's for column: {0} in table: {1}", columnId.ToString(), tableName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }

            return results;
        }

        /// <summary>
        /// Returns an array of DbReferentialConstraints for constraints referencing a unique key
        /// </summary>
        public Collection<ReferentialConstraint> ConstraintForeignKeys(string tableName, UniqueKeyConstraint primaryKey)
        {
            log.DebugFormat("Retrieving foreign keys referenced by primary key: {0} in table: {1}", primaryKey.ConstraintName, tableName);
            Collection<ReferentialConstraint> constraints = new Collection<ReferentialConstraint>();
            // With no primary key name there is nothing to look up, so an empty collection is
            // returned without opening a connection.
            if(string.IsNullOrEmpty(primaryKey.ConstraintName))
            {
                // Table does not have PK
                return constraints;
            }

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // Foreign keys are matched by the name of the unique constraint they
                        // reference, within the DbName catalog, with no table or schema filter.
                        // All columns are selected, but only CONSTRAINT_NAME is read.
                        cmd.CommandText =
                            "SELECT * FROM information_schema.REFERENTIAL_CONSTRAINTS " +
                            "WHERE UNIQUE_CONSTRAINT_NAME = @constraintName AND CONSTRAINT_CATALOG = @dbName";
                        cmd.Parameters.AddWithValue("@constraintName", primaryKey.ConstraintName);
                        cmd.Parameters.AddWithValue("@dbName", this.DbName);

                        try
                        {
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    ReferentialConstraint constraint = new ReferentialConstraint();
                                    constraint.ConstraintName = reader["CONSTRAINT_NAME"].ToString();
                                    // The referenced columns are copied from the supplied key in
                                    // its own order, once for each foreign key found, so every
                                    // returned constraint gets its own list.
                                    for (int i = 0; i < primaryKey.Columns.Count; i++)
                                    {
                                        // Just use column names, don't have access to column ids here
                                        constraint.PrimaryColumns.AddColumn(primaryKey.Columns.Column(i).ColumnName);
                                    }

                                    try
                                    {
                                        // A second connection is needed because the outer reader
                                        // is still open on cn, and a SqlConnection without
                                        // multiple active result sets allows only one open reader.
                                        // One extra connection is opened for each foreign key
                                        // found.
                                        using (SqlConnection cn2 = this.GetConnection())
                                        {
                                            cn2.Open();
                                            try
                                            {
                                                using (SqlCommand cmd2 = cn2.CreateCommand())
                                                {
                                                    // The inner query lists the foreign key's own
                                                    // columns. Every row assigns the same two table
                                                    // names, so with no rows PrimaryKeyTable and
                                                    // ForeignKeyTable are never assigned here.
                                                    cmd2.CommandText =
                                                        "SELECT * FROM information_schema.TABLE_CONSTRAINTS TC " +
                                                        "INNER JOIN information_schema.CONSTRAINT_COLUMN_USAGE CCU " +
                                                        "ON CCU.CONSTRAINT_NAME = TC.CONSTRAINT_NAME " +
                                                        "WHERE TC.CONSTRAINT_NAME = @constraintName " +
                                                        "AND TC.CONSTRAINT_CATALOG = @dbName";
                                                    cmd2.Parameters.AddWithValue("@constraintName", constraint.ConstraintName);
                                                    cmd2.Parameters.AddWithValue("@dbName", this.DbName);
                                                    using (DbDataReader reader2 = cmd2.ExecuteReader())
                                                    {
                                                        while (reader2.Read())
                                                        {
                                                            constraint.ForeignColumns.AddColumn(reader2["COLUMN_NAME"].ToString());
                                                            constraint.PrimaryKeyTable = tableName;
                                                            constraint.ForeignKeyTable = reader2["TABLE_NAME"].ToString();
                                                        }
                                                    }
                                                }
                                            }
                                            finally
                                            {
                                                cn2.Close();
                                            }
                                        }
                                    }
                                    catch (SqlException e)
                                    {
                                        log.Error(string.Format("[Inner] FK's referencing PK: {0} in table: {1}", primaryKey.ConstraintName, tableName), e);
                                        throw;
                                    }

                                    // The constraint joins the result only after its inner query
                                    // succeeds. A failure there is rethrown before a half-filled
                                    // constraint is added.
                                    constraints.Add(constraint);
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("[Outer] FK's referencing PK: {0} in table: {1}", primaryKey.ConstraintName, tableName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }

            return constraints;
        }

        /// <summary>
        /// Returns an array of constraint names for active constraints on a specifi table and column
        /// </summary>
        public Collection<string> DropLiveColumnConstraints(DbColumn column, bool defaultOnly)
        {
            // Nothing is dropped here. The method only reads and returns the names of constraints
            // tied to the column; any dropping is left to the caller.
            log.DebugFormat("Dropping live column constraints for column: {0}", column.ColumnName);
            Collection<string> results = new Collection<string>();
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // The nested selects first find the column's colid on its table, then
                        // every sysconstraints row with that colid on the same table, then the
                        // sysobjects rows for those constraint ids. @tableName and @tableName2
                        // both receive ParentTable.
                        cmd.CommandText =
                            "SELECT * FROM sysobjects WHERE id IN " +
                            "(SELECT constid FROM sysconstraints WHERE colid IN " +
                                "(SELECT colid FROM syscolumns WHERE id = Object_Id(@tableName) AND Name = @columnName) " +
                            "AND id = Object_Id(@tableName2))";
                        cmd.Parameters.AddWithValue("@tableName", column.ParentTable);
                        cmd.Parameters.AddWithValue("@columnName", column.ColumnName);
                        cmd.Parameters.AddWithValue("@tableName2", column.ParentTable);

                        try
                        {
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    string constraintName = reader["name"].ToString();
                                    bool isDrop = true;

                                    // With defaultOnly set, only default constraints are kept.
                                    // xtype is a char(2) column, so a default's 'D' comes back
                                    // padded and is trimmed before the comparison. Without the
                                    // flag, every constraint the query finds for the column is
                                    // returned.
                                    if (defaultOnly)
                                    {
                                        isDrop = reader["xtype"].ToString().Trim() == "D";
                                    }

                                    if (isDrop)
                                    {
                                        results.Add(constraintName);
                                    }
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("Dropping constraints for column: {0}", column.ColumnName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }

            return results;
        }

        /// <summary>
        /// Returns an array of constraint names for active check constraints on a specifi table
        /// </summary>
        public Collection<string> DropLiveTableCheckConstraints(string tableName)
        {
            log.DebugFormat("Dropping live table check constraints for table: {0}", tableName);
            Collection<string> results = new Collection<string>();
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // ColId 0 in sysconstraints marks a constraint defined at table level
                        // rather than on one column, and xtype 'C' keeps only check constraints.
                        // Column-level checks are not returned here; DropLiveColumnConstraints
                        // finds those instead.
                        cmd.CommandText =
                            "SELECT sysobjects.name FROM sysconstraints " +
                            "INNER JOIN sysobjects ON sysobjects.id = sysconstraints.constid " +
                            "WHERE ColId = 0 AND sysobjects.xtype = 'C' AND sysconstraints.id = Object_Id(@tableName)";
                        cmd.Parameters.AddWithValue("@tableName", tableName);

                        try
                        {
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    string constraintName = reader["name"].ToString();
                                    results.Add(constraintName);
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("Dropping check constraints for table: {0}", tableName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }

            return results;
        }

        /// <summary>
        /// Returns an array of the indexes for which a given column is a part actively in the database
        /// </summary>
        public void ColumnIndexes(DbTable table, DbColumn column, ref Collection<string> indexes, ref Collection<string> constraints)
        {
            // Results are appended to the two collections passed by ref. Both must already exist,
            // and whatever they held before is kept. Example: a column in a plain index IX_A and a
            // unique constraint UQ_B adds IX_A to indexes and UQ_B to constraints.
            log.DebugFormat("ColumnIndexes for column: {0} in table: {1}", column.ColumnName, table.TableName);
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // Joins every index key to its column and keeps only rows for the named
                        // column. It drops hypothetical indexes, statistics entries, and the index
                        // whose name matches the table's PK object. The IsIdentity test removes
                        // every row when the column is an identity column. The table is matched by
                        // bare name in sysobjects, and rows come out ordered by index name then
                        // key position.
                        cmd.CommandText =
                            "SELECT i.name AS IndexName, c.name, IndexProperty(i.id, i.name, 'IsUnique') AS IsUnique " +
                            "FROM sysobjects o " +
                            "JOIN syscolumns c ON o.id = c.id " +
                            "JOIN sysindexes i ON o.id = i.id " +
                            "JOIN sysindexkeys ik ON i.id = ik.id AND i.indid = ik.indid AND ik.colid = c.colid " +
                            "WHERE indexproperty(i.id, i.name, 'IsHypothetical') = 0 " +
                            "AND indexproperty(i.id, i.name, 'IsStatistics') = 0 " +
                            "AND o.name = @tableName " +
                            "AND c.name = @columnName " +
                            "AND i.name NOT IN " +
                            "   (SELECT name FROM sysobjects WHERE xtype='PK' AND parent_obj = Object_Id(@tableName1)) " +
                            "AND ColumnProperty(o.id, c.name, 'IsIdentity') = 0 " +
                            "ORDER BY i.name, ik.keyno";
                        cmd.Parameters.AddWithValue("@tableName", table.TableName);
                        cmd.Parameters.AddWithValue("@columnName", column.ColumnName);
                        cmd.Parameters.AddWithValue("@tableName1", table.TableName);

                        try
                        {
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    string indexName = reader["IndexName"].ToString();
                                    bool isIndex = true;

                                    // Each row costs another connection and query.
                                    // IsUniqueKeyConstraint finds unique constraints as objects in
                                    // sysobjects, while a plain index has no such object and
                                    // returns false, so only unique constraints land in
                                    // constraints.
                                    if(this.IsUniqueKeyConstraint(indexName))
                                    {
                                        isIndex = false;
                                    }

                                    if (isIndex)
                                    {
                                        indexes.Add(indexName);
                                    }
                                    else
                                    {
                                        constraints.Add(indexName);
                                    }
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("ColumnIndexes for column: {0} in table: {1}", column.ColumnName, table.TableName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Returns true if an index with a provided name is a unique key constraint
        /// </summary>
        public bool IsUniqueKeyConstraint(string indexName)
        {
            log.DebugFormat("IsUniqueKeyConstraint? : {0}", indexName);
            bool result = false;

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // The name is looked up across all of sysobjects with no table filter.
                        // Only the first row read decides the answer, and when no row matches the
                        // result stays false.
                        cmd.CommandText = "SELECT xtype FROM sysobjects WHERE name = @indexName";
                        cmd.Parameters.AddWithValue("@indexName", indexName);

                        try
                        {
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader.Read())
                                {
                                    // 'UQ' fills both characters of the char(2) xtype, so no Trim
                                    // is needed, unlike the 'D' test in DropLiveColumnConstraints.
                                    // The comparison is ordinal and case-sensitive.
                                    result = reader["xtype"].ToString().Equals("UQ");
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("IsUniqueKeyConstraint for index: {0}", indexName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true if an index exists with a particular name
        /// </summary>
        public bool IndexExists(string indexName)
        {
            log.DebugFormat("IndexExists? : {0}", indexName);
            bool result = false;

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // Counts sysindexes rows with this name in every table of the database, so
                        // a match on any table returns true. Statistics entries also have rows in
                        // sysindexes and are counted too.
                        cmd.CommandText = "SELECT COUNT(*) AS NoIndex FROM sysindexes WHERE name = @indexName";
                        cmd.Parameters.AddWithValue("@indexName", indexName);

                        try
                        {
                            result = Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("IndexExists for index: {0}", indexName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the total number of records in a table
        /// </summary>
        public int RecordCount(string tableName)
        {
            log.DebugFormat("Record count in table: {0}", tableName);
            int recordCount = 0;

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // The name goes into the text in brackets, because an identifier cannot be
                        // passed as a parameter. Doubling each ']' keeps a bracket inside the
                        // identifier, so 'Order]Lines' becomes [Order]]Lines]. The name is treated
                        // as one part, so 'dbo.X' means a table literally named that. A null name
                        // becomes [], which the server rejects; that error is logged and rethrown.
                        cmd.CommandText = string.Format("SELECT COUNT(*) AS rCount FROM [{0}]", (tableName ?? string.Empty).Replace("]", "]]"));
                        try
                        {
                            recordCount = Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("Record count for table: {0}", tableName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }

            return recordCount;
        }

        /// <summary>
        /// Catalog name that filters the INFORMATION_SCHEMA queries. Import overwrites it on every
        /// call, and the setter lets callers set it before using the query methods on their own.
        /// </summary>
        public string DbName
        {
            get { return this.m_dbName; }
            set { this.m_dbName = value; }
        }

        /// <summary>
        /// GetConnection reads this on every call, so changing it redirects all later queries. The
        /// constructor sets it once.
        /// </summary>
        public string ConnectionString
        {
            get;
            set;
        }
        #endregion

        #region Parser
        /// <summary>
        /// Loads the columns from the underlying data base
        /// </summary>
        private void ImportQuery(DbTable table)
        {
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();
                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // Returns one row per column in colid order, matching the table by bare
                        // name. systypes is joined by xtype, and type names containing 'sys' are
                        // excluded so a column is not returned twice when two types share its
                        // xtype, as sysname shares nvarchar's. The derived table si gives colid,
                        // indid and KeyNo for the key columns of the index named like the PK
                        // object. ISNULL turns PK and CL into 0 for other columns. syscomments
                        // provides the default's text through cdefault, and as s2 the computed
                        // expression stored under the column's colid.
                        cmd.CommandText =
                            @"SELECT 
                                            syscolumns.name AS columnname,
                                            systypes.name AS datatype,
                                            syscolumns.length,
                                            syscolumns.isnullable,
                                            PK=ISNULL(si.colid,0),
                                            CL=ISNULL(si.indid,0),
                                            ColumnProperty(sysobjects.id, syscolumns.name, 'IsIdentity') AS IsIdentity,
                                            syscomments.text AS DefaultValue,
                                            syscolumns.prec,
                                            syscolumns.scale,
                                            syscolumns.xtype,
                                            si.KeyNo AS KeyNo,
                                            syscolumns.iscomputed,
                                            s2.text AS ComputedValue,
                                            syscolumns.Collation
                                        FROM sysobjects
                                        INNER JOIN syscolumns 
                                            ON sysobjects.id = syscolumns.id
                                        INNER JOIN systypes 
                                            ON syscolumns.xtype = systypes.xtype AND systypes.xusertype = systypes.xtype
                                        LEFT JOIN syscomments 
                                            ON syscolumns.cdefault = syscomments.id
                                        LEFT JOIN syscomments s2 
                                            ON syscolumns.id = s2.id AND syscolumns.colid = s2.number
                                        LEFT OUTER JOIN
                                                (SELECT si.id, sk.colid, si.indid, sk.KeyNo 
                                                FROM sysindexes si
                                                JOIN sysobjects so 
                                                    ON so.id = object_id(si.name) AND so.xtype = 'PK'
                                                JOIN sysindexkeys sk 
                                                    ON sk.id = si.id AND sk.indid = si.indid) AS si
                                            ON si.id = syscolumns.id AND si.colId = syscolumns.colid
                                        WHERE sysobjects.name = @DbTable AND systypes.name NOT LIKE '%sys%'
                                        ORDER BY syscolumns.colid";
                        cmd.Parameters.AddWithValue("@DbTable", table.TableName);

                        try
                        {
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // OrdinalPosition is read right after AddColumn, so it equals
                                    // the column count at that moment. Because rows arrive in
                                    // colid order, positions follow the table's column order.
                                    DbColumn column = table.Columns.AddColumn();
                                    column.OrdinalPosition = table.Columns.Count;
                                    column.ParentTable = table.TableName;
                                    column.ColumnName = reader["columnname"].ToString();
                                    // The system flags arrive as integers, and only exactly 1
                                    // counts as true for iscomputed, isnullable and IsIdentity.
                                    if (Convert.ToInt32(reader["IsComputed"]) == 1)
                                    {
                                        column.IsComputed = true;
                                    }
                                    else
                                    {
                                        column.IsComputed = false;
                                    }
                                    // For a column that is not computed, s2 finds no row and the
                                    // reader returns DBNull, whose ToString is an empty string.
                                    column.ComputedText = reader["ComputedValue"].ToString();

                                    // HasForcedDefault is true only when syscomments holds text
                                    // for the column's cdefault. Otherwise ColumnDefault is set to
                                    // an empty string, so every column gets both values assigned.
                                    if (!reader["DefaultValue"].Equals(DBNull.Value))
                                    {
                                        column.HasForcedDefault = true;
                                        column.ColumnDefault = reader["DefaultValue"].ToString();
                                    }
                                    else
                                    {
                                        column.HasForcedDefault = false;
                                        column.ColumnDefault = string.Empty;
                                    }
                                    if (Convert.ToInt32(reader["IsNullable"]) == 1)
                                    {
                                        column.IsNullable = true;
                                    }
                                    else
                                    {
                                        column.IsNullable = false;
                                    }
                                    if (Convert.ToInt32(reader["IsIdentity"]) == 1)
                                    {
                                        column.IsIdentity = true;
                                    }
                                    else
                                    {
                                        column.IsIdentity = false;
                                    }
                                    // PK carries the column's colid in the primary key index, or 0
                                    // for other columns, so any nonzero value marks a key column.
                                    if (Convert.ToInt32(reader["PK"]) == 0)
                                    {
                                        column.IsPrimaryKey = false;
                                    }
                                    else
                                    {
                                        column.IsPrimaryKey = true;
                                    }
                                    // KeyNo is the column's 1-based position within the primary
                                    // key. It is null for non-key columns, whose KeyIndex is not
                                    // assigned.
                                    if (!reader["KeyNo"].Equals(DBNull.Value))
                                    {
                                        column.KeyIndex = Convert.ToInt32(reader["KeyNo"]);
                                    }
                                    // CL carries the primary key index's indid. In sysindexes
                                    // indid 1 is the clustered index, so CL 1 marks a column of a
                                    // clustered primary key. Such a column sets the table's
                                    // PrimaryKey.IsClustered, which Indexes later leaves as it is.
                                    if (Convert.ToInt32(reader["CL"]) == 1)
                                    {
                                        column.IsClustered = true;
                                    }
                                    else
                                    {
                                        column.IsClustered = false;
                                    }
                                    if (column.IsPrimaryKey && column.IsClustered)
                                    {
                                        table.PrimaryKey.IsClustered = true;
                                    }

                                    column.DataType = reader["datatype"].ToString();
                                    column.XType = Convert.ToInt32(reader["xtype"]);

                                    // length is the stored byte count. -1 marks a max-length type
                                    // and becomes Int32.MaxValue. For a column IsMultiByteColumn
                                    // flags, bytes are halved to characters: nvarchar(50) stores
                                    // 100 and yields 50. Math.Round rounds halves to even, so 101
                                    // gives 50.5 and then 50.
                                    int length = Convert.ToInt32(reader["length"]);
                                    if (length == -1)
                                    {
                                        column.Length = Int32.MaxValue;
                                    }
                                    else if (column.IsMultiByteColumn)
                                    {
                                        column.Length = (int)Math.Round((length / 2.0));
                                    }
                                    else
                                    {
                                        column.Length = length;
                                    }
                                    // Precision, scale and collation are assigned only when not
                                    // null. Collation, for instance, is null for non-character
                                    // columns, and those columns get no Collation here.
                                    if (!reader["prec"].Equals(DBNull.Value))
                                    {
                                        column.NumericPrecision = Convert.ToInt32(reader["prec"]);
                                    }
                                    if (!reader["scale"].Equals(DBNull.Value))
                                    {
                                        column.NumericScale = Convert.ToInt32(reader["scale"]);
                                    }
                                    if (!reader["collation"].Equals(DBNull.Value))
                                    {
                                        column.Collation = reader["collation"].ToString();
                                    }
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("ImportQuery for table: {0}", table.TableName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Loads the defined referential constraints of the table
        /// </summary>
        private void ReferentialConstraints(DbTable table)
        {
            log.Debug("ReferentialConstraints");
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // Returns one row per column of each FOREIGN KEY on the table in the
                        // DbName catalog. The join to KEY_COLUMN_USAGE supplies each column's
                        // position within its key, and rows are ordered by that position across
                        // all keys. TABLE_NAME alone is matched, with no schema filter.
                        cmd.CommandText =
                            @"SELECT
                                            C.CONSTRAINT_NAME,
                                            CU.COLUMN_NAME,
                                            KU.ORDINAL_POSITION
                                        FROM 
                                            INFORMATION_SCHEMA.TABLE_CONSTRAINTS C
                                        INNER JOIN 
                                            INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE CU
                                            ON CU.CONSTRAINT_NAME = C.CONSTRAINT_NAME
                                        INNER JOIN 
                                            INFORMATION_SCHEMA.KEY_COLUMN_USAGE KU
                                            ON KU.COLUMN_NAME = CU.COLUMN_NAME AND KU.CONSTRAINT_NAME = C.CONSTRAINT_NAME
                                        WHERE 
                                            C.TABLE_NAME = @DbTable AND C.CONSTRAINT_CATALOG = @DbName AND C.CONSTRAINT_TYPE = 'FOREIGN KEY'
                                        ORDER BY 
                                            KU.ORDINAL_POSITION";
                        cmd.Parameters.AddWithValue("@DbTable", table.TableName);
                        cmd.Parameters.AddWithValue("@DbName", this.DbName);

                        try
                        {
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // AddReferentialConstraint is called for every row, including
                                    // the second and later columns of a multi-column key. Each
                                    // row's column is added to ForeignColumns on the constraint it
                                    // returns.
                                    ReferentialConstraint constraint = table.AddReferentialConstraint(reader["CONSTRAINT_NAME"].ToString());
                                    constraint.ForeignKeyTable = table.TableName;
                                    constraint.ForeignColumns.AddColumn(reader["COLUMN_NAME"].ToString());
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("ReferentialConstraints for table: {0}", table.TableName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }

            // Rules and referenced columns are loaded only after this connection has closed. Each
            // constraint then gets its own ForeignConstraintInfo call with its own connections.
            for (int i = 0; i < table.ReferentialConstraints.Count; i++)
            {
                ReferentialConstraint referentialConstraint = table.ReferentialConstraints[i];
                this.ForeignConstraintInfo(referentialConstraint);
            }
        }

        /// <summary>
        /// Parses the constraint rule as a string and returns form DbConstraintRule
        /// </summary>
        private static DbConstraintRule ParseRule(string rule)
        {
            // Maps INFORMATION_SCHEMA rule text with exact, case-sensitive comparisons. Any other
            // text, including an empty string from a null column, falls back to NoAction, the same
            // result as an explicit 'NO ACTION'.
            if (rule == "NO ACTION")
            {
                return DbConstraintRule.NoAction;
            }
            else if (rule == "CASCADE")
            {
                return DbConstraintRule.Cascade;
            }
            else if (rule == "SET NULL")
            {
                return DbConstraintRule.SetNull;
            }
            else if (rule == "SET DEFAULT")
            {
                return DbConstraintRule.SetDefault;
            }

            return DbConstraintRule.NoAction;
        }

        /// <summary>
        /// Loads the cascade rules for the given definition
        /// </summary>
        private void ForeignConstraintInfo(ReferentialConstraint constraint)
        {
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // Constraint names are unique within a schema, so only the first row read
                        // is used. If no row matches, the rules and referenced columns are not
                        // assigned.
                        cmd.CommandText =
                            @"SELECT * FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS
                                    WHERE CONSTRAINT_NAME = @ConstraintName AND CONSTRAINT_CATALOG = @DbName";
                        cmd.Parameters.AddWithValue("@ConstraintName", constraint.ConstraintName);
                        cmd.Parameters.AddWithValue("@DbName", this.DbName);

                        try
                        {
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader.Read())
                                {
                                    constraint.UpdateRule = MSSQLTableImporter.ParseRule(reader["UPDATE_RULE"].ToString());
                                    constraint.DeleteRule = MSSQLTableImporter.ParseRule(reader["DELETE_RULE"].ToString());
                                    // A second connection is needed because reader is still open
                                    // on cn. UNIQUE_CONSTRAINT_NAME names the primary or unique
                                    // key this foreign key references. Its columns, in key order,
                                    // become PrimaryColumns, and its TABLE_NAME becomes
                                    // PrimaryKeyTable, the same value on every row.
                                    using (SqlConnection cn2 = this.GetConnection())
                                    {
                                        cn2.Open();
                                        try
                                        {
                                            using (SqlCommand cmd2 = cn2.CreateCommand())
                                            {
                                                cmd2.CommandText =
                                                    @"SELECT
                                                        C.TABLE_NAME,
                                                        CU.COLUMN_NAME,
                                                        KU.ORDINAL_POSITION
                                                    FROM 
                                                        INFORMATION_SCHEMA.TABLE_CONSTRAINTS C
                                                    INNER JOIN 
                                                        INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE CU
                                                        ON CU.CONSTRAINT_NAME = C.CONSTRAINT_NAME
                                                    INNER JOIN 
                                                        INFORMATION_SCHEMA.KEY_COLUMN_USAGE KU
                                                        ON KU.COLUMN_NAME = CU.COLUMN_NAME AND KU.CONSTRAINT_NAME = C.CONSTRAINT_NAME
                                                    WHERE 
                                                        C.CONSTRAINT_NAME = @ConstraintName AND C.CONSTRAINT_CATALOG = @DbName
                                                    ORDER BY 
                                                        KU.ORDINAL_POSITION";
                                                cmd2.Parameters.AddWithValue("@ConstraintName", reader["UNIQUE_CONSTRAINT_NAME"].ToString());
                                                cmd2.Parameters.AddWithValue("@DbName", this.DbName);

                                                try
                                                {
                                                    using (DbDataReader reader2 = cmd2.ExecuteReader())
                                                    {
                                                        while (reader2.Read())
                                                        {
                                                            constraint.PrimaryColumns.AddColumn(reader2["COLUMN_NAME"].ToString());
                                                            constraint.PrimaryKeyTable = reader2["TABLE_NAME"].ToString();
                                                        }
                                                    }
                                                }
                                                catch (SqlException e)
                                                {
                                                    log.Error(string.Format("[Inner] ForeignConstraintInfo for constraint: {0}", constraint.ConstraintName), e);
                                                    throw;
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            cn2.Close();
                                        }
                                    }
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("[Outer] ForeignConstraintInfo for constraint: {0}", constraint.ConstraintName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Filles a DbTable with Check Constraint Information
        /// </summary>
        private void CheckConstraints(DbTable table)
        {
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // Returns one row per CHECK constraint on the table within DbName,
                        // covering both column-level and table-level checks. CHECK_CLAUSE is the
                        // constraint text as the server stores it and is copied unchanged.
                        // TABLE_NAME and CONSTRAINT_TYPE resolve to TC's columns.
                        cmd.CommandText =
                            @"SELECT TC.CONSTRAINT_NAME, CHECK_CLAUSE
                                        FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS TC
                                        INNER JOIN INFORMATION_SCHEMA.CHECK_CONSTRAINTS CC
                                        ON CC.CONSTRAINT_NAME = TC.CONSTRAINT_NAME
                                        WHERE TC.CONSTRAINT_CATALOG = @DbName AND TABLE_NAME = @DbTable AND CONSTRAINT_TYPE = 'CHECK'";
                        cmd.Parameters.AddWithValue("@DbTable", table.TableName);
                        cmd.Parameters.AddWithValue("@DbName", this.DbName);

                        try
                        {
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    DbCheckConstraint constraint = table.AddCheckConstraint(reader["CONSTRAINT_NAME"].ToString());
                                    constraint.CheckClause = reader["CHECK_CLAUSE"].ToString();
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("CheckConstraints for table: {0}", table.TableName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Fills a DbTable with Index Information
        /// </summary>
        private void Indexes(DbTable table)
        {
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    try
                    {
                        using (SqlCommand cmd = cn.CreateCommand())
                        {
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            // sp_helpindex returns one row per index on the object, with
                            // index_name, a comma-separated index_description and a
                            // comma-separated index_keys.
                            cmd.CommandText = "sp_helpindex";
                            cmd.Parameters.AddWithValue("objName", table.TableName);

                            try
                            {
                                using (DbDataReader reader = cmd.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        string indexName = reader["index_name"].ToString();
                                        string indexDescription = reader["index_description"].ToString();

                                        // Rows are sorted by substring tests on the description,
                                        // in this order: 'unique key' means a unique constraint,
                                        // 'primary key' means the primary key, and anything else
                                        // is a plain index.
                                        if (indexDescription.IndexOf("unique key") != -1)
                                        {
                                            log.DebugFormat("{0} is a unique key of {1}", indexName, table.TableName);
                                            UniqueKeyConstraint constraint = table.AddUniqueConstraint(indexName);
                                            // FillFactor opens its own connection for each index
                                            // while this reader stays open on cn. It looks the
                                            // index up by name alone.
                                            constraint.FillFactor = this.FillFactor(indexName);
                                            constraint.Columns = this.ReadIndexKeys(reader["index_keys"].ToString());
                                        }
                                        else if (indexDescription.IndexOf("primary key") != -1)
                                        {
                                            log.DebugFormat("{0} is a primary key of {1}", indexName, table.TableName);
                                            // The table's single PrimaryKey object is filled in
                                            // place rather than added, so the IsClustered flag
                                            // ImportQuery set on it is kept.
                                            UniqueKeyConstraint constraint = table.PrimaryKey;
                                            constraint.ConstraintName = indexName;
                                            constraint.FillFactor = this.FillFactor(indexName);
                                            constraint.Columns = this.ReadIndexKeys(reader["index_keys"].ToString());
                                            // consolidate primary key sort order
                                            for (int i = 0; i < constraint.Columns.Count; i++)
                                            {
                                                // A descending key column has its order copied onto
                                                // the matching table column, found by name through
                                                // Columns.Extract. Ascending key columns leave the
                                                // table columns untouched.
                                                DbColumn pkColumn = constraint.Columns.Column(i);
                                                if (!pkColumn.IsAscending)
                                                {
                                                    DbColumn column = table.Columns.Extract(pkColumn.ColumnName);
                                                    column.IsAscending = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            log.DebugFormat("{0} is an index of {1}", indexName, table.TableName);
                                            DbIndex index = table.AddIndex(indexName);
                                            index.FillFactor = this.FillFactor(indexName);
                                            // Only plain indexes get clustered and unique flags
                                            // parsed from the description. Unique constraints and
                                            // the primary key keep just their name, fill factor
                                            // and columns.
                                            this.ReadIndexDescription(reader["index_description"].ToString(), index);
                                            index.Columns = this.ReadIndexKeys(reader["index_keys"].ToString());
                                        }
                                    }
                                }
                            }
                            catch (SqlException)
                            {
                                throw;
                            }
                        }
                    }
                    finally
                    {
                        cn.Close();
                    }
                }
                catch (Exception e)
                {
                    log.Error(string.Format("Indexes: {0}", table.TableName), e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Fills DbTable with extended properties that will need to be created/modified
        /// </summary>
        private void ExtendedProperties(DbTable table)
        {
            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // fn_ListExtendedProperty with level0 'user' 'dbo', level1 'table' and
                        // this table, and level2 'column' with NULL, lists properties on every
                        // column of that dbo table. The WHERE clause keeps MS_Description and
                        // properties whose names do not match 'MS_%'.
                        cmd.CommandText =
                            @"SELECT * FROM ::fn_ListExtendedProperty
                                        (NULL, 'user', 'dbo', 'table', @DbTable, 'column', NULL)
                                        WHERE NAME = 'MS_DESCRIPTION' OR NAME NOT LIKE 'MS_%'";
                        // A null table name is sent as DBNull so the function receives SQL NULL. A
                        // plain null value would leave the parameter without a value, and the
                        // command would fail.
                        cmd.Parameters.AddWithValue("@DbTable", (object)table.TableName ?? DBNull.Value);

                        try
                        {
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // objname is the column name, and a property on a column not
                                    // found in table.Columns is skipped. Clearing the key before
                                    // adding leaves one value per key, and the sql_variant value
                                    // is stored as its ToString text.
                                    DbColumn column = table.Columns.Extract(reader["objname"].ToString());
                                    if (column != null)
                                    {
                                        string key = reader["name"].ToString();
                                        column.ClearExtendedProperty(key);
                                        column.AddExtendedProperty(key, reader["value"].ToString());
                                    }
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("ExtendedProperties for table: {0}", table.TableName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Retrieves a fill factor for a given index
        /// </summary>
        private int FillFactor(string indexName)
        {
            int returnValue = 0;

            using (SqlConnection cn = this.GetConnection())
            {
                cn.Open();

                try
                {
                    using (SqlCommand cmd = cn.CreateCommand())
                    {
                        // The index is looked up by name alone, across all tables, and the first
                        // row read is used. With no row the result stays 0, the same value
                        // OrigFillFactor holds when the server default fill factor applies.
                        cmd.CommandText =
                            "SELECT OrigFillFactor FROM sysindexes WHERE name = @IndexName";
                        cmd.Parameters.AddWithValue("@IndexName", indexName);

                        try
                        {
                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                if (reader.Read())
                                {
                                    returnValue = Convert.ToInt32(reader["OrigFillFactor"]);
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            log.Error(string.Format("FillFactor for index: {0}", indexName), e);
                            throw;
                        }
                    }
                }
                finally
                {
                    cn.Close();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the index keys and returns a DbColumnList
        /// </summary>
        private DbColumnList ReadIndexKeys(string keys)
        {
            DbColumnList columns = new DbColumnList();
            // index_keys is a comma-separated list in which a descending column carries '(-)'
            // after its name. Example: 'Id, Created(-)' splits into 'Id' and ' Created(-)'; the
            // second token gets IsAscending false and, with the marker removed and spaces trimmed,
            // the name 'Created'. Any '-' in a token marks it descending. An empty string still
            // yields one column with an empty name.
            string[] columnTokens = keys.Split(new char[] { ',' });

            for (int i = 0; i < columnTokens.Length; i++)
            {
                DbColumn column = columns.AddColumn();
                string columnValue = columnTokens[i];
                if (columnValue.IndexOf('-') != -1)
                {
                    // Only descending columns are assigned here; an ascending column's IsAscending
                    // is not set by this method.
                    column.IsAscending = false;
                }
                column.ColumnName = columnValue.Replace("(-)", string.Empty).Trim();
            }

            return columns;
        }

        /// <summary>
        /// Parses the index description for the index and sets values to the DbIndex
        /// </summary>
        private void ReadIndexDescription(string description, DbIndex index)
        {
            string[] descriptionTokens = description.Split(new char[] { ',' });
            string descTrimmed;
            foreach (string descriptionToken in descriptionTokens)
            {
                // Tokens are lowercased and trimmed first. 'nonclustered' is tested before
                // 'clustered' because the longer word contains the shorter; in the reverse order
                // every nonclustered index would be marked clustered. Example: 'nonclustered,
                // unique located on PRIMARY' sets IsClustered false, then IsUnique true.
                descTrimmed = descriptionToken.ToLower().Trim();
                if (descTrimmed.IndexOf("nonclustered") != -1)
                {
                    index.IsClustered = false;
                }
                else if (descTrimmed.IndexOf("clustered") != -1)
                {
                    index.IsClustered = true;
                }

                // IsUnique is only ever set to true here, so a description without 'unique' does
                // not assign it.
                if (descTrimmed.IndexOf("unique") != -1)
                {
                    index.IsUnique = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets a new DbConnection objects based on the engine's connection string
        /// </summary>
        private SqlConnection GetConnection()
        {
            // Returns a new, unopened connection on every call; the caller opens it and disposes
            // it in its using block. SqlClient's connection pooling keeps the many short opens
            // with the same string from creating a physical connection each time.
            return new SqlConnection(this.ConnectionString);
        }

        private string m_dbName;
        private MSSQLGenerator m_generator;
    }
}
