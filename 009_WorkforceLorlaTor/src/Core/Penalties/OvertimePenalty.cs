using System;

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// A penalty adaptor for the fields of an overtime penalty. Field1 holds the PenaltyDayType
    /// (the calculators select overtime penalties by it). The three rules take Field2-4, Field5-7
    /// and Field8-10 (processing instruction, duration, loading); an instruction field that was
    /// never set (IsField2Set, IsField5Set, IsField8Set false) reads as None, since 0 means working
    /// normal hours. Field11 and Field12 hold the minimum break between shifts (same roster and new
    /// roster), Field13 the spread and Field14 whether loadings are fixed amounts (1).
    /// </summary>
    public class OvertimePenalty : AbstractPenaltyAdaptor
    {
        #region Private Fields

        private PenaltyDayType m_penaltyDayType;
        private PenaltyRule m_firstRange;
        private PenaltyRule m_secondRange;
        private PenaltyRule m_thirdRange;
        private double m_minimumBreakTimeBetweenShifts;
        private double m_minimumBreakTimeBetweenShiftsNewRoster;
        private double m_spread;
        private bool m_isRatePaidAsFixedAmount;

        #endregion

        #region Constructors

        public OvertimePenalty(Penalty penalty) : base(penalty)
        {
            m_penaltyDayType = (PenaltyDayType)(int)penalty.Field1;
            m_isRatePaidAsFixedAmount = (penalty.Field14 == 1);
            m_firstRange = ReadRule(penalty.IsField2Set, penalty.Field2, penalty.Field3, penalty.Field4);
            m_secondRange = ReadRule(penalty.IsField5Set, penalty.Field5, penalty.Field6, penalty.Field7);
            m_thirdRange = ReadRule(penalty.IsField8Set, penalty.Field8, penalty.Field9, penalty.Field10);
            m_minimumBreakTimeBetweenShifts = penalty.Field11;
            m_minimumBreakTimeBetweenShiftsNewRoster = penalty.Field12;
            m_spread = penalty.Field13;
        }

        #endregion

        #region Public Properties

        public PenaltyDayType PenaltyDayType
        {
            get { return m_penaltyDayType; }
            set { m_penaltyDayType = value; Field1 = (int)value; }
        }

        public PenaltyRule FirstRange
        {
            get { return m_firstRange; }
            set
            {
                m_firstRange = value;
                Field2 = (int)value.ProcessingInstruction;
                IsField2Set = true;
                Field3 = value.Duration;
                Field4 = value.Loading;
            }
        }

        public PenaltyRule SecondRange
        {
            get { return m_secondRange; }
            set
            {
                m_secondRange = value;
                Field5 = (int)value.ProcessingInstruction;
                IsField5Set = true;
                Field6 = value.Duration;
                Field7 = value.Loading;
            }
        }

        public PenaltyRule ThirdRange
        {
            get { return m_thirdRange; }
            set
            {
                m_thirdRange = value;
                Field8 = (int)value.ProcessingInstruction;
                IsField8Set = true;
                Field9 = value.Duration;
                Field10 = value.Loading;
            }
        }

        /// <summary>
        /// The minimum hours between two shifts of the same roster before overtime applies, or 0.
        /// </summary>
        public double MinimimumBreakTimeBetweenShifts
        {
            get { return m_minimumBreakTimeBetweenShifts; }
            set { m_minimumBreakTimeBetweenShifts = value; Field11 = value; }
        }

        /// <summary>
        /// The minimum hours between the last shift of the previous roster and the first of a new
        /// one before overtime applies, or 0.
        /// </summary>
        public double MinimimumBreakTimeBetweenShiftsNewRoster
        {
            get { return m_minimumBreakTimeBetweenShiftsNewRoster; }
            set { m_minimumBreakTimeBetweenShiftsNewRoster = value; Field12 = value; }
        }

        /// <summary>
        /// The hours after the start of the day's first shift beyond which time is overtime, or 0.
        /// </summary>
        public double Spread
        {
            get { return m_spread; }
            set { m_spread = value; Field13 = value; }
        }

        /// <summary>
        /// Whether the rules' loadings are fixed amounts rather than percentages; every rule
        /// follows it.
        /// </summary>
        public bool IsRatePaidAsFixedAmount
        {
            get { return m_isRatePaidAsFixedAmount; }
            set
            {
                m_isRatePaidAsFixedAmount = value;
                Field14 = value ? 1 : 0;
                m_firstRange.IsLoadingFixedAmount = value;
                m_secondRange.IsLoadingFixedAmount = value;
                m_thirdRange.IsLoadingFixedAmount = value;
            }
        }

        #endregion

        #region Private Methods

        private PenaltyRule ReadRule(bool isInstructionSet, double instruction, double duration, double loading)
        {
            PenaltyRuleProcessingInstruction processingInstruction = isInstructionSet
                ? (PenaltyRuleProcessingInstruction)(int)instruction
                : PenaltyRuleProcessingInstruction.None;

            PenaltyRule rule = new PenaltyRule(loading, processingInstruction, duration);
            rule.IsLoadingFixedAmount = m_isRatePaidAsFixedAmount;
            return rule;
        }

        #endregion
    }
}
