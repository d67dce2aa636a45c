/*
 * Presents the generic numeric fields of a Penalty as typed break-time settings. The constructor
 * reads Field1 to Field5 from the given penalty into the properties. Each property setter stores
 * the value locally and writes it back to its matching base field, so the typed view and the
 * underlying fields stay in step after any assignment. Field3 and Field5 carry enum values as
 * doubles and are cast through int on the way in and out.
 */
#region Using Directives
#endregion

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// A penalty adaptor to for the capturing required fields of a 
    /// break time penalty and their underlying values
    /// </summary>
    public class BreakTimePenalty : AbstractPenaltyAdaptor
    {
        #region Private Fields

        private double	m_allowanceAppliesAfterHours;
        private double	m_forValue;
        private double	m_basedOnValue;
        private BreakTimeBasedOnMethod m_basedOnMethod;
        private BreakTimeForMethod m_forMethod;

        #endregion

        #region Constructors

        public BreakTimePenalty(Penalty penalty) : base(penalty)
        {
            AllowanceAppliesAfterHours	= penalty.Field1;
            BasedOnValue				= penalty.Field2;
            // The int cast truncates a fractional field value before it becomes the enum, so 2.9
            // gives member value 2; the enum cast accepts an integer with no defined member
            // without complaint.
            BasedOnMethod				= (BreakTimeBasedOnMethod)(int)penalty.Field3;
            ForValue					= penalty.Field4;
            ForMethod					= (BreakTimeForMethod)(int)penalty.Field5;
        }

        #endregion

        #region Public Properties

        public double AllowanceAppliesAfterHours
        {
            get { return m_allowanceAppliesAfterHours; }
            set { m_allowanceAppliesAfterHours = value; Field1 = value; }
        }
    
        public double ForValue
        {
            get { return m_forValue; }
            set { m_forValue = value; Field4 = value; }
        }

        public double BasedOnValue
        {
            get { return m_basedOnValue; }
            set { m_basedOnValue = value; Field2 = value; }
        }

        public BreakTimeForMethod ForMethod
        {
            get { return m_forMethod; }
            set { m_forMethod = value; Field5 = (int)value; }
        }

        public BreakTimeBasedOnMethod BasedOnMethod
        {
            get { return m_basedOnMethod; }
            set { m_basedOnMethod = value; Field3 = (int)value; }
        }

        #endregion
    }
}
