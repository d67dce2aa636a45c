using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    /// <summary>
    /// Exposes creational methods on objects.
    /// </summary>
	public interface ITrackingCategoryManager
	{
        #region Attributes
        int ApplicationId { get; set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Persists the given tracking category in the database.
        /// </summary>
        /// <param name="trackingCategory">TrackingCategory object to persist.</param>
		void Create(TrackingCategory trackingCategory);

        /// <summary>
        /// Deletes a tracking category from the data store.
        /// </summary>
        /// <param name="id">Tracking Category identifier.</param>
        void Delete(Guid id);

        /// <summary>
        /// Retrieves all tracking Categories.
        /// </summary>
        /// <returns>Collection of tracking categories.</returns>
        IEnumerable<TrackingCategory> RetrieveList();

        /// <summary>
        /// Retrives a tracking category for the specified identifier.
        /// </summary>
        /// <param name="id">Tracking Category Identifier.</param>
        /// <returns></returns>
        TrackingCategory Retrieve(Guid id);

        /// <summary>
        /// Updates the given tracking category in the data store.
        /// </summary>
        /// <param name="trackingCategory">TrackingCategory object to persist.</param>
        void Update(TrackingCategory trackingCategory);

        /// <summary>
        /// Indicates whether the given tracking category exits.
        /// </summary>
        /// <param name="trackingCategory">Tracking Category to check.</param>
        /// <returns></returns>
        bool Exists(TrackingCategory trackingCategory);
        #endregion
	}
}
