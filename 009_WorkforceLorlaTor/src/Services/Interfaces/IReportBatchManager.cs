using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    /// <summary>
    /// Report Batch Manager.
    /// </summary>
    public interface IReportBatchManager
    {
        /// <summary>
        /// Creates a report batch.
        /// </summary>
        /// <param name="batch">The report batch.</param>
        void Create(ReportBatch batch);

        /// <summary>
        /// Deletes the specified batch.
        /// </summary>
        /// <param name="batch">The report batch.</param>
        void Delete(ReportBatch batch);

        /// <summary>
        /// Retrieves the specified batch id.
        /// </summary>
        /// <param name="batchId">The batch id.</param>
        /// <returns>A <see cref="ReportBatch"/> object.</returns>
        ReportBatch Retrieve(Guid batchId);

        /// <summary>
        /// Retrieves the list.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <returns>List of report batches.</returns>
        IEnumerable<ReportBatch> RetrieveList(Guid groupId);

        /// <summary>
        /// Retrieves the reports.
        /// </summary>
        /// <param name="batchId">The batch id.</param>
        /// <returns>List of report id's.</returns>
        IEnumerable<Guid> RetrieveReports(Guid batchId);

        /// <summary>
        /// Updates the specified batch id.
        /// </summary>
        /// <param name="batchId">The batch id.</param>
        /// <param name="batch">The batch.</param>
        void Update(Guid batchId, ReportBatch batch);
    }
}
