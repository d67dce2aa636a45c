/*
 * Describes one penalty rule: a loading, whether that loading is a fixed amount, a duration and a
 * processing instruction. The rule can be copied by shallow clone. IsOvertime derives its answer
 * from the loading together with the fixed-amount flag.
 */
using System;

namespace Workforce.LorlaTor.Core.Penalties
{
    public class PenaltyRule : ICloneable
    {
        #region Private Fields

        private double loading;
        private PenaltyRuleProcessingInstruction processingInstruction;
        private double duration;
        private bool isLoadingFixedAmount;

        #endregion

        #region Constructors

        /// <summary>
        /// isLoadingFixedAmount stays false with this constructor, so IsOvertime tests the loading
        /// against the 100 threshold until the flag is set.
        /// </summary>
        public PenaltyRule(double loading, PenaltyRuleProcessingInstruction processingInstruction, double duration)
        {
            this.loading = loading;
            this.processingInstruction = processingInstruction;
            this.duration = duration;
        }

        public PenaltyRule()
        {
            processingInstruction = PenaltyRuleProcessingInstruction.None;
        }

        #endregion

        #region Public Properties

        public double Loading
        {
            get { return loading; }
            set { loading = value; }
        }

        public bool IsLoadingFixedAmount
        {
            get { return isLoadingFixedAmount; }
            set { isLoadingFixedAmount = value; }
        }

        public bool IsOvertime
        {
            get
            {
                // With a fixed amount, any non-zero loading counts as overtime, even a negative
                // one; otherwise the loading must exceed 100, so 150 is overtime and exactly 100
                // is not.
                if (IsLoadingFixedAmount)
                    return (Loading != 0);
                else
                    return (Loading > 100);
            }
        }

        public PenaltyRuleProcessingInstruction ProcessingInstruction
        {
            get
            {
                return processingInstruction;
            }

            set
            {
                processingInstruction = value;
            }
        }

        public double Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
