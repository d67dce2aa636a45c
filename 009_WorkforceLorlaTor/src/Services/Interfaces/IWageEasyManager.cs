using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Imports.Employees.WageEasy;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IWageEasyManager
    {
        #region Attributes
        string DataSource { get; set; }
        string DatabasePassword { get; set; }
        string Provider { get; set; }
        #endregion

        #region Public methods
        string ConnectionString();

        /// <summary>
        /// Get the wage easy award list
        /// </summary>
        /// <returns>Collection of wage easy award objects.</returns>
        Collection<WageEasyAward> RetrieveAwardList();

        /// <summary>
        /// Returns a collection of employees to import
        /// </summary>
        /// <returns>A collection of employees to import</returns>
        Collection<EmployeeWageEasyImportRecord> RetrieveEmployeeImportList();

        /// <summary>
        /// Get the wage easy pay rate list
        /// </summary>
        /// <returns>Collection of wage easy pay rate objects.</returns>
        Collection<WageEasyPayRate> RetrieveWageWasyPayRateList();

        /// <summary>
        /// Retrieve a single pay rate record.
        /// </summary>
        /// <param name="payRateKey">Pay rate key</param>
        /// <returns></returns>
        WageEasyPayRate Retrieve(String payRateKey);
        #endregion
    }
}
