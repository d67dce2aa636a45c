using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A revenue group of the point of sale system.
    /// </summary>
    public class RevenueGroup : ICloneable
    {
        public RevenueGroup()
        {
            Description = string.Empty;
        }

        public Guid Id { get; set; }

        /// <summary>
        /// The group number in the point of sale system.
        /// </summary>
        public int RevenueGroupId { get; set; }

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
