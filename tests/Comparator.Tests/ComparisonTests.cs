using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RENDALOR.Database.Comparator.Core;
using RENDALOR.Database.Comparator.Engines.MSSQL;
using RENDALOR.Database.Comparator.Interfaces;
using Xunit;

namespace Comparator.Tests
{
    /// <summary>
    /// A target table (as the schema defines it) against a live table (as MSSQLTableImporter reads
    /// it), through MSSQLComparisonProducer.DoComparison and MSSQLGenerator.
    /// </summary>
    public class ComparisonTests
    {
        private static readonly string NL = Environment.NewLine;

        /// <summary>
        /// Answers the questions the comparison asks the live SQL Server about constraints and
        /// indexes that only the server knows; here from what a test sets up.
        /// </summary>
        private class LiveAnswers : IDbTableImporter
        {
            public Dictionary<string, string[]> ColumnConstraints = new Dictionary<string, string[]>(StringComparer.InvariantCultureIgnoreCase);
            public string[] TableCheckConstraints = new string[0];
            public Collection<ReferentialConstraint> ReferencingKeys = new Collection<ReferentialConstraint>();

            public string DbName { get; set; }

            public DbTable Import(string tableName, string databaseName, string collation) { throw new NotSupportedException(); }
            public int ColumnId(string tableName, string columnName) { return 0; }
            public Collection<ReferentialConstraint> ColumnForeignKeys(string tableName, int columnId) { return new Collection<ReferentialConstraint>(); }
            public Collection<ReferentialConstraint> TableForeignKeys(string tableName, string columnName) { return new Collection<ReferentialConstraint>(); }
            public Collection<ReferentialConstraint> ConstraintForeignKeys(string tableName, UniqueKeyConstraint primaryKey) { return ReferencingKeys; }
            public Collection<string> DropLiveTableCheckConstraints(string tableName) { return new Collection<string>(TableCheckConstraints.ToList()); }
            public void ColumnIndexes(DbTable table, DbColumn column, ref Collection<string> indexes, ref Collection<string> constraints) { }
            public bool IsUniqueKeyConstraint(string indexName) { return false; }
            public bool IndexExists(string indexName) { return false; }
            public int RecordCount(string tableName) { return 0; }

            public Collection<string> DropLiveColumnConstraints(DbColumn column, bool defaultOnly)
            {
                string[] names;
                return new Collection<string>(ColumnConstraints.TryGetValue(column.ColumnName, out names) ? names.ToList() : new List<string>());
            }
        }

        private static DbTable Staff()
        {
            var table = new DbTable { TableName = "Staff" };
            AddColumn(table, "Id", "int", 4, false);
            AddColumn(table, "Name", "varchar", 50, false);
            return table;
        }

        private static DbColumn AddColumn(DbTable table, string name, string dataType, int length, bool nullable)
        {
            DbColumn column = table.Columns.AddColumn(name);
            column.ParentTable = table.TableName;
            column.DataType = dataType;
            column.Length = length;
            column.IsNullable = nullable;
            return column;
        }

        private static List<string> Compare(DbTable target, DbTable live, LiveAnswers answers = null)
        {
            var producer = new MSSQLComparisonProducer(answers ?? new LiveAnswers());
            return producer.DoComparison(target, live, "Workforce").ToList();
        }

        [Fact]
        public void UnchangedTableWritesNoSql()
        {
            Assert.Empty(Compare(Staff(), Staff()));
        }

        [Fact]
        public void MissingTableIsCreatedWithItsKeysIndexesAndProperties()
        {
            DbTable target = Staff();
            target.Columns.Column(0).IsIdentity = true;
            target.PrimaryKey.ConstraintName = "PK_Staff";
            target.PrimaryKey.IsClustered = true;
            target.PrimaryKey.Columns.AddColumn("Id");
            target.AddIndex("IX_Staff_Name").Columns.AddColumn("Name");
            target.Columns.Column(1).AddExtendedProperty("MS_Description", "Full name");

            List<string> sql = Compare(target, new DbTable { TableName = "Staff" });

            Assert.Equal(new[]
            {
                "CREATE TABLE [Staff] (" + NL +
                "    [Id] int IDENTITY(1,1) NOT NULL," + NL +
                "    [Name] varchar (50) NOT NULL" + NL +
                ")" + NL +
                "ALTER TABLE [Staff] ADD CONSTRAINT [PK_Staff] PRIMARY KEY CLUSTERED ([Id])" + NL,
                "CREATE NONCLUSTERED INDEX IX_Staff_Name ON [Staff] ([Name])" + NL,
                "exec sp_addextendedproperty 'MS_Description', 'Full name', 'user', 'dbo', 'table', 'Staff', 'column', 'Name'" + NL
            }, sql);
        }

        [Fact]
        public void NewColumnIsAddedBetweenTheSqlOfItsHandlers()
        {
            DbTable target = Staff();
            target.RequiresTriggerDisabling = true;
            DbColumn notes = AddColumn(target, "Notes", "nvarchar", 200, true);
            notes.OnBeforeAddColumn += (sender, column) => "PRINT 'adding " + column.ColumnName + "'";
            notes.OnAfterAddColumn += (sender, column) => "UPDATE [Staff] SET [Notes] = N'-'";
            DbColumn active = AddColumn(target, "Active", "bit", 1, false);

            List<string> sql = Compare(target, Staff());

            Assert.Equal(new[]
            {
                "ALTER TABLE [Staff] DISABLE TRIGGER ALL",
                "PRINT 'adding Notes'",
                "ALTER TABLE [Staff] ADD [Notes] nvarchar (200) NULL" + NL,
                "UPDATE [Staff] SET [Notes] = N'-'",
                "ALTER TABLE [Staff] ADD [Active] bit NOT NULL DEFAULT 0" + NL,
                "ALTER TABLE [Staff] ENABLE TRIGGER ALL"
            }, sql);
        }

        [Fact]
        public void ShorterColumnIsTruncatedThenAlteredAfterItsLiveConstraintsAreDropped()
        {
            DbTable target = Staff();
            target.Columns.Column(1).Length = 40;
            DbTable live = Staff();
            live.Columns.Column(1).Length = 100;
            var answers = new LiveAnswers();
            answers.ColumnConstraints["Name"] = new[] { "DF_Staff_Name" };

            List<string> sql = Compare(target, live, answers);

            Assert.Equal(new[]
            {
                "ALTER TABLE [Staff] DROP CONSTRAINT [DF_Staff_Name]",
                "UPDATE Staff SET Name = LEFT(Name, 40) WHERE LEN(Name) > 40",
                "ALTER TABLE [Staff] ALTER COLUMN [Name] varchar (40) NOT NULL" + NL
            }, sql);
        }

        [Fact]
        public void ColumnMadeNotNullableGetsItsNullsFilledFirst()
        {
            DbTable target = Staff();
            AddColumn(target, "Code", "varchar", 10, false);
            AddColumn(target, "Hours", "int", 4, false);
            DbTable live = Staff();
            AddColumn(live, "Code", "varchar", 10, true);
            AddColumn(live, "Hours", "int", 4, true);

            List<string> sql = Compare(target, live);

            Assert.Equal(new[]
            {
                "UPDATE [Staff] SET [Code]='' WHERE [Code] IS NULL" + NL +
                "ALTER TABLE [Staff] ALTER COLUMN [Code] varchar (10) NOT NULL" + NL,
                "UPDATE [Staff] SET [Hours]=0 WHERE [Hours] IS NULL" + NL +
                "ALTER TABLE [Staff] ALTER COLUMN [Hours] int NOT NULL" + NL
            }, sql);
        }

        [Fact]
        public void ColumnMarkedForDeathIsDroppedOnlyAtTheEnd()
        {
            DbTable target = Staff();
            target.MarkedForDeath.AddColumn("Legacy");
            DbTable live = Staff();
            AddColumn(live, "Legacy", "int", 4, true);
            AddColumn(live, "Obsolete", "int", 4, true);
            var producer = new MSSQLComparisonProducer(new LiveAnswers());

            List<string> sql = producer.DoComparison(target, live, "Workforce").ToList();

            Assert.Equal(new[] { "ALTER TABLE [Staff] DROP COLUMN [Obsolete]" }, sql);

            producer.ClearAlterationSql();
            producer.ProcessMarkedForDeath();
            Assert.Equal(new[] { "ALTER TABLE [Staff] DROP COLUMN [Legacy]" }, producer.AlterationSql);
        }

        [Fact]
        public void NewIndexIsCreated()
        {
            DbTable target = Staff();
            DbIndex index = target.AddIndex("IX_Staff_Name");
            index.IsUnique = true;
            index.FillFactor = 90;
            index.Columns.AddColumn("Name");
            index.Columns.AddColumn("Id").IsAscending = false;

            List<string> sql = Compare(target, Staff());

            Assert.Equal(new[] { "CREATE UNIQUE NONCLUSTERED INDEX IX_Staff_Name ON [Staff] ([Name],[Id] DESC) WITH FILLFACTOR=90" }, sql);
        }

        [Fact]
        public void NewPrimaryKeyIsAdded()
        {
            DbTable target = Staff();
            target.Columns.Column(0).IsPrimaryKey = true;
            target.PrimaryKey.ConstraintName = "PK_Staff";
            target.PrimaryKey.IsClustered = true;
            target.PrimaryKey.Columns.AddColumn("Id");

            List<string> sql = Compare(target, Staff());

            Assert.Equal(new[] { "ALTER TABLE [Staff] ADD CONSTRAINT [PK_Staff] PRIMARY KEY CLUSTERED ([Id])" }, sql);
        }

        [Fact]
        public void NewUniqueKeyRemovesDuplicatesThenIsAdded()
        {
            DbTable target = Staff();
            target.PrimaryKey.ConstraintName = "PK_Staff";
            target.PrimaryKey.Columns.AddColumn("Id");
            target.AddUniqueConstraint("UQ_Staff_Name").Columns.AddColumn("Name");
            DbTable live = Staff();
            live.PrimaryKey.ConstraintName = "PK_Staff";
            live.PrimaryKey.Columns.AddColumn("Id");

            List<string> sql = Compare(target, live);

            Assert.Equal(new[]
            {
                "DELETE FROM [Staff] WHERE [Id] NOT IN ( SELECT MIN([Id]) FROM [Staff] GROUP BY [Name])" + NL +
                "ALTER TABLE [Staff] ADD CONSTRAINT UQ_Staff_Name UNIQUE ([Name])"
            }, sql);
        }

        [Fact]
        public void NewForeignKeyIsAdded()
        {
            var target = new DbTable { TableName = "Roster" };
            AddColumn(target, "StaffId", "int", 4, false);
            ReferentialConstraint key = target.AddReferentialConstraint("FK_Roster_Staff");
            key.PrimaryKeyTable = "Staff";
            key.PrimaryColumns.AddColumn("Id");
            key.ForeignColumns.AddColumn("StaffId");
            key.DeleteRule = DbConstraintRule.Cascade;
            key.EnforceExistingCheck = true;
            var live = new DbTable { TableName = "Roster" };
            AddColumn(live, "StaffId", "int", 4, false);

            List<string> sql = Compare(target, live);

            Assert.Equal(new[] { "ALTER TABLE [Roster] WITH CHECK ADD CONSTRAINT FK_Roster_Staff FOREIGN KEY ([StaffId]) REFERENCES [Staff]([Id]) ON DELETE CASCADE" }, sql);
        }

        [Fact]
        public void ChangedCheckConstraintIsDroppedAndAddedAgain()
        {
            DbTable target = Staff();
            AddColumn(target, "Hours", "int", 4, false);
            target.AddCheckConstraint("CK_Staff_Hours").CheckClause = "([Hours]>=(0) AND [Hours]<=(80))";
            target.AddCheckConstraint("CK_Staff_Name").CheckClause = "([Name]<>'')";
            DbTable live = Staff();
            AddColumn(live, "Hours", "int", 4, false);
            live.AddCheckConstraint("CK_Staff_Hours").CheckClause = "([Hours]>=(0))";

            List<string> sql = Compare(target, live);

            Assert.Equal(new[]
            {
                "ALTER TABLE [Staff] WITH NOCHECK ADD CONSTRAINT CK_Staff_Name CHECK ([Name]<>'')",
                "ALTER TABLE [Staff] DROP CONSTRAINT [CK_Staff_Hours]",
                "ALTER TABLE [Staff] WITH NOCHECK ADD CONSTRAINT CK_Staff_Hours CHECK ([Hours]>=(0) AND [Hours]<=(80))"
            }, sql);
        }

        [Fact]
        public void CheckConstraintOnAnAlteredColumnIsAddedAgain()
        {
            DbTable target = Staff();
            AddColumn(target, "Max_Hours", "bigint", 8, false);
            target.AddCheckConstraint("CK_Staff_Max_Hours").CheckClause = "([Max_Hours]>=(0))";
            DbTable live = Staff();
            AddColumn(live, "Max_Hours", "int", 4, false);
            live.AddCheckConstraint("CK_Staff_Max_Hours").CheckClause = "([Max_Hours]>=(0))";

            List<string> sql = Compare(target, live);

            Assert.Equal("ALTER TABLE [Staff] WITH NOCHECK ADD CONSTRAINT CK_Staff_Max_Hours CHECK ([Max_Hours]>=(0))", sql.Last());
        }

        [Fact]
        public void ExtendedPropertiesAreAddedUpdatedAndDropped()
        {
            DbTable target = Staff();
            target.Columns.Column(1).AddExtendedProperty("MS_Description", "Full name");
            target.Columns.Column(1).AddExtendedProperty("Caption", "Name");
            DbTable live = Staff();
            live.Columns.Column(1).AddExtendedProperty("MS_Description", "Name");
            live.Columns.Column(1).AddExtendedProperty("Legacy", "1");

            List<string> sql = Compare(target, live);

            Assert.Equal(new[]
            {
                "exec sp_updateextendedproperty 'MS_Description', 'Full name', 'user', 'dbo', 'table', 'Staff', 'column', 'Name'",
                "exec sp_addextendedproperty 'Caption', 'Name', 'user', 'dbo', 'table', 'Staff', 'column', 'Name'",
                "exec sp_dropextendedproperty 'Legacy', 'user', 'dbo', 'table', 'Staff', 'column', 'Name'"
            }, sql);
        }
    }
}
