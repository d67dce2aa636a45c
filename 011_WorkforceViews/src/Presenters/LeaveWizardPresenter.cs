/*
 * Drives a modal dialog that edits one leave record across one or more dates. The Edit overloads
 * all funnel into DoEdit, which clones the leave, picks a default area, fills the view through
 * SetupView and shows it. It returns the edited copy only when the view's Display reports
 * acceptance. While the dialog is open the view calls the public Set methods, and most of them
 * write the change to both the view and the cloned leave, recalculate leave hours and refresh the
 * summary. The m_updating flag, raised only inside SetupView, makes those setters ignore calls
 * made while the view is being filled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.Views.Presenters
{
  public class LeaveWizardPresenter : IDisposable
	{
    private IAreaManager a_mngr;				  // Area manager to service presenter
    private ILeaveView m_view;					  // View to manage
    private IEmployeeManager mEmployeeManager; // Employee manager to service presenter
    private IDayTypeManager m_dayTypeManager;	// Day type manager to service presenter
    private IConfiguration m_configuration;		// Configuration
    private Employee m_employee;				      // Employee we are applying leave
    /// <summary>
    /// Dates the leave applies to. DoEdit replaces the list with a fresh copy, and SetLeaveCode
    /// reads its first and last entries.
    /// </summary>
    private List<DateTime> m_leaveDate = new List<DateTime>();	// List of dates for leave
    /// <summary>
    /// A clone of the leave passed to Edit, so changes made in the dialog do not touch the caller's
    /// object unless the returned copy is used.
    /// </summary>
    private Leave m_leave;						        // The leave to apply
    /// <summary>
    /// Holds either the fixed area passed to Edit or the employee's default area. It is the
    /// fallback whenever the view has no area selected.
    /// </summary>
    private Area m_default;						      // The default site/area
    /// <summary>
    /// Filled in SetupView from the last finalised week for the employee's default area group.
    /// SetLeaveCode counts future accrual from this date unless the entitlement starts later.
    /// </summary>
    private DateTime m_lastWeekending = DateTime.MinValue;  // The last weekending date the system had 
    private List<EmployeeLeaveBalance> mLeaveBalances = new List<EmployeeLeaveBalance>(); // The employee's leave balances
    /// <summary>
    /// SetupView keeps only the entitlements with an accrual rule type here.
    /// </summary>
    private List<EmployeeLeaveEntitlement> mEntitlements = new List<EmployeeLeaveEntitlement>();   // The employee's leave entitlements
    /// <summary>
    /// True only while SetupView fills the view. Public setters that check it return without doing
    /// anything while it is set.
    /// </summary>
    private bool m_updating;					        // Are we applying updated settings
  		
		/// <summary>
		/// Initializes a new instance of the Leave Wizard Presenter class.
		/// </summary>
		/// <param name="view">The view the presenter is to manage.</param>
		/// <param name="manager">The area manager to service it.</param>
		/// <param name="dayTypeManager">The day type manager to service it.</param>
		/// <param name="employeeManager">The employee manager to service it.</param>
		/// <param name="configuration">The configuration to apply.</param>
		public LeaveWizardPresenter(ILeaveView view, IAreaManager manager, IDayTypeManager dayTypeManager, 
      IEmployeeManager employeeManager, IConfiguration configuration)
		{
      // Every dependency is required, and a null argument throws ArgumentNullException.
      if (manager == null) throw new ArgumentNullException("manager");
      a_mngr = manager;
      if (view == null) throw new ArgumentNullException("view");
      m_view = view;
      if (dayTypeManager == null) throw new ArgumentNullException("daytypeManager");
      m_dayTypeManager = dayTypeManager;
			if (configuration == null) throw new ArgumentNullException("configuration");
			m_configuration = configuration;
      if (employeeManager == null) throw new ArgumentNullException("employeeManager");
      mEmployeeManager = employeeManager;
		}

    private void BeginUpdate()
    {
      m_updating = true;
    }

    private void EndUpdate()
    {
      m_updating = false;
    }

    private void UpdateSummary()
    {
      // The summary is cleared first, so with no leave the view is left blank. Otherwise it shows
      // the leave's description for the employee and all selected dates.
      m_view.UpdateSummary(string.Empty);

      if (m_leave != null)
      {
        m_view.UpdateSummary(m_leave.Description(m_employee, m_leaveDate));
      }
    }

    private void SetupView()
    {
      // The finally block clears m_updating even if a manager call throws, so the setters are
      // never left disabled.
      BeginUpdate();
      try
      {
        SetupDayType();
        SetupArea();
        m_view.IsFullDayLeave = true;
        m_view.IsLeavePaid = false;

        m_view.Text = string.Format("Leave Wizard: {0}", m_employee);

        // Entitlements and the last finalised weekending are resolved here and cached for
        // SetLeaveCode, which this method calls further down.
        ILeaveEntitlementManager mngr = IoC.Resolve<ILeaveEntitlementManager>();
        mEntitlements.Clear();
        mEntitlements.AddRange(mngr.RetrieveLeaveEntitlements(m_employee).Where(o => (o.Entitlement.RuleType == LeaveEntitlementRuleType.Accrual)));

        IWeeklyStatusManager wsManager = IoC.Resolve<IWeeklyStatusManager>();
        m_lastWeekending = wsManager.RetrieveLastFinalised(m_employee.DefaultArea.GroupId);

        DayOfWeek startDayOfWeek = m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek);
        m_view.StartDayOfWeek = startDayOfWeek;
        // The paid-in week defaults to the current week's weekending. It is replaced only when the
        // leave carries its own non-MinValue date.
        DateTime weekending = DateUtilities.Weekending(DateTime.Now, startDayOfWeek);
        m_view.LeavePaidInWeek = weekending;
        m_view.IsPaidInAdvance = false;
        if (m_leave != null)
        {
          // With several dates the view switches to multi-date mode and no single LeaveDate is
          // set. One date is shown directly, and an empty list gives DateTime.MinValue through
          // FirstOrDefault.
          if (m_leaveDate.Count() > 1)
          {
            m_view.IsForMultipleDates = true;
          }
          else
          {
            m_view.LeaveDate = m_leaveDate.FirstOrDefault();
          }
          m_view.IsEmployeeOnLeave = m_leave.DayType.IsLeave;
          m_view.IsPaidInAdvance = m_leave.IsPaidInAdvance;

          if (m_leave.IsPaidInWeekending != DateTime.MinValue)
          {
            m_view.LeavePaidInWeek = m_leave.IsPaidInWeekending;
          }

          if (m_leave.DayType.IsLeave)
          {
            // For a leave day type this also loads the balance, planned and future-accrual figures
            // into the view.
            SetLeaveCode(m_leave.DayType);
          }

          // If full day has not been specified then look at start/end times
          if (!m_leave.IsFullDay)
          {
            // A leave not marked full day is treated as full day when both times are zero. For
            // example, StartTime 0 and EndTime 0 set IsFullDay to true.
            m_leave.IsFullDay = (m_leave.StartTime == 0) && (m_leave.EndTime == 0);
          }

          // Default area with no times so use the area trade times
          if (m_default.Id != Guid.Empty && m_leave.StartTime == 0 && m_leave.EndTime == 0)
          {
            // A leave without times, together with a known default area, shows the area's trading
            // window on today's date: from start of day to start of day plus OperationalMinutes.
            m_view.StartLeave = DateUtilities.EncodeTime(DateTime.Now, DateUtilities.DecodeTime(m_default.AreaStartOfDay));
            m_view.EndLeave = DateUtilities.EncodeTime(DateTime.Now, DateUtilities.DecodeTime(m_default.AreaStartOfDay.AddMinutes(m_default.OperationalMinutes)));
          }
          else
          {
            m_view.StartLeave = DateUtilities.EncodeTime(DateTime.Now, m_leave.StartTime);
            m_view.EndLeave = DateUtilities.EncodeTime(DateTime.Now, m_leave.EndTime);
          }

          // Make sure end is after start
          if (m_view.EndLeave < m_view.StartLeave)
          {
            // An end earlier than the start is taken to cross midnight and moves to the next day.
            // For example, 22:00 to 06:00 becomes 22:00 today to 06:00 tomorrow.
            m_view.EndLeave = m_view.EndLeave.AddDays(1);
          }

          m_view.IsFullDayLeave = m_leave.IsFullDay;
          m_view.IsLeavePaid = m_leave.IsPaid;
          // A leave with no area gets separate clones of the default area for the view and the
          // leave, so editing one does not alter the other. With no default area, the view is left
          // without an area.
          if (m_leave.Area.Id == Guid.Empty)
          {
            if (m_default.Id != Guid.Empty)
            {
              m_view.Area = (Area)m_default.Clone();
              m_leave.Area = (Area)m_default.Clone();
            }
            else
            {
              m_view.Area = null;
            }
          }
          else
          {
            m_view.Area = (Area)m_leave.Area.Clone();
          }
          m_view.IsCertificateRequired = m_leave.IsCertificateRequired;

          // Hours and summary are computed last, once the times, full-day flag and area are
          // settled.
          m_view.SetLeaveHours(CalculateLeaveHours());
          UpdateSummary();
        }
      }
      finally
      {
        EndUpdate();
      }
    }

    private decimal RetrieveLeaveHours(DateTime calendarDate)
    {
      // Gets the employee's standard rostered hours for one date. The category is Normal unless
      // the employee's calendar assigns one for that date. The method then finds the roster-cycle
      // week the date falls in and asks the working hours manager for that week's hours.
      WorkingHoursCategory category = WorkingHoursCategory.Normal;

      // Get any calendar employee working hours category
      ICalendarManager mngr = IoC.Resolve<ICalendarManager>();
      CalendarEmployee ce = mngr.RetrieveEmployeeCalendar(m_employee.Id, calendarDate);
      if (ce != null && ce.Category.Id != Guid.Empty)
      {
        category = ce.Category;
      }

      // From that calculate the standard hours from the roster cyclecount.
      DayOfWeek startDayOfWeek = m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek);
      // Without a configured roster cycle start, 1 January 1950 is the base for week numbering.
      // The standard working week count defaults to 1.
      DateTime systemStartDate = m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate, new DateTime(1950, 01, 01));
      int sdaysOff = m_configuration.GetInt(SiteSettingConfigSwitches.StandardWorkingWeekCount, 1);

      // The date is mapped to its weekending first, so every day of the same week gets the same
      // standard week number.
      DateTime rosterweek = DateUtilities.Weekending(calendarDate, startDayOfWeek);

      int standardWeek = DateUtilities.StandardWeekNumber(rosterweek, systemStartDate, sdaysOff, startDayOfWeek);

      // The standard week number is folded into the employee's own WeekCycleCount to pick the
      // roster week.
      int rosterCycle = DateUtilities.StandardWeekToRosterCycle((int)m_employee.WorkingHours.WeekCycleCount, standardWeek);

      IWorkingHoursManager wrkMngr = IoC.Resolve<IWorkingHoursManager>();
      return wrkMngr.CalculateEmployeeStandardHours(m_employee, calendarDate, category, true, rosterCycle);
    }

    private decimal CalculateLeaveHours()
    {
      // Unpaid leave always gives 0 hours. Paid full-day leave sums the rostered hours of each
      // date. Paid part-day leave adds the same StartTime-to-EndTime span for each date, so three
      // dates give three times one day's span.
      decimal hours = 0;

      if (m_leave.IsPaid)
      {
        if (m_leave.IsFullDay)
        {
          foreach (DateTime dt in m_leaveDate)
          {
            hours += RetrieveLeaveHours(dt);
          }
        }
        else
        {
          RosterTimeSpan span;
          foreach (DateTime dt in m_leaveDate)
          {
            span = new RosterTimeSpan(m_leave.StartTime, m_leave.EndTime, dt);
            hours += (decimal)span.Duration.TotalHours;
          }
        }
      }
      return hours;
    }

    public void SetLeavePaidInWeekending(DateTime weekending)
    {
      if (!m_updating)
      {
        // Only the paid-in week changes here, so hours are not recalculated.
        m_view.LeavePaidInWeek = weekending;
        if (m_leave != null)
        {
          m_leave.IsPaidInWeekending = weekending;
        }
        UpdateSummary();
      }
    }

    public void SetIsPaidInAdvance(bool isPaidInAdvance)
    {
      if (!m_updating)
      {
        m_view.IsPaidInAdvance = isPaidInAdvance;
        if (m_leave != null)
        {
          m_leave.IsPaidInAdvance = isPaidInAdvance;
        }
        UpdateSummary();
      }
    }

    public void SetLeavePaid(bool value)
    {
      if (!m_updating)
      {
        m_view.IsLeavePaid = value;
        if (m_leave != null)
        {
          m_leave.IsPaid = value;
        }
        // Turning pay off also resets the area to a clone of the default through
        // SetNotAvailableArea. Hours are then recalculated, and unpaid leave counts as zero.
        if (!value)
        {
          // No pay so set leave to not available
          SetNotAvailableArea(m_default);
        }

        m_view.SetLeaveHours(CalculateLeaveHours());

        UpdateSummary();
      }
    }

    public void SetLeaveStart(DateTime value)
    {
      if (!m_updating)
      {
        if (!m_view.IsFullDayLeave)
        {
          // For part-day leave, a start outside the area's trading window raises a warning. The
          // start is then replaced by the area's start of day on today's date, using the default
          // area when the view has none.
          if (!IsWithinAreaTradeTimes(value, m_view.EndLeave))
          {
            MessageBox.Show("Start time is outside of Area trade times for the day.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            value = (m_view.Area ?? m_default).StartOfDay(DateTime.Now);
          }
        }
        m_view.StartLeave = value;
        if (m_leave != null)
        {
          // The accepted value is stored in the view and, decoded to the leave's time format, as
          // StartTime.
          m_leave.StartTime = DateUtilities.DecodeTime(value);
        }
        m_view.SetLeaveHours(CalculateLeaveHours());
        UpdateSummary();
      }
    }

    public void SetLeaveEnd(DateTime value)
    {
      if (!m_updating)
      {
        if (!m_view.IsFullDayLeave)
        {
          // Same rule as SetLeaveStart, applied to the end.
          if (!IsWithinAreaTradeTimes(m_view.StartLeave, value))
          {
            MessageBox.Show("End time is outside of Area trade times for the day.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // An out-of-window end becomes the area's start of day plus OperationalMinutes.
            value = (m_view.Area ?? m_default).AreaStartOfDay.AddMinutes((m_view.Area ?? m_default).OperationalMinutes);
          }
        }
        m_view.EndLeave = value;
        if (m_leave != null)
        {
          m_leave.EndTime = DateUtilities.DecodeTime(value);
        }
        m_view.SetLeaveHours(CalculateLeaveHours());
        UpdateSummary();
      }
    }

    public void SetIsFullDayLeave(bool value)
    {
      if (!m_updating)
      {
        m_view.IsFullDayLeave = value;
        if (m_leave != null)
        {
          m_leave.IsFullDay = value;
          // Switching to part day copies the times shown in the view into the leave, so the hour
          // calculation below uses them.
          if (!value)
          {
            // Default the start and end to the values in the view
            m_leave.StartTime = DateUtilities.DecodeTime(m_view.StartLeave);
            m_leave.EndTime = DateUtilities.DecodeTime(m_view.EndLeave);
          }
        }
        m_view.SetLeaveHours(CalculateLeaveHours());
        UpdateSummary();
      }
    }

    public void SetEmployeeOnLeave(bool value)
    {
      if (!m_updating)
      {
        m_view.IsEmployeeOnLeave = value;
        // Clearing the on-leave flag resets the leave to a day type with Id 0, the default area's
        // trading window, part day and unpaid. Start and end are set before the full-day flag is
        // cleared, so if the leave was full day they are stored without the trade-time check.
        if (!value)
        {
          // No leave so defaults
          SetLeaveCode(new DayType(0, "Normal"));

          // Set the view
          SetLeaveStart(DateUtilities.EncodeTime(DateTime.Now, DateUtilities.DecodeTime(m_default.AreaStartOfDay)));
          SetLeaveEnd(DateUtilities.EncodeTime(DateTime.Now, DateUtilities.DecodeTime(m_default.AreaStartOfDay.AddMinutes(m_default.OperationalMinutes))));
          SetIsFullDayLeave(false);
          SetLeavePaid(false);
        }
        UpdateSummary();
      }
    }

    public void SetLeaveCode(DayType leaveCode)
    {
      // Unlike the other setters, this one does not check m_updating, which is what lets SetupView
      // call it. A code with Id 0 only updates the leave and the summary.
      if (m_leave != null)
      {
        m_leave.DayType = (DayType)leaveCode.Clone();
      }
      UpdateSummary();

      if (leaveCode.Id != 0)
      {
        m_view.LeaveCode = leaveCode;
        // The paid flag in the view follows the chosen day type's IsLeavePaid.
        m_view.IsLeavePaid = leaveCode.IsLeavePaid;

        // Exists - Map balances and entitlements
        decimal futureLeave = 0;
        EmployeeLeaveEntitlement entitlement = mEntitlements.FirstOrDefault(o => o.Entitlement.DayType.Id == leaveCode.Id);
        if (entitlement != null)
        {
          // Accrual runs from the later of the last finalised weekending and the entitlement's
          // start date, up to the last leave date. If the entitlement starts after the last
          // finalised weekending, its start date is used.
          DateTime startDate = m_lastWeekending;
          if (startDate < entitlement.StartDate)
          {
            startDate = entitlement.StartDate;
          }
          futureLeave = LeaveBalanceCalculator.CalculateLeave(startDate, m_leaveDate.Last(), entitlement.Entitlement.RuleAmount);
        }

        m_view.SetFutureLeaveHours(futureLeave);
        // Planned hours are looked up from the first leave date. The balance is the cached one for
        // the same day type, or null when the employee has none.
        m_view.SetEmployeeLeavePlanned(mEmployeeManager.RetrieveLeavePlannedHours(m_employee, leaveCode, m_leaveDate.First()));
        m_view.SetEmployeeLeaveBalance(mLeaveBalances.FirstOrDefault(o => o.DayType.Id == leaveCode.Id));
      }
    }

    public bool IsAreaSet()
    {
      // Guid.Empty marks the blank Area that SetNotAvailableArea creates when it is given null.
      return (m_leave.Area.Id != Guid.Empty);
    }

    public void SetNotAvailableArea(Area area)
    {
      if (!m_updating)
      {
        // The leave's area becomes a clone of the given area, or a new Area when null is passed.
        Area newArea = null;
        if (area == null)
          newArea = new Area();
        else
          newArea = (Area)area.Clone();

        if (m_leave != null)
        {
          m_leave.Area = newArea;
        }

        m_view.Area = newArea;

        if (!m_view.IsFullDayLeave)
        {
          // For part-day leave outside the new area's trading window, a warning is shown. The
          // times are then reset through SetLeaveStart and SetLeaveEnd to that area's window,
          // starting on the day of the current start.
          if (!IsWithinAreaTradeTimes(m_view.StartLeave, m_view.EndLeave))
          {
            m_view.DisplayWarning("Leave time is outside of Area trade times for the day.", "Error");
            SetLeaveStart(newArea.StartOfDay(m_view.StartLeave));
            SetLeaveEnd(newArea.StartOfDay(m_view.StartLeave).AddMinutes(newArea.OperationalMinutes));
          }

        }

        UpdateSummary();
      }
    }

    public void SetIsCertificateRequired(bool isRequired)
    {
      m_leave.IsCertificateRequired = isRequired;
    }

    private void SetupArea()
    {
      // Offers the active areas of the default area's site. An employee with LimitByArea set sees
      // only the areas that also appear in the employee's own area list.
      if (m_leave != null && m_employee != null)
      {
        // Get all active areas
        Collection<Area> areas = a_mngr.RetrieveActiveAreaList(m_default.SiteId);

        // Add each area the employee is allowed to work in
        Collection<Area> employeeAreas = a_mngr.RetrieveEmployeeAreas(m_employee.Id, m_employee.GroupId);
        foreach (Area area in areas)
        {
          if (!(m_employee.LimitByArea && !employeeAreas.Any(o => o.Id == area.Id)))
            m_view.AddLeaveArea(area);
        }
      }
    }

    private void SetupDayType()
    {
      // Caches the employee's leave balances for later lookups. Each active leave day type is
      // listed with its matching balance, or null when none exists.
      mLeaveBalances.Clear();
      mLeaveBalances.AddRange(mEmployeeManager.RetrieveLeaveBalances(m_employee.Id));
      Collection<DayType> dayTypes = m_dayTypeManager.RetrieveActiveList(DayTypeListType.Leave);
      foreach (DayType dt in dayTypes)
      {
        m_view.AddDayType(dt, mLeaveBalances.FirstOrDefault(o => o.DayType.Id == dt.Id));
      }
    }

    public bool IsPayableLeave()
    {
      return (m_leave.DayType.IsLeavePaid);
    }

    public bool IsLeavePaid()
    {
      return (m_leave.IsPaid);
    }

    private Leave DoEdit(IEnumerable<DateTime> leaveDate, Leave leave, Employee employee, Area fixedArea)
    {
      // The presenter stays attached while the dialog is open and is always detached in finally,
      // even on an exception. With a null employee the view is never shown and null is returned.
      m_view.AttachPresenter(this);

      try
      {

        m_leaveDate = new List<DateTime>(leaveDate);

        m_employee = employee;
        m_leave = (Leave)leave.Clone();

        if (m_employee != null)
        {
          // Get employee's default area
          if (fixedArea != null)
          {
            // A fixed area becomes the default area and also sets the view's IsFixedArea.
            m_default = fixedArea;
            m_view.IsFixedArea = true;
          }
          else
          {
            m_default = a_mngr.Retrieve(m_employee.DefaultArea.Id);
          }

          // Set up the view	
          SetupView();

          // Open view
          if (m_view.Display())
          {
            // Only an accepted dialog returns the edited clone. A cancelled one falls through to
            // null.
            return m_leave;
          }
        }
      }
      finally
      {
        m_view.RemovePresenter();
      }
      return null;
    }

    public Leave Edit(IEnumerable<DateTime> leaveDate, Leave leave, Employee employee)
    {
      return DoEdit(leaveDate, leave, employee, null);
    }

    public Leave Edit(DateTime leaveDate, Leave leave, Employee employee)
    {
      // The single-date overloads wrap the date in a list and reuse the multi-date path.
      List<DateTime> dates = new List<DateTime>();
      dates.Add(leaveDate);
      return Edit(dates, leave, employee);
    }

    public Leave Edit(IEnumerable<DateTime> leaveDate, Leave leave, Employee employee, Area fixedArea)
    {
      return DoEdit(leaveDate, leave, employee, fixedArea);
    }

    public Leave Edit(DateTime leaveDate, Leave leave, Employee employee, Area fixedArea)
    {
      List<DateTime> dates = new List<DateTime>();
      dates.Add(leaveDate);
      return Edit(dates, leave, employee, fixedArea);
    }


    /// <summary>
    /// Retrieve the area hierachy.
    /// </summary>
    public Collection<Area> RetrieveHierachy()
    {
      return a_mngr.RetrieveHierachy(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));
    }

    public Area RetrieveArea(Guid AreaId)
    {
      return a_mngr.Retrieve(AreaId);
    }

    /// <summary>
    /// Retrieve the site list.
    /// </summary>
    public Collection<Area> RetrieveSiteList() {
      return a_mngr.RetrieveSiteList( m_configuration.GetValue<Guid>( SiteSettingConfigSwitches.GroupId ) );
    }

    /// <summary>
    /// Retrieve the active area list for the site id
    /// </summary>
    /// <param name="siteId">Site Id.</param>
    public Collection<Area> RetrieveActiveAreaList(Guid siteId)
    {
      return a_mngr.RetrieveActiveAreaList(siteId);
    }

    public bool IsCasualPaidLeave()
    {
      // True only for a casual work type with the leave marked paid.
      if (m_employee.WorkType.Id == (int)WorkTypeCode.Casual)
      {
        if (m_leave.IsPaid)
          return true;
      }

      return false;
    }

    private bool IsWithinAreaTradeTimes(DateTime start, DateTime end)
    {
      // The check uses the view's area, or the default area when none is selected, on today's
      // date.
      Area area = null;

      if (m_view.Area != null)
        area = m_view.Area;
      else
        area = m_default;

      // Full-day leave always passes, and so does an area open more than 1440 minutes (longer than
      // a day).
      if (m_view.IsFullDayLeave)
        return true;

      int areaOperation = area.OperationalMinutes;
      if (areaOperation > 1440)
        return true;

      DateTime todayStart = area.StartOfDay(DateTime.Now);
      DateTime todayEnd = todayStart.AddMinutes(areaOperation);
      // The window runs from start of day to start plus OperationalMinutes. For example, a 06:00
      // start with 600 minutes ends at 16:00. The result is the window's Between test against the
      // given span.
      RosterTimeSpan operational = new RosterTimeSpan(todayStart, todayEnd);


      RosterTimeSpan this_span = new RosterTimeSpan(start, end);

      return operational.Between(this_span);
    }  

    /// <summary>
    /// Perform cleanup.
    /// </summary>
    public void Dispose()
    {
      // Disposing the presenter also disposes the view it was given.
      m_view.Dispose();
    }
  }
}
