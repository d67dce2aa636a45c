using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A category of pay items (item codes).
    /// </summary>
    public class PayItemCategory : ICloneable
    {
        public PayItemCategory()
        {
            Description = string.Empty;
        }

        public int Id { get; set; }

        public string Description { get; set; }

        public bool IsProductiveHours { get; set; }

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
