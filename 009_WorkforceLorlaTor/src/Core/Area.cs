/*
 * Holds an area's settings: ids for the area, its site, its parent area and its group, plus names,
 * working-day boundaries, revenue links, employee types and child areas. The date methods share
 * one rule: the calendar date comes from the caller and the time of day from the stored
 * areaStartOfDay or areaEndOfDay. The stored dates matter only where EndOfDay and RosterDate
 * compare them. CurrentRosterDate applies RosterDate to the local clock. Clone makes a shallow
 * copy that shares its collections with the original.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace Workforce.LorlaTor.Core
{
	/// <summary>
	/// The debugger shows the Description text without quotes.
	/// </summary>
	[DebuggerDisplay("Area - {Description,nq}")]
	public class Area : ICloneable
	{
		#region Constants

		/// <summary>
		/// Number of working hours in a day
		/// </summary>
		public static readonly int MinWorkingHours = 1;

		/// <summary>
		/// Number of working hours in a day
		/// </summary>
		public static readonly int MaxWorkingHours = 36;

		/// <summary>
		/// The maximum budgeted wage cost for an area.
		/// </summary>
		public static readonly decimal MaxBudgetedWageCost = 1000000;

		#endregion

		#region Properties

		public Guid Id
		{
			get { return id; }
			set { id = value; }
		}

		public Guid SiteId
		{
			get { return siteId; }
			set { siteId = value; }
		}

		public Guid SuperAreaId
		{
			get { return superAreaId; }
			set { superAreaId = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public string Abbreviation
		{
			get { return abbreviation; }
			set { abbreviation = value; }
		}

		/// <summary>
		/// Get-only, so callers change the tree by adding to or removing from this collection. A
		/// clone shares the same instance.
		/// </summary>
		public Collection<Area> Children
		{
			get { return m_children; }
		}

		public Collection<RevenueStream> RevenueStreams
		{
			get { return m_revenueStreams; }
		}

		public RevenueSite RevenueSite
		{
			get
			{
				return m_revenueSite;
			}
			set { m_revenueSite = value; }
		}

		public RevenueLocation RevenueLocation
		{
			get
			{
				return m_revenueLocation;
			}
			set { m_revenueLocation = value; }
		}

		public AreaType AreaType
		{
			get { return areaType; }
			set { areaType = value; }
		}

		public GracePeriod GracePeriod
		{
			get { return gracePeriod; }
			set { gracePeriod = value; }
		}

		public bool IsActive
		{
			get { return isActive; }
			set { isActive = value; }
		}

		public bool IsSpecificEmployeeType
		{
			get { return isSpecifcEmployeeTypes; }
			set { isSpecifcEmployeeTypes = value; }
		}

		public IEnumerable<EmployeeType> EmployeeTypes
		{
			get { return m_employeeTypes; }
		}

		public void AddEmployeeType(EmployeeType employeeType)
		{
			m_employeeTypes.Add(employeeType);
		}

		/// <summary>
		/// This overload replaces the current list rather than appending to it: existing types are
		/// cleared first, then each given type is added through CollectionUtilities.AddRange.
		/// </summary>
		public void AddEmployeeType(IEnumerable<EmployeeType> employeeType)
		{
			m_employeeTypes.Clear();
			CollectionUtilities.AddRange<EmployeeType>(m_employeeTypes, employeeType);
		}

		public DateTime AreaStartOfDay
		{
			get { return areaStartOfDay; }
			set { areaStartOfDay = value; }
		}

		public DateTime AreaEndOfDay
		{
			get { return areaEndOfDay; }
			set { areaEndOfDay = value; }
		}

		public int OperationalMinutes
		{
			get { return operationalMinutes; }
			set { operationalMinutes = value; }
		}

		public int DaysOfOperation
		{
			get { return daysOfOperation; }
			set { daysOfOperation = value; }
		}

		public int RevenueNeutral
		{
			get { return revenueNeutral; }
			set { revenueNeutral = value; }
		}

		/// <summary>
		/// Depends on the local clock, so the same area can give different dates on successive
		/// reads.
		/// </summary>
		public DateTime CurrentRosterDate
		{
			get
			{
				return RosterDate(DateTime.Now);
			}
		}

		public Guid GroupId
		{
			get { return groupId; }
			set { groupId = value; }
		}

		public ProvisionType ProvisionType
		{
			get { return areaProvisionType; }
			set { areaProvisionType = value; }
		}

		#endregion

		#region Constructors

		public Area() : this(Guid.Empty, string.Empty)
		{
		}

		public Area(Guid id) : this(id, string.Empty)
		{
		}

		public Area(Guid id, string description)
		{
			Id = id;
			Description = description;
			GroupId = Guid.Empty;
		}

		/// <summary>
		/// Copies only id, description, abbreviation, site and group. Every other field keeps its
		/// initialiser default. A null argument throws before anything is set.
		/// </summary>
		public Area(SimpleArea area)
		{
			if (area == null) throw new ArgumentNullException("area");

			this.Id = area.Id;
			this.Description = area.Description;
			this.Abbreviation = area.Abbreviation;
			this.SiteId = area.SiteId;
			this.GroupId = area.GroupId;
		}

		#endregion

		/// <summary>
		/// The time comes from areaEndOfDay. If the stored end and start fall on different days of
		/// the year, the end is taken to be on the following calendar day. Example: start 1 Jan
		/// 10:00, end 2 Jan 02:00, onDay 5 Mar gives 6 Mar 02:00.
		/// </summary>
		public DateTime EndOfDay(DateTime onDay)
		{
			DateTime endOfDay = new DateTime(onDay.Year, onDay.Month, onDay.Day, areaEndOfDay.Hour, areaEndOfDay.Minute, areaEndOfDay.Second);
			if (areaEndOfDay.DayOfYear == areaStartOfDay.DayOfYear)
				return endOfDay;
			else
				return endOfDay.AddDays(1);
		}

		/// <summary>
		/// Seconds are kept but milliseconds are dropped, because the DateTime constructor takes
		/// whole seconds.
		/// </summary>
		public DateTime StartOfDay(DateTime onDay)
		{
			return new DateTime(onDay.Year, onDay.Month, onDay.Day, areaStartOfDay.Hour, areaStartOfDay.Minute, areaStartOfDay.Second);
		}

		/// <summary>
		/// Places the given time on areaStartOfDay's date and compares it with the start. A time
		/// before the start belongs to the previous roster day. Example: start 06:00, date 3 Mar
		/// 04:30 gives 2 Mar, and 3 Mar 07:00 gives 3 Mar. The result is always at midnight.
		/// </summary>
		public DateTime RosterDate(DateTime date)
		{
			DateTime d = new DateTime(areaStartOfDay.Year, areaStartOfDay.Month, areaStartOfDay.Day, date.Hour, date.Minute, date.Second);

			if (d.CompareTo(areaStartOfDay) < 0)
			{
				date = date.AddDays(-1);
			}

			return new DateTime(date.Year, date.Month, date.Day);
		}

		#region Methods

		#region Object Overrides

		public override string ToString()
		{
			return Description;
		}

		#endregion

		#region IClonable Implementation

		/// <summary>
		/// MemberwiseClone copies field references, so the Children, RevenueStreams and
		/// EmployeeTypes collections are shared between the clone and the original.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		#endregion

		#endregion

		#region Private Data Members

		private Guid id = Guid.Empty;
		private Guid siteId = Guid.Empty;
		private Guid superAreaId = Guid.Empty;
		private string description = string.Empty;
		private string abbreviation = string.Empty;
		/// <summary>
		/// Both day boundaries stay at DateTime.MinValue until set. With the start at MinValue no
		/// time compares earlier, so RosterDate never steps back a day.
		/// </summary>
		private DateTime areaStartOfDay = DateTime.MinValue;
		private DateTime areaEndOfDay = DateTime.MinValue;
		private GracePeriod gracePeriod = new GracePeriod();
		private Collection<Area> m_children = new Collection<Area>();
		private Collection<RevenueStream> m_revenueStreams = new Collection<RevenueStream>();
		private Collection<EmployeeType> m_employeeTypes = new Collection<EmployeeType>();
		private RevenueSite m_revenueSite = new RevenueSite();
		private RevenueLocation m_revenueLocation = new RevenueLocation();
		private AreaType areaType;
		private int revenueNeutral;
		private bool isActive;
		private bool isSpecifcEmployeeTypes;
		private int operationalMinutes;
		private int daysOfOperation;
		private Guid groupId;
		private ProvisionType areaProvisionType;

		#endregion
	}
}
