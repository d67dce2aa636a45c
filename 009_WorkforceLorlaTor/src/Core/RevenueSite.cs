using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A site of the point of sale system that revenue is imported from.
    /// </summary>
    public class RevenueSite : ICloneable
    {
        public RevenueSite()
        {
            Description = string.Empty;
            GlobalSerialNumber = string.Empty;
        }

        public Guid Id { get; set; }

        /// <summary>
        /// The site number in the point of sale system.
        /// </summary>
        public int SiteId { get; set; }

        public string Description { get; set; }

        public bool IsRemoved { get; set; }

        public int GlobalSiteId { get; set; }

        public string GlobalSerialNumber { get; set; }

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
