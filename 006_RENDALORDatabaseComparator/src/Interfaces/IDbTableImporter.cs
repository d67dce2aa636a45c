using System.Collections.ObjectModel;
using RENDALOR.Database.Comparator.Core;

namespace RENDALOR.Database.Comparator.Interfaces
{
    /// <summary>
    /// Defines the interface for a database table importer.
    /// </summary>
    public interface IDbTableImporter
    {
        /// <summary>
        /// Gets the name of the database type to import.
        /// </summary>
        string DbName { get; set; }

        /// <summary>
        /// Imports a database table.
        /// </summary>
        /// <param name="tableName">the name of the table to import.</param>
        /// <param name="databaseName">the database that owns the table.</param>
        /// <param name="collation">the database collation that the table is built upon.</param>
        /// <returns>a populated DbTable that represents the passed tablename in the passed database name.</returns>
        DbTable Import(string tableName, string databaseName, string collation);

        /// <summary>
        /// Determines the identifier of a column in a table.
        /// </summary>
        /// <param name="tableName">the name of the table the column belongs to.</param>
        /// <param name="columnName">the name of the column to determine the identifier for.</param>
        /// <returns>a integer representing the columnId as stored in the database.</returns>
        int ColumnId(string tableName, string columnName);

        /// <summary>
        /// Determines if a column has any foreign keys built on it.
        /// </summary>
        /// <param name="tableName">the name of the table the column exists in.</param>
        /// <param name="columnId">the columnId to search for.</param>
        /// <returns>a collection of referential constraints.</returns>
        Collection<ReferentialConstraint> ColumnForeignKeys(string tableName, int columnId);

        /// <summary>
        /// Determines the foreign keys of a table that are built on one of its columns.
        /// </summary>
        /// <param name="tableName">the name of the table the column exists in.</param>
        /// <param name="columnName">the column to search for.</param>
        /// <returns>a collection of referential constraints.</returns>
        Collection<ReferentialConstraint> TableForeignKeys(string tableName, string columnName);

        /// <summary>
        /// Determines if a constraint is named after another element as a foreign key.
        /// </summary>
        /// <param name="tableName">the name of the table the constraint exists in.</param>
        /// <param name="primaryKey">the primary key column to search for in the constraint name.</param>
        /// <returns>a collection of referential constraints.</returns>
        Collection<ReferentialConstraint> ConstraintForeignKeys(string tableName, UniqueKeyConstraint primaryKey);

        /// <summary>
        /// Sets up a collection of constraints that are live for a column.
        /// </summary>
        /// <param name="column">the column to drop constraints on.</param>
        /// <param name="defaultOnly">true if to drop only default constraints.</param>
        /// <returns>a collection of constraints to drop.</returns>
        Collection<string> DropLiveColumnConstraints(DbColumn column, bool defaultOnly);

        /// <summary>
        /// Sets up a collection of live table check constraints.
        /// </summary>
        /// <param name="tableName">the name of the table to investigate</param>
        /// <returns>a collection of constraints that are live on a table.</returns>
        Collection<string> DropLiveTableCheckConstraints(string tableName);

        /// <summary>
        /// Retrieves the index names for the specific table and column.
        /// </summary>
        /// <param name="table">the table the column exists in.</param>
        /// <param name="column">the column for which to find the indexes.</param>
        /// <param name="indexes">the collection of index names.</param>
        /// <param name="constraints">the collection of constraints so that duplicate indexes can be found.</param>
        void ColumnIndexes(DbTable table, DbColumn column, ref Collection<string> indexes, ref Collection<string> constraints);

        /// <summary>
        /// Determines if an index is a unique key constraint.
        /// </summary>
        /// <param name="indexName">the name of the index to investigate.</param>
        /// <returns>true, if the index is a unique key constraint.</returns>
        bool IsUniqueKeyConstraint(string indexName);

        /// <summary>
        /// Determines if an index currently exists.
        /// </summary>
        /// <param name="indexName">the name of the index to investigate.</param>
        /// <returns>true, if the index exists.</returns>
        bool IndexExists(string indexName);

        /// <summary>
        /// Determines the amount of records in a table.
        /// </summary>
        /// <param name="tableName">the table name to investigate.</param>
        /// <returns>then number of records currently in the table.</returns>
        int RecordCount(string tableName);
    }
}
