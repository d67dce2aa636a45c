using RENDALOR.Database.Comparator.Core;

namespace RENDALOR.Database.Comparator.Interfaces
{
    /// <summary>
    /// Defines the txt producer interfaces.
    /// </summary>
    public interface IDbTxtProducer
    {
        /// <summary>
        /// Produces the create statement for a table.
        /// </summary>
        /// <param name="table">the table produce the statement for.</param>
        /// <returns>the create table statement.</returns>
        string CreateTable(DbTable table);

        /// <summary>
        /// Produces the create statement for the indexes of a table.
        /// </summary>
        /// <param name="table">the table the indexes exist in.</param>
        /// <returns>the create index statement.</returns>
        string CreateIndexes(DbTable table);

        /// <summary>
        /// Produces the extended properties create statement for a column.
        /// </summary>
        /// <param name="table">the table the column extended properties exist in.</param>
        /// <returns>the create column extended properties statement.</returns>
        string CreateExtendedProperties(DbTable table);

        /// <summary>
        /// Produces a formatted string representation of a table.
        /// </summary>
        /// <param name="table">the table from which to retrieve the formatted string.</param>
        /// <returns>the formatted string.</returns>
        string DoExport(DbTable table);

        /// <summary>
        /// Produces a file that is representative of a table.
        /// </summary>
        /// <param name="filename">the filename to save to disk.</param>
        /// <param name="table">the table to process.</param>
        void DoExportToDisk(string filename, DbTable table);
    }
}
