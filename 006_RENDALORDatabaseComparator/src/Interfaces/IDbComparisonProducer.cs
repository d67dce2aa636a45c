using System.Collections.Generic;
using RENDALOR.Database.Comparator.Core;

namespace RENDALOR.Database.Comparator.Interfaces
{
    /// <summary>
    /// Defines the interface used to compare two DbTables to each other.
    /// </summary>
    public interface IDbComparisonProducer
    {
        /// <summary>
        /// Gets the name of the target database type.
        /// </summary>
        string DbName { get; }

        /// <summary>
        /// Gets the collection of alteration sql.
        /// </summary>
        IEnumerable<string> AlterationSql { get; }

        /// <summary>
        /// Compares the primary constraints of two DbTable objects.
        /// </summary>
        /// <param name="newTable">DbTable representing the new table.</param>
        /// <param name="oldTable">DbTable representing the old table.</param>
        /// <returns>the count of differences</returns>
        int ComparePrimaryConstraint(DbTable newTable, DbTable oldTable);

        /// <summary>
        /// Compares the unique constraints of two DbTable objects.
        /// </summary>
        /// <param name="newTable">DbTable representing the new table.</param>
        /// <param name="oldTable">DbTable representing the old table.</param>
        /// <returns>the count of differences</returns>
        int CompareUniqueConstraints(DbTable newTable, DbTable oldTable);

        /// <summary>
        /// Compares the indexes of two DbTable objects.
        /// </summary>
        /// <param name="newTable">DbTable representing the new table.</param>
        /// <param name="oldTable">DbTable representing the old table.</param>
        /// <returns>the count of differences</returns>
        int CompareIndexes(DbTable newTable, DbTable oldTable);

        /// <summary>
        /// Compares the check constraints of two DbTable objects.
        /// </summary>
        /// <param name="newTable">DbTable representing the new table.</param>
        /// <param name="oldTable">DbTable representing the old table.</param>
        /// <returns>the count of differences</returns>
        int CompareCheckConstraints(DbTable newTable, DbTable oldTable);

        /// <summary>
        /// Compares the referential constraints of two DbTable objects.
        /// </summary>
        /// <param name="newTable">DbTable representing the new table.</param>
        /// <param name="oldTable">DbTable representing the old table.</param>
        /// <returns>the count of differences</returns>
        int CompareReferentialConstraints(DbTable newTable, DbTable oldTable);

        /// <summary>
        /// Compares the extended properties of two DbTable objects.
        /// </summary>
        /// <param name="newTable">DbTable representing the new table.</param>
        /// <param name="oldTable">DbTable representing the old table.</param>
        /// <returns>the count of differences</returns>
        int CompareExtendedProperties(DbTable newTable, DbTable oldTable);

        /// <summary>
        /// Compares two DbTable objects.
        /// </summary>
        /// <param name="newTable">DbTable representing the new table.</param>
        /// <param name="oldTable">DbTable representing the old table.</param>
        /// <returns>the collection of differences between the two DbTable objects.</returns>
        IEnumerable<string> DoComparison(DbTable newTable, DbTable oldTable);

        /// <summary>
        /// Compares two DbTable objects.
        /// </summary>
        /// <param name="newTable">DbTable representing the new table.</param>
        /// <param name="oldTable">DbTable representing the old table.</param>
        /// <param name="defaultDatabase">used to replace the text throughout the sql.</param>
        /// <returns>the collection of differences between the two DbTable objects.</returns>
        IEnumerable<string> DoComparison(DbTable newTable, DbTable oldTable, string defaultDatabase);

        /// <summary>
        /// Processes all comparison items that are marked for death.
        /// </summary>
        void ProcessMarkedForDeath();
    }
}
