using System;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// A site's default revenue forecast settings. Nothing in the program reads or writes them yet
    /// (a site's forecast templates are kept by RevenueForecastDbManager), so every member throws.
    /// </summary>
    public class RevenueForecastDefaultDbManager : BaseDBManager, IRevenueForecastDefaultManager
    {
        public RevenueForecastDefaultDbManager()
        {
        }

        public RevenueForecastDefaultDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public void Create(RevenueForecastDefault forecastDefault)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid id)
        {
            throw new NotSupportedException();
        }

        public RevenueForecastDefault Retrieve(Guid siteId)
        {
            throw new NotSupportedException();
        }
    }
}
