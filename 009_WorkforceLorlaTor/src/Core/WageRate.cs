/*
 * A wage rate (wage category): its classifications hold the rates. A derived rate takes the
 * classifications of its base wage rate and loads them by DerivedBaseLevelLoading percent.
 */
using System;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    public class WageRate : ICloneable
    {
        /// <summary>
        /// The longest description a wage rate may have.
        /// </summary>
        public const int MaximumDescriptionLength = 50;

        /// <summary>
        /// The youngest age for an age classification when the site sets none.
        /// </summary>
        public const int DefaultMinimumWorkingAge = 14;

        public WageRate()
        {
            Description = string.Empty;
            WorkType = new WorkType();
            WageAward = new WageAward();
        }

        public WageRate(Guid id) : this()
        {
            Id = id;
        }

        public WageRate(Guid id, string description) : this(id)
        {
            Description = description;
        }

        public Guid Id { get; set; }

        public string Description { get; set; }

        public WageRateDerivationMethod DerivationMethodCode { get; set; }

        public bool IsActive { get; set; }

        public int UpdateNumber { get; set; }

        public int OpenAge { get; set; }

        public WorkType WorkType { get; set; }

        /// <summary>
        /// The wage rate whose classifications a derived rate uses, or null.
        /// </summary>
        public WageRate BaseWageRate { get; set; }

        public WageClassification JuniorWageClassification { get; set; }

        /// <summary>
        /// The percentage a derived rate adds to the rates of its base wage rate.
        /// </summary>
        public decimal DerivedBaseLevelLoading { get; set; }

        public WageAward WageAward { get; set; }

        public bool Option1 { get; set; }

        /// <summary>
        /// The wage rate that holds the classifications: the base wage rate for a derived rate,
        /// otherwise this one.
        /// </summary>
        public WageRate ActualWageRate
        {
            get { return BaseWageRate ?? this; }
        }

        /// <summary>
        /// The description together with the way the rates are derived.
        /// </summary>
        public string LongDescription
        {
            get
            {
                if (BaseWageRate == null)
                    return Description;

                return string.Format(CultureInfo.CurrentCulture, "{0} ({1:0.00}% loading on base rates)", Description, DerivedBaseLevelLoading);
            }
        }

        /// <summary>
        /// The rate paid for a classification under this wage rate: its own rate, plus the loading
        /// when this rate is derived from a base wage rate.
        /// </summary>
        public decimal AppliedRate(WageClassification classification)
        {
            if (classification == null) throw new ArgumentNullException("classification");

            if (BaseWageRate == null)
                return classification.Rate;

            return classification.Rate * (100m + DerivedBaseLevelLoading) / 100m;
        }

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
