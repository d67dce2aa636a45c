using System;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The versions the database has been at, in table ApplicationVersion; the last one recorded is
    /// the current one.
    /// </summary>
    public class ApplicationVersionDbManager : BaseDBManager, IApplicationVersionManager
    {
        public ApplicationVersionDbManager()
        {
        }

        public ApplicationVersionDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public void CreateVersion(ApplicationVersion version)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The version recorded last, or null when none is.
        /// </summary>
        public ApplicationVersion RetrieveCurrentVersion()
        {
            return this.ReadFirst("SELECT TOP 1 DatabaseVersion FROM ApplicationVersion ORDER BY Id DESC", null,
                reader => new ApplicationVersion { DatabaseVersion = new Version(DBUtilities.ValueAsString(reader, "DatabaseVersion")) });
        }
    }
}
