using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

using RENDALOR.Database.Comparator.Core;
using RENDALOR.Database.Comparator.Interfaces;

namespace RENDALOR.Database.Comparator.Engines.MSSQL
{
    /// <summary>
    /// The SQL Server data types, by name and by the xtype that systypes/syscolumns give them.
    /// </summary>
    public class MSSQLDictionary : IDbDictionary
    {
        // Answers for a type the dictionary does not know: no length, no quotes, no default.
        private static readonly DbDictionaryEntry s_unknown = new DbDictionaryEntry(string.Empty, 0, XTypeGroups.LargeObject, string.Empty) { AllowsDefault = false };

        private static readonly MSSQLDictionary s_instance = new MSSQLDictionary();

        private MSSQLDictionary()
        {
            Entries = new Collection<DbDictionaryEntry>();

            AddEntry(new DbDictionaryEntry("image", 34, XTypeGroups.LargeObject, "0x0"));
            AddEntry(new DbDictionaryEntry("text", 35, XTypeGroups.LargeObject, "") { RequiresCollation = true, RequiresQuotes = true });
            AddEntry(new DbDictionaryEntry("uniqueidentifier", 36, XTypeGroups.String, "00000000-0000-0000-0000-000000000000") { RequiresQuotes = true });
            AddEntry(new DbDictionaryEntry("date", 40, XTypeGroups.Real, "19000101") { RequiresQuotes = true });
            AddEntry(new DbDictionaryEntry("time", 41, XTypeGroups.Real, "00:00:00") { RequiresQuotes = true });
            AddEntry(new DbDictionaryEntry("datetime2", 42, XTypeGroups.Real, "19000101") { RequiresQuotes = true });
            AddEntry(new DbDictionaryEntry("datetimeoffset", 43, XTypeGroups.Real, "19000101") { RequiresQuotes = true });
            AddEntry(new DbDictionaryEntry("tinyint", 48, XTypeGroups.Integer, "0"));
            AddEntry(new DbDictionaryEntry("smallint", 52, XTypeGroups.Integer, "0"));
            AddEntry(new DbDictionaryEntry("int", 56, XTypeGroups.Integer, "0"));
            AddEntry(new DbDictionaryEntry("smalldatetime", 58, XTypeGroups.Real, "0") { RequiresQuotes = true });
            AddEntry(new DbDictionaryEntry("real", 59, XTypeGroups.Real, "0"));
            AddEntry(new DbDictionaryEntry("money", 60, XTypeGroups.Real, "0"));
            AddEntry(new DbDictionaryEntry("datetime", 61, XTypeGroups.Real, "0") { RequiresQuotes = true });
            AddEntry(new DbDictionaryEntry("float", 62, XTypeGroups.Real, "0"));
            AddEntry(new DbDictionaryEntry("sql_variant", 98, XTypeGroups.LargeObject, "") { RequiresQuotes = true });
            AddEntry(new DbDictionaryEntry("ntext", 99, XTypeGroups.LargeObject, "") { RequiresCollation = true, RequiresQuotes = true, IsUnicode = true });
            AddEntry(new DbDictionaryEntry("bit", 104, XTypeGroups.Integer, "0"));
            AddEntry(new DbDictionaryEntry("decimal", 106, XTypeGroups.Real, "0") { RequiresPrecision = true, DefaultPrecision = 18, MaximumPrecision = 38, MaximumScale = 38 });
            AddEntry(new DbDictionaryEntry("numeric", 108, XTypeGroups.Real, "0") { RequiresPrecision = true, DefaultPrecision = 18, MaximumPrecision = 38, MaximumScale = 38 });
            AddEntry(new DbDictionaryEntry("smallmoney", 122, XTypeGroups.Real, "0"));
            AddEntry(new DbDictionaryEntry("bigint", 127, XTypeGroups.Integer, "0"));
            AddEntry(new DbDictionaryEntry("varbinary", 165, XTypeGroups.LargeObject, "0x0") { RequiresLength = true, DefaultLength = 1 });
            AddEntry(new DbDictionaryEntry("varchar", 167, XTypeGroups.String, "") { RequiresLength = true, RequiresCollation = true, RequiresQuotes = true, DefaultLength = 1 });
            AddEntry(new DbDictionaryEntry("binary", 173, XTypeGroups.LargeObject, "0x0") { RequiresLength = true, DefaultLength = 1 });
            AddEntry(new DbDictionaryEntry("char", 175, XTypeGroups.String, "") { RequiresLength = true, RequiresCollation = true, RequiresQuotes = true, DefaultLength = 1 });
            AddEntry(new DbDictionaryEntry("timestamp", 189, XTypeGroups.LargeObject, "") { AllowsDefault = false });
            AddEntry(new DbDictionaryEntry("nvarchar", 231, XTypeGroups.String, "") { RequiresLength = true, RequiresCollation = true, RequiresQuotes = true, IsUnicode = true, DefaultLength = 1 });
            AddEntry(new DbDictionaryEntry("nchar", 239, XTypeGroups.String, "") { RequiresLength = true, RequiresCollation = true, RequiresQuotes = true, IsUnicode = true, DefaultLength = 1 });
            AddEntry(new DbDictionaryEntry("xml", 241, XTypeGroups.LargeObject, "") { RequiresQuotes = true });
        }

        public static MSSQLDictionary Instance()
        {
            return s_instance;
        }

        public Collection<DbDictionaryEntry> Entries { get; private set; }

        public int MinimumColumnLength
        {
            get { return 1; }
        }

        public string DateTimeFormat
        {
            get { return "yyyyMMdd HH:mm:ss"; }
        }

        public void AddEntry(DbDictionaryEntry entry)
        {
            Entries.Add(entry);
        }

        public DbDictionaryEntry Entry(int index)
        {
            return Entries[index];
        }

        /// <summary>
        /// The SqlDbType of an xtype, for table-valued parameter metadata.
        /// </summary>
        public SqlDbType DbType(int xType)
        {
            string dataName = DataName(xType);
            if (dataName.Equals("numeric"))
                return SqlDbType.Decimal;
            if (dataName.Equals("sql_variant"))
                return SqlDbType.Variant;
            return (SqlDbType)Enum.Parse(typeof(SqlDbType), dataName, true);
        }

        public bool RequiresCollation(string dataName) { return Find(dataName).RequiresCollation; }
        public bool RequiresCollation(int xType) { return Find(xType).RequiresCollation; }
        public bool RequiresLength(string dataName) { return Find(dataName).RequiresLength; }
        public bool RequiresLength(int xType) { return Find(xType).RequiresLength; }
        public bool RequiresPrecision(string dataName) { return Find(dataName).RequiresPrecision; }
        public bool RequiresPrecision(int xType) { return Find(xType).RequiresPrecision; }
        public bool IsUnicodeType(string dataName) { return Find(dataName).IsUnicode; }
        public bool IsUnicodeType(int xType) { return Find(xType).IsUnicode; }
        public bool RequiresQuotes(string dataName) { return Find(dataName).RequiresQuotes; }
        public bool RequiresQuotes(int xType) { return Find(xType).RequiresQuotes; }

        public int DefaultPrecision(string dataName) { return Find(dataName).DefaultPrecision; }
        public int DefaultPrecision(int xType) { return Find(xType).DefaultPrecision; }
        public int DefaultScale(string dataName) { return Find(dataName).DefaultScale; }
        public int DefaultScale(int xType) { return Find(xType).DefaultScale; }
        public int MaximumScale(string dataName) { return Find(dataName).MaximumScale; }
        public int MaximumScale(int xType) { return Find(xType).MaximumScale; }
        public int MaximumPrecision(string dataName) { return Find(dataName).MaximumPrecision; }
        public int MaximumPrecision(int xType) { return Find(xType).MaximumPrecision; }
        public int DefaultLength(string dataName) { return Find(dataName).DefaultLength; }
        public int DefaultLength(int xType) { return Find(xType).DefaultLength; }
        public string DefaultValue(string dataName) { return Find(dataName).DefaultValue; }
        public string DefaultValue(int xType) { return Find(xType).DefaultValue; }

        public int XType(string dataName)
        {
            return Find(dataName).XType;
        }

        public string DataName(int xType)
        {
            return Find(xType).DataName;
        }

        public XTypeGroups XTypeGroup(int xType)
        {
            return Find(xType).XTypeGroup;
        }

        public bool AllowsDefault(DbColumn column)
        {
            return Find(column.DataType).AllowsDefault && !column.IsIdentity && !column.IsComputed;
        }

        public bool CanBeIdentity(DbColumn column)
        {
            var entry = Find(column.DataType);
            if (entry.RequiresPrecision)
                return column.NumericScale == 0;
            return entry.XTypeGroup == XTypeGroups.Integer && !entry.DataName.Equals("bit");
        }

        private DbDictionaryEntry Find(string dataName)
        {
            return Entries.FirstOrDefault(o => o.DataName.Equals(dataName, StringComparison.InvariantCultureIgnoreCase)) ?? s_unknown;
        }

        private DbDictionaryEntry Find(int xType)
        {
            return Entries.FirstOrDefault(o => o.XType == xType) ?? s_unknown;
        }
    }
}
