/*
 * Holds a group Id, cost type and date as one settable record.
 */
using System;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Presenters
{
    class Weekending
    {
        public Guid GroupId { get; set; }
        public CostType CostType { get; set; }
        public DateTime Date { get; set; }
    }
}
