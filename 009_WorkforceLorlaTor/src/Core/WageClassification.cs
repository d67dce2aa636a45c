/*
 * A classification (level or age category) of a wage rate with its rate and payroll code.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class WageClassification : ICloneable
    {
        public WageClassification()
        {
            WageRate = new WageRate();
            Description = string.Empty;
            PayrollCode = string.Empty;
        }

        public WageClassification(Guid id) : this()
        {
            Id = id;
        }

        public WageClassification(Guid wageRateId, int category, decimal rate, string description) : this()
        {
            WageRate.Id = wageRateId;
            Category = category;
            Rate = rate;
            Description = description;
        }

        public Guid Id { get; set; }

        public WageRate WageRate { get; set; }

        /// <summary>
        /// The level, or the age for age based classifications.
        /// </summary>
        public int Category { get; set; }

        public decimal Rate { get; set; }

        public int UpdateNumber { get; set; }

        public string Description { get; set; }

        public string PayrollCode { get; set; }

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
