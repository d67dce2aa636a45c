/*
 * Presents the first three numeric fields of a wrapped penalty as one PenaltyLoadingRange: the
 * constructor reads them once into a range, and assigning FirstRange writes the range back through
 * Field1 to Field3 into the wrapped penalty.
 */
using System;

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// Wrapper object that makes a Penalty having a Applied Allowance type easier to work with.
    /// </summary>
    public class AppliedShiftLoadingPenalty : AbstractPenaltyAdaptor
    {
        /// <summary>
        /// Initializes a new instance of AppliedShiftLoadingPenalty.
        /// </summary>
        public AppliedShiftLoadingPenalty(Penalty penalty)
            : base(penalty)
        {
            firstRange = new PenaltyLoadingRange();
            // Convert.ToInt32 rounds a double to the nearest integer with ties going to the even
            // one, so 8.5 becomes 8 and 9.5 becomes 10; a value outside the int range throws
            // OverflowException.
            firstRange.StartTime = Convert.ToInt32(penalty.Field1, System.Globalization.CultureInfo.InvariantCulture);
            firstRange.EndTime = Convert.ToInt32(penalty.Field2, System.Globalization.CultureInfo.InvariantCulture);
            firstRange.Loading = Convert.ToDecimal(penalty.Field3, System.Globalization.CultureInfo.InvariantCulture);
        }

        public PenaltyLoadingRange FirstRange
        {
            // Returns the held instance itself; changing its properties does not update the stored
            // fields, only assigning through this setter does.
            get
            {
                return firstRange;
            }
            set
            {
                // The range is stored before it is read, so a null value leaves firstRange null
                // and throws on the next line with the fields unchanged.
                firstRange = value;
                this.Field1 = value.StartTime;
                this.Field2 = value.EndTime;
                this.Field3 = (double)value.Loading;
            }
        }

        private PenaltyLoadingRange firstRange;
    }

    public class PenaltyLoadingRange : ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of PenaltyLoadingRange.
        /// </summary>
        public PenaltyLoadingRange()
        {
        }

        /// <summary>
        /// Initializes a new instance of PenaltyLoadingRange.
        /// </summary>
        public PenaltyLoadingRange(int startTime, int endTime, decimal loadingAmount)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.Loading = loadingAmount;
        }

        #endregion

        public int StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                startTime = value;
            }
        }

        public int EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                endTime = value;
            }
        }

        public decimal Loading
        {
            get
            {
                return loading;
            }
            set
            {
                loading = value;
            }
        }

        /// <summary>
        /// All three fields are value types, so the shallow copy is independent of the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        private int startTime;
        private int endTime;
        private decimal loading;
    }
}
