namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// Wrapper object that makes a Penalty having a Paid Annual Leave Loading type easier to work with.
    /// </summary>
    public class AnnualLeaveAllowancePenalty : AbstractPenaltyAdaptor
    {
        /// <summary>
        /// Initializes a new instance of AnnualLeaveAllowancePenalty.
        /// </summary>
        public AnnualLeaveAllowancePenalty(Penalty penalty)
            : base(penalty)
        {
            this.Rate = penalty.Field1;
        }

        /// <summary>
        /// Gets the rate.
        /// </summary>
        public double Rate
        {
            get
            {
                return rate;
            }
            set
            {
                rate = value;
                this.Field1 = value;
            }
        }

        private double rate;
    }
}
