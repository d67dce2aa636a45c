/*
 * Holds a pay rate as plain data: a private Clear resets every field before any constructor
 * argument is applied, and the properties read and write those fields without checks.
 */
using System;


namespace Workforce.LorlaTor.Core
{
    public class WageEasyPayRate : ICloneable
    {

        private string _payRateKey;

        private DateTime _effectiveDate;

        private DateTime _displayDate;

        private DateTime _creationDate;

        private string _description;


        private decimal _amount;


	    public WageEasyPayRate()
        {
            Clear();
        }

        public WageEasyPayRate( string description )
        {
            // Clear must run first so it does not overwrite the description set just below; it
            // leaves empty strings, DateTime.MinValue dates and a zero amount instead of nulls.
            Clear();

            // A null argument is stored as given.
            this._description = description;
        }
        
        private void Clear()
        {
            _payRateKey = string.Empty;
            _effectiveDate =
            _displayDate =
            _creationDate = DateTime.MinValue;
            _description = string.Empty;
            _amount = 0.0M;
        }

        public string PayRateKey
        {
            get { return _payRateKey; }
            set { _payRateKey = value; }
        }

        public DateTime EffectiveDate
        {
            get { return _effectiveDate; }
            set { _effectiveDate = value; }
        }

        public DateTime DisplayDate
        {
            get { return _displayDate; }
            set { _displayDate = value; }
        }

        public DateTime CreationDate
        {
            get { return _creationDate; }
            set { _creationDate = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        public Object Clone()
        {
            // Strings are immutable and DateTime and decimal are value types, so this shallow copy
            // can be changed without affecting the original.
            return this.MemberwiseClone();
        }

        public override string ToString()
        {
            // Gives an empty string for a default instance.
            return this.Description;
        }


    }
}
