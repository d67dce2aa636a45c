namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// A penalty adaptor for the fields of a minimum hours per shift penalty: the minimum hours
    /// of the first engagement of a day in Field1, of each subsequent engagement in Field2, and
    /// whether the hours are paid as leave on a public holiday in Field3.
    /// </summary>
    public class MinimumHoursPenalty : AbstractPenaltyAdaptor
    {
        #region Private Fields

        private double m_minimumHoursInFirstEngagement;
        private double m_minimumHoursInSubsequentEngagements;
        private bool m_isPaidAsLeaveOnPublicHoliday;

        #endregion

        #region Constructors

        public MinimumHoursPenalty(Penalty penalty) : base(penalty)
        {
            m_minimumHoursInFirstEngagement = penalty.Field1;
            m_minimumHoursInSubsequentEngagements = penalty.Field2;
            m_isPaidAsLeaveOnPublicHoliday = (penalty.Field3 != 0);
        }

        #endregion

        #region Public Properties

        public double MinimumHoursInFirstEngagement
        {
            get { return m_minimumHoursInFirstEngagement; }
            set { m_minimumHoursInFirstEngagement = value; Field1 = value; }
        }

        public double MinimumHoursInSubsequentEngagements
        {
            get { return m_minimumHoursInSubsequentEngagements; }
            set { m_minimumHoursInSubsequentEngagements = value; Field2 = value; }
        }

        public bool IsPaidAsLeaveOnPublicHoliday
        {
            get { return m_isPaidAsLeaveOnPublicHoliday; }
            set { m_isPaidAsLeaveOnPublicHoliday = value; Field3 = value ? 1 : 0; }
        }

        #endregion
    }
}
