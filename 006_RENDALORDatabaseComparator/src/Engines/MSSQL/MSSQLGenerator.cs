/*
 * Builds SQL Server DDL and DML text for schema changes: adding, altering and dropping columns,
 * keys, indexes, check and foreign-key constraints, triggers and extended properties. It also
 * describes a table's columns as SqlMetaData for a table-valued parameter. Nearly every method
 * returns a string and runs nothing, and most of them return an empty string when a required
 * argument is null. Column output flows through the private ColumnDefinition builder, which calls
 * ColumnDefaultValue for default clauses. Type rules such as length, precision, quoting, collation
 * and default values come from the dictionary returned by DbDictionaryFactory, except
 * GetTVPSchema, which uses MSSQLDictionary keyed by XType.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using log4net;

using Microsoft.SqlServer.Server;

using RENDALOR.Database.Comparator.Core;
using RENDALOR.Database.Comparator.Interfaces;

namespace RENDALOR.Database.Comparator.Engines.MSSQL
{
    public class MSSQLGenerator : IDbGenerator
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MSSQLGenerator));

        /// <summary>
        /// Produces one SqlMetaData per column, in column order. Precision types pass precision and
        /// scale narrowed to byte. Length types turn int.MaxValue into SqlMetaData.Max, so a column
        /// stored with length int.MaxValue is described as a max-length column. Every other type
        /// passes only the name and database type.
        /// </summary>
        public SqlMetaData[] GetTVPSchema(DbTable table)
        {
            List<SqlMetaData> metaData = new List<SqlMetaData>();
            MSSQLDictionary dict;
            foreach (DbColumn c in table.Columns)
            {
                dict = MSSQLDictionary.Instance();
                if (dict.RequiresPrecision(c.XType))
                    metaData.Add(new SqlMetaData(c.ColumnName, dict.DbType(c.XType), (byte)c.NumericPrecision, (byte)c.NumericScale));
                else if (dict.RequiresLength(c.XType))
                    metaData.Add(new SqlMetaData(c.ColumnName, dict.DbType(c.XType), c.Length == int.MaxValue ? SqlMetaData.Max : (long)c.Length));
                else
                    metaData.Add(new SqlMetaData(c.ColumnName, dict.DbType(c.XType)));
            }
            return metaData.ToArray();
        }

        /// <summary>
        /// Returns the SQL literal used in DEFAULT clauses and null-filling UPDATEs. It returns an
        /// empty string for a null or identity column, which leaves those columns without a
        /// default.
        /// </summary>
        public string ColumnDefaultValue(DbColumn column)
        {
            log.Debug("ColumnDefaultValue");
            string value = string.Empty;
            if (column == null)
                return value;
            if (column.IsIdentity)
                return value;
            // Explicit defaults are used as stored, except that by-value defaults have every "()"
            // pair removed. For example, "newid()" becomes "newid". An empty by-value default
            // becomes two single quotes.
            if (column.HasDefault())
            {
                string defaultValue = column.ColumnDefault;
                switch (column.ColumnDefaultSettings)
                { 
                    case DbColumnDefaultSettings.byValue: 
                        if (string.IsNullOrEmpty(defaultValue))
                        {
                            value = "''";
                            break;
                        }
                        // Whenever "()" starts at position i, the extra i++ steps past both
                        // characters and neither is copied.
                        for (int i = 0; i < defaultValue.Length; i++)
                            if (defaultValue.Substring(i).IndexOf("()") != 0)   // remove ()
                                value += defaultValue[i];
                            else
                                i++;

                        break;
                    default:
                        value = defaultValue;
                        break;
                }
            }
            else
            {
                // default any generic defaults based on the specific data type param value rules
                value = DbDictionaryFactory.Dictionary().DefaultValue(column.DataType);

                if (string.IsNullOrEmpty(value))
                    value = "''";
            }

            // all default parameters are in a string format unless being set to null
            if ((column.ColumnDefaultSettings == DbColumnDefaultSettings.byValue) && (value.Length > 0) && (value[0] != '\'') && DbDictionaryFactory.Dictionary().RequiresQuotes(column.DataType))
                value = "'" + value + "'";

            return value;
        }

        /// <summary>
        /// Builds a script that changes newColumn to match its new definition. When nullability
        /// changes on a non-identity column, an UPDATE first replaces existing NULLs with the
        /// column's default, so existing NULL rows do not block a change to NOT NULL. Then ALTER
        /// COLUMN is issued, which carries no IDENTITY or DEFAULT clause. An explicit default is
        /// then added as a separate constraint named DF_table_column.
        /// </summary>
        public string AlterColumnDefinition(DbColumn newColumn, DbColumn oldColumn)
        {
            log.Debug("AlterColumnDefinition");
            if (newColumn == null || oldColumn == null)
                return string.Empty;

            StringBuilder buffer = new StringBuilder();

            // Resolve Nullable Issues
            if (newColumn.IsNullable != oldColumn.IsNullable && !newColumn.IsIdentity) // Do not update identity columns with default values.
            {
                string defaultValue = ColumnDefaultValue(newColumn);
                // For XType 58 or 61, a default of '0' is written as a bare 0 in the UPDATE.
                if (newColumn.XType == 58 || newColumn.XType == 61)
                {
                    if (defaultValue.Equals("'0'"))
                    {
                        defaultValue = "0";
                    }

                }

                buffer.AppendLine("UPDATE [" + newColumn.ParentTable + "] SET [" + newColumn.ColumnName + "]=" + defaultValue + " WHERE [" + newColumn.ColumnName + "] IS NULL");
            }

            buffer.Append(ColumnDefinition(newColumn, false));

            if (newColumn.HasDefault())
                buffer.AppendLine("ALTER TABLE [" + newColumn.ParentTable + "] ADD CONSTRAINT DF_" + newColumn.ParentTable + "_" + newColumn.ColumnName + " DEFAULT " + ColumnDefaultValue(newColumn) + " FOR [" + newColumn.ColumnName + "]");

            return buffer.ToString();
        }

        public string DropColumnDefinition(DbColumn column)
        {
            log.Debug("DropColumnDefinition");
            if (column == null)
                return string.Empty;

            return string.Format("ALTER TABLE [{0}] DROP COLUMN [{1}]",
                column.ParentTable,
                column.ColumnName);
        }

        public string AddColumnDefinition(DbColumn column)
        {
            log.Debug("AddColumnDefinition");
            if (column == null)
                return string.Empty;

            return ColumnDefinition(column, true);
        }

        public string DropIndexDefinition(string tableName, string indexName)
        {
            log.Debug("DropIndexDefinition");
            return string.Format("DROP INDEX [{0}].[{1}]", tableName, indexName);
        }

        public string DropConstraintDefinition(string tableName, string constraint)
        {
            log.Debug("DropConstraintDefinition");
            return string.Format("ALTER TABLE [{0}] DROP CONSTRAINT [{1}]", tableName, constraint);
        }

        /// <summary>
        /// Emits a DELETE before the ALTER TABLE so that duplicates do not stop the unique
        /// constraint from being created. Within each group of rows sharing the constraint's column
        /// values, the DELETE keeps only the row with the lowest value in the first primary-key
        /// column. The DELETE is skipped when the table has no primary key or when that column is
        /// UNIQUEIDENTIFIER.
        /// </summary>
        public string AddUniqueConstraintDefinition(DbTable table, UniqueKeyConstraint constraint)
        {
            log.Debug("AddUniqueConstraintDefinition");
            if (table == null || constraint == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            string columns = string.Empty;

            // This list has no sort markers because it is used in GROUP BY.
            for (int i = 0; i < constraint.Columns.Count; i++)
            {
                columns += "[" + constraint.Columns.Column(i).ColumnName + "]";
                if (i < constraint.Columns.Count - 1)
                    columns += ",";
            }

            if (table.PrimaryKey.Columns.Count > 0)
            {
                string pk = table.PrimaryKey.Columns.Column(0).ColumnName;

                if (!table.PrimaryKey.Columns.Column(0).DataType.Equals("UNIQUEIDENTIFIER", StringComparison.InvariantCultureIgnoreCase))
                {
                    sb.AppendLine(string.Format("DELETE FROM [{0}] WHERE [{1}] NOT IN ( SELECT MIN([{1}]) FROM [{0}] GROUP BY {2})", table.TableName, pk, columns));
                }
            }

            // The list is rebuilt with DESC markers for the constraint definition itself.
            columns = string.Empty;

            for (int i = 0; i < constraint.Columns.Count; i++)
            {
                DbColumn c = constraint.Columns.Column(i);

                columns += "[" + c.ColumnName + "]";
                if (!c.IsAscending)
                    columns += " DESC";

                if (i < constraint.Columns.Count - 1)
                    columns += ",";
            }

            sb.Append(string.Format("ALTER TABLE [{0}] ADD CONSTRAINT {1} UNIQUE ({2})", table.TableName, constraint.ConstraintName, columns));

            // A fill factor of 0 means no WITH FILLFACTOR clause.
            if (constraint.FillFactor != 0)
                sb.Append(string.Format(" WITH FILLFACTOR={0}", constraint.FillFactor.ToString()));

            return sb.ToString();
        }

        /// <summary>
        /// Builds CREATE [UNIQUE] CLUSTERED/NONCLUSTERED INDEX with per-column DESC markers, an
        /// optional WHERE filter and an optional fill factor. A filter forces NONCLUSTERED even
        /// when the index is marked clustered, because SQL Server allows only nonclustered filtered
        /// indexes.
        /// </summary>
        public string AddIndexConstraintDefinition(DbTable table, DbIndex index)
        {
            log.Debug("AddIndexConstraintDefinition");
            string add = string.Empty;
            if (table == null || index == null)
                return add;

            string columns = string.Empty;

            if (string.IsNullOrEmpty(index.Filter) == false)
                log.DebugFormat("Index {0} has filter defined: {1}", index.IndexName, index.Filter);

            for (int i = 0; i < index.Columns.Count; i++)
            {
                DbColumn c = index.Columns.Column(i);

                if (c.IsAscending)
                    columns += "[" + c.ColumnName + "]";
                else
                    columns += "[" + c.ColumnName + "] DESC";

                if (i < index.Columns.Count - 1)
                    columns += ",";
            }

            string unique = string.Empty;
            if (index.IsUnique)
                unique = "UNIQUE ";

            string clustered = "NONCLUSTERED ";
            if (index.IsClustered && string.IsNullOrEmpty(index.Filter) == true)
                clustered = "CLUSTERED ";
            
            add = "CREATE " + unique + clustered + "INDEX " + index.IndexName + " ON [" + index.TableName + "] (" + columns + ")";

            if (string.IsNullOrEmpty(index.Filter) == false)
                add += " WHERE " + index.Filter;

            if (index.FillFactor != 0)
                add += " WITH FILLFACTOR=" + index.FillFactor.ToString();

            return add;
        }

        /// <summary>
        /// Adds the table's primary key with the stored constraint name, clustering and column
        /// order. A table with no key columns still yields an empty column list.
        /// </summary>
        public string AddPrimaryConstraintDefinition(DbTable table)
        {
            string add = string.Empty;
            if (table == null)
                return add;

            string columns = string.Empty;

            for (int i = 0; i < table.PrimaryKey.Columns.Count; i++)
            {
                DbColumn c = table.PrimaryKey.Columns.Column(i);

                if (c.IsAscending)
                    columns += "[" + c.ColumnName + "]";
                else
                    columns += "[" + c.ColumnName + "] DESC";

                if (i < table.PrimaryKey.Columns.Count - 1)
                    columns += ",";
            }

            string clusteredType = "NONCLUSTERED";
            if (table.PrimaryKey.IsClustered)
                clusteredType = "CLUSTERED";

            add = "ALTER TABLE [" + table.TableName + "] ADD CONSTRAINT [" + table.PrimaryKey.ConstraintName + "] PRIMARY KEY " + clusteredType + " (" + columns + ")";

            if (table.PrimaryKey.FillFactor != 0)
                add += " WITH FILLFACTOR=" + table.PrimaryKey.FillFactor.ToString();

            return add;
        }

        /// <summary>
        /// Builds an ALTER TABLE that adds a foreign key. WITH CHECK makes SQL Server validate
        /// existing rows, and NOCHECK skips that validation. Update and delete rules other than
        /// Cascade, SetNull and SetDefault add no clause, which leaves the server's default action.
        /// </summary>
        public string AddReferentialConstraintDefinition(ReferentialConstraint constraint)
        {
            string add = string.Empty;
            if (constraint == null)
                return add;

            string foreignColumns = string.Empty;
            string primaryColumns = string.Empty;

            for (int i = 0; i < constraint.PrimaryColumns.Count; i++)
            {
                DbColumn c = constraint.PrimaryColumns.Column(i);
                primaryColumns += "[" + c.ColumnName + "]";
                if (c.IsAscending == false)
                    primaryColumns += " DESC";
                if (i < constraint.PrimaryColumns.Count - 1)
                    primaryColumns += ",";
            }

            for (int i = 0; i < constraint.ForeignColumns.Count; i++)
            {
                DbColumn c = constraint.ForeignColumns.Column(i);
                foreignColumns += "[" + c.ColumnName + "]";
                if (c.IsAscending == false)
                    foreignColumns += " DESC";
                if (i < constraint.ForeignColumns.Count - 1)
                    foreignColumns += ",";
            }

            string tableCheck = string.Empty;

            if (constraint.EnforceExistingCheck)
                tableCheck = "CHECK";
            else
                tableCheck = "NOCHECK";
            
            add = string.Format("ALTER TABLE [{0}] WITH {1} ADD CONSTRAINT {2} FOREIGN KEY ({3}) REFERENCES [{4}]({5})", constraint.ForeignKeyTable, tableCheck, constraint.ConstraintName, foreignColumns, constraint.PrimaryKeyTable, primaryColumns);
            if (constraint.UpdateRule == DbConstraintRule.Cascade)
            {
                add += " ON UPDATE CASCADE";
            }
            else if (constraint.UpdateRule == DbConstraintRule.SetNull)
            {
                add += " ON UPDATE SET NULL";
            }
            else if (constraint.UpdateRule == DbConstraintRule.SetDefault)
            {
                add += " ON UPDATE SET DEFAULT";
            }
            if (constraint.DeleteRule == DbConstraintRule.Cascade)
            {
                add += " ON DELETE CASCADE";
            }
            else if (constraint.DeleteRule == DbConstraintRule.SetNull)
            {
                add += " ON DELETE SET NULL";
            }
            else if (constraint.DeleteRule == DbConstraintRule.SetDefault)
            {
                add += " ON DELETE SET DEFAULT";
            }
            return add;
        }

        /// <summary>
        /// The check clause is inserted as given, so it must already carry the parentheses the
        /// CHECK syntax requires.
        /// </summary>
        public string AddCheckConstraintDefinition(string tableName, DbCheckConstraint constraint)
        {
            log.Debug("AddCheckConstraintDefinition");
            string add = string.Empty;
            if (constraint == null)
                return add;

            string tableCheck = string.Empty;
            if (constraint.EnforceExistingCheck)
                tableCheck = "CHECK";
            else
                tableCheck = "NOCHECK";

            add = string.Format("ALTER TABLE [{0}] WITH {1} ADD CONSTRAINT {2} CHECK {3}", tableName, tableCheck, constraint.ConstraintName, constraint.CheckClause);
            return add;
        }

        public string EnableAllTriggerDefinition(string tableName)
        {
            log.Debug("EnableAllTriggerDefinition");
            return string.Format("ALTER TABLE [{0}] ENABLE TRIGGER ALL", tableName);
        }

        public string DisableAllTriggerDefinition(string tableName)
        {
            log.Debug("DisableAllTriggerDefinition");
            return string.Format("ALTER TABLE [{0}] DISABLE TRIGGER ALL", tableName);
        }

        /// <summary>
        /// Writes an sp_addextendedproperty call on a dbo table column. A null value becomes an
        /// empty string, and single quotes in the value are doubled so the literal stays intact.
        /// </summary>
        public string AddExtendedProperty(DbColumn column, ExtendedProperty value)
        {
            log.Debug("AddExtendedProperty");
            if (column == null || value == null)
                return string.Empty;

            return string.Format("exec sp_addextendedproperty '{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}'",
                value.Name, (value.Value + string.Empty).Replace("'", "''"), "user", "dbo", "table", column.ParentTable, "column", column.ColumnName);
        }

        public string UpdateExtendedProperty(DbColumn column, ExtendedProperty value)
        {
            log.Debug("UpdateExtendedProperty");
            if (column == null || value == null)
                return string.Empty;

            return string.Format("exec sp_updateextendedproperty '{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}'",
                value.Name, (value.Value + string.Empty).Replace("'", "''"), "user", "dbo", "table", column.ParentTable, "column", column.ColumnName);
        }

        /// <summary>
        /// Unlike add and update, the drop call passes no value, only the name and the column path.
        /// </summary>
        public string DropExtendedProperty(DbColumn column, ExtendedProperty value)
        {
            log.Debug("DropExtendedProperty");
            if (column == null || value == null)
                return string.Empty;

            return string.Format("exec sp_dropextendedproperty '{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}'",
                value.Name, "user", "dbo", "table", column.ParentTable, "column", column.ColumnName);
        }

        /// <summary>
        /// Builds ALTER TABLE ... ADD or ALTER COLUMN text for one column, ending with a line
        /// break. With isAdd true it may add IDENTITY(1,1) and a DEFAULT; with isAdd false both are
        /// left out, because ALTER COLUMN cannot change them.
        /// </summary>
        private string ColumnDefinition(DbColumn column, bool isAdd)
        {
            log.Debug("ColumnDefinition");
            StringBuilder buffer = new StringBuilder();

            string addRule = string.Empty;
            if (isAdd)
                addRule = " ADD ";
            else
                addRule = " ALTER COLUMN ";

            // Computed columns are written as AS expression, with an optional PERSISTED, and skip
            // type, nullability and default handling.
            if (column.IsComputed)
            {
                buffer.Append(string.Format("ALTER TABLE [{0}]{1}[{2}] AS {3}", column.ParentTable, addRule, column.ColumnName, column.ComputedText));
                if (column.IsPersisted)
                    buffer.Append(" PERSISTED");

                buffer.AppendLine();
            }
            else
            {
                string dataType = column.DataType;

                buffer.Append(string.Format("ALTER TABLE [{0}]{1}[{2}] {3}", column.ParentTable, addRule, column.ColumnName, dataType));

                // Include length information where applicable
                if (DbDictionaryFactory.Dictionary().RequiresLength(dataType))
                {
                    var stringLen = column.Length.ToString();
                    // A length of 0 uses the dictionary's default length, and int.MaxValue prints
                    // MAX. For example, nvarchar with length 50 gives "nvarchar (50)".
                    if (column.Length == 0)
                        stringLen = DbDictionaryFactory.Dictionary().DefaultLength(dataType).ToString();
                    else if (column.Length == int.MaxValue)
                        stringLen = "MAX";

                    buffer.Append(" (" + stringLen + ")");
                }
                else if (DbDictionaryFactory.Dictionary().RequiresPrecision(dataType))
                {
                    int precision = column.NumericPrecision;
                    if (precision == 0)
                        precision = DbDictionaryFactory.Dictionary().DefaultPrecision(dataType);

                    int scale = column.NumericScale;
                    if (scale == 0)
                        scale = DbDictionaryFactory.Dictionary().DefaultScale(dataType);

                    // A maximum scale of -1 marks types that take only a precision, so the scale
                    // is left out.
                    if (DbDictionaryFactory.Dictionary().MaximumScale(dataType) == -1)
                        buffer.Append(" (" + precision.ToString() + ")");
                    else
                        buffer.Append(" (" + precision.ToString() + "," + scale.ToString() + ")");
                }

                if (isAdd && column.IsIdentity)
                    buffer.Append(" IDENTITY(1,1)");

                if (DbDictionaryFactory.Dictionary().RequiresCollation(dataType) && string.IsNullOrEmpty(column.Collation) == false)
                    buffer.AppendFormat(" COLLATE {0}", column.Collation);

                if (column.IsNullable)
                    buffer.Append(" NULL");
                else
                    buffer.Append(" NOT NULL");

                // Columns that are not nullable and not part of the primary key get a generated
                // default when the dictionary allows one. This lets ADD NOT NULL succeed on a
                // table that already has rows.
                if (isAdd && column.IsIdentity == false) // Support the skipping of custom defaults for Identity columns
                {
                    if (column.HasDefault())
                        buffer.Append(" DEFAULT " + this.ColumnDefaultValue(column));
                    else if (!column.IsNullable && !column.IsPrimaryKey && DbDictionaryFactory.Dictionary().AllowsDefault(column))
                        buffer.Append(" DEFAULT " + this.ColumnDefaultValue(column));
                }

                buffer.AppendLine();
            }
            return buffer.ToString();
        }
    }
}
