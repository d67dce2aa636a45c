/*
 * Presents a penalty's Field1 as an integer classification. Field1 is overridden so both
 * properties keep base.Field1 and m_classification equal, truncating any write to int.
 */
#region Using Directives
using System;
#endregion

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// A penalty adaptor to for the capturing required fields of a 
    /// higher classification penalty and their underlying values
    /// </summary>
    public class HigherClassificationPenalty : AbstractPenaltyAdaptor
    {
        #region Private Fields

        private int	m_classification;

        #endregion

        #region Constructors

        public HigherClassificationPenalty(Penalty penalty) : base(penalty)
        {
            // Convert.ToInt32 rounds to the nearest integer, so 2.6 becomes 3 here, whereas
            // assigning 2.6 through the Field1 setter truncates to 2.
            HigherClassification = Convert.ToInt32(penalty.Field1);
        }

        #endregion

        #region Public Properties

        public int HigherClassification
        {
            get { return m_classification; }
            set { m_classification = value; Field1 = value; }
        }

        public override double Field1
        {
            get { return m_classification; }
            set 
            { 
                base.Field1 = (int)value;
                m_classification = (int)value; 
            }
        }

        #endregion
	}
}
