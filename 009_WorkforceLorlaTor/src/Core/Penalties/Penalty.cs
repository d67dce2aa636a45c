using System;
using System.Collections.Generic;
using Collections = System.Collections;
using System.Collections.ObjectModel;

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// An object that defines a Penalty or Allowance for an employee.
    /// </summary>
    public class Penalty : ICloneable
    {
        private int updateNumber = 0;
        private Guid id = Guid.Empty;
        private String itemCode = String.Empty;
        private bool isActive = true;

        private String description = String.Empty;

        private bool isDeduction = false;
        private bool isProRataTax = false;
        private bool isField2Set = false;
        private bool isField5Set = false;
        private bool isField8Set = false;

        private bool paidIfGrossExceeded = false;
        private bool padIfNotRostered = false;

        private bool isSuperGuarantee = false;

        private PenaltyType penaltyType = new PenaltyType();

        private double field1;
        private double field2;
        private double field3;
        private double field4;
        private double field5;
        private double field6;
        private double field7;
        private double field8;
        private double field9;
        private double field10;
        private double field11;
        private double field12;
        private double field13;
        private double field14;

        private Collection<DayOfWeek> daysToApply = new Collection<DayOfWeek>();

        /// <summary>
        /// Initializes a new instance of the Penalty class
        /// </summary>
        /// <remarks>Default constructor added to allow loading of Penalty objects using XML serialization</remarks>
        public Penalty()
        {
            IsField2Set = true;
            IsField5Set = true;
            IsField8Set = true;
        }

        /// <summary>
        /// Initializes a new instance of the Penalty class
        /// </summary>
        public Penalty(Guid id)
            : this(id, String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Penalty class
        /// </summary>
        public Penalty(Guid id, String description)
            : this()
        {
            this.id = id;
            this.description = description;
        }

        public bool IsField2Set
        {
            get { return isField2Set; }
            set { isField2Set = value; }
        }

        public bool IsField5Set
        {
            get { return isField5Set; }
            set { isField5Set = value; }
        }

        public bool IsField8Set
        {
            get { return isField8Set; }
            set { isField8Set = value; }
        }

        public double Field1
        {
            get { return field1; }
            set { field1 = value; }
        }
        public double Field2
        {
            get { return field2; }
            set { field2 = value; }
        }
        public double Field3
        {
            get { return field3; }
            set { field3 = value; }
        }
        public double Field4
        {
            get { return field4; }
            set { field4 = value; }
        }
        public double Field5
        {
            get { return field5; }
            set { field5 = value; }
        }
        public double Field6
        {
            get { return field6; }
            set { field6 = value; }
        }
        public double Field7
        {
            get { return field7; }
            set { field7 = value; }
        }
        public double Field8
        {
            get { return field8; }
            set { field8 = value; }
        }
        public double Field9
        {
            get { return field9; }
            set { field9 = value; }
        }
        public double Field10
        {
            get { return field10; }
            set { field10 = value; }
        }
        public double Field11
        {
            get { return field11; }
            set { field11 = value; }
        }
        public double Field12
        {
            get { return field12; }
            set { field12 = value; }
        }
        public double Field13
        {
            get { return field13; }
            set { field13 = value; }
        }
        public double Field14
        {
            get { return field14; }
            set { field14 = value; }
        }

        /// <summary>
        /// Clears all the appropriate field's data.
        /// </summary>
        public void ClearFields()
        {
            Field1 = 0;
            Field2 = 0;
            Field3 = 0;
            Field4 = 0;
            Field5 = 0;
            Field6 = 0;
            Field7 = 0;
            Field8 = 0;
            Field9 = 0;
            Field10 = 0;
            Field11 = 0;
            Field12 = 0;
            Field13 = 0;
            Field14 = 0;

            IsField2Set = false;
            IsField5Set = false;
            IsField8Set = false;
        }

        public PenaltyType PenaltyType
        {
            get
            {
                return penaltyType;
            }

            set
            {
                penaltyType = value;
            }
        }

        /// <summary>
        /// Gets the days the penalty applies to.
        /// </summary>
        public ReadOnlyCollection<DayOfWeek> DaysToApply
        {
            get
            {
                return new ReadOnlyCollection<DayOfWeek>(daysToApply);
            }
        }

        /// <summary>
        /// Adds a day on which the penalty is valid
        /// </summary>
        public void AddDay(DayOfWeek dayOfWeek)
        {
            if (!daysToApply.Contains(dayOfWeek))
            {
                daysToApply.Add(dayOfWeek);
            }
        }

        /// <summary>
        /// Determines whether the specified day is valid for the penalty
        /// </summary>
        public bool IsValidForDay(DayOfWeek dayOfWeek)
        {
            return daysToApply.Contains(dayOfWeek);
        }

        /// <summary>
        /// Sets the penalty so that it is valid on all days of the week
        /// </summary>
        public void SetIsValidEveryDay()
        {
            daysToApply.Clear();
            AddDay(DayOfWeek.Friday);
            AddDay(DayOfWeek.Monday);
            AddDay(DayOfWeek.Saturday);
            AddDay(DayOfWeek.Sunday);
            AddDay(DayOfWeek.Thursday);
            AddDay(DayOfWeek.Tuesday);
            AddDay(DayOfWeek.Wednesday);
        }

        /// <summary>
        /// Sets the penalty so that it is valid every weekday
        /// </summary>
        public void SetIsValidEveryWeekDay()
        {
            daysToApply.Clear();
            AddDay(DayOfWeek.Friday);
            AddDay(DayOfWeek.Monday);
            AddDay(DayOfWeek.Thursday);
            AddDay(DayOfWeek.Tuesday);
            AddDay(DayOfWeek.Wednesday);
        }

        /// <summary>
        /// Sets if the day is valid for the penalty
        /// </summary>
        public void AddDay(DayOfWeek dayOfWeek, bool isWorking)
        {
            if (isWorking)
            {
                AddDay(dayOfWeek);
            }
            else
            {
                RemoveDay(dayOfWeek);
            }
        }

        /// <summary>
        /// Sets that the day is no longer valid for the penalty
        /// </summary>
        public void RemoveDay(DayOfWeek dayOfWeek)
        {
            daysToApply.Remove(dayOfWeek);
        }

        /// <summary>
        /// Removes all days to apply
        /// </summary>
        public void ClearDays()
        {
            daysToApply.Clear();
        }

        /// <summary>
        /// Gets the item code.
        /// </summary>
        public string ItemCode
        {
            get
            {
                return itemCode;
            }
            set
            {
                itemCode = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }

        /// <summary>
        ///  Gets or sets a value indicating whether this instance is a superannuation guarantee
        /// </summary>
        public bool IsSuperGuarantee
        {
            get
            {
                return isSuperGuarantee;
            }
            set
            {
                isSuperGuarantee = value;
            }
        }

        /// <summary>
        /// The description of the penalty
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the penalty or allowance is paid out if the employee exceeds the gross wages
        /// </summary>
        public bool IsPaidIfGrossExceeded
        {
            get
            {
                return paidIfGrossExceeded;
            }
            set
            {
                paidIfGrossExceeded = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the penalty or allowance is paid out if the shift is not rostered
        /// </summary>
        public bool IsPaidIfNotRostered
        {
            get
            {
                return padIfNotRostered;
            }
            set
            {
                padIfNotRostered = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is pro rata tax.
        /// </summary>
        public bool IsProRataTax
        {
            get
            {
                return isProRataTax;
            }
            set
            {
                isProRataTax = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a deduction.
        /// </summary>
        public bool IsDeduction
        {
            get
            {
                return isDeduction;
            }
            set
            {
                isDeduction = value;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Provides a string representation of this object.
        /// </summary>
        /// <returns>A string representation of this object.</returns>
        public override String ToString()
        {
            return String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                 "{0}",
                                 this.Description);
        }
        /// <summary>
        /// Returns a copy of this object.
        /// </summary>
        public object Clone()
        {
            Penalty copy = (Penalty)this.MemberwiseClone();
            copy.daysToApply = new Collection<DayOfWeek>(new List<DayOfWeek>(daysToApply));
            return copy;
        }

        #endregion

        /// <summary>
        /// Gets or sets the id of the penalty or allowance
        /// </summary>
        public Guid Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        #region UPDATE CE

        /// <summary>
        /// This number is used to determine which Database Server gets the most up to date
        /// data.  The Database server with the highest update number has its data
        /// accepted and updated over the others.
        /// </summary>
        public int UpdateNumber
        {
            get
            {
                return this.updateNumber;
            }
            set
            {
                updateNumber = value;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether units worked are exported as dollar amount at the configured <see cref="PenaltyType"/>.
        /// </summary>
        public bool IsUnitsExportedAsDollarAmount
        {
            get
            {
                return isUnitsExportedAsDollarAmount;
            }
            set
            {
                isUnitsExportedAsDollarAmount = value;
            }
        }

        private bool isUnitsExportedAsDollarAmount = false;
    }
}
