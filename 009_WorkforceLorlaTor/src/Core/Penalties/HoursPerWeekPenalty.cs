using System;

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// A penalty adaptor for the fields of an hours per week penalty: two ranges in Field1-3 and
    /// Field4-6 (hours from, hours to, loading).
    /// </summary>
    public class HoursPerWeekPenalty : AbstractPenaltyAdaptor
    {
        #region Private Fields

        private HoursPerWeekRange m_range1;
        private HoursPerWeekRange m_range2;

        #endregion

        #region Constructors

        public HoursPerWeekPenalty(Penalty penalty) : base(penalty)
        {
            m_range1 = new HoursPerWeekRange(penalty.Field1, penalty.Field2, penalty.Field3);
            m_range2 = new HoursPerWeekRange(penalty.Field4, penalty.Field5, penalty.Field6);
        }

        #endregion

        #region Public Properties

        public HoursPerWeekRange Range1
        {
            get { return m_range1; }
            set
            {
                m_range1 = value;
                Field1 = value.HoursFrom;
                Field2 = value.HoursTo;
                Field3 = value.Loading;
            }
        }

        public HoursPerWeekRange Range2
        {
            get { return m_range2; }
            set
            {
                m_range2 = value;
                Field4 = value.HoursFrom;
                Field5 = value.HoursTo;
                Field6 = value.Loading;
            }
        }

        #endregion
    }
}
