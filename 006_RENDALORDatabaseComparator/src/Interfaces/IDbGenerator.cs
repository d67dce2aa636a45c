using RENDALOR.Database.Comparator.Core;

namespace RENDALOR.Database.Comparator.Interfaces
{
    /// <summary>
    /// Defines the interface for a database generator.
    /// </summary>
    public interface IDbGenerator
    {
        /// <summary>
        /// Determines the default value of a column.
        /// </summary>
        /// <param name="column">the column for which to determine the default value.</param>
        /// <returns>the default value.</returns>
        string ColumnDefaultValue(DbColumn column);

        /// <summary>
        /// Sets up the alter column definition for the generator to output.
        /// </summary>
        /// <param name="newColumn">the modified version of the column.</param>
        /// <param name="oldColumn">the original version of the column.</param>
        /// <returns>The alter column statement.</returns>
        string AlterColumnDefinition(DbColumn newColumn, DbColumn oldColumn);

        /// <summary>
        /// Sets up the drop statement for the generator to output.
        /// </summary>
        /// <param name="column">the column to drop.</param>
        /// <returns>the statement to complete dropping a column.</returns>
        string DropColumnDefinition(DbColumn column);

        /// <summary>
        /// Sets up the column add statement for the generator to output.
        /// </summary>
        /// <param name="column">the column to add.</param>
        /// <returns>the statement to complete the add statement.</returns>
        string AddColumnDefinition(DbColumn column);

        /// <summary>
        /// Sets up the drop index statement for the generator to output.
        /// </summary>
        /// <param name="tableName">the table the index is built on.</param>
        /// <param name="indexName">the index to remove.</param>
        /// <returns>the statement to complete dropping an index.</returns>
        string DropIndexDefinition(string tableName, string indexName);

        /// <summary>
        /// Sets up the drop statement for the generator to output.
        /// </summary>
        /// <param name="tableName">the table the constraint is built on.</param>
        /// <param name="constraint">the constraint to remove.</param>
        /// <returns>the statement to complete dropping an constraint.</returns>
        string DropConstraintDefinition(string tableName, string constraint);

        /// <summary>
        /// Sets up the new unique constraint that the comparator finds on a table.
        /// </summary>
        /// <param name="table">the table holding the constraint</param>
        /// <param name="constraint">the constraint that is new and needs to be added to the table.</param>
        /// <returns>the statement to complete adding the constraint.</returns>
        string AddUniqueConstraintDefinition(DbTable table, UniqueKeyConstraint constraint);

        /// <summary>
        /// Sets up the new index constraint that the comparator finds on a table.
        /// </summary>
        /// <param name="table">the table holding the constraint</param>
        /// <param name="index">the index constraint that is new and needs to be added to the table.</param>
        /// <returns>the statement to complete adding the constraint.</returns>
        string AddIndexConstraintDefinition(DbTable table, DbIndex index);

        /// <summary>
        /// Sets up the primary key constraint that the comparator finds on a table.
        /// </summary>
        /// <param name="table">the table holding the constraint</param>
        /// <returns>the statement to complete adding the constraint.</returns>
        string AddPrimaryConstraintDefinition(DbTable table);

        /// <summary>
        /// Sets up the new referential constraint that the comparator finds on a table.
        /// </summary>
        /// <param name="constraint">the constraint that is new and needs to be added to the table.</param>
        /// <returns>the statement to complete adding the constraint.</returns>
        string AddReferentialConstraintDefinition(ReferentialConstraint constraint);

        /// <summary>
        /// Sets up the new check constraint that the comparator finds on a table.
        /// </summary>
        /// <param name="tableName">the name of the table the constraint belongs to.</param>
        /// <param name="constraint">the constraint that is new and needs to be added to the table.</param>
        /// <returns>the statement to complete adding the constraint.</returns>
        string AddCheckConstraintDefinition(string tableName, DbCheckConstraint constraint);

        /// <summary>
        /// Sets up the enable all triggers definition statement.
        /// </summary>
        /// <param name="tableName">the table name to use to retrieve all triggers.</param>
        /// <returns>the statement to complete enabling all triggers.</returns>
        string EnableAllTriggerDefinition(string tableName);

        /// <summary>
        /// Sets up the disable all triggers definition statement.
        /// </summary>
        /// <param name="tableName">the table name to use to retrieve all triggers.</param>
        /// <returns>the statement to complete disabling all triggers.</returns>
        string DisableAllTriggerDefinition(string tableName);

        /// <summary>
        /// Sets up the add new extended property definition statement.
        /// </summary>
        /// <param name="column">the column that holds the extended property.</param>
        /// <param name="value">the extended property to add to the column.</param>
        /// <returns>the statement to complete adding the extended property.</returns>
        string AddExtendedProperty(DbColumn column, ExtendedProperty value);

        /// <summary>
        /// Sets up the statement to update an extended property.
        /// </summary>
        /// <param name="column">the column to hold the extended property.</param>
        /// <param name="value">the extended property to update.</param>
        /// <returns>the statement to complete updating the extended property for a column.</returns>
        string UpdateExtendedProperty(DbColumn column, ExtendedProperty value);

        /// <summary>
        /// Sets up the statement to drop an extended property for a column.
        /// </summary>
        /// <param name="column">the column to hold the extended property.</param>
        /// <param name="value">the extended property to drop.</param>
        /// <returns>the statement to complete dropping the extended property for a column.</returns>
        string DropExtendedProperty(DbColumn column, ExtendedProperty value);
    }
}
