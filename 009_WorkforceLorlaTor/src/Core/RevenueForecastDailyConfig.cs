/*
 * Holds one daily revenue forecast setting: the historical method it is based on, an optional
 * chosen week, an adjustment by fixed amount or by percentage, and the days of the week it covers.
 * CalculateAdjustedAmount applies the adjustment to a base figure, and the two
 * Is...HistoricalAdjustment methods sort the method into single-week or averaging groups.
 * LongDescription renders the whole setting as one line of text. The day flags live in a
 * seven-slot array indexed by DayOfWeek, and callers can read or write them one day at a time, as
 * a list, or packed into the DaysToApply bitmask.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Workforce.LorlaTor.Core
{
    public class RevenueForecastDailyConfig : ICloneable
    {
        #region Constructors

        /// <summary>
        /// Chains to the description constructor with an empty string, so a default-built config
        /// shows empty text rather than null.
        /// </summary>
        public RevenueForecastDailyConfig()
            : this(string.Empty)
        {
        }

        public RevenueForecastDailyConfig(string description)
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
        private decimal _basedOnThisChosenAmount;
        private bool _isDerivedFromActuals;
        /// <summary>
        /// Holds one flag per day, indexed by the numeric DayOfWeek value from Sunday 0 to Saturday
        /// 6; all start false, so a new config covers no days.
        /// </summary>
        private bool[] daysWorking = new bool[7];
        private bool _isRevenueAdjustedByPercentage;
        private bool _isRevenueAdjustedByFixedAmount;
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
            // The fixed amount is checked first, so if both flags are set the percentage is
            // ignored; e.g. amount 200 with AdjustmentAmount 10 gives 210 as fixed or 220 as
            // percentage.
            if (IsRevenueAdjustedByFixedAmount)
            {
                return amount + AdjustmentAmount;
            }
            else if (IsRevenueAdjustedByPercentage)
            {
                // AdjustmentAmount is read as a whole percentage, so -5 on 400 gives 400 + 400 *
                // -0.05 = 380.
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
            // ChosenWeek sits with the single-week methods; any method not listed, including the
            // averages, gives false.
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
            // This group is disjoint from the single-week group, so no method is in both; a method
            // in neither group gives false from both checks.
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

        /// <summary>
        /// Starts with the method's display text from the type converter for
        /// RevenueForecastMethodType, then adds the chosen week date and a signed adjustment; e.g.
        /// ChosenWeek with a -12.5 percentage adds the date, then " - 12.50%".
        /// </summary>
        public string LongDescription
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(TypeDescriptor.GetConverter(BasedOnMethod)
                    .ConvertToString(BasedOnMethod));

                // Add a date, ONLY if Specific Week is selected
                if (BasedOnMethod == RevenueForecastMethodType.ChosenWeek)
                {
                    sb.Append(" ").Append(BasedOnWeekendingDate.ToShortDateString());
                }

                // A zero adjustment adds nothing whichever flag is set, and the sign is written on
                // its own so the amount itself prints as its absolute value.
                if (AdjustmentAmount != 0)
                {
                    // Fixed is tested before percentage, as in CalculateAdjustedAmount, so the
                    // text describes the adjustment that is actually applied.
                    if (IsRevenueAdjustedByFixedAmount)
                    {
                        if (AdjustmentAmount < 0)
                        {
                            sb.Append(" - ");
                        }
                        else
                        {
                            sb.Append(" + ");
                        }

                        // The c format uses the current culture's currency symbol and decimal
                        // places.
                        sb.AppendFormat("{0:c}", Math.Abs(AdjustmentAmount));
                    }
                    else if(IsRevenueAdjustedByPercentage)
                    {
                        if (AdjustmentAmount < 0)
                        {
                            sb.Append(" - ");
                        }
                        else
                        {
                            sb.Append(" + ");
                        }

                        // Divides by 100 because the % in the custom format multiplies by 100
                        // again; a stored 7.5 prints as 7.50%.
                        sb.AppendFormat("{0:0.00%}", Math.Abs(AdjustmentAmount / 100));
                    }
                }

                return sb.ToString();
            }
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

        public decimal BasedOnThisChosenAmount
        {
            get { return _basedOnThisChosenAmount; }
            set { _basedOnThisChosenAmount = value; }
        }

        public bool IsDerivedFromActuals
        {
            get { return _isDerivedFromActuals; }
            set { _isDerivedFromActuals = value; }
        }

        public bool IsRevenueAdjustedByPercentage
        {
            get { return _isRevenueAdjustedByPercentage; }
            set { _isRevenueAdjustedByPercentage = value; }
        }

        public bool IsRevenueAdjustedByFixedAmount
        {
            get { return _isRevenueAdjustedByFixedAmount; }
            set { _isRevenueAdjustedByFixedAmount = value; }
        }

        public decimal AdjustmentAmount
        {
            get { return _adjustmentAmount; }
            set { _adjustmentAmount = value; }
        }

        /// <summary>
        /// Packs the day flags into bits, with Sunday as 1 and each later day doubling up to
        /// Saturday as 64; Monday to Friday gives 2+4+8+16+32 = 62.
        /// </summary>
        public int DaysToApply
        {
            get
            {
                Int32 days = 0;
                if (daysWorking[(int)DayOfWeek.Sunday])
                {
                    days |= 1;
                }

                if (daysWorking[(int) DayOfWeek.Monday])
                {
                    days |= 2;
                }

                if (daysWorking[(int)DayOfWeek.Tuesday])
                {
                    days |= 4;
                }

                if (daysWorking[(int)DayOfWeek.Wednesday])
                {
                    days |= 8;
                }

                if (daysWorking[(int)DayOfWeek.Thursday])
                {
                    days |= 16;
                }

                if (daysWorking[(int)DayOfWeek.Friday])
                {
                    days |= 32;
                }

                if (daysWorking[(int)DayOfWeek.Saturday])
                {
                    days |= 64;
                }

                return days;
            }
            // Sets all seven days at once from the same bit layout, so days whose bits are clear
            // are switched off and bits above 64 are ignored; e.g. 65 turns on Sunday and Saturday
            // only.
            set
            {
                daysWorking[(int)DayOfWeek.Sunday] = (value & 1) != 0;
                daysWorking[(int)DayOfWeek.Monday] = (value & 2) != 0;
                daysWorking[(int)DayOfWeek.Tuesday] = (value & 4) != 0;
                daysWorking[(int)DayOfWeek.Wednesday] = (value & 8) != 0;
                daysWorking[(int)DayOfWeek.Thursday] = (value & 16) != 0;
                daysWorking[(int)DayOfWeek.Friday] = (value & 32) != 0;
                daysWorking[(int)DayOfWeek.Saturday] = (value & 64) != 0;
            }
        }

        /// <summary>
        /// Indexes the flag array directly, so a DayOfWeek value outside 0 to 6 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public bool IsForecastedForDayofWeek(DayOfWeek dayOfWeek)
        {
            return daysWorking[(int)dayOfWeek];
        }

        public void SetIsWorkingOnDayOfWeek(DayOfWeek dayOfWeek, bool isForecasted)
        {
            daysWorking[(int)dayOfWeek] = isForecasted;
        }

        /// <summary>
        /// Builds a new list on each read, in Sunday-to-Saturday order, so changing the list does
        /// not change the flags.
        /// </summary>
        public IEnumerable<DayOfWeek> ForecastDays
        {
            get
            {
                List<DayOfWeek> ret = new List<DayOfWeek>();
                for(int i = 0; i < 7; ++i)
                {
                    if(daysWorking[i])
                    {
                        ret.Add((DayOfWeek)i);
                    }
                }
                return ret;
            }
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
        /// MemberwiseClone copies field values and the daysWorking array is copied as well, so a
        /// day change on either one does not show in the other, and the other fields are independent.
        /// </summary>
        public object Clone()
        {
            RevenueForecastDailyConfig clone = (RevenueForecastDailyConfig)this.MemberwiseClone();
            clone.daysWorking = (bool[])daysWorking.Clone();
            return clone;
        }

        #endregion
    }
}
