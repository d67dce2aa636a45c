/*
 * Drives a view for editing each employee's standard working week. A week ending is normalised,
 * cycle labels and the current standard week number are worked out from the roster cycle start
 * date, and employees with standard week entries are loaded and shown. Edits from the view change
 * cached entries in place and queue the employee in m_updated until Save writes them in one
 * transaction or Cancel drops the queue. ApplyToCalendar checks the current week's entries against
 * working hours limits and pushes them into the employee calendar. Display attaches the presenter,
 * shows the view, then detaches and clears every cache, so each display reloads all data.
 */
namespace Workforce.Views.Presenters {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Text;
	using System.Collections;
	using System.Transactions;
	using System.Windows.Forms;
	using RENDALOR.Configuration;
	using RENDALOR.Security;
	using RENDALOR.Database.Core;
	using RENDALOR.Common;
	using RENDALOR.Common.Extensions;
	using RENDALOR.Common.Messaging;
	using log4net;
	using Workforce.LorlaTor.Core;
	using Workforce.Views.Interfaces;
	using Workforce.LorlaTor.Services.Interfaces;
	using System.ComponentModel.Design;
	using Workforce.Reports;
	
	/// <summary>
	/// Owns the view it is given: Dispose disposes it.
	/// </summary>
	public class EmployeeStandardWeekPresenter: IDisposable {
		#region private properties

		private IEmployeeStandardWeekView m_view;
		private ICalendarManager m_calManager;
		private IEmployeeManager m_empManager;
		private IConfiguration m_configuration;
		private IImagesManager m_images;
		/// <summary>
		/// Standard week number the view shows; editing and the limit descriptions key on this,
		/// while validation and ApplyToCalendar use CurrentWeek.
		/// </summary>
		private int standardWorkingWeek;
		private int currentWeek;
		/// <summary>
		/// Employees edited since the last Save or Cancel, each held once; Save writes every one of
		/// them.
		/// </summary>
		private Collection<Employee> m_updated = new Collection<Employee>();
		private DateTime m_currentWeekEnding;
		private IWorkingHoursManager m_workingHoursManager;
		/// <summary>
		/// Employees keyed by id, filled by DisplayEmployees, with their standard week entries
		/// attached.
		/// </summary>
		private Dictionary<Guid, Employee> m_employeeList = new Dictionary<Guid, Employee>();
		/// <summary>
		/// Working hours keyed by id, filled lazily by LoadWorkingHour; descriptions, category
		/// lists and validation see only cached entries.
		/// </summary>
		private Dictionary<Guid, WorkingHours> m_workingHoursList = new Dictionary<Guid, WorkingHours>();
		private int m_numberOfStandardWorkingWeeks;
		private Guid m_groupId = Guid.Empty;
		private bool m_enforceLimits = true;
		private static readonly ILog log = LogManager.GetLogger(typeof(EmployeeStandardWeekPresenter));
		/// <summary>
		/// Used as a set, with the id as both key and value: employees whose calendar already holds
		/// a standard week for the displayed week ending.
		/// </summary>
		private Dictionary<Guid, Guid> m_validEmployees = new Dictionary<Guid, Guid>();
		/// <summary>
		/// Full category list, loaded once on first need; ClearCache leaves it alone.
		/// </summary>
		private List<WorkingHoursCategory> m_categories = new List<WorkingHoursCategory>();
		private SecurityManager m_securityManager;
		#endregion

		#region public constructors

		/// <summary>
		/// A presenter is the interface for retrieving, saving and creating 
		/// new specific employee objects.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="calManager"></param>
		/// <param name="empManager"></param>
		public EmployeeStandardWeekPresenter(IEmployeeStandardWeekView view, ICalendarManager calManager, IEmployeeManager empManager, IConfiguration configuration, IWorkingHoursManager workingHoursManager, IImagesManager imageManager, SecurityManager securityManager) {
			if (view == null) {
				throw new ArgumentNullException("view");
			}
			m_view = view;
			if (calManager == null) {
				throw new ArgumentNullException("calManager");
			}
			m_calManager = calManager;
			if (empManager == null) {
				throw new ArgumentNullException("empManager");
			}
			m_empManager = empManager;
			if (workingHoursManager == null) throw new ArgumentNullException("workingHoursManager");
			m_workingHoursManager = workingHoursManager;
			if (configuration == null) throw new ArgumentNullException("configuration");
			m_configuration = configuration;
			// Display attaches the presenter again and removes it when the view closes.
			m_view.AttachPresenter(this);
			if (imageManager == null) throw new ArgumentNullException("imageManager");
			m_images = imageManager;
			m_images.CachedMode = true;
			m_groupId = configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
			// Limits are enforced unless the setting turns them off.
			m_enforceLimits = configuration.GetBoolean(SiteSettingConfigSwitches.StandardWorkingWeekEnforceLimits, true);
			m_securityManager = securityManager;
		}

		#endregion

		#region public properties

		public int CurrentWeek {
			get {
				return currentWeek;
			}
			private set {
				currentWeek = value;
			}
		}

		public System.Drawing.Image RetrieveImage(Guid id) {

			DBImage img = m_images.Read(id);

			// Returns null when the images manager finds no stored image.
			if (img != null)
				return img.ImageData;
			else
				return null;
		}

		public int StandardWorkingWeek {
			get {
				return standardWorkingWeek;
			}
			set {
				// Acts only on a change. ClearCache resets the backing field to 0, so
				// DisplayWeekEnding's assignment redraws for any computed week other than 0.
				if (value != standardWorkingWeek) {
					standardWorkingWeek = value;
					m_view.BeginUpdate();
					try {
						m_view.StandardWorkingWeek = value;
						// Clears the view first so rows from the previous week number are not
						// kept.
						m_view.Clear();
						DisplayCurrentWeek();
					} finally {
						m_view.EndUpdate();
					}
				}
			}
		}

		public int NumberOfStandardWorkingWeeks {
			get {
				return m_numberOfStandardWorkingWeeks;
			}
			set {
				m_numberOfStandardWorkingWeeks = value;
			}
		}

		#endregion

		#region private methods

		public DayOfWeek StartDayOfWeek {
			get {
				// Read from configuration on every access.
				return m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek);
			}
		}


		private void LoadWorkingHour(Guid workingHoursId) {

			// Guid.Empty is skipped, and each id is fetched at most once until ClearCache.
			if (workingHoursId != Guid.Empty && (!m_workingHoursList.ContainsKey(workingHoursId))) {
				WorkingHours workingHours = m_workingHoursManager.Retrieve(workingHoursId);
				m_workingHoursList.Add(workingHoursId, workingHours);
			}
		}

		private void ClearCache() {

			// Writes the backing fields directly, bypassing the StandardWorkingWeek setter so
			// nothing is redrawn.
			CurrentWeek = 0;
			standardWorkingWeek = 0;
			m_validEmployees.Clear();
			m_workingHoursList.Clear();
			m_employeeList.Clear();
			m_updated.Clear();
		}

		private void LoadValidCalendars() {
			IEnumerable<Guid> idList = m_calManager.RetrieveValidCalendarEmployees(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), m_currentWeekEnding);
			foreach (Guid id in idList) {
				// Dictionary.Add throws on a repeated key, so each returned id must be distinct.
				m_validEmployees.Add(id, id);
			}
		}

		private void DisplayWeekEnding(DateTime weekEnding) {
			m_view.BeginUpdate();
			try {
				// Maps any date in a week to that week's ending, so every day of the same week
				// shows the same data.
				weekEnding = DateUtilities.Weekending(weekEnding.Date, m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek));

				ClearCache();
				m_view.RequiresSave = false;
				m_currentWeekEnding = weekEnding;
				// Must come before SetCycleInfo, which reads the date back from the view.
				m_view.Date = weekEnding;
				LoadValidCalendars();
				// Defaults to 1 and must be set before SetCycleInfo, which uses it to compute
				// CurrentWeek.
				NumberOfStandardWorkingWeeks = m_configuration.GetValue<int>(SiteSettingConfigSwitches.StandardWorkingWeekCount,1);
				SetCycleInfo();
				m_view.NumberOfStandardWorkingWeeks = NumberOfStandardWorkingWeeks;
				// Employees must be loaded before the StandardWorkingWeek setter below draws them.
				DisplayEmployees();
				StandardWorkingWeek = currentWeek;
			} finally {
				m_view.EndUpdate();
			}
		}

		public void ChangeWeekending(DateTime newWeekending) {
			DisplayWeekEnding(newWeekending);
		}

		/// <summary>
		/// Display the employee standard working weeks for the specified date.
		/// </summary>
		/// <param name="weekEnding">The date.</param>
		public void Display(DateTime weekEnding) {
			// The finally block detaches the presenter and clears caches even if loading or
			// display throws.
			try {
				m_view.AttachPresenter(this);
				DisplayWeekEnding(weekEnding);
				// Editing is enabled only for users with AddStandardWorkingWeek access.
				m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecureResource.AddStandardWorkingWeek);
				m_view.Display();
			} finally {
				m_view.RemovePresenter();
				ClearCache();
			}
		}

		private void DisplayEmployees() {

			Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
			// The summary list depends on the user token. Standard week entries for employees
			// outside it are dropped below.
			IEnumerable<Employee> empList = m_empManager.RetrieveSummaryList(groupId, m_securityManager.UserToken.Id, false);
			foreach (Employee emp in empList) {
				// A repeated employee id would make Dictionary.Add throw.
				m_employeeList.Add(emp.Id, emp);
			}
			IEnumerable<EmployeeStandardWeek> list = m_calManager.RetrieveEmployeeStandardWeek(groupId, m_currentWeekEnding);
			foreach (EmployeeStandardWeek sw in list) {
				if (m_employeeList.ContainsKey(sw.EmployeeId)) {
					m_employeeList[sw.EmployeeId].EmployeeStandardWeek.Add(sw);
				}
			}
		}

		private void DisplayCurrentWeek() {
			log.DebugFormat("Displaying Standard Working Hours for StandardWorkingWeek:{0}", this.StandardWorkingWeek);
			foreach (Employee employee in m_employeeList.Values) {
				// Employees with no entries are never shown; an entry for any week number is
				// enough.
				if (employee.EmployeeStandardWeek.Count != 0) {
					LoadWorkingHour(employee.WorkingHours.Id);
					m_view.AddEmployee(employee);
				}
			}
		}

		/// <summary>
		/// Does nothing when the employee is unknown or has no entry for the shown week number and
		/// day.
		/// </summary>
		public void SetEmployeeStandardDay(Employee employee, WorkingHoursCategory category, DayOfWeek dayOfWeek) {

			if (employee != null && m_employeeList.ContainsKey(employee.Id)) {
				Employee current = m_employeeList[employee.Id];
				EmployeeStandardWeek week = 
					current.
					EmployeeStandardWeek.
					Find(o => o.WeekNumber == standardWorkingWeek && o.DayOfWeek == dayOfWeek);
				if (week != null) {
					// Stores the result of category.Clone() rather than the caller's instance.
					week.Category = (WorkingHoursCategory)category.Clone();
					m_view.UpdateEmployee(current, category, dayOfWeek);
					// RequiresSave is raised only when an employee is first queued; later edits to
					// the same employee only update the view.
					if (!m_updated.Contains(current)) {
						m_updated.Add(current);
						m_view.RequiresSave = true;
					}
				}
			}
		}

		/// <summary>
		/// Builds e.g. "FT - (Award): Day hours - 3 Day, 2 Night", listing the minimum and category
		/// of each limit in the shown week's roster cycle; without cached working hours only the
		/// part up to ": " is returned.
		/// </summary>
		public string GetWorkingHoursDescription(Employee employee) {

			StringBuilder desciption = new StringBuilder();

			desciption.
				Append(employee.WorkType.Code).
				Append(" - (").
				Append(employee.WageAward.Description).
				Append("): ");

			if (m_workingHoursList.ContainsKey(employee.WorkingHours.Id)) {
				WorkingHours workingHours = m_workingHoursList[employee.WorkingHours.Id];
				desciption.Append(workingHours.Description);
				if (workingHours.Limits.Count() != 0) {
					// Limits are stored per roster cycle, so the shown standard week is mapped to
					// a cycle id using the working hours' WeekCycleCount.
					Int32 rosterCycleId = DateUtilities.StandardWeekToRosterCycle(workingHours.WeekCycleCount, standardWorkingWeek);
					ArrayList limits = new ArrayList();
					foreach (WorkingHoursLimit limit in workingHours.Limits) {
						if (limit.RosterCycleId == rosterCycleId) {
							limits.Add(String.Format("{0} {1}", limit.MinimumAmountInWeek, limit.Category.Description));
						}
					}
					if (limits.Count != 0) {
						desciption.
							Append(" - ").
							Append(String.Join(", ", (String[])limits.ToArray(typeof(String))));
					}
				}
			}
			return desciption.ToString();
		}

		public IEnumerable<WorkingHoursCategory> GetWorkingHoursCatgories() {
			return m_workingHoursManager.RetrieveCategories();
		}

		public bool HasConfiguredCalendar(Employee employee) {
			return m_validEmployees.ContainsKey(employee.Id);
		}

		/// <summary>
		/// Returns an empty list for a null employee or for working hours that are not cached.
		/// </summary>
		public IEnumerable<WorkingHoursCategory> GetWorkingHoursCatgories(Employee employee) {
			List<WorkingHoursCategory> list = new List<WorkingHoursCategory>();
			if (employee != null && m_workingHoursList.ContainsKey(employee.WorkingHours.Id)) {
				WorkingHours workingHours = m_workingHoursList[employee.WorkingHours.Id];
				// With limits, only the categories limited in the current roster cycle are
				// offered; without limits, every category is.
				if (workingHours.Limits.Any<WorkingHoursLimit>()) {
					Int32 rosterCycleId = DateUtilities.StandardWeekToRosterCycle(workingHours.WeekCycleCount, standardWorkingWeek);
					foreach (WorkingHoursLimit limit in 
							workingHours.Limits.Where(o => o.RosterCycleId == rosterCycleId)
						) {
						list.Add(limit.Category);
					}
				} else {
					// Loads the shared category list on first use only.
					if (m_categories.Count == 0) m_categories.AddRange(m_workingHoursManager.RetrieveCategories());
					foreach (WorkingHoursCategory category in m_categories) {
						list.Add(category);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Builds the three cycle labels for the view and sets CurrentWeek. Each label's date is
		/// found by walking forward day by day to the configured start day, which needs at most six
		/// steps.
		/// </summary>
		private void SetCycleInfo() {
			DateTime currentWe = m_view.Date;
			string[] names = new string[3];
			// The week start is taken as six days before the week ending shown in the view.
			DateTime currentWeekStartDate = currentWe.Subtract(new TimeSpan(6, 0, 0, 0));
			// Falls back to DateTime.MinValue when no roster cycle start date is configured.
			DateTime rosterCycleStartDate = Convert.ToDateTime(m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate, DateTime.MinValue));
			DateTime weeklyCycleStart;
			DateTime fortnightlyCycleStart;
			DateTime fourWeeklyCycleStart;
			DateTime tempDate;
			DayOfWeek dayOfWeek = this.StartDayOfWeek;
			for (tempDate = currentWeekStartDate; tempDate.DayOfWeek != dayOfWeek; tempDate = tempDate.AddDays(1));
			names[0] = "Started " + tempDate.DayOfWeek + " " + tempDate.ToString("MMM") + " " + tempDate.Day;
			Int64 weeksDiff = DateUtilities.DateDiff(rosterCycleStartDate, DateInterval.Week, currentWeekStartDate);
			// C# % keeps the dividend's sign, so an odd difference (1 or -1) becomes -1 and an
			// even one 0. weeklyCycleStart therefore holds the start of the two-week cycle: this
			// week or the week before.
			weeksDiff = weeksDiff % 2;
			if (weeksDiff > 0)
				weeksDiff = -weeksDiff;
			else
				if (weeksDiff < 0)
					weeksDiff = -weeksDiff - 2;

			weeklyCycleStart = currentWeekStartDate.AddDays(7 * weeksDiff);
			fortnightlyCycleStart = weeklyCycleStart;
			for (; fortnightlyCycleStart.DayOfWeek != dayOfWeek; fortnightlyCycleStart = fortnightlyCycleStart.AddDays(1));
			names[1] = "Started " + fortnightlyCycleStart.DayOfWeek + " " + fortnightlyCycleStart.ToString("MMM") + " " + fortnightlyCycleStart.Day + " currently Week " + (DateUtilities.DateDiff(weeklyCycleStart, DateInterval.Week, currentWeekStartDate) + 1) + " of cycle";

			weeksDiff = DateUtilities.DateDiff(rosterCycleStartDate, DateInterval.Week, currentWeekStartDate);
			// Same folding for four weeks. For example, 6 % 4 = 2 gives -2 and 7 % 4 = 3 gives -3,
			// while -1 gives -(-1) - 4 = -3. The cycle start is always 0 to 3 weeks back, and the
			// "+1" in the label numbers weeks from 1.
			weeksDiff = weeksDiff % 4;
			if (weeksDiff > 0)
				weeksDiff = -weeksDiff;
			else
				if (weeksDiff < 0)
					weeksDiff = -weeksDiff - 4;

			fourWeeklyCycleStart = currentWeekStartDate.AddDays(7 * weeksDiff);
			tempDate = fourWeeklyCycleStart;
			for (; tempDate.DayOfWeek != dayOfWeek; tempDate = tempDate.AddDays(1)) ;

			names[2] = "Started " + tempDate.DayOfWeek + " " + tempDate.ToString("MMM") + " " + tempDate.Day + " currently Week " + (DateUtilities.DateDiff(fourWeeklyCycleStart, DateInterval.Week, currentWeekStartDate) + 1) + " of cycle";

			m_view.WeeklyCycle = names[0];
			m_view.FortnightlyCycle = names[1];
			m_view.FourWeeklyCycle = names[2];

			// now calculate current week of this report
			CurrentWeek = DateUtilities.StandardWeekNumber(m_currentWeekEnding, rosterCycleStartDate, NumberOfStandardWorkingWeeks, dayOfWeek);
		}

		/// <summary>
		/// Only forgets which employees are queued. Categories already set by
		/// SetEmployeeStandardDay stay on the cached objects until the week is reloaded.
		/// </summary>
		public void Cancel() {
			m_updated.Clear();
			m_view.RequiresSave = false;
		}

		/// <summary>
		/// All queued employees are written in one transaction. If a write throws, Complete is
		/// skipped and m_updated is kept, so Save can be retried.
		/// </summary>
		public void Save() {
			using (TransactionScope scope = TransactionScopeBuilder.CreateDefault()) {
				foreach (Employee current in m_updated) {
					m_calManager.CreateStandardWeek(current.Id, current.EmployeeStandardWeek);
				}
				m_updated.Clear();
				m_view.RequiresSave = false;
				scope.Complete();
			}
		}

		private void ApplyToCalendar(Employee employee, bool disablePrompt) {
			// Logs "Empty" for a null employee and then does nothing else.
			log.DebugFormat("Applying standard working week to calender for employee {0}", employee == null ? "Empty" : employee.ToString());
			if (employee != null) {
				// Asks before overriding an existing calendar, unless prompting is disabled;
				// declining stops here. Otherwise the employee is marked as having a calendar.
				if (!disablePrompt && m_validEmployees.ContainsKey(employee.Id)) {
					if (!m_view.ShowPrompt("Employee calendar has the Standard Working Week for this week already. Do you wish to override this?", "Please choose")) return;
				} else {
					if (!m_validEmployees.ContainsKey(employee.Id)) {
						m_validEmployees.Add(employee.Id, employee.Id);
					}
				}
					// Uses CurrentWeek, the week the displayed date falls in, not the week number
					// selected in the view; ToList takes a snapshot before the manager calls.
					foreach (EmployeeStandardWeek week in employee.EmployeeStandardWeek.Where(o => o.WeekNumber == CurrentWeek).ToList()) {
						CalendarEmployee calendarEmployee = new CalendarEmployee();
						// Places the entry's weekday within the displayed week ending.
						calendarEmployee.CalendarDate = DateUtilities.DateInWeekending(m_currentWeekEnding, week.DayOfWeek);
						calendarEmployee.ProcessedInWeekending = m_currentWeekEnding;
						calendarEmployee.Employee.Id = week.EmployeeId;
						calendarEmployee.Category.Id = week.Category.Id;
						m_calManager.SynchoniseStandardDay(calendarEmployee);
					}
			}
		}

		public void ApplyToCalendar(Employee employee) {
			ApplyToCalendar(employee, false);
		}

		/// <summary>
		/// Validates and applies each employee that has entries, without prompting.
		/// </summary>
		public void ApplyToCalendar() {
			foreach (Employee employee in m_employeeList.Values) {
				if (employee.EmployeeStandardWeek.Count != 0) {
					if (IsStandardWeekValid(employee)) {
						ApplyToCalendar(employee, true);
					} else {
						m_view.ShowWarning(String.Format("Please check the limits for the standard week for {0} {1}.", employee.FirstName, employee.LastName), "Please check");
						// Stops at the first employee that fails validation. Employees handled
						// earlier in the loop are already synchronised, and TickAll is skipped.
						return;
					}
				}
			}
			m_view.TickAll();
		}

		public bool IsStandardWeekValid(Employee employee) {
			Boolean result = true;
			// With limits off, or with working hours not cached, every week is valid.
			if (!m_enforceLimits) return result;
			if (m_workingHoursList.ContainsKey(employee.WorkingHours.Id)) {
				WorkingHours workingHours = m_workingHoursList[employee.WorkingHours.Id];
				Dictionary<Guid, Int32> list = new Dictionary<Guid, Int32>();
				foreach (EmployeeStandardWeek week in employee.EmployeeStandardWeek.Where(o => o.WeekNumber == CurrentWeek)) {
					Guid categoryId = week.Category.Id;
					if (list.ContainsKey(categoryId)) {
						list[categoryId]++;
					} else list.Add(categoryId, 1);
				}
					// A week with no entries for CurrentWeek is valid.
					if (list.Count == 0) return result;
					// This checks the counts of the categories used in the week are within their limits
					foreach (Guid catId in list.Keys) {
						// Matches the first limit for the category in any roster cycle. A used
						// category with no limit fails, but the loop keeps going; a count out of
						// range fails and stops it.
						WorkingHoursLimit limit = 
							workingHours.Limits.FirstOrDefault(o=>o.Category.Id == catId); 
						if (limit == null) result = false;
						else {
							Int32 count = list[catId];
							if (count > limit.MaximumAmountInWeek || count < limit.MinimumAmountInWeek) {
								result = false;
								break;
							}
						}
					}
					// Second pass: every limit is checked, and an unused category counts as 0. For
					// example, a limit of Day minimum 3 fails a week with only two Day entries,
					// even though every category used is within range.
					if (result) {
						// This makes sure any minimum list items exist
						foreach (WorkingHoursLimit limit in workingHours.Limits) {
							Guid catId = limit.Category.Id;
							Int32 count = 0;
							if(list.ContainsKey(catId))
								count = list[catId];
							if (count > limit.MaximumAmountInWeek || count < limit.MinimumAmountInWeek)
								result = false;

						}
					}

			}
			return result;
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Disposes the view this presenter was built with.
		/// </summary>
		public void Dispose() {
			m_view.Dispose();
		}

		#endregion
	}
}
