/*
 * Wraps an existing Penalty and forwards most of its properties, and IsValidForDay, to it, so
 * subclasses can expose type-specific views over the same stored data. The class also derives from
 * Penalty, yet its members hide the base ones instead of overriding them. Code holding the object
 * as a Penalty therefore reads this instance's own inherited fields, and inherited members not
 * redeclared here, such as AddDay, ClearFields or IsSuperGuarantee, act on that inherited state
 * rather than on the wrapped object. The constructor decides once, from the wrapped object's type,
 * whether the IsField2Set, IsField5Set and IsField8Set flags are passed through.
 */
using System;
using System.Collections.ObjectModel;

namespace Workforce.LorlaTor.Core.Penalties
{
    public abstract class AbstractPenaltyAdaptor : Penalty
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of AbstractPenaltyAdaptor.
        /// </summary>
        protected AbstractPenaltyAdaptor(Penalty penalty)
        {
            // Every forwarding member dereferences m_penalty, so a null wrapped penalty is refused
            // here rather than failing on first property access.
            if (penalty == null) throw new ArgumentNullException("penalty");

            m_penalty = penalty;
            // For an OvertimePenalty the three field-set flags are read through from the wrapped
            // object; for any other penalty the wrapped object's flags are forced to true here,
            // and the getters below report true regardless of later writes.
            if (penalty is OvertimePenalty)
            {
                m_requiresFields = true;
            }
            else
            {
                // These are virtual setters, so an override in a derived class runs here, before
                // that class's own constructor body.
                IsField2Set = true;
                IsField5Set = true;
                IsField8Set = true;
            }
        }

        #endregion


        #region Generic or Delegated Penalty Properties


        public string Description
        {
            get { return m_penalty.Description; }
            set { m_penalty.Description = value; }
        }

        public PenaltyType PenaltyType
        {
            get { return m_penalty.PenaltyType; }
            set { m_penalty.PenaltyType = value; }
        }

        public Guid Id
        {
            get { return m_penalty.Id; }
            set { m_penalty.Id = value; }
        }

        public string ItemCode
        {
            get { return m_penalty.ItemCode; }
            set { m_penalty.ItemCode = value; }
        }

        public bool IsActive
        {
            get { return m_penalty.IsActive; }
            set { m_penalty.IsActive = value; }
        }

        public bool IsDeduction
        {
            get { return m_penalty.IsDeduction; }
            set { m_penalty.IsDeduction = value; }
        }

        public bool IsProRataTax
        {
            get { return m_penalty.IsProRataTax; }
            set { m_penalty.IsProRataTax = value; }
        }

        public bool IsPaidIfGrossExceeded
        {
            get { return m_penalty.IsPaidIfGrossExceeded; }
            set { m_penalty.IsPaidIfGrossExceeded = value; }
        }

        public bool IsPaidIfNotRostered
        {
            get { return m_penalty.IsPaidIfNotRostered; }
            set { m_penalty.IsPaidIfNotRostered = value; }
        }

        public bool IsValidForDay(DayOfWeek dayOfWeek)
        {
            return m_penalty.IsValidForDay(dayOfWeek);
        }

        /// <summary>
        /// Field1 to Field14 are virtual so a derived adaptor can intercept reads and writes; the
        /// base versions store straight into the wrapped penalty.
        /// </summary>
        public virtual double Field1
        {
            get { return m_penalty.Field1; }
            set { m_penalty.Field1 = value; }
        }

        public virtual double Field2
        {
            get { return m_penalty.Field2; }
            set { m_penalty.Field2 = value; }
        }

        public virtual double Field3
        {
            get { return m_penalty.Field3; }
            set { m_penalty.Field3 = value; }
        }

        public virtual double Field4
        {
            get { return m_penalty.Field4; }
            set { m_penalty.Field4 = value; }
        }

        public virtual double Field5
        {
            get { return m_penalty.Field5; }
            set { m_penalty.Field5 = value; }
        }

        public virtual double Field6
        {
            get { return m_penalty.Field6; }
            set { m_penalty.Field6 = value; }
        }

        public virtual double Field7
        {
            get { return m_penalty.Field7; }
            set { m_penalty.Field7 = value; }
        }

        public virtual double Field8
        {
            get { return m_penalty.Field8; }
            set { m_penalty.Field8 = value; }
        }

        public virtual double Field9
        {
            get { return m_penalty.Field9; }
            set { m_penalty.Field9 = value; }
        }

        public virtual double Field10
        {
            get { return m_penalty.Field10; }
            set { m_penalty.Field10 = value; }
        }

        public virtual double Field11
        {
            get { return m_penalty.Field11; }
            set { m_penalty.Field11 = value; }
        }

        public virtual double Field12
        {
            get { return m_penalty.Field12; }
            set { m_penalty.Field12 = value; }
        }

        public virtual double Field13
        {
            get { return m_penalty.Field13; }
            set { m_penalty.Field13 = value; }
        }

        public virtual double Field14
        {
            get { return m_penalty.Field14; }
            set { m_penalty.Field14 = value; }
        }

        /// <summary>
        /// When m_requiresFields is false this always reports true, even after the setter has
        /// written false to the wrapped penalty.
        /// </summary>
        public virtual bool IsField2Set
        {
            get
            {
                if (m_requiresFields)
                    return m_penalty.IsField2Set;
                else
                    return true;
            }
            set { m_penalty.IsField2Set = value; }
        }

        public virtual bool IsField5Set
        {
            get
            {
                if (m_requiresFields)
                    return m_penalty.IsField5Set;
                else
                    return true;
            }
            set { m_penalty.IsField5Set = value; }
        }

        public virtual bool IsField8Set
        {
            get
            {
                if (m_requiresFields)
                    return m_penalty.IsField8Set;
                else
                    return true;
            }
            set { m_penalty.IsField8Set = value; }
        }

        /// <summary>
        /// Returns the wrapped penalty's read-only view, which Penalty builds anew on each read;
        /// days change only through the wrapped object, since the inherited AddDay and RemoveDay
        /// edit this instance's own list.
        /// </summary>
        public ReadOnlyCollection<DayOfWeek> DaysToApply
        {
            get
            {
                return m_penalty.DaysToApply;
            }
        }

        public int UpdateNumber
        {
            get
            {
                return m_penalty.UpdateNumber;
            }

            set
            {
                m_penalty.UpdateNumber = value;
            }
        }

        private Penalty m_penalty;
        /// <summary>
        /// Set only in the constructor; true only when the wrapped object is an OvertimePenalty.
        /// </summary>
        private bool m_requiresFields;

        #endregion


    }
}
