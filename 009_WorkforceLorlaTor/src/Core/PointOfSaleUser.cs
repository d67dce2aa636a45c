/*
 * A user of the point of sale system: the Workforce record id and the point of sale user number
 * and short name. An empty Id means no point of sale user is linked.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class PointOfSaleUser : ICloneable
    {
        public PointOfSaleUser()
        {
            ShortName = string.Empty;
        }

        public Guid Id { get; set; }
        public int UserId { get; set; }
        public string ShortName { get; set; }

        /// <summary>
        /// Set when the user no longer exists in the point of sale system.
        /// </summary>
        public bool IsRemoved { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
