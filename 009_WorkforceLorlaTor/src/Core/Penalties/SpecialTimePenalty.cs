using System;

namespace Workforce.LorlaTor.Core.Penalties
{
	/// <summary>
	/// Used to represent an penalty on a shift
	/// </summary>
	public class SpecialTimePenalty:AbstractPenaltyAdaptor
	{
		private BreakTimeBasedOnMethod	paidMethod	= BreakTimeBasedOnMethod.DollarPerHourOfPartTherof;
		private int						startTime;
		private int						endTime;
		private decimal					hourAllowance;
		private double					minimumAllowanceIfEntireShiftWorked;
		private double					minimumAllowanceIfEntireShiftNotWorked;
		private bool					addToOrdinaryTimes;
		private bool					isRoundUpEnabled;
		
		public SpecialTimePenalty(Penalty penalty) : base (penalty)
		{
 			StartTime = Convert.ToInt32(penalty.Field1);
			EndTime = Convert.ToInt32(penalty.Field2);
			HourAllowance = Convert.ToDecimal(penalty.Field3);
			MinimumAllowanceIfEntireShiftWorked = penalty.Field4;
			MinimumAllowanceIfEntireShiftNotWorked = penalty.Field5;

			if(penalty.Field10 == 1)
			{
				paidMethod = BreakTimeBasedOnMethod.PercentOfBaseHourlyRateOrPartTherof;
			}

			isRoundUpEnabled = (penalty.Field11 == 0);

			if(penalty.Field6 == 0)
				addToOrdinaryTimes = false;
			else
				addToOrdinaryTimes = true;
		}


		/// <summary>
		/// Specifies whether the meal allowance should be calculated on the percentage of base hourly rate, or the percentage of the BreakTime part therof
		/// </summary>
		public BreakTimeBasedOnMethod PaidMethod
		{
			get { return paidMethod; }
			set
			{
				paidMethod = value;
				if(paidMethod == BreakTimeBasedOnMethod.PercentOfBaseHourlyRateOrPartTherof)
					Field10 = 1;
				else
					Field10 = 0;
			}
		}

		/// <summary>
		/// Does this penalty round the units up to the next full unit ??
		/// </summary>
		public bool IsRoundupEnabled
		{
			get { return isRoundUpEnabled; }
			set
			{
				isRoundUpEnabled = value;
				if(isRoundUpEnabled)
				{
					Field11 = 0;
				}
				else
				{
					Field11 = -1;
				}
			}
		}
		
		public int EndTime
		{
			get{return endTime;}
			set{endTime = value; Field2 = value;}
		}

		public int StartTime
		{
			get{return startTime;}
			set{startTime = value; Field1 = value;}
		}

		public decimal HourAllowance
		{
			get{return hourAllowance;}
			set{hourAllowance = value; Field3=Convert.ToDouble(value);}
		}

		public double MinimumAllowanceIfEntireShiftWorked
		{
			get{return minimumAllowanceIfEntireShiftWorked;}
			set{minimumAllowanceIfEntireShiftWorked = value; Field4=value;}
		}

		public double MinimumAllowanceIfEntireShiftNotWorked
		{
			get{return minimumAllowanceIfEntireShiftNotWorked;}
			set{minimumAllowanceIfEntireShiftNotWorked=value; Field5=value;}
		}

		public bool AddToOrdinaryTimes
		{
			get{return addToOrdinaryTimes;}
			set{addToOrdinaryTimes=value; if(value) Field6 = 1; else Field6 = 0;}
		}


		/// <summary>
		/// Returns the start time as a DateTime
		/// </summary>
		/// <param name="date">The date to encode the given time with.  Only day, month and year will be respected.  The other params will be the results returned to the caller.</param>
		/// <returns>The start time of this penalty as a DateTime with the passed in date</returns>
		public DateTime EncodeStartTime(DateTime date)
		{
			return DateUtilities.EncodeTime(date, startTime);
		}

		/// <summary>
		/// Returns the end time as a DateTime
		/// </summary>
		/// <param name="date">The date to encode the given time with.  Only day, month and year will be respected.  The other params will be the results returned to the caller.</param>
		/// <returns>The end time of this penalty as a DateTime with the passed in date</returns>
		public DateTime EncodeEndTime(DateTime date)
		{
			return DateUtilities.EncodeTime(date, endTime);
		}
	}
}
