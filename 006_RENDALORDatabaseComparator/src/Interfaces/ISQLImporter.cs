using RENDALOR.Database.Comparator.Core;
using RENDALOR.Database.Comparator.Exceptions;

namespace RENDALOR.Database.Comparator.Interfaces
{
    /// <summary>
    /// Defines the interface of an importer for executing sql.
    /// </summary>
    public interface ISQLImporter
    {
        /// <summary>
        /// The directory substitution is represented in the sql by.
        /// </summary>
        string DataDirectory { get; set; }

        /// <summary>
        /// Sets up the importer to communicate with the database it needs to.
        /// </summary>
        /// <param name="connectionString">the database to communicate with to import sql.</param>
        void Setup(string connectionString);

        /// <summary>
        /// Executes the sql in the importer.
        /// </summary>
        /// <param name="filename">the file to import from.</param>
        void ImportFromFile(string filename);

        /// <summary>
        /// Imports a collection of stored procedures to the database.
        /// </summary>
        /// <param name="fileList">the collection of stored procedures to execute against the database.</param>
        /// <returns>the amount of statements that had errors.</returns>
        /// <exception cref="SQLExecutionException">if there was an error executing the sql against the database.</exception>
        int ImportStoredProcedure(SQLFileList fileList);

        /// <summary>
        /// Imports a collection of triggers to the database.
        /// </summary>
        /// <param name="fileList">the collection of triggers to execute against the database.</param>
        /// <returns>the amount of statements that had errors.</returns>
        /// <exception cref="SQLExecutionException">if there was an error executing the sql against the database.</exception>
        int ImportTrigger(SQLFileList fileList);

        /// <summary>
        /// Imports a collection of views to the database.
        /// </summary>
        /// <param name="fileList">the collection of views to execute against the database.</param>
        /// <returns>the amount of statements that had errors.</returns>
        /// <exception cref="SQLExecutionException">if there was an error executing the sql against the database.</exception>
        int ImportView(SQLFileList fileList);

        /// <summary>
        /// Imports a collection of files to the database.
        /// </summary>
        /// <param name="fileList">the collection of files to execute against the database.</param>
        /// <returns>the amount of statements that had errors.</returns>
        /// <exception cref="SQLExecutionException">if there was an error executing the sql against the database.</exception>
        int ImportGeneral(SQLFileList fileList);

        /// <summary>
        /// Imports a collection of user defined to the database.
        /// </summary>
        /// <param name="fileList">the collection of user defined to execute against the database.</param>
        /// <returns>the amount of statements that had errors.</returns>
        /// <exception cref="SQLExecutionException">if there was an error executing the sql against the database.</exception>
        int ImportUserDefinedFileType(SQLFileList fileList);

        /// <summary>
        /// Imports a collection of functions to the database.
        /// </summary>
        /// <param name="fileList">the collection of functions to execute against the database.</param>
        /// <returns>the amount of statements that had errors.</returns>
        /// <exception cref="SQLExecutionException">if there was an error executing the sql against the database.</exception>
        int ImportFunction(SQLFileList fileList);

        /// <summary>
        /// Executes sql against the database to drop a stored procedure by its name.
        /// </summary>
        /// <param name="name">the name of the stored procedure to drop.</param>
        void DropStoredProcedure(string name);

        /// <summary>
        /// Executes sql against the database to drop a trigger by its name.
        /// </summary>
        /// <param name="name">the name of the trigger to drop.</param>
        void DropTrigger(string name);

        /// <summary>
        /// Executes sql against the database to drop a view by its name.
        /// </summary>
        /// <param name="name">the name of the view to drop.</param>
        void DropView(string name);

        /// <summary>
        /// Executes sql against the database to drop a function by its name.
        /// </summary>
        /// <param name="name">the name of the function to drop.</param>
        void DropFunction(string name);
    }
}
