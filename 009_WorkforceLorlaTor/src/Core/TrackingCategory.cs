using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A tracking category of the payroll product (Xero) with its options.
    /// </summary>
    public class TrackingCategory
    {
        private readonly List<TrackingCategoryOption> m_options = new List<TrackingCategoryOption>();

        public TrackingCategory()
        {
            Name = string.Empty;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool Active { get; set; }

        public List<TrackingCategoryOption> TrackingCategoryOptions
        {
            get { return m_options; }
        }

        public void AddTrackingCategoryOption(TrackingCategoryOption option)
        {
            m_options.Add(option);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
