using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// An award that wage rates belong to.
    /// </summary>
    public class WageAward : ICloneable
    {
        public WageAward()
        {
            Description = string.Empty;
        }

        public Guid Id { get; set; }

        public string Description { get; set; }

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
