using System.IO;
using System.Linq;
using System.Text;

using log4net;

using RENDALOR.Database.Comparator.Core;
using RENDALOR.Database.Comparator.Interfaces;

namespace RENDALOR.Database.Comparator.Engines.MSSQL
{
    /// <summary>
    /// Writes the SQL Server script that creates a whole table: the table with its keys and
    /// constraints, its indexes and its column extended properties.
    /// </summary>
    public class MSSQLTxtProducer : IDbTxtProducer
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MSSQLTxtProducer));

        private MSSQLGenerator m_generator = new MSSQLGenerator();

        public string CreateTable(DbTable table)
        {
            log.DebugFormat("CreateTable {0}", table.TableName);
            StringBuilder buffer = new StringBuilder();

            buffer.AppendLine("CREATE TABLE [" + table.TableName + "] (");
            for (int i = 0; i < table.Columns.Count; i++)
            {
                buffer.Append("    " + ColumnText(table.Columns.Column(i)));
                buffer.AppendLine(i < table.Columns.Count - 1 ? "," : string.Empty);
            }
            buffer.AppendLine(")");

            // Keys and constraints are added as the comparison adds them to an existing table, and
            // only when they are complete.
            if (!string.IsNullOrEmpty(table.PrimaryKey.ConstraintName) && table.PrimaryKey.Columns.Count != 0)
                buffer.AppendLine(m_generator.AddPrimaryConstraintDefinition(table));

            foreach (UniqueKeyConstraint constraint in table.UniqueConstraints.Where(o => o.Columns.Count != 0))
                buffer.AppendLine(m_generator.AddUniqueConstraintDefinition(table, constraint));

            foreach (DbCheckConstraint constraint in table.CheckConstraints)
                buffer.AppendLine(m_generator.AddCheckConstraintDefinition(table.TableName, constraint));

            foreach (ReferentialConstraint constraint in table.ReferentialConstraints.Where(o => o.PrimaryColumns.Count != 0 && o.ForeignColumns.Count != 0))
                buffer.AppendLine(m_generator.AddReferentialConstraintDefinition(constraint));

            return buffer.ToString();
        }

        public string CreateIndexes(DbTable table)
        {
            StringBuilder buffer = new StringBuilder();
            foreach (DbIndex index in table.Indexes.Where(o => o.Columns.Count != 0))
                buffer.AppendLine(m_generator.AddIndexConstraintDefinition(table, index));

            return buffer.ToString();
        }

        public string CreateExtendedProperties(DbTable table)
        {
            StringBuilder buffer = new StringBuilder();
            foreach (DbColumn column in table.Columns)
            {
                foreach (ExtendedProperty property in column.ExtendedProperties)
                    buffer.AppendLine(m_generator.AddExtendedProperty(column, property));
            }

            return buffer.ToString();
        }

        public string DoExport(DbTable table)
        {
            return CreateTable(table) + CreateIndexes(table) + CreateExtendedProperties(table);
        }

        public void DoExportToDisk(string filename, DbTable table)
        {
            File.WriteAllText(filename, DoExport(table));
        }

        private string ColumnText(DbColumn column)
        {
            if (column.IsComputed)
                return "[" + column.ColumnName + "] AS " + column.ComputedText + (column.IsPersisted ? " PERSISTED" : string.Empty);

            IDbDictionary dictionary = DbDictionaryFactory.Dictionary();
            string dataType = column.DataType;
            StringBuilder buffer = new StringBuilder("[" + column.ColumnName + "] " + dataType);

            if (dictionary.RequiresLength(dataType))
            {
                string length = column.Length.ToString();
                if (column.Length == 0)
                    length = dictionary.DefaultLength(dataType).ToString();
                else if (column.Length == int.MaxValue)
                    length = "MAX";

                buffer.Append(" (" + length + ")");
            }
            else if (dictionary.RequiresPrecision(dataType))
            {
                int precision = column.NumericPrecision == 0 ? dictionary.DefaultPrecision(dataType) : column.NumericPrecision;
                int scale = column.NumericScale == 0 ? dictionary.DefaultScale(dataType) : column.NumericScale;
                buffer.Append(" (" + precision.ToString() + "," + scale.ToString() + ")");
            }

            if (dictionary.RequiresCollation(dataType) && !string.IsNullOrEmpty(column.Collation))
                buffer.Append(" COLLATE " + column.Collation);

            if (column.IsIdentity)
                buffer.Append(" IDENTITY(1,1)");

            buffer.Append(column.IsNullable ? " NULL" : " NOT NULL");

            if (!column.IsIdentity && column.HasDefault())
                buffer.Append(" DEFAULT " + m_generator.ColumnDefaultValue(column));

            return buffer.ToString();
        }
    }
}
