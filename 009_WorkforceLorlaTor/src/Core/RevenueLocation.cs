using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A location of a revenue site in the point of sale system.
    /// </summary>
    public class RevenueLocation : ICloneable
    {
        public RevenueLocation()
        {
            Description = string.Empty;
        }

        public Guid Id { get; set; }

        /// <summary>
        /// The location number in the point of sale system.
        /// </summary>
        public int LocationId { get; set; }

        public Guid RevenueSiteId { get; set; }

        public string Description { get; set; }

        public bool IsRemoved { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
