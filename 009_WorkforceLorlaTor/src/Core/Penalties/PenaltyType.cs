using System;

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// A type of penalty or allowance; its classification decides how the penalty's fields are read
    /// (see the penalty adaptors) and how many sub targets its item codes have.
    /// </summary>
    public class PenaltyType : ICloneable
    {
        private Guid id = Guid.Empty;
        private string description = String.Empty;
        private string comments = String.Empty;
        private PenaltyClassification classification = PenaltyClassification.None;
        private int subTargetCount;

        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string Comments
        {
            get { return comments; }
            set { comments = value; }
        }

        public PenaltyClassification Classification
        {
            get { return classification; }
            set { classification = value; }
        }

        /// <summary>
        /// The number of sub targets (ranges) that item codes can be linked to.
        /// </summary>
        public int SubTargetCount
        {
            get { return subTargetCount; }
            set { subTargetCount = value; }
        }

        public override string ToString()
        {
            return description;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
