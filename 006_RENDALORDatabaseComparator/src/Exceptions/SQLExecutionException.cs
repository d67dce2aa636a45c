using System;

namespace RENDALOR.Database.Comparator.Exceptions
{
    /// <summary>
    /// An error executing SQL against the database (see ISQLImporter).
    /// </summary>
    public class SQLExecutionException : Exception
    {
        public SQLExecutionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
