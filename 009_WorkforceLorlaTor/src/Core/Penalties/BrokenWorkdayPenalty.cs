using System;

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// A penalty adaptor for the fields of a broken workday penalty: three ranges in Field1-3,
    /// Field4-6 and Field7-9 (hours from, hours to, allowance per day), the calculation method in
    /// Field10 and whether the allowance is a percentage of the base salary in Field11.
    /// </summary>
    public class BrokenWorkdayPenalty : AbstractPenaltyAdaptor
    {
        #region Private Fields

        private PenaltyBrokenWorkDay m_firstBrokenRange;
        private PenaltyBrokenWorkDay m_secondBrokenRange;
        private PenaltyBrokenWorkDay m_thirdBrokenRange;
        private BrokeWorkdayMethod m_calculationMethod;
        private bool m_isPaidAsPercentageOfBaseSalary;

        #endregion

        #region Constructors

        public BrokenWorkdayPenalty(Penalty penalty) : base(penalty)
        {
            m_firstBrokenRange = new PenaltyBrokenWorkDay(penalty.Field1, penalty.Field2, penalty.Field3);
            m_secondBrokenRange = new PenaltyBrokenWorkDay(penalty.Field4, penalty.Field5, penalty.Field6);
            m_thirdBrokenRange = new PenaltyBrokenWorkDay(penalty.Field7, penalty.Field8, penalty.Field9);
            m_calculationMethod = (BrokeWorkdayMethod)(int)penalty.Field10;
            m_isPaidAsPercentageOfBaseSalary = (penalty.Field11 != 0);
        }

        #endregion

        #region Public Properties

        public PenaltyBrokenWorkDay FirstBrokenRange
        {
            get { return m_firstBrokenRange; }
            set
            {
                m_firstBrokenRange = value;
                Field1 = value.HoursFrom;
                Field2 = value.HoursTo;
                Field3 = value.AllowancePerDay;
            }
        }

        public PenaltyBrokenWorkDay SecondBrokenRange
        {
            get { return m_secondBrokenRange; }
            set
            {
                m_secondBrokenRange = value;
                Field4 = value.HoursFrom;
                Field5 = value.HoursTo;
                Field6 = value.AllowancePerDay;
            }
        }

        public PenaltyBrokenWorkDay ThirdBrokenRange
        {
            get { return m_thirdBrokenRange; }
            set
            {
                m_thirdBrokenRange = value;
                Field7 = value.HoursFrom;
                Field8 = value.HoursTo;
                Field9 = value.AllowancePerDay;
            }
        }

        public BrokeWorkdayMethod CalculationMethod
        {
            get { return m_calculationMethod; }
            set { m_calculationMethod = value; Field10 = (int)value; }
        }

        public bool IsPaidAsPercentageOfBaseSalary
        {
            get { return m_isPaidAsPercentageOfBaseSalary; }
            set { m_isPaidAsPercentageOfBaseSalary = value; Field11 = value ? 1 : 0; }
        }

        #endregion
    }
}
