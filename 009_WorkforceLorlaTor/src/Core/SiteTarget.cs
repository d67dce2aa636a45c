/*
 * Holds an area's wage targets and its working days. The days are kept as seven flags indexed by
 * DayOfWeek, with Sunday at 0. The per-day methods, the DaysWorking list and the DaysOfOperation
 * bitmask all read and write that same array.
 */
using System;
using System.Collections.ObjectModel;

namespace Workforce.LorlaTor.Core
{
	public class SiteTarget
	{
		#region Public Properties

		public Guid Id
		{
			get { return id; }
			set { id = value; }
		}

		public Guid AreaId
		{
			get { return areaID; }
			set { areaID = value; }
		}

		public decimal TargetWageCostPercentage
		{
			get { return targetWageCostPercentage; }
			set { targetWageCostPercentage = value; }
		}

		public decimal TargetWageAmount
		{
			get { return targetWageAmount; }
			set { targetWageAmount = value; }
		}

		public TargetType TargetApplyTypeId
		{
			get { return targetApplyTypeId; }
			set { targetApplyTypeId = value; }
		}

		public int TargetAverageAge
		{
			get { return targetAvgAge; }
			set { targetAvgAge = value; }
		}

		/// <summary>
		/// The day is used directly as an array index, so a value outside 0 to 6 throws
		/// IndexOutOfRangeException.
		/// </summary>
		public bool IsWorkingOnDayOfWeek(DayOfWeek dayOfWeek)
		{
			return daysWorking[(int)dayOfWeek];
		}

		/// <summary>
		/// Builds a new read-only snapshot on each read, ordered Sunday to Saturday. Later changes
		/// to the flags do not show in a list already returned.
		/// </summary>
		public ReadOnlyCollection<System.DayOfWeek> DaysWorking
		{
			get
			{
				Collection<System.DayOfWeek> days = new Collection<System.DayOfWeek>();
				for (int i = 0; i < 7; ++i)
				{
					if (daysWorking[i])
					{
						days.Add((System.DayOfWeek)i);
					}
				}
				return new ReadOnlyCollection<System.DayOfWeek>(days);
			}
		}

		public void SetIsWorkingOnDayOfWeek(DayOfWeek dayOfWeek, bool isWorking)
		{
			daysWorking[(int)dayOfWeek] = isWorking;
		}

		/// <summary>
		/// Bit i is set when day i works. Example: Monday and Friday give 2 | 32 = 34. The setter
		/// reads only the low seven bits, so higher bits are ignored and 0 clears every day.
		/// </summary>
		public int DaysOfOperation
		{
			get
			{
				int ret = 0;
				if (daysWorking[0])
				{
					ret |= 1;
				}

				if (daysWorking[1])
				{
					ret |= 2;
				}

				if (daysWorking[2])
				{
					ret |= 4;
				}

				if (daysWorking[3])
				{
					ret |= 8;
				}
				if (daysWorking[4])
				{
					ret |= 16;
				}
				if (daysWorking[5])
				{
					ret |= 32;
				}
				if (daysWorking[6])
				{
					ret |= 64;
				}

				return ret;
			}
			set
			{
				daysWorking[0] = (value & 1) != 0;
				daysWorking[1] = (value & 2) != 0;
				daysWorking[2] = (value & 4) != 0;
				daysWorking[3] = (value & 8) != 0;
				daysWorking[4] = (value & 16) != 0;
				daysWorking[5] = (value & 32) != 0;
				daysWorking[6] = (value & 64) != 0;
			}
		}

		public bool SpecificEmployeeTypes
		{
			get { return specificEmployeeTypes; }
			set { specificEmployeeTypes = value; }
		}

		public int OperationalMinutes
		{
			get { return operationalMinutes; }
			set { operationalMinutes = value; }
		}

		public DateTime AreaStartOfDay
		{
			get { return areaStartOfDay; }
			set { areaStartOfDay = value; }
		}

		#endregion

		#region Private Data Members

		private Guid id = Guid.Empty;
		private Guid areaID = Guid.Empty;
		private decimal targetWageCostPercentage;
		private decimal targetWageAmount;
		private TargetType targetApplyTypeId;
		private int targetAvgAge;
		private DateTime areaStartOfDay = DateTime.MinValue;
		private bool specificEmployeeTypes;
		/// <summary>
		/// Exactly seven entries, one per DayOfWeek value, all false until set.
		/// </summary>
		private bool[] daysWorking = new bool[7];
		private int operationalMinutes;

		#endregion
	}
}
