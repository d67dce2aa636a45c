using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    /// <summary>
    /// Exposes creational methods on objects.
    /// </summary>
    public interface IWageEasyAwardManager
    {
        #region Public methods
        /// <summary>
        /// Persists the given WageEasyAward in the database.
        /// </summary>
        /// <param name="wageEasyAward">WageEasyAward object to persist.</param>
        void Create(WageEasyAward wageEasyAward);

        /// <summary>
        /// Deletes a WageEasyAward mapping from the data store.
        /// </summary>
        /// <param name="wageEasyAwardMappingId">WageEasyAward identifier.</param>
        void Delete(Guid wageEasyAwardMappingId);

        /// <summary>
        /// Retrieves a WageEasyAward account for the specified identifier.
        /// </summary>
        /// <param name="id">WageEasyAward identifier.</param>
        /// <returns></returns>
        WageEasyAward Retrieve(Guid id);
        
        /// <summary>
        /// Retrieves a WageEasyAward account for the given key.
        /// </summary>
        /// <param name="wageEasyAwardKey">WageEasyAward Key.</param>
        /// <returns></returns>
        WageEasyAward Retrieve(string wageEasyAwardKey);

        /// <summary>
        /// Maps a WageEasy award.
        /// </summary>
        /// <param name="wageEasyAwardKey">WageEasyAward Key.</param>
        /// <param name="employeeTypeId">Employee type identifier</param>
        /// <param name="workingHoursId">Working hours identifier</param>
        /// <param name="description">Wage easy pay rate description</param>
        WageEasyAward MapWageEasyAward(string wageEasyAwardKey, Guid employeeTypeId, Guid workingHoursId, string description);

        /// <summary>
        /// Loads the mapping details.
        /// </summary>
        /// <param name="wageEasyAwards">WageEasy award objects</param>
        void LoadMappingDetails(Collection<WageEasyAward> wageEasyAwards);

        /// <summary>
        /// Get the list of wage easy award maps.
        /// </summary>
        /// <returns></returns>
        IEnumerable<WageEasyAward> RetrieveList();

        #endregion
    }
}
