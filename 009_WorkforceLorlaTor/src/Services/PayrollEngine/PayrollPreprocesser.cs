/*
 * Builds a PayrollContainer for one group by gathering roster shifts, employee calendar leave,
 * public holidays, sundries and recurring penalties into per-employee, per-date summaries, then
 * attaching standard hours and wage rates to them. The Preprocess overloads are the entry points.
 * The full-cycle path derives the roster cycle from site settings and runs every retrieval step;
 * the single-roster and live paths read one roster's detail and only add workday standards and
 * rates. Each entry point first calls FlushCache, because employees, classifications, type
 * penalties, calendar entries and working hours are cached in fields for one run and reused across
 * steps. Step order matters: calendar entries must be loaded before LoadWorkday reads them,
 * rosters before calendar leave looks up roster ids, and employees must be in the container before
 * public-holiday calendars are chosen for them.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using Calendar = Workforce.LorlaTor.Core.Calendar;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;

using RENDALOR.Database.Core;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Database;
using Workforce.LorlaTor.Services.Interfaces;
using System.Data;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    /// <summary>
    /// Preprocesses Rostered_Hours_Processing data in order to make it more easily processable stage by stage through the payroll engine.
    /// </summary>
    public class PayrollPreprocesser : BaseDBManager
    {
        #region Member Variables

        /// <summary>
        /// Collaborators supplied through the constructors. Each is checked for null there, so the
        /// methods below use them without further checks.
        /// </summary>
        private IEmployeeAvailabilityManager m_availability;
        private ICalendarManager m_calendarManager;
        private ISiteTargetReader m_siteTargetReader;
        private IEmployeeManager m_employeeManager;
        private IRosterManager m_rosterManager;
        private IWorkingHoursManager m_workingHoursManager;
        private IPenaltyManager m_penaltyManager;
        private IConfiguration m_siteConfig;
        private IWageRateManager m_wageRateManager;
        private IEmployeeTypeManager m_employeeTypeManager;
        private ISecurityUserManager m_securityUserManager;
        private ILeaveEntitlementManager m_leaveEntitlementManager;

        /// <summary>
        /// Week number within the standard working week rotation, computed only by the full-cycle
        /// Preprocess. FlushCache resets it to 1, so the single-roster and live paths look up
        /// working-hours details for week 1.
        /// </summary>
        private int m_standardWorkingWeek;

        /// <summary>
        /// Working-hours details keyed by working-hours id, loaded whole by RetrieveWorkingHours.
        /// FlushCache sets it to null, and RetrieveWorkingHoursDetail then returns null until it is
        /// reloaded.
        /// </summary>
        private Dictionary<Guid, Collection<WorkingHoursDetail>> m_workingHours = new Dictionary<Guid, Collection<WorkingHoursDetail>>();
        /// <summary>
        /// Classification cache keyed by the text "employeeId,employeeTypeId,classificationId"
        /// built in RetrieveEmployeeClassification.
        /// </summary>
        private Dictionary<string, EmployeeTypeClassification> m_employeeClassifications = new Dictionary<string, EmployeeTypeClassification>();
        /// <summary>
        /// Penalties per employee type id, so each type's allowances are read from the penalty
        /// manager at most once between flushes.
        /// </summary>
        private Dictionary<Guid, Collection<Penalty>> m_employeeTypePenalties = new Dictionary<Guid, Collection<Penalty>>();

        /// <summary>
        /// Employee cache searched by id in RetrieveEmployee. The full-cycle path preloads it with
        /// the group's employees for the week, and later lookups append to it.
        /// </summary>
        private List<Employee> m_employees = new List<Employee>();
        private List<LeaveEntitlement> mEntitlements = new List<LeaveEntitlement>();

        /// <summary>
        /// Employee calendar entries for the cycle. LoadWorkday matches payroll dates against this
        /// list, so it must be filled before any date is loaded.
        /// </summary>
        private List<CalendarEmployee> m_calendars = new List<CalendarEmployee>();
        /// <summary>
        /// Leave starting later than this moment is flagged as paid in advance. Each entry point
        /// sets it to one day after the week-ending value.
        /// </summary>
        private DateTime mPaidInAdavanceDate = DateTime.MinValue;

        /// <summary>
        /// Start of day keyed by each site target's area id, holding values from
        /// DateUtilities.DecodeTime. GetSiteStartOfDay and GetStartOfDay look up site or area ids
        /// in it and fall back to 0.
        /// </summary>
        private Dictionary<Guid, int> mSiteStartOfDay = new Dictionary<Guid, int>();
        private Collection<SiteTarget> m_siteTargets = new Collection<SiteTarget>();

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(PayrollPreprocesser));
        #endregion

        #region Constructor

        /// <summary>
        /// Passes the connection string to the base manager, whose GetConnection serves the direct
        /// SQL queries below. Rejects any null collaborator and turns off automatic reading of
        /// employee cards on the employee manager.
        /// </summary>
        public PayrollPreprocesser(string connectionString, ICalendarManager calendarManager, ISiteTargetReader siteTargetReader,
            IEmployeeManager employeeManager, IRosterManager rosterManager, IWorkingHoursManager workingHoursManager, IPenaltyManager penaltyManager,
            IConfiguration siteConfig, IEmployeeAvailabilityManager availabilityManager, IWageRateManager wageRateManager,
            IEmployeeTypeManager employeeTypeManager, ISecurityUserManager securityUserManager, ILeaveEntitlementManager leaveEntitlementManager)
            : base(connectionString)
        {
            if (calendarManager == null) throw new ArgumentNullException("calendarManager");
            m_calendarManager = calendarManager;

            if (siteTargetReader == null) throw new ArgumentNullException("siteTargetReader");
            m_siteTargetReader = siteTargetReader;

            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            m_employeeManager = employeeManager;
            m_employeeManager.AutoReadEmployeeCards = false;

            if (rosterManager == null) throw new ArgumentNullException("rosterManager");
            m_rosterManager = rosterManager;

            if (workingHoursManager == null) throw new ArgumentNullException("workingHoursManager");
            m_workingHoursManager = workingHoursManager;

            if (penaltyManager == null) throw new ArgumentNullException("penaltyManager");
            m_penaltyManager = penaltyManager;

            if (siteConfig == null) throw new ArgumentNullException("siteConfig");
            m_siteConfig = siteConfig;

            if (availabilityManager == null) throw new ArgumentNullException("availabilityManager");
            m_availability = availabilityManager;

            if (wageRateManager == null) throw new ArgumentNullException("wageRateManager");
            m_wageRateManager = wageRateManager;

            if (employeeTypeManager == null) throw new ArgumentNullException("employeeTypeManager");
            m_employeeTypeManager = employeeTypeManager;

            if (securityUserManager == null) throw new ArgumentNullException("securityUserManager");
            m_securityUserManager = securityUserManager;

            if (leaveEntitlementManager == null) throw new ArgumentNullException("leaveEntitlementManager");
            m_leaveEntitlementManager = leaveEntitlementManager;
        }

        /// <summary>
        /// Same checks and setting as the other constructor, but uses the base manager's
        /// parameterless constructor for its connection.
        /// </summary>
        public PayrollPreprocesser(ICalendarManager calendarManager, ISiteTargetReader siteTargetReader, 
            IEmployeeManager employeeManager, IRosterManager rosterManager, IWorkingHoursManager workingHoursManager, IPenaltyManager penaltyManager,
            IConfiguration siteConfig, IEmployeeAvailabilityManager availabilityManager, IWageRateManager wageRateManager,
            IEmployeeTypeManager employeeTypeManager, ISecurityUserManager securityUserManager, ILeaveEntitlementManager leaveEntitlementManager)
        {
            if (calendarManager == null) throw new ArgumentNullException("calendarManager");
            m_calendarManager = calendarManager;

            if (siteTargetReader == null) throw new ArgumentNullException("siteTargetReader");
            m_siteTargetReader = siteTargetReader;

            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            m_employeeManager = employeeManager;
            m_employeeManager.AutoReadEmployeeCards = false;

            if (rosterManager == null) throw new ArgumentNullException("rosterManager");
            m_rosterManager = rosterManager;

            if (workingHoursManager == null) throw new ArgumentNullException("workingHoursManager");
            m_workingHoursManager = workingHoursManager;

            if (penaltyManager == null) throw new ArgumentNullException("penaltyManager");
            m_penaltyManager = penaltyManager;

            if (siteConfig == null) throw new ArgumentNullException("siteConfig");
            m_siteConfig = siteConfig;

            if (availabilityManager == null) throw new ArgumentNullException("availabilityManager");
            m_availability = availabilityManager;

            if (wageRateManager == null) throw new ArgumentNullException("wageRateManager");
            m_wageRateManager = wageRateManager;

            if (employeeTypeManager == null) throw new ArgumentNullException("employeeTypeManager");
            m_employeeTypeManager = employeeTypeManager;

            if (securityUserManager == null) throw new ArgumentNullException("securityUserManager");
            m_securityUserManager = securityUserManager;

            if (leaveEntitlementManager == null) throw new ArgumentNullException("leaveEntitlementManager");
            m_leaveEntitlementManager = leaveEntitlementManager;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the cached list for the type, or reads the type's allowances from the penalty
        /// manager and caches whatever comes back under that id.
        /// </summary>
        private Collection<Penalty> RetrieveEmployeeTypePenalties(Guid employeeTypeId)
        {
            if (m_employeeTypePenalties.ContainsKey(employeeTypeId))
            {
                return m_employeeTypePenalties[employeeTypeId];
            }
            else
            {
                Collection<Penalty> penalties = m_penaltyManager.RetrieveEmployeeTypeAllowances(employeeTypeId);
                m_employeeTypePenalties[employeeTypeId] = penalties;
                return penalties;
            }
        }
        
        /// <summary>
        /// The composite key ties one cached classification object to each employee, type and
        /// classification triple. On a miss it reads the classification from the employee manager
        /// and appends the type's penalties before caching it.
        /// </summary>
        private EmployeeTypeClassification RetrieveEmployeeClassification(Guid employeeId, Guid employeeTypeId, Guid classificationId)
        {
            string key = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", employeeId, employeeTypeId, classificationId);
            if (m_employeeClassifications.ContainsKey(key))
            {
                return m_employeeClassifications[key];
            }
            else
            {
                var empClass = m_employeeManager.RetrieveClassification(employeeId, employeeTypeId, classificationId);
                // Penalties are appended only when the object is first cached; later hits return
                // the same object without appending again.
                empClass.EmployeeType.Penalties.AddRange(RetrieveEmployeeTypePenalties(employeeTypeId));

                m_employeeClassifications[key] = empClass;

                return empClass;
            }
        }

        private void RetrieveWorkingHours()
        {
            // Replaces the whole lookup. This also restores it after FlushCache has set it to
            // null.
            m_workingHours = m_workingHoursManager.RetrieveWorkingHoursLookup();
        }        

        /// <summary>
        /// Reads the roster for endDate, then one roster per week starting six days after
        /// startDate, stepping seven days until the date equals endDate. Example: startDate Monday
        /// 1st and endDate Sunday 14th read the 14th, then the 7th, and the loop stops at the 14th.
        /// The loop ends only on exact equality, so endDate must lie 6 + 7k days after startDate.
        /// </summary>
        private void RetrieveRosters(PayrollContainer container, Guid groupId, DateTime startDate, DateTime endDate)
        {
            // In reporting mode no rosters are cleared or read, so the container keeps whatever
            // rosters it already holds.
            if (!ReportingMode)
            {
                container.ClearRosters();
                container.AddRoster(m_rosterManager.RetrieveList(groupId, endDate));

                for (DateTime date = startDate.AddDays(6); date != endDate; date = date.AddDays(7))
                {
                    container.AddRoster(m_rosterManager.RetrieveList(groupId, date));
                }
            }
        }

        /// <summary>
        /// Replaces the container's recurring penalties with the group's, dropping those whose
        /// employee is terminated. Any penalty marked PaidIfNotRostered also adds its employee to
        /// the container, so that employee is processed even without shifts.
        /// </summary>
        private void RetrieveRecurringPenalties(PayrollContainer container)
        {
            if (!ReportingMode)
            {
                container.RecurringPenalties.Clear();
                container.RecurringPenalties.AddRange(m_penaltyManager.RetrieveRecurringPenalties(container.GroupId).Where(o => o.Employee.EmployeeStatusCode != EmploymentStatus.Terminated).ToList());

                foreach (RecurringPenalty r in container.RecurringPenalties.Where(o => o.PaidIfNotRostered))
                {
                    PayrollEmployee employee = container.AddPayrollEmployee(r.Employee.Id);
                    employee.Employee = RetrieveEmployee(r.Employee.Id);
                }
            }
        }

        /// <summary>
        /// Reloads the group's site targets and rebuilds the start-of-day map from them.
        /// Dictionary.Add throws if two targets share an area id.
        /// </summary>
        private void RetrieveSiteTargets(Guid groupId)
        {
            m_siteTargets = m_siteTargetReader.RetrieveList(groupId);
            mSiteStartOfDay.Clear();

            foreach (SiteTarget s in m_siteTargets)
            {
                mSiteStartOfDay.Add(s.AreaId, DateUtilities.DecodeTime(s.AreaStartOfDay));
            }
        }

        /// <summary>
        /// Returns null for Guid.Empty, otherwise the cached employee or one read from the employee
        /// manager and then cached. An id the manager cannot find raises ArgumentException.
        /// </summary>
        public Employee RetrieveEmployee(Guid employeeId)
        {
            if (employeeId == Guid.Empty)
            {
                return null;
            }

            Employee employee = m_employees.Find(o => o.Id == employeeId);
            if (employee == null)
            {
                employee = m_employeeManager.Retrieve(employeeId);
                if (employee == null) throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Employee Does Not Exist: {0}", employeeId));
                m_employees.Add(employee);
            }

            // Outside reporting mode, an employee with no default classification has all its
            // classifications appended, each with its employee type's penalties from the type
            // cache. In reporting mode nothing is appended, so LoadWageInformation may find no
            // classification for such employees.
            if (!ReportingMode && employee.DefaultClassification == null)
            {
                employee.EmployeeTypeClassification.AddRange(m_employeeManager.RetrieveEmployeeClassifications(employeeId));

                foreach (EmployeeTypeClassification emp in employee.EmployeeTypeClassification)
                {
                    emp.EmployeeType.Penalties.AddRange(RetrieveEmployeeTypePenalties(emp.EmployeeType.Id));
                }
            }

            return employee;
        }

        /// <summary>
        /// Matches on employee id and exact calendar date. Returns null when the payroll employee
        /// has no Employee or when no entry matches.
        /// </summary>
        private CalendarEmployee RetrieveCalendar(PayrollDate payrollDate)
        {
            if(payrollDate.PayrollEmployee.Employee == null) return null;
            return m_calendars.Find(o => o.Employee.Id == payrollDate.PayrollEmployee.Employee.Id && o.CalendarDate == payrollDate.CalendarDate);
        }

        /// <summary>
        /// Converts the standard week number into the roster cycle id for this employee's
        /// working-hours pattern, then picks the first detail matching the date's weekday, the day
        /// category and that cycle. Returns null when the lookup is not loaded, the pattern id is
        /// absent or nothing matches.
        /// </summary>
        private WorkingHoursDetail RetrieveWorkingHoursDetail(WorkingHours workingHours, DateTime calendarDate, WorkingHoursCategory category, int standardWorkingWeek)
        {
            if (m_workingHours == null)
            {
                return null;
            }

            if (m_workingHours.ContainsKey(workingHours.Id))
            {
                int rosterCycleId = DateUtilities.StandardWeekToRosterCycle(workingHours.WeekCycleCount, standardWorkingWeek);
                Collection<WorkingHoursDetail> details = m_workingHours[workingHours.Id];
                return details.FirstOrDefault(o => o.DayOfWeek == calendarDate.DayOfWeek && o.Category.Id == category.Id && o.RosterCycleId == rosterCycleId);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Start of day for a site id, or 0 when the map has no entry under it.
        /// </summary>
        private int GetSiteStartOfDay(Guid siteId)
        {
            if (mSiteStartOfDay.ContainsKey(siteId))
                return mSiteStartOfDay[siteId];
            else
                return 0;
        }

        /// <summary>
        /// Prefers the area's own start of day, then the site's, then 0.
        /// </summary>
        private int GetStartOfDay(Guid areaId, Guid siteId)
        {
            if (mSiteStartOfDay.ContainsKey(areaId))
                return mSiteStartOfDay[areaId];
            else if (mSiteStartOfDay.ContainsKey(siteId))
                return mSiteStartOfDay[siteId];
            else
                return 0;
        }

        /// <summary>
        /// Date-range form: reads detail from every roster whose week-ending date lies between the
        /// two dates.
        /// </summary>
        private void RetrieveRosterDetail(PayrollContainer container, Guid groupId, DateTime startDate, DateTime endDate)
        {
            RetrieveRosterDetail(container, groupId, startDate, endDate, Guid.Empty, false);
        }

        /// <summary>
        /// Single-roster form without the live behaviour.
        /// </summary>
        private void RetrieveRosterDetail(PayrollContainer container, Guid groupId, Guid rosterId)
        {
            RetrieveRosterDetail(container, groupId, DateTime.MinValue, DateTime.MinValue, rosterId, false);
        }

        /// <summary>
        /// Single-roster form that passes the live flag through; used by LivePreprocess.
        /// </summary>
        private void RetrieveRosterDetail(PayrollContainer container, Guid groupId, Guid rosterId, bool isLive)
        {
            RetrieveRosterDetail(container, groupId, DateTime.MinValue, DateTime.MinValue, rosterId, isLive);
        }
        /// <summary>
        /// Highly optimised, do not change without discussion!
        /// </summary>
        private void RetrieveRosterDetail(PayrollContainer container, Guid groupId, DateTime startDate, DateTime endDate, Guid rosterId, bool isLive)
        {
            // Each array feeds both the select list for its table alias and the
            // DatabaseOrdinalMapping for that alias. A column read in the loop below must
            // therefore be listed here.
            string[] fields = { 
                                "Id", "RosterId", "ActualStartTime", "ActualEndTime", "ActualBreakStart1", "ActualBreakStart2", "ActualBreakStart3", "ActualBreakEnd1", "ActualBreakEnd2", 
                                "ActualBreakEnd3", "ActualBreakIsPaid1", "ActualBreakIsPaid2", "ActualBreakIsPaid3", "ActualEmployeeTypeId", "ActualClassificationCodeId",
                                "ActualDutyCodeId", "SchedStartTime", "SchedEndTime", "SchedBreakStart1", "SchedBreakStart2", "SchedBreakEnd1", "SchedBreakEnd2", "SchedBreakStart3",
                                "SchedBreakEnd3", "SchedBreakIsPaid1", "SchedBreakIsPaid2", "SchedBreakIsPaid3", "SchedEmployeeTypeId", "SchedClassificationCodeId", "SchedDutyCodeId",
                                "RosterDetailDate", "EmployeeId", "TillRequired", "IsApproved", "AuctionId" };

            string[] employeeFields = { "CalendarId", "WorkingHoursId", };

            string[] areaFields = { "Id", "SiteId", "Description", "ADesc" };
            string[] descriptionField = { "Description" };
            string[] employeeTypeFields = { "WageRateId" };

            Stopwatch sw = new Stopwatch();
            sw.Start();

            // One connection per call. The finally block closes it even when the query throws,
            // before using disposes it.
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        StringBuilder sql = new StringBuilder();
                        sql.Append("SELECT ").Append(StringUtilities.ColumnSelectList("rd", fields)).Append(", ");
                        sql.Append(StringUtilities.ColumnSelectList("emp", employeeFields)).Append(", ");
                        sql.Append(StringUtilities.ColumnSelectList("a", areaFields)).Append(", ");
                        sql.Append(StringUtilities.ColumnSelectList("schedDuty", descriptionField)).Append(", ");
                        sql.Append(StringUtilities.ColumnSelectList("actDuty", descriptionField)).Append(", ");
                        sql.Append(StringUtilities.ColumnSelectList("schedEmpType", employeeTypeFields)).Append(", ");
                        sql.Append(StringUtilities.ColumnSelectList("actEmpType", employeeTypeFields));
                        // The inner joins keep only detail rows whose roster and area exist. The
                        // left joins keep rows with no employee, duty code or employee type, and
                        // those columns then come back null. The duty-code joins also require the
                        // code to belong to the duty code master; otherwise the description column
                        // is null.
                        sql.Append(@" FROM RosterDetail rd
                                    INNER JOIN Roster ON Roster.ID = rd.RosterID
                                    INNER JOIN Area a ON a.Id = Roster.AreaId
                                    LEFT JOIN Employee emp ON emp.Id = rd.EmployeeId 
                                    LEFT JOIN Code schedDuty ON rd.SchedDutyCodeId = schedDuty.Id AND schedDuty.CodesMasterID=@DutyCodeMasterId
                                    LEFT JOIN Code actDuty ON rd.ActualDutyCodeId = actDuty.Id AND actDuty.CodesMasterID=@DutyCodeMasterId
                                    LEFT JOIN EmployeeType actEmpType ON actEmpType.Id=rd.ActualEmployeeTypeId
                                    LEFT JOIN EmployeeType schedEmpType ON schedEmpType.Id=rd.SchedEmployeeTypeId");

                        // Without a roster id, rows come from every roster whose week-ending date
                        // lies in the inclusive range. The single-roster overloads pass
                        // DateTime.MinValue dates, which are then never used.
                        if (rosterId == Guid.Empty)
                        {
                            sql.Append(" WHERE (Roster.WeekendingDate BETWEEN @WeekStart AND @WeekEnd)");
                            DBUtilities.CreateParameter(cmd, "@WeekStart", DbType.Date, startDate.Date);
                            DBUtilities.CreateParameter(cmd, "@WeekEnd", DbType.Date, endDate.Date);
                        }
                        else
                        {
                            sql.Append(" WHERE Roster.Id = @RosterId");
                            DBUtilities.CreateParameter(cmd, "@RosterId", DbType.Guid, rosterId);
                        }

                        // SiteId is an optional filter; Guid.Empty keeps every site in the group.
                        if (SiteId != Guid.Empty)
                        {
                            sql.Append(" AND a.SiteId=@SiteId");
                            DBUtilities.CreateParameter(cmd, "@SiteId", DbType.Guid, SiteId);
                        }

                        // The group filter always applies, so a roster id from another group
                        // yields no rows.
                        sql.Append(" AND a.GroupId=@GroupId");
                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, groupId);

                        // Bound unconditionally because both duty-code joins reference it.
                        DBUtilities.CreateParameter(cmd, "@DutyCodeMasterId", DbType.Guid, NonStaticCode.Duties);

                        cmd.CommandText = sql.ToString();

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {                         
                            // Column ordinals are resolved once per reader for each alias, so the
                            // loop indexes by column name without repeated lookups.
                            var r = new DatabaseOrdinalMapping(reader, "rd", fields);
                            var e = new DatabaseOrdinalMapping(reader, "emp", employeeFields);
                            var a = new DatabaseOrdinalMapping(reader, "a", areaFields);
                            var actType = new DatabaseOrdinalMapping(reader, "actEmpType", employeeTypeFields);
                            var schedType = new DatabaseOrdinalMapping(reader, "schedEmpType", employeeTypeFields);
                            var actCode = new DatabaseOrdinalMapping(reader, "actDuty", descriptionField);
                            var schedCode = new DatabaseOrdinalMapping(reader, "schedDuty", descriptionField);
                           
                            while (reader.Read())
                            {
                                // A row is kept when approval is not required, when it is
                                // approved, or in live mode.
                                if (!ApprovedOnly || DBUtilities.ValueAs<bool>(reader, r["IsApproved"], false) || isLive)
                                {
                                    // Rows are grouped by employee and then by roster date through
                                    // the container. An unassigned row passes Guid.Empty as its
                                    // employee id.
                                    PayrollEmployee employee = container.AddPayrollEmployee(DBUtilities.ValueAs<Guid>(reader, r["EmployeeId"], Guid.Empty));
                                    PayrollDate payrollDate = employee.AddPayrollDate(DBUtilities.ValueAs<DateTime>(reader, r["RosterDetailDate"], DateTime.MinValue)); 

                                    PayrollDetail summary = new PayrollDetail();
                                    summary.RosterDetailId = DBUtilities.ValueAs<Guid>(reader, r["Id"], Guid.Empty);
                                    summary.RosterId = DBUtilities.ValueAs<Guid>(reader, r["RosterId"], Guid.Empty);
                                    summary.Area.Id = DBUtilities.ValueAs<Guid>(reader, a["Id"], Guid.Empty);
                                    summary.Area.SiteId = DBUtilities.ValueAs<Guid>(reader, a["SiteId"], Guid.Empty);
                                    summary.Area.Description = DBUtilities.ValueAs<string>(reader, a["Description"], string.Empty);
                                    summary.Area.Abbreviation = DBUtilities.ValueAs<string>(reader, a["ADesc"], string.Empty);

                                    // Missing times are read as DateTime.MinValue and missing paid
                                    // flags as false.
                                    summary.Actual.Clock.Start = DBUtilities.ValueAs<DateTime>(reader, r["ActualStartTime"], DateTime.MinValue);
                                    summary.Actual.Clock.End = DBUtilities.ValueAs<DateTime>(reader, r["ActualEndTime"], DateTime.MinValue);
                                    summary.Actual.Break1.Start = DBUtilities.ValueAs<DateTime>(reader, r["ActualBreakStart1"], DateTime.MinValue);
                                    summary.Actual.Break2.Start = DBUtilities.ValueAs<DateTime>(reader, r["ActualBreakStart2"], DateTime.MinValue);
                                    summary.Actual.Break3.Start = DBUtilities.ValueAs<DateTime>(reader, r["ActualBreakStart3"], DateTime.MinValue);
                                    summary.Actual.Break1.End = DBUtilities.ValueAs<DateTime>(reader, r["ActualBreakEnd1"], DateTime.MinValue);
                                    summary.Actual.Break2.End = DBUtilities.ValueAs<DateTime>(reader, r["ActualBreakEnd2"], DateTime.MinValue);
                                    summary.Actual.Break3.End = DBUtilities.ValueAs<DateTime>(reader, r["ActualBreakEnd3"], DateTime.MinValue);
                                    summary.Actual.Break1.IsPaid = DBUtilities.ValueAs<bool>(reader, r["ActualBreakIsPaid1"], false);
                                    summary.Actual.Break2.IsPaid = DBUtilities.ValueAs<bool>(reader, r["ActualBreakIsPaid2"], false);
                                    summary.Actual.Break3.IsPaid = DBUtilities.ValueAs<bool>(reader, r["ActualBreakIsPaid3"], false);

                                    summary.Scheduled.Clock.Start = DBUtilities.ValueAs<DateTime>(reader, r["SchedStartTime"], DateTime.MinValue);
                                    summary.Scheduled.Clock.End = DBUtilities.ValueAs<DateTime>(reader, r["SchedEndTime"], DateTime.MinValue);
                                    summary.Scheduled.Break1.Start = DBUtilities.ValueAs<DateTime>(reader, r["SchedBreakStart1"], DateTime.MinValue);
                                    summary.Scheduled.Break2.Start = DBUtilities.ValueAs<DateTime>(reader, r["SchedBreakStart2"], DateTime.MinValue);
                                    summary.Scheduled.Break3.Start = DBUtilities.ValueAs<DateTime>(reader, r["SchedBreakStart3"], DateTime.MinValue);
                                    summary.Scheduled.Break1.End = DBUtilities.ValueAs<DateTime>(reader, r["SchedBreakEnd1"], DateTime.MinValue);
                                    summary.Scheduled.Break2.End = DBUtilities.ValueAs<DateTime>(reader, r["SchedBreakEnd2"], DateTime.MinValue);
                                    summary.Scheduled.Break3.End = DBUtilities.ValueAs<DateTime>(reader, r["SchedBreakEnd3"], DateTime.MinValue);
                                    summary.Scheduled.Break1.IsPaid = DBUtilities.ValueAs<bool>(reader, r["SchedBreakIsPaid1"], false);
                                    summary.Scheduled.Break2.IsPaid = DBUtilities.ValueAs<bool>(reader, r["SchedBreakIsPaid2"], false);
                                    summary.Scheduled.Break3.IsPaid = DBUtilities.ValueAs<bool>(reader, r["SchedBreakIsPaid3"], false);
                                    summary.AuctionId = DBUtilities.ValueAs<int>(reader, r["AuctionId"], 0);

                                    // The cost type decides whether the actual or the scheduled
                                    // employee type, classification, duty code and wage rate
                                    // describe the shift.
                                    summary.CostType = container.CostType;
                                    summary.IsRostered = true;
                                    summary.UntilRequired = DBUtilities.ValueAs<bool>(reader, r["TillRequired"], false);
                                    summary.IsApproved = DBUtilities.ValueAs<bool>(reader, r["IsApproved"], false);
                                    summary.Actual.IsApproved = summary.IsApproved;

                                    if (summary.CostType == CostType.Actual)
                                    {
                                        summary.EmployeeTypeId = DBUtilities.ValueAs<Guid>(reader, r["ActualEmployeeTypeId"], Guid.Empty);
                                        summary.WageClassificationId = DBUtilities.ValueAs<Guid>(reader, r["ActualClassificationCodeId"], Guid.Empty);
                                        summary.DutyCode.Id = DBUtilities.ValueAs<Guid>(reader, r["ActualDutyCodeId"], Guid.Empty);
                                        summary.DutyCode.Description = DBUtilities.ValueAs<string>(reader, actCode["Description"], string.Empty);
                                        summary.EmployeeTypeWageRateId = DBUtilities.ValueAs<Guid>(reader, actType["WageRateId"], Guid.Empty);
                                    }
                                    else
                                    {
                                        summary.EmployeeTypeId = DBUtilities.ValueAs<Guid>(reader, r["SchedEmployeeTypeId"], Guid.Empty);
                                        summary.WageClassificationId = DBUtilities.ValueAs<Guid>(reader, r["SchedClassificationCodeId"], Guid.Empty);
                                        summary.DutyCode.Id = DBUtilities.ValueAs<Guid>(reader, r["SchedDutyCodeId"], Guid.Empty);
                                        summary.DutyCode.Description = DBUtilities.ValueAs<string>(reader, schedCode["Description"], string.Empty);
                                        summary.EmployeeTypeWageRateId = DBUtilities.ValueAs<Guid>(reader, schedType["WageRateId"], Guid.Empty);
                                        // Scheduled costing treats every row as approved,
                                        // overriding the flag read above.
                                        summary.IsApproved = true;
                                    }

                                    // Live rows count as approved. A shift with no clock-off yet
                                    // gets an end one minute after the later of its start and the
                                    // current minute. Example: start 09:00 and now 11:42:30 give
                                    // 11:43; start 12:00 and now 11:42 give 12:01.
                                    if (isLive)
                                    {
                                        summary.IsApproved = true;

                                        if (summary.Actual.Clock.End == DateTime.MinValue)
                                        {
                                            DateTime eastCoastNow = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
                                            summary.Actual.Clock.End = DateUtilities.Maximum(summary.Actual.Clock.Start.AddMinutes(1), eastCoastNow.AddMinutes(1));
                                        }
                                    }                                    

                                    // Stores the calendar id on the Employee object the payroll
                                    // employee holds at this point. ProcessRosteredDays later
                                    // replaces that object with the cached or freshly read
                                    // employee.
                                    employee.Employee.CalendarId = DBUtilities.ValueAs<Guid>(reader, e["CalendarId"], Guid.Empty);

                                    // An invalid summary is kept but passed through ResetTime
                                    // before it is added, rather than being dropped.
                                    if(!summary.IsValid)
                                    {
                                        summary.ResetTime();
                                    }


                                    payrollDate.AddSummary(summary);                                    
                                }
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();    
                }
            }

            // The elapsed time is only written to the debug log.
            sw.Stop();

            log.DebugFormat("RosterDetail query took {0} ms", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Turns each calendar entry into a payroll date. It adds the employee and date, copies the
        /// notes and any set category, and loads workday standards. For approved entries it then
        /// adds leave against the roster found for the leave's area and date, or against Guid.Empty
        /// when none is found.
        /// </summary>
        private void RetrieveCalendarEmployee(PayrollContainer container)
        {
            foreach (CalendarEmployee calendar in m_calendars)
            {
                PayrollEmployee employee = container.AddPayrollEmployee(calendar.Employee.Id);
                employee.Employee = RetrieveEmployee(calendar.Employee.Id);
                PayrollDate payrollDate = employee.AddPayrollDate(calendar.CalendarDate);
                payrollDate.Notes = calendar.UserComments;

                if (calendar.Category.Id != Guid.Empty)
                {
                    // For dates already loaded by ProcessRosteredDays, this overrides the loaded
                    // category, and the LoadWorkday call below then does nothing.
                    payrollDate.StandardDayType = (WorkingHoursCategory)calendar.Category.Clone();
                }

                // Only dates not yet loaded get their standard hours here. ProcessLeave relies on
                // StandardLeaveHours from this step for full-day leave.
                LoadWorkday(payrollDate);

                Roster roster = container.FindRoster(calendar.NotAvailable.Area.Id, calendar.CalendarDate);
                Guid rosterId = Guid.Empty;
                if (roster != null)
                {
                    rosterId = roster.Id;
                }

                // An unapproved entry still creates the payroll date and its notes but adds no
                // leave.
                if (calendar.IsApproved)
                {
                    ProcessLeave(payrollDate, calendar.NotAvailable, rosterId);
                }
            }
        }

        /// <summary>
        /// Only runs when the container reports any public holidays. For each employee with an
        /// Employee, it checks every date against the public days of that employee's calendar id.
        /// </summary>
        private void ProcessPublicHolidayLeave(PayrollContainer container)
        {
            if (container.IsAnyPublicHolidays())
            {
                Guid normal = WorkingHoursCategory.Normal.Id;
                Guid ordinaryDayOff = WorkingHoursCategory.RDO.Id;
                Guid partDay = WorkingHoursCategory.PartDay.Id;

                foreach (PayrollEmployee employee in container.Employees.Where(o => o.Employee != null))
                {
                    IEnumerable<CalendarPublic> publicHolidays = container.PublicHolidays(employee.Employee.CalendarId);

                    foreach (PayrollDate publicPayrollDate in employee.PayrollDates)
                    {
                        if (publicHolidays.Any(o => o.CalendarDate == publicPayrollDate.CalendarDate))
                        {
                            if (employee.Employee.WorkType.IsElegibleForPublicHolidayLeave) // only add if we're eligible for public holiday leave
                            {
                                // Leave is added only for eligible employees on a Normal or
                                // PartDay date that has no leave day type.
                                if (!publicPayrollDate.IsLeaveDayType && (publicPayrollDate.StandardDayType.Id == normal || publicPayrollDate.StandardDayType.Id == partDay))
                                {
                                    // Leave is added only when no rostered record has a valid
                                    // actual time. It starts at the site's start of day and lasts
                                    // StandardPublicHolidayHours. Example: 7.6 hours from a 07:00
                                    // start ends at 14:36.
                                    if (!publicPayrollDate.RosteredRecords.Where(o => o.Actual.IsValid).Any()) // no is leave NOR is rostered
                                    {
                                        PayrollDetail summary = new PayrollDetail();
                                        int siteStartOfDay = GetSiteStartOfDay(employee.Employee.DefaultArea.SiteId);
                                        summary.StartTime = DateUtilities.EncodeTime(publicPayrollDate.CalendarDate, siteStartOfDay);
                                        summary.EndTime = summary.StartTime.AddHours((double)publicPayrollDate.StandardPublicHolidayHours);

                                        // Without a default classification, the summary carries no
                                        // rates or classification ids.
                                        if (employee.Employee.DefaultClassification != null)
                                        {
                                            summary.LeaveHourlyRate = employee.Employee.DefaultClassification.LeaveWageRate();
                                            summary.BaseHourlyRate = employee.Employee.DefaultClassification.BaseWageRate();
                                            summary.WageClassificationId = employee.Employee.DefaultClassification.WageClassification.Id;
                                            summary.EmployeeTypeWageRateId = employee.Employee.DefaultClassification.EmployeeType.WageRate.Id;
                                        }

                                        summary.Area.Id = employee.Employee.DefaultArea.Id;
                                        summary.IsLeave = true;
                                        summary.IsPublicHoliday = true;
                                        summary.IsRostered = false;

                                        publicPayrollDate.AddSummary(summary);
                                    }
                                }
                            }

                            // Checked independently of the leave branch above. An RDO-category
                            // date gets a marker when the employee is eligible for a public
                            // holiday day off owing.
                            if (publicPayrollDate.StandardDayType.Id == ordinaryDayOff && employee.Employee.WorkType.IsElegibleForPublicHolidayDayOffOwing)
                            {
                                // Any existing summary that starts or ends on the date suppresses
                                // the marker. The marker starts and ends at midnight of the date,
                                // so it has zero length.
                                if (!publicPayrollDate.Summary.Any(o => o.StartTime.Date == publicPayrollDate.CalendarDate || o.EndTime.Date == publicPayrollDate.CalendarDate)) // no is leave NOR is rostered
                                {
                                    PayrollDetail summary = new PayrollDetail();
                                    summary.Area.Id = employee.Employee.DefaultArea.Id;
                                    summary.IsLeave = false;
                                    summary.IsPublicHoliday = true;
                                    summary.IsRostered = false;
                                    summary.StartTime = publicPayrollDate.CalendarDate;
                                    summary.EndTime = publicPayrollDate.CalendarDate;

                                    if (employee.Employee.DefaultClassification != null)
                                    {
                                        summary.LeaveHourlyRate = employee.Employee.DefaultClassification.LeaveWageRate();
                                        summary.BaseHourlyRate = employee.Employee.DefaultClassification.BaseWageRate();
                                        summary.WageClassificationId = employee.Employee.DefaultClassification.WageClassification.Id;
                                        summary.EmployeeTypeWageRateId = employee.Employee.DefaultClassification.EmployeeType.WageRate.Id;
                                    }

                                    publicPayrollDate.AddSummary(summary);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Replaces the cached calendar entries with those the calendar manager returns for the
        /// group between the two dates.
        /// </summary>
        private void RetrieveEmployeeCalendar(Guid groupId, DateTime firstWeekending, DateTime lastWeekending)
        {
            m_calendars.Clear();
            m_calendars.AddRange(m_calendarManager.RetrieveEmployeeCalendarProcessedInCycle(groupId, firstWeekending, lastWeekending));
        }

        /// <summary>
        /// For each employee in the group, records the greatest applicableto value among
        /// PayrollActivity rows for that week-ending and cost type that have payitemtypeid 0 and no
        /// penalty. Each employee found is added to the container through AddPayrollEmployee.
        /// </summary>
        private void RetrieveLastOrdinaryHours(PayrollContainer container, DateTime lastWeekending)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = @"SELECT EmployeeId, MAX(applicableto) FROM PayrollActivity
                                            WHERE WeekEndingDate=@Weekending
                                            AND payitemtypeid=0 AND PenaltyId IS NULL AND ActualsInd=@CostType
                                            AND groupid=@GroupId
                                            GROUP BY EmployeeId";

                        DBUtilities.CreateParameter(cmd, "@Weekending", DbType.Date, lastWeekending.Date);
                        // ActualsInd is matched as true for actual costing and false otherwise.
                        DBUtilities.CreateParameter(cmd, "@CostType", DbType.Boolean, (container.CostType == CostType.Actual));
                        DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, container.GroupId);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Columns are read by position, matching the select order:
                                // employee id first, then the maximum.
                                PayrollEmployee employee = container.AddPayrollEmployee(reader.GetGuid(0));
                                employee.PreviousRosterOrdinaryHoursClockOff = reader.GetDateTime(1);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();    
                }                
            }
        }
        
        /// <summary>
        /// Preloads the employee cache with the group's employees as at the week-ending date.
        /// </summary>
        private void RetrieveEmployees(Guid groupId, DateTime weekEnding)
        {
            m_employees.Clear();
            m_employees.AddRange(m_employeeManager.RetrieveList(groupId, weekEnding.Date));
        }

        /// <summary>
        /// Swaps each payroll employee's Employee for the cached or freshly read one, then loads
        /// standards for every date and wage rates for every summary. Reading employee.Employee.Id
        /// requires every payroll employee to already hold an Employee carrying its id.
        /// </summary>
        private void ProcessRosteredDays(PayrollContainer container)
        {
            foreach (PayrollEmployee employee in container.Employees)
            {
                // For Guid.Empty this yields null, so unassigned shifts get their rates from their
                // own classification and employee type in LoadWageInformation.
                employee.Employee = RetrieveEmployee(employee.Employee.Id);

                foreach (PayrollDate payrollDate in employee.PayrollDates)
                {
                    LoadWorkday(payrollDate);

                    foreach (PayrollDetail summary in payrollDate.Summary)
                    {
                        LoadWageInformation(employee.Employee, summary);
                    }
                }
            }
        }
        
        /// <summary>
        /// Only runs when LoadAvailability is set, and only for employees with an Employee.
        /// </summary>
        private void RetrieveAvailability(PayrollContainer container)
        {
            if (LoadAvailability)
            {
                log.Debug("Loading availability for container employees");
                foreach (PayrollEmployee employee in container.Employees)
                {
                    if (employee.Employee != null)
                        employee.Availability = m_availability.RetrieveAvailability(employee.Employee.Id);
                }
            }
        }

        /// <summary>
        /// Adds one note per cached employee whose birthday falls in the range, with the age
        /// calculated at endDate. Reporting mode adds none. Only cached employees are checked.
        /// </summary>
        private void RetrieveEmployeeBirthdays(PayrollContainer container, DateTime startDate, DateTime endDate)
        {
            IEnumerable<Employee> employees = m_employees.Where(o => o.IsBirthdayInRange(startDate, endDate));

            if (!ReportingMode)
                foreach (Employee e in employees)
                    container.AddPayrollNote(String.Format(CultureInfo.CurrentCulture, "BIRTHDAY! - {0} {1} turned {2} on {3}", e.FirstName, e.LastName, e.CalculateAge(endDate), e.DateOfBirth.ToString("dd MMMM", CultureInfo.CurrentCulture)));
        }

        /// <summary>
        /// Actual costing only. Asks the calendar manager which employees need a standard working
        /// week for this week number and adds each to the container, with at most one warning per
        /// employee.
        /// </summary>
        private void CheckEmployeeStandardWeek(Guid userId, PayrollContainer container)
        {
            if (container.CostType == CostType.Actual)
            {
                IEnumerable<Guid> employeeList = m_calendarManager.EmployeeRequiringStandardWorkingWeek(userId, container.GroupId, container.WeekendingDate, m_standardWorkingWeek);
                foreach (Guid employeeId in employeeList)
                {
                    PayrollEmployee employee = container.AddPayrollEmployee(employeeId);
                    employee.Employee = RetrieveEmployee(employeeId);

                    if (!employee.HasWarning(PayrollWarningType.StandardWorkingWeekNotSpecified))
                    {
                        employee.AddWarning("Standard Working Week not specified in Employee Calendar", container.WeekendingDate, PayrollWarningType.StandardWorkingWeekNotSpecified);
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Guarded by IsLoaded, so each date is loaded at most once. Copies the category and leave
        /// day type from the matching calendar entry. An unset category becomes Normal, with
        /// IsDayTypeSpecified false. When the employee is known, it sets the site start of day and
        /// the standard hours from the matching working-hours detail.
        /// </summary>
        public void LoadWorkday(PayrollDate payrollDate)
        {
            if (!payrollDate.IsLoaded)
            {
                CalendarEmployee calendarEmployee = RetrieveCalendar(payrollDate);
                if (calendarEmployee != null)
                {
                    payrollDate.StandardDayType = (WorkingHoursCategory)calendarEmployee.Category.Clone();
                    payrollDate.LeaveDayType = (DayType)calendarEmployee.NotAvailable.DayType.Clone();
                    payrollDate.IsLeaveDayType = calendarEmployee.NotAvailable != null && calendarEmployee.NotAvailable.DayType.IsLeave;
                    payrollDate.IsFullDayLeave = calendarEmployee.NotAvailable != null && calendarEmployee.NotAvailable.IsFullDay;
                }

                // An empty category id covers both a date with no calendar entry and one whose
                // entry had no category.
                if (payrollDate.StandardDayType.Id == Guid.Empty)
                {
                    payrollDate.IsDayTypeSpecified = false;
                    payrollDate.StandardDayType = (WorkingHoursCategory)WorkingHoursCategory.Normal.Clone();
                }


                if (payrollDate.PayrollEmployee.Employee != null)
                {
                    payrollDate.SiteStartOfDay = GetSiteStartOfDay(payrollDate.PayrollEmployee.Employee.DefaultArea.SiteId);

                    WorkingHoursDetail detail = RetrieveWorkingHoursDetail(payrollDate.PayrollEmployee.Employee.WorkingHours, payrollDate.CalendarDate, payrollDate.StandardDayType, m_standardWorkingWeek);
                    // Without a matching detail, the hour fields keep whatever values they already
                    // had.
                    if (detail != null)
                    {
                        payrollDate.StandardWorkingHours = detail.NormalHours;
                        payrollDate.StandardLeaveHours = detail.LeaveHours;
                        payrollDate.StandardPublicHolidayHours = detail.PublicHolidayLeaveHours;
                        payrollDate.MinimumHours = detail.MinimumHours;
                    }
                }


                payrollDate.IsLoaded = true;
            }
        }

        /// <summary>
        /// Looks in the employee's own list for a classification matching the summary's wage
        /// classification and employee type. Outside reporting mode, a miss reads it through the
        /// classification cache and adds it to the list. With no employee, a classification is
        /// assembled from the wage rate and employee type managers instead.
        /// </summary>
        public void LoadWageInformation(Employee employee, PayrollDetail detail)
        {
            EmployeeTypeClassification classification = null;
            
            if (employee != null)
            {
                classification = employee.EmployeeTypeClassification.Find(o => o.WageClassification.Id == detail.WageClassificationId && o.EmployeeType.Id == detail.EmployeeTypeId);
                if (!ReportingMode && classification == null)
                {
                    classification = RetrieveEmployeeClassification(employee.Id, detail.EmployeeTypeId, detail.WageClassificationId);
                    // The requested ids are written onto the cached object so that later Find
                    // calls on the employee's list match it.
                    classification.WageClassification.Id = detail.WageClassificationId;
                    classification.EmployeeType.Id = detail.EmployeeTypeId;

                    if (employee != null && !employee.EmployeeTypeClassification.Contains(classification))
                    {
                        employee.EmployeeTypeClassification.Add(classification);
                    }
                }
            }
            else
            {
                classification = new EmployeeTypeClassification();
                classification.WageClassification = m_wageRateManager.RetrieveWageClassification(detail.WageClassificationId);
                classification.EmployeeType = m_employeeTypeManager.Retrieve(detail.EmployeeTypeId);
            }

            // Rates are set only when both parts of the classification are present; otherwise the
            // summary's rates are left unchanged.
            if (classification != null && classification.WageClassification != null && classification.EmployeeType != null)
            {
                detail.LeaveHourlyRate = classification.LeaveWageRate();
                detail.AppliedHourlyRate = classification.AppliedWageRate();
                detail.BaseHourlyRate = classification.BaseWageRate();
            }
        }

        /// <summary>
        /// Works out the roster cycle containing weekending from site settings, defaulting the
        /// cycle start to 1 January 1950 and the cycle id to 0. It then loads holidays for that
        /// cycle's start and end dates.
        /// </summary>
        public void RetrievePublicHolidays(PayrollContainer container, DateTime weekending)
        {       
            DateTime startDateCheck = m_siteConfig.GetValue(SiteSettingConfigSwitches.RosterCycleStartDate, new DateTime(1950, 1, 1));
            int siteStartDayOfWeek = (int)m_siteConfig.GetValue(SiteSettingConfigSwitches.StartDayOfWeek, DayOfWeek.Monday);
            RosterCycle rosterCycle = (RosterCycle)m_siteConfig.GetInt(SiteSettingConfigSwitches.RosterCycleId, 0);

            DateTime endDate = DateUtilities.RosterCycleEndDate(weekending, startDateCheck, rosterCycle);
            DateTime startDate = DateUtilities.RosterCycleStartDate(weekending, startDateCheck, rosterCycle);       

            RetrievePublicHolidays(container, startDate, endDate);
        }

        /// <summary>
        /// Depth-first walk of the hierarchy, adding each child's public days under the child's id.
        /// </summary>
        private void ReadChildren(Calendar calendar, PayrollContainer container, DateTime startDate, DateTime endDate)
        {
            foreach (Calendar child in calendar.Children)
            {
                container.AddCalendar(child.Id, m_calendarManager.RetrievePublicCalendar(child, startDate, endDate));
                ReadChildren(child, container, startDate, endDate);
            }
        }

        /// <summary>
        /// Clears the container's calendars, then loads the master calendar hierarchy named in site
        /// settings when one is set. Afterwards, any employee calendar id not yet present is loaded
        /// on its own.
        /// </summary>
        private void RetrievePublicHolidays(PayrollContainer container, DateTime startDate, DateTime endDate)
        {
            container.ClearCalendars();

            Guid masterCalendarId = m_siteConfig.GetValue(SiteSettingConfigSwitches.MasterCalendar, Guid.Empty);

            if (masterCalendarId != Guid.Empty)
            {
                Calendar masterCalendar = m_calendarManager.RetrieveCalendarHierarchy(masterCalendarId);
                container.AddCalendar(masterCalendar.Id, m_calendarManager.RetrievePublicCalendar(masterCalendar, startDate, endDate));
                // iterate through the calendar and all it's children and store them in the payroll container
                ReadChildren(masterCalendar, container, startDate, endDate);
            }

            // Only employees holding an Employee at this point are covered, so this must run after
            // roster detail and salaried employees have been added.
            foreach (PayrollEmployee employee in container.Employees.Where(o => o.Employee != null))
            {
                if (!container.IsCalendarConfigured(employee.Employee.CalendarId))
                {
                    IEnumerable<CalendarPublic> days = m_calendarManager.RetrievePublicCalendar(new Calendar(employee.Employee.CalendarId), startDate, endDate);
                    container.AddCalendar(employee.Employee.CalendarId, days);
                }
            }
        }

        /// <summary>
        /// Highly optimised, do not change without discussion!
        /// </summary>
        public void RetrieveRosterSundries(PayrollContainer container, Guid groupId, DateTime weekending)
        {
            // Reporting mode reads no sundries. Otherwise each sundry on the group's rosters for
            // that week-ending is read with its penalty and penalty type.
            if (!ReportingMode)
            {
                log.DebugFormat("Retrieving list of roster sundries for roster week-ending {0}", weekending);

                using (DbConnection connection = GetConnection())
                {
                    connection.Open();
                    try
                    {

                        using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                        {
                            // Penalty and penalty type columns come from their DB managers' column
                            // lists; the readers below pull them back through the same aliases p
                            // and pt.
                            cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList("p", PenaltyDbManager.PenaltyColumns) +
                                ","+StringUtilities.ColumnSelectList("pt",PenaltyTypeDbManager.PenaltyTypeColumns) +
                                @",RosterSundry.RosterDetailId, RosterDetail.EmployeeId FROM RosterSundry
                                        INNER JOIN Penalty p ON p.Id = RosterSundry.PenaltyId
                                        INNER JOIN PenaltyType pt ON pt.ID = p.PenaltyTypeId
                                        INNER JOIN RosterDetail ON RosterDetail.Id = RosterSundry.RosterDetailId
                                        INNER JOIN Roster ON Roster.Id=RosterDetail.RosterId
                                        INNER JOIN Area ON Area.Id=Roster.AreaId
                                        WHERE Roster.WeekendingDate = @Weekending AND Area.GroupId=@GroupId";

                            DBUtilities.CreateParameter(cmd, "@Weekending", DbType.Date, weekending.Date);
                            DBUtilities.CreateParameter(cmd, "@GroupId", DbType.Guid, groupId);

                            using (DbDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    Penalty penalty = PenaltyDbManager.ReadCurrentPenalty("p", reader);
                                    penalty.PenaltyType = PenaltyTypeDbManager.RetrievePenaltyType("pt", reader);

                                    // EmployeeId is selected, but each penalty is attached to the
                                    // container only by its roster detail id.
                                    container.AddRosterSundry(DBUtilities.ValueAsUniqueIdentifier(reader, "RosterDetailId"),
                                        penalty);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The failure is logged as a warning and rethrown, so a sundry query error
                        // stops the whole preprocess.
                        log.Warn(e.Message, e);
                        throw;
                    }
                    finally
                    {
                        connection.Close();    
                    }
                }        
            }        
        }

        /// <summary>
        /// Only leave day types produce a summary. The summary takes the default classification's
        /// ids when one exists, and its rates through LoadWageInformation. Paid leave keeps the
        /// leave's area; unpaid leave is flagged IsUnavailablePay. The payroll employee must hold
        /// an Employee.
        /// </summary>
        public void ProcessLeave(PayrollDate date, Leave notAvailable, Guid rosterId)
        {
            PayrollEmployee employee = date.PayrollEmployee;
            if (notAvailable.DayType.IsLeave)
            {
                PayrollDetail leaveSummary = new PayrollDetail();
                leaveSummary.IsLeave = true;
                leaveSummary.RosterId = rosterId;

                int startTime = notAvailable.StartTime;
                int endTime = notAvailable.EndTime;

                EmployeeTypeClassification classification = employee.Employee.DefaultClassification;
                if (classification != null)
                {
                    leaveSummary.EmployeeTypeId = classification.EmployeeType.Id;
                    leaveSummary.WageClassificationId = classification.WageClassification.Id;
                    leaveSummary.EmployeeTypeWageRateId = classification.EmployeeType.WageRate.Id;
                }

                LoadWageInformation(employee.Employee, leaveSummary);

                if (notAvailable.IsPaid)
                {
                    date.LeaveDayType = (DayType)notAvailable.DayType.Clone();
                    leaveSummary.Area = new SimpleArea(notAvailable.Area);

                    // Full-day leave starts at the start of day and runs for the date's
                    // StandardLeaveHours. Example: 7.6 hours is 456 minutes, so a 07:00 start ends
                    // at 14:36.
                    if (notAvailable.IsFullDay)
                    {
                        // Paid full-day leave looks up the start of day by area first, then by
                        // site.
                        int mStartOfDay = GetStartOfDay(notAvailable.Area.Id, notAvailable.Area.SiteId);
                        leaveSummary.StartTime = DateUtilities.EncodeTime(date.CalendarDate, mStartOfDay);
                        leaveSummary.EndTime = leaveSummary.StartTime.AddMinutes((double)(date.StandardLeaveHours * 60));
                    }
                    else
                    {
                        // Partial leave uses the leave's own encoded start and end times on the
                        // calendar date.
                        leaveSummary.StartTime = DateUtilities.EncodeTime(date.CalendarDate, startTime);
                        leaveSummary.EndTime = DateUtilities.EncodeTime(date.CalendarDate, endTime);
                    }
                }
                else
                {
                    date.LeaveDayType = (DayType)notAvailable.DayType.Clone();

                    leaveSummary.IsUnavailablePay = true;
                    leaveSummary.RosterId = rosterId;
                    
                    if (notAvailable.IsFullDay)
                    {
                        // Unpaid full-day leave uses only the site's start of day.
                        startTime = GetSiteStartOfDay(notAvailable.Area.SiteId);
                        leaveSummary.StartTime = DateUtilities.EncodeTime(date.CalendarDate, startTime);
                        leaveSummary.EndTime = leaveSummary.StartTime.AddMinutes((double)(date.StandardLeaveHours * 60));
                    }
                    else
                    {
                        leaveSummary.StartTime = DateUtilities.EncodeTime(date.CalendarDate, startTime);
                        leaveSummary.EndTime = DateUtilities.EncodeTime(date.CalendarDate, endTime);
                    }
                }

                // Leave ending before it starts is taken to cross midnight. Example: 22:00 to
                // 02:00 becomes 22:00 to 02:00 on the following day.
                if (leaveSummary.EndTime < leaveSummary.StartTime) leaveSummary.EndTime = leaveSummary.EndTime.AddDays(1);

                // Example: week-ending Sunday 14th at midnight gives Monday 15th at midnight, so
                // leave starting Monday at 07:00 is paid in advance, while leave starting exactly
                // at midnight is not.
                if (leaveSummary.StartTime > mPaidInAdavanceDate)
                {
                    leaveSummary.IsPaidInAdvance = true;
                }

                date.AddSummary(leaveSummary);                
            }
        }

        /// <summary>
        /// Resets the per-run caches. m_workingHours stays null until RetrieveWorkingHours runs
        /// again, and m_standardWorkingWeek returns to 1. Site targets and the start-of-day map are
        /// not cleared here.
        /// </summary>
        public void FlushCache()
        {
            m_employeeClassifications.Clear();
            m_employeeTypePenalties.Clear();
            m_employees.Clear();
            m_calendars.Clear();
            m_workingHours = null;
            m_standardWorkingWeek = 1;
        }

        /// <summary>
        /// Single-roster path. Loads working hours, that roster's detail, workday standards, wage
        /// rates and availability. No calendar entries are read, so LoadWorkday finds none after
        /// the flush and every date defaults to a Normal category.
        /// </summary>
        public PayrollContainer Preprocess(Guid userId, Guid rosterId, DateTime weekending, Guid groupId, CostType costType)
        {
            Stopwatch overallTimer = new Stopwatch();
            overallTimer.Start();

            FlushCache();

            PayrollContainer container = new PayrollContainer
            {
                CostType = costType,
                WeekendingDate = weekending,
                GroupId = groupId,
                SecurityUserEmployees = m_securityUserManager.RetrieveReportUsers(userId)
            };

            mPaidInAdavanceDate = container.WeekendingDate.AddDays(1);

            RetrieveWorkingHours();
            RetrieveRosterDetail(container, groupId, rosterId);
            ProcessRosteredDays(container);
            RetrieveAvailability(container);

            overallTimer.Stop();
            log.InfoFormat("PreProcess took {0}ms", overallTimer.ElapsedMilliseconds);
            return container;
        }

        /// <summary>
        /// Live path: like the single-roster path, but the live flag admits unapproved rows and
        /// closes open shifts at the current time. No report users or availability are loaded.
        /// </summary>
        public PayrollContainer LivePreprocess(Guid rosterId, DateTime weekending, Guid groupId, CostType costType)
        {
            FlushCache();

            PayrollContainer container = new PayrollContainer
            {
                CostType = costType,
                WeekendingDate = weekending,
                GroupId = groupId
            };

            mPaidInAdavanceDate = container.WeekendingDate.AddDays(1);

            RetrieveWorkingHours();
            RetrieveRosterDetail(container, groupId, rosterId, true);
            ProcessRosteredDays(container);

            return container;
        }
        
        /// <summary>
        /// Assigns leave entitlements from the manager to every payroll employee that holds an
        /// Employee.
        /// </summary>
        private void CheckLeaveEntitlements(PayrollContainer container)
        {
            foreach (PayrollEmployee employee in container.Employees.Where(o => o.Employee != null))
            {
                employee.SetLeaveEntitlements(m_leaveEntitlementManager.RetrieveLeaveEntitlements(employee.Employee));
            }
        }

        /// <summary>
        /// Full-cycle path. Derives the cycle bounds and standard week number from site settings,
        /// then runs the steps below in an order where each relies on earlier ones.
        /// </summary>
        public PayrollContainer Preprocess(Guid userId, DateTime weekending, Guid groupId, CostType costType)
        {
            Stopwatch overallTimer = new Stopwatch();
            overallTimer.Start();
            
            FlushCache();

            DateTime startDateCheck = m_siteConfig.GetValue(SiteSettingConfigSwitches.RosterCycleStartDate, new DateTime(1950, 1, 1));
            DayOfWeek siteStartDayOfWeek = m_siteConfig.GetValue(SiteSettingConfigSwitches.StartDayOfWeek, DayOfWeek.Monday);
            RosterCycle rosterCycle = (RosterCycle)m_siteConfig.GetInt(SiteSettingConfigSwitches.RosterCycleId, 0);

            DateTime endDate = DateUtilities.RosterCycleEndDate(weekending, startDateCheck, rosterCycle);
            DateTime startDate = DateUtilities.RosterCycleStartDate(weekending, startDateCheck, rosterCycle);

            PayrollContainer container = new PayrollContainer
            {
                SecurityUserEmployees = m_securityUserManager.RetrieveReportUsers(userId),
                CostType = costType,
                WeekendingDate = weekending,
                StartDate = startDate,
                GroupId = groupId,
                RosterCycle = rosterCycle
            };

            mPaidInAdavanceDate = weekending.AddDays(1);

            try
            {
                // Week number within the configured standard working week count, which defaults to
                // 1. Every LoadWorkday in this run uses it.
                m_standardWorkingWeek = DateUtilities.StandardWeekNumber(weekending, startDateCheck, m_siteConfig.GetInt(SiteSettingConfigSwitches.StandardWorkingWeekCount, 1), siteStartDayOfWeek);
                RetrieveWorkingHours();
                RetrieveSiteTargets(container.GroupId);
                RetrieveEmployees(container.GroupId, weekending);

                // Salaried employees who have started by the week-ending are added up front, so
                // they are processed even without shifts.
                foreach (Employee e in m_employees.Where(o => o.WorkType.Id == (int)WorkTypeCode.Salary))
                {
                    if(e.StartDate <= weekending)
                    {
                    PayrollEmployee p = container.AddPayrollEmployee(e.Id);
                    p.Employee = e;
                }
                }

                // Rosters must be in the container before RetrieveCalendarEmployee looks up roster
                // ids for leave.
                RetrieveRosters(container, groupId, startDate, endDate);
                // Calendar entries must be loaded before ProcessRosteredDays makes its first
                // LoadWorkday call.
                RetrieveEmployeeCalendar(groupId, startDate, endDate);
                RetrieveRosterDetail(container, groupId, startDate, endDate);
                // Holidays are read for one extra day on each side of the cycle.
                RetrievePublicHolidays(container, startDate.AddDays(-1), endDate.AddDays(1));
                ProcessRosteredDays(container);
                // Sundries are read only for the week-ending date itself, not for each week of the
                // cycle.
                RetrieveRosterSundries(container, groupId, weekending);
                RetrieveCalendarEmployee(container);
                // Runs after calendar dates exist and are loaded, so their leave day types and
                // standard public holiday hours are known.
                ProcessPublicHolidayLeave(container);
                RetrieveRecurringPenalties(container);
                // Passes the day before the cycle starts as the week-ending date to query.
                RetrieveLastOrdinaryHours(container, startDate.AddDays(-1));
                // Birthday notes are skipped when weekending falls in the year 1950.
                if(weekending.Year != 1950)
                RetrieveEmployeeBirthdays(container, startDate, endDate);
                RetrieveAvailability(container);
                CheckEmployeeStandardWeek(userId, container);
                CheckLeaveEntitlements(container);
                // Runs last, so any employee still lacking a first name after every step is read
                // again through RetrieveEmployee.
                CheckEmployeeLoaded(container);
            }
            finally
            {
            }

            overallTimer.Stop();
            log.InfoFormat("PreProcess took {0}ms", overallTimer.ElapsedMilliseconds);
            return container;
        }

        /// <summary>
        /// The live roster (isLive), one roster (rosterId), or without a roster the whole cycle.
        /// </summary>
        public PayrollContainer Preprocess(Guid userId, DateTime weekending, Guid groupId, Guid rosterId, CostType costType, bool isLive)
        {
            // isLive takes precedence over rosterId, and userId is ignored on the live path.
            if (isLive) return LivePreprocess(rosterId, weekending, groupId, costType);
            if (rosterId == Guid.Empty) return Preprocess(userId, weekending, groupId, costType);
            return Preprocess(userId, rosterId, weekending, groupId, costType);
        }

        /// <summary>
        /// Reloads each payroll employee whose Employee has an empty FirstName, which covers
        /// Employee objects that carry only an id.
        /// </summary>
        private void CheckEmployeeLoaded(PayrollContainer container)
        {
            var employees = container.Employees.Where(o => o.Employee != null);

            foreach (PayrollEmployee e in employees)
            {
                if (string.IsNullOrEmpty(e.Employee.FirstName))
                {
                    e.Employee = RetrieveEmployee(e.Employee.Id);
                }
            }
        }
        #endregion

        /// <summary>
        /// When set, rosters, recurring penalties, sundries, birthday notes and classification
        /// loading are all skipped.
        /// </summary>
        public bool ReportingMode { get; set; }
        /// <summary>
        /// Enables RetrieveAvailability in both Preprocess paths that call it.
        /// </summary>
        public bool LoadAvailability { get; set; }
        /// <summary>
        /// Restricts roster detail to approved rows, except in live mode.
        /// </summary>
        public bool ApprovedOnly { get; set; }
        public bool RosteredOnly { get; set; }
        /// <summary>
        /// Optional site filter for roster detail queries; Guid.Empty keeps every site in the
        /// group.
        /// </summary>
        public Guid SiteId { get; set; }
    }
}
