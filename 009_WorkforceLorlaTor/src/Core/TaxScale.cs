using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A tax scale an employee is paid under.
    /// </summary>
    public class TaxScale : ICloneable
    {
        public TaxScale()
        {
            Description = string.Empty;
            TaxCode = string.Empty;
        }

        public Guid Id { get; set; }

        public string Description { get; set; }

        public string TaxCode { get; set; }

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
