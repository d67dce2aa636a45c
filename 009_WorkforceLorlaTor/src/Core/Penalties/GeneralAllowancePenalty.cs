using System;

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// A penalty adaptor for the fields of a general allowance: how often it is paid in Field1
    /// (a PenaltyAllowanceType), the rate in Field2 and whether it is calculated automatically
    /// (1) or entered by hand (0) in Field3.
    /// </summary>
    public class GeneralAllowancePenalty : AbstractPenaltyAdaptor
    {
        #region Private Fields

        private PenaltyAllowanceType m_penaltyAllowanceType;
        private double m_penaltyAllowanceRate;
        private bool m_isAutomaticallyCalculated;

        #endregion

        #region Constructors

        public GeneralAllowancePenalty(Penalty penalty) : base(penalty)
        {
            m_penaltyAllowanceType = (PenaltyAllowanceType)(int)penalty.Field1;
            m_penaltyAllowanceRate = penalty.Field2;
            m_isAutomaticallyCalculated = (penalty.Field3 == 1);
        }

        #endregion

        #region Public Properties

        public PenaltyAllowanceType PenaltyAllowanceType
        {
            get { return m_penaltyAllowanceType; }
            set { m_penaltyAllowanceType = value; Field1 = (int)value; }
        }

        public double PenaltyAllowanceRate
        {
            get { return m_penaltyAllowanceRate; }
            set { m_penaltyAllowanceRate = value; Field2 = value; }
        }

        public bool IsAutomaticallyCalculated
        {
            get { return m_isAutomaticallyCalculated; }
            set { m_isAutomaticallyCalculated = value; Field3 = value ? 1 : 0; }
        }

        #endregion
    }
}
