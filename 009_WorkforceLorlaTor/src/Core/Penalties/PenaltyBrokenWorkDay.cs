using System;

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// One range of a broken workday penalty: the allowance paid per day when the hours fall
    /// from HoursFrom to HoursTo.
    /// </summary>
    public class PenaltyBrokenWorkDay : ICloneable
    {
        #region Private Fields

        private double hoursFrom;
        private double hoursTo;
        private double allowancePerDay;

        #endregion

        #region Constructors

        public PenaltyBrokenWorkDay()
        {
        }

        public PenaltyBrokenWorkDay(double hoursFrom, double hoursTo, double allowancePerDay)
        {
            this.hoursFrom = hoursFrom;
            this.hoursTo = hoursTo;
            this.allowancePerDay = allowancePerDay;
        }

        #endregion

        #region Public Properties

        public double HoursFrom
        {
            get { return hoursFrom; }
            set { hoursFrom = value; }
        }

        public double HoursTo
        {
            get { return hoursTo; }
            set { hoursTo = value; }
        }

        public double AllowancePerDay
        {
            get { return allowancePerDay; }
            set { allowancePerDay = value; }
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
