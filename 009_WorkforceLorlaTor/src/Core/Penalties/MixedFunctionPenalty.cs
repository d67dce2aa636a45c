/*
 * Exposes a penalty's Field1 as a PeriodForAllowance enum and its Field2 as the after-allowance
 * period. The constructor loads both values from the penalty, and each setter writes back to its
 * base field, keeping the typed value and the generic field aligned.
 */
#region Using Directives
#endregion

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// A penalty adaptor to for the capturing required fields of a mixed 
    /// function penalty and their underlying values
    /// </summary>
    public class MixedFunctionPenalty : AbstractPenaltyAdaptor
    {
        #region Private Fields

        private PeriodForAllowance	m_periodForAllowance;
        private double				m_afterAllowancePeriod;

        #endregion

        #region Constructors

        public MixedFunctionPenalty(Penalty penalty) : base(penalty) 
        {
            // Field1 is truncated to int before the enum cast, so 2.9 yields member value 2.
            PeriodForAllowance	= (PeriodForAllowance)(int)penalty.Field1;
            AfterAllowancePeriod= penalty.Field2;
        }

        #endregion

        #region Public Properties

        public PeriodForAllowance PeriodForAllowance
        {
            get { return m_periodForAllowance; }
            set { m_periodForAllowance = value; Field1 = (int)value; }
        }

        public double AfterAllowancePeriod
        {
            get	{ return m_afterAllowancePeriod; }
            set	{ m_afterAllowancePeriod = value; Field2 = value; }
        }

        #endregion
    }
}
