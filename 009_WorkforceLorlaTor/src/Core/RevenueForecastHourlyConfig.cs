/*
 * Holds one hourly revenue forecast setting: the historical method it is based on, an optional
 * chosen week, and a single percentage adjustment switched on by IsRevenueAdjusted.
 * CalculateAdjustedAmount applies that percentage to a base figure. The two
 * Is...HistoricalAdjustment methods sort the method into single-week or averaging groups in the
 * same way as the daily setting.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class RevenueForecastHourlyConfig : ICloneable
    {
        #region Constructors

        /// <summary>
        /// Uses an empty description, so ToString gives empty text instead of null on a
        /// default-built config.
        /// </summary>
        public RevenueForecastHourlyConfig()
            : this(string.Empty)
        {
        }

        public RevenueForecastHourlyConfig(string description)
        {
            Description = description;
        }

        #endregion

        #region Members

        private Guid _id;
        private Guid _groupId;
        private string _description;
        private RevenueForecastMethodType _basedOnMethod;
        private DateTime _basedOnWeekendingDate;
        private bool _isDerivedFromActuals;
        private bool _isRevenueAdjusted;
        private decimal _adjustmentAmount;

        #endregion

        #region Methods

        /// <summary>
        /// Calculates the amount adjusted by configured value.
        /// The result is what the original amount will be changed to. ie. How much.
        /// </summary>
        /// <param name="amount">Amount.</param>
        public decimal CalculateAdjustedAmount(decimal amount)
        {
            // There is no fixed-amount option here, so AdjustmentAmount is always read as a
            // percentage; e.g. 150 with 20 gives 150 + 30 = 180, and with -20 gives 120.
            if (IsRevenueAdjusted)
            {
                return amount + (amount * (AdjustmentAmount / 100));
            }
            // no adjustment
            return amount;
        }

        /// <summary>
        /// Determines whether this instance is a fixed historical adjustment.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is a fixed historical adjustment; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFixedHistoricalAdjustment()
        {
            // True only for the four methods that take one specific week; everything else,
            // including the averages, gives false.
            switch (BasedOnMethod)
            {
                case RevenueForecastMethodType.LastWeek:
                case RevenueForecastMethodType.LastMonthSameWeek:
                case RevenueForecastMethodType.LastYearSameWeek:
                case RevenueForecastMethodType.ChosenWeek:

                    return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance is an average historical adjustment.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is an average historical adjustment; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAverageHistoricalAdjustment()
        {
            // True only for the three averaging methods; no method belongs to both this group and
            // the single-week one.
            switch (BasedOnMethod)
            {
                case RevenueForecastMethodType.LastMonthAverage:
                case RevenueForecastMethodType.LastYearAverage:
                case RevenueForecastMethodType.ThisYearToDateAverage:

                    return true;
            }

            return false;
        }

        #endregion

        #region Properties

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Guid GroupId
        {
            get { return _groupId; }
            set { _groupId = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public RevenueForecastMethodType BasedOnMethod
        {
            get { return _basedOnMethod; }
            set { _basedOnMethod = value; }
        }

        /// <summary>
        /// Only configured for date if method is ChosenWeek.
        /// </summary>
        public DateTime BasedOnWeekendingDate
        {
            get { return _basedOnWeekendingDate; }
            set { _basedOnWeekendingDate = value; }
        }

        public bool IsDerivedFromActuals
        {
            get { return _isDerivedFromActuals; }
            set { _isDerivedFromActuals = value; }
        }

        /// <summary>
        /// When false, AdjustmentAmount is kept but has no effect on CalculateAdjustedAmount.
        /// </summary>
        public bool IsRevenueAdjusted
        {
            get { return _isRevenueAdjusted; }
            set { _isRevenueAdjusted = value; }
        }

        public decimal AdjustmentAmount
        {
            get { return _adjustmentAmount; }
            set { _adjustmentAmount = value; }
        }

        #endregion

        #region Overridden Methods
        public override string ToString()
        {
            return Description;
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies every field, and since all of them are value types or an
        /// immutable string, the clone can be changed without touching the source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
