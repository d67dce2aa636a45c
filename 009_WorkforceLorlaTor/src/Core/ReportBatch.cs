using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core.Extensions;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A named set of reports that are run together for a group and mailed to its recipients,
    /// optionally with the payroll files.
    /// </summary>
    public class ReportBatch : IIdentifiable
    {
        private readonly List<Guid> reports = new List<Guid>();

        /// <summary>
        /// A new batch has its own comb Id, by which the editor tells new batches apart and removes
        /// saved ones.
        /// </summary>
        public ReportBatch()
        {
            Id = Guid.NewGuid().ToComb();
        }

        public Guid Id { get; set; }
        public Guid GroupId { get; set; }
        public string Description { get; set; }
        public string Recipients { get; set; }
        public bool IncludePayroll { get; set; }

        public IEnumerable<Guid> Reports
        {
            get { return reports; }
        }

        public void AddReport(Guid reportId)
        {
            if (!reports.Contains(reportId))
            {
                reports.Add(reportId);
            }
        }

        public void RemoveReport(Guid reportId)
        {
            reports.Remove(reportId);
        }
    }
}
