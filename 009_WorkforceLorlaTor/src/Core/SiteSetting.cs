/*
 * Holds site-wide settings read through plain properties. StandardWorkingWeekNumber uses the
 * roster cycle start and the number of standard working weeks to find which week of the cycle a
 * date falls in.
 */
using System;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Core
{
	public class SiteSetting
	{
		private int id = 0;
		private DateTime validFromDate;
		private DateTime systemCheckDate;
		private int startDayOfWeek;
		private bool isSecurityEnabled;
		private int updateNumber;
		private int rosterCycleId;
		private DateTime rosterCycleStartDateTime;
		private int dayTypeIdNormal;
		private int dayTypeIdRDO;
		private int dayTypeIdPartDay;
		private decimal m_VLCPTHoursPerDay;
		private int no_StandardWorkingWeeks;

		#region Properties

		public int Id
		{
			get { return this.id; }
			set { this.id = value; }
		}
		public decimal VicLiquorClubPartTimeHoursPerDay{
			get {return m_VLCPTHoursPerDay;}
			set { m_VLCPTHoursPerDay = value;}
		}	

		public int UpdateNumber
		{
			get { return updateNumber; }
			set { updateNumber = value; }
		}

		public bool IsSecurityEnabled
		{
			get { return isSecurityEnabled; }
			set { isSecurityEnabled = value; }
		}

		public DateTime ValidFromDate
		{
			get { return validFromDate; }
			set { validFromDate = value; }
		}

		public DateTime SystemCheckDate
		{
			get { return systemCheckDate; }
			set { systemCheckDate = value; }
		}

		public int RosterCycleId
		{
			get { return rosterCycleId; }
			set { rosterCycleId = value; }
		}

		public DateTime RosterCycleStartDateTime
		{
			get { return rosterCycleStartDateTime; }
			set { rosterCycleStartDateTime = value; }
		}

		public int StartDayOfWeek
		{
			get { return startDayOfWeek; }
			set { startDayOfWeek = value; }
		}

		public int DayTypeIdNormal
		{
			get { return dayTypeIdNormal; }
			set { dayTypeIdNormal = value; }
		}

		public int DayTypeIdRosterDayOff
		{
			get { return dayTypeIdRDO; }
			set { dayTypeIdRDO = value; }
		}

		public int DayTypeIdPartDay
		{
			get { return dayTypeIdPartDay; }
			set { dayTypeIdPartDay = value; }
		}

		public int NoStandardWorkingWeeks
		{
			get { return no_StandardWorkingWeeks; }
			set { no_StandardWorkingWeeks = value; }
		}

		#endregion

		/// <summary>
		/// A count of 0 or 1 is returned unchanged. Otherwise the week starting six days before the
		/// date is measured from the cycle start, rounded up to whole weeks and mapped into the
		/// range 1 to n. Example: n = 2, start 1 Jan, date 22 Jan: 15 days, ceiling(15/7) = 3, 3 %
		/// 2 = 1, so week 2. A date 10 days before the start gives ceiling(-10/7) = -1, mapped to 2
		/// + (-1) + 1 = 2.
		/// </summary>
		public int StandardWorkingWeekNumber(DateTime date)
		{
			DateTime startDate = RosterCycleStartDateTime;
			int noStandardWorkingWeeks = NoStandardWorkingWeeks;
			if (noStandardWorkingWeeks != 1 && noStandardWorkingWeeks != 0)
			{
				DateTime startOfWeek = date.AddDays(-6);
				TimeSpan diffDateForWeek = startOfWeek - startDate;
				int rawDiffWeek = (int)Math.Ceiling((double)diffDateForWeek.Days / 7);
				int mappedWeek = rawDiffWeek % noStandardWorkingWeeks;
				if (mappedWeek > 0)
					noStandardWorkingWeeks = mappedWeek + 1;
				else if (mappedWeek < 0)
					noStandardWorkingWeeks = noStandardWorkingWeeks + mappedWeek + 1;
				else
					noStandardWorkingWeeks = 1;
			}

			// Results below 0 or above 4 throw, so a cycle longer than four weeks fails once it
			// maps past week four.
			if(noStandardWorkingWeeks < 0 || noStandardWorkingWeeks > 4)
				throw new ArgumentException("Invalid Standard Working Week");

			return noStandardWorkingWeeks;
		}
	}
}
