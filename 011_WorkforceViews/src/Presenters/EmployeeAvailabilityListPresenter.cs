/*
 * Presents the employees who could fill a roster slot on one date, and lets the user pick from
 * them. Display stores the roster context, records which employees already work this roster on the
 * date and checks the financial permission. It then asks the availability generator for records,
 * loads them into the view, shows the view and returns its result. While the view is open,
 * IsVisible uses the state set by Display to decide which records show. Setting DisplayAll makes
 * the view filter and sort again. Selection goes through SelectRecord, which updates the view
 * before raising OnSelection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using RENDALOR.Configuration;
using log4net;
using System.Collections.ObjectModel;
using System.Data;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.RosterAvailability;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    public class EmployeeAvailabilityListPresenter : IDisposable
    {
        /// <summary>
        /// 24-hour hours and minutes, so a shift end at half past five in the afternoon shows as
        /// 17:30 in the tooltip.
        /// </summary>
        private static readonly string timeFormat = "HH:mm";
        /// <summary>
        /// Permission key passed to SecurityManager.HasAccessTo in Display, and the result sets the
        /// view's CanViewFinancials.
        /// </summary>
        private const int ViewFinancialsPermission = 4;

        private static readonly ILog log = LogManager.GetLogger(typeof(EmployeeAvailabilityListPresenter));
        private SelectionChangedEvent m_selectionChanged;
        private IEmployeeAvailabilityListView m_view = null;
        private IEmployeeManager m_employeeManager = null;
        private ISiteTargetReader m_siteTargetReader = null;
        private SecurityUser m_user = null;
        private IEmployeeAvailabilityManager m_availabilityManager = null;

        private IAreaManager m_areaManager = null;
        private Guid m_groupId;
        private Guid m_rdoDayTypeId;

        private bool displayAll;
        private IConfiguration m_config = null;
        /// <summary>
        /// Ids of employees already rostered on the date for this roster; it stays null until
        /// Display runs, and IsVisible allows for that.
        /// </summary>
        private Collection<Guid> m_preSelectedRecords = null;
        /// <summary>
        /// Shift being replaced, or null when the user is adding staff; it switches the view to
        /// single selection and narrows IsVisible.
        /// </summary>
        private PayrollDetail m_replacedShift = null;
        private bool m_rosterMode = true;
        /// <summary>
        /// Public and set only by Display, to the weekending date minus six days, so the week's
        /// seven days end on the weekending date.
        /// </summary>
        public DateTime m_rosterStart = DateTime.MinValue;

        private int m_casualArgb;
        private int m_partTimeArgb;
        private int m_fullTimeArgb;
        private int m_salaryArgb;
        private DateTime m_rosterDate;
        public DateTime RosterDate
        {
            get => m_rosterDate;
            set => m_rosterDate = value;
        }
        private DayOfWeek m_dayOfWeek;
        public DayOfWeek DayOfWeek
        {
            get => m_dayOfWeek;
            set => m_dayOfWeek = value;
        }
        private Area m_area;
        public Area Area
        {
            get => m_area;
            set => m_area = value;
        }
        private PayrollContainer m_rosterDetails;
        public PayrollContainer RosterDetails
        {
            get => m_rosterDetails;
            set => m_rosterDetails = value;
        }

        /// <summary>
        /// Create a new instance of EmployeeAvailabilityListPresenter.
        /// </summary>
        /// The display will not be shown until the <see cref="Display" /> method has been called.
        /// <param name="view">The view for this presenter.</param>
        /// <param name="employeeManager">Provider for employee services.</param>
        /// <param name="areaManager">Provider for area services.</param>
        /// <param name="configuration">Provider of the configuration switches.</param>
        public EmployeeAvailabilityListPresenter(IEmployeeAvailabilityListView view,SecurityUser user,
            IEmployeeManager employeeManager, IEmployeeAvailabilityManager availabilityManager,
            IAreaManager areaManager, IConfiguration configuration, ISiteTargetReader siteTargetReader)
        {
            // User is checked after the managers, and siteTargetReader is not checked at all, so a
            // null reader only fails when GetSiteTargetStartOfDay uses it.
            if (view == null) throw new ArgumentNullException("view");
            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            if (availabilityManager == null) throw new ArgumentNullException("availabilityManager");
            if (areaManager == null) throw new ArgumentNullException("areaManager");
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (user == null) throw new ArgumentNullException("user");

            m_user = user;
            m_view = view;
            m_employeeManager = employeeManager;
            // The setting is stored on the injected manager object, so it also applies to any
            // other code that holds the same instance.
            m_employeeManager.AutoReadEmployeeCards = false;
            m_availabilityManager = availabilityManager;
            m_siteTargetReader = siteTargetReader;
            m_areaManager = areaManager;
            m_config = configuration;
            m_replacedShift = null;
            m_rosterMode = true;

            // Each employment-type colour falls back to -1 when its site setting is absent, and
            // the ARGB properties below return it unchanged.
            m_casualArgb = m_config.GetInt(SiteSettingConfigSwitches.EmployeeCasualColour, -1);
            m_partTimeArgb = m_config.GetInt(SiteSettingConfigSwitches.EmployeePartTimeColour, -1);
            m_fullTimeArgb = m_config.GetInt(SiteSettingConfigSwitches.EmployeeFulltimeColour, -1);
            m_salaryArgb = m_config.GetInt(SiteSettingConfigSwitches.EmployeeSalaryColour, -1);
            displayAll = false;
        }

        public bool DisplayAll
        {
            get
            {
                return displayAll;
            }
            set
            {
                // Assigning the current value again does nothing, so the view is filtered and
                // sorted only when the flag really changes.
                if(value!=displayAll)
                {
                    displayAll = value;
                    Filter();
                }
            }
        }

        public int CasualARGB
        {
            get
            {
                return m_casualArgb;
            }
        }
        public int PartTimeARGB
        {
            get
            {
                return m_partTimeArgb;
            }
        }
        public int FullTimeARGB
        {
            get
            {
                return m_fullTimeArgb;
            }
        }
        public int SalaryARGB
        {
            get
            {
                return m_salaryArgb;
            }
        }
        /// <summary>
        /// This event is raised when a user selects a record.
        /// </summary>
        public event SelectionChangedEvent OnSelection
        {
            // Handlers are combined into a single delegate that SelectRecord invokes. Removing a
            // handler that was never added leaves it unchanged.
            add { m_selectionChanged += value; }
            remove { m_selectionChanged -= value; }
        }

        /// <summary>
        /// Decodes the area's start of day from its site target and returns 0 when the reader finds
        /// none.
        /// </summary>
        private int GetSiteTargetStartOfDay(Guid siteId)
        {
            SiteTarget target = m_siteTargetReader.RetrieveSiteTargetForArea(siteId);
            if (target != null)
                return DateUtilities.DecodeTime(target.AreaStartOfDay);
            return 0;
        }

        /// <summary>
        /// Decides whether a record shows. DisplayAll shows everything. Otherwise an already
        /// rostered employee is hidden, and so is a type mismatch when filling an unassigned shift.
        /// Any remaining record shows only if it is Preferred or Suitable.
        /// </summary>
        public bool IsVisible(EmployeeAvailabilityRecord record)
        {
            if (displayAll) return true;

            if (m_preSelectedRecords != null)
            {
                if (m_preSelectedRecords.Contains(record.Employee.Id))
                    return false;
            }
            if(m_replacedShift!=null)
            {
                PayrollEmployee pe = m_replacedShift.PayrollDate.PayrollEmployee;
                // A replaced shift with no employee is an open slot, so only records whose
                // classification matches the slot's employee type stay. A shift that is already
                // assigned does not limit the type.
                if (pe.Employee == null)
                {
                    if (record.Classification.EmployeeType.Id != m_replacedShift.EmployeeTypeId)
                        return false;
                }
            }

            if (record.Suitability == EmployeeSuitability.Preferred
                || record.Suitability == EmployeeSuitability.Suitable)
                return true;

            return false;
        }

        /// <summary>
        /// Displays this wizard dialog and dates (if needed),
        /// returning true or false depending on the results.
        /// </summary>
        public bool Display(Guid groupId, DateTime rosterDate, Roster roster, PayrollContainer rosterDetails,
            bool rosterMode, PayrollDetail replacedShift)
        {
            // Callers must pass a non-null roster and rosterDetails. They are used here before the
            // view is attached, so failing on them never reaches the finally that detaches it.
            m_rdoDayTypeId = WorkingHoursCategory.RDO.Id;
            PreSelectRecords(rosterDate, roster.Id, rosterDetails);

            m_rosterStart = rosterDetails.WeekendingDate.AddDays(-6);

            m_view.AttachPresenter(this);
            try
            {
                // Replacing a shift allows one pick; otherwise the view allows several.
                m_view.SingleSelectMode = (replacedShift!=null);
                m_view.SetupStyles();
                m_rosterMode = rosterMode;
                // This must be set before DisplayRecords, because the generator and IsVisible both
                // read it.
                m_replacedShift = replacedShift;
                m_groupId = groupId;
                RosterDate = rosterDate;
                DayOfWeek = rosterDate.DayOfWeek;
                RosterDetails = rosterDetails;
                Area = m_areaManager.Retrieve(roster.Area.Id);
                if(Area.IsSpecificEmployeeType)
                {
                    // Areas limited to certain employee types need their type list loaded onto the
                    // retrieved Area before availability is generated.
                    Area.AddEmployeeType(m_areaManager.RetrieveEmployeeTypes(roster.Area.Id));
                }
                m_view.BeginUpdate();
                try
                {
                    // Permission is checked against the user's group access key, and the result
                    // goes to the view before any record is added.
                    SecurityManager sm = new SecurityManager(new WorkforcePermissionDictionary());
                    sm.SetUserToken(new UserToken(m_user.Group.AccessKey));
                    m_view.CanViewFinancials = sm.HasAccessTo(ViewFinancialsPermission);
                    DisplayRecords();
                }
                finally
                {
                    // EndUpdate runs even if loading throws, so the view never stays in update
                    // mode.
                    m_view.EndUpdate();
                }
                // The view's own result is returned. The finally below detaches the presenter
                // whatever happens, so the view cannot call back into stale state.
                return m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        public void SelectRecord(EmployeeAvailabilityRecord record)
        {
            // The view is updated before subscribers are told. DeselectRecord raises no event.
            m_view.SelectRecord(record);
            if(m_selectionChanged!=null)
                m_selectionChanged(this, record);
        }

        public void DeselectRecord(EmployeeAvailabilityRecord record)
        {
            m_view.DeselectRecord(record);
        }

        public string AlreadyScheduledToolTip(EmployeeAvailabilityRecord record)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0} is scheduled in ", record.Employee.ToString());

            // Only employees with an Employee set are matched. When none match, or none have a
            // date equal to RosterDate, the text is just the "is scheduled in" prefix.
            PayrollEmployee pe = RosterDetails.Employees.FirstOrDefault(o=>o.Employee!=null && o.Employee.Id==record.Employee.Id);
            if(pe!=null)
            {
                // This is an exact DateTime match, so a time part on either value stops the date
                // from matching.
                PayrollDate pd =pe.PayrollDates.FirstOrDefault(o => o.CalendarDate == RosterDate);
                if(pd!=null)
                {
                    // The string array fills the three placeholders, giving for example
                    // "('Kitchen' from 09:00 to 17:00) " for each summary line.
                    foreach(PayrollDetail pl in pd.Summary)
                        sb.AppendFormat("('{0}' from {1} to {2}) ",
                            new string[]
                            {
                                pl.Area.Description,
                                pl.Scheduled.Clock.Start.ToString(timeFormat),
                                pl.Scheduled.Clock.End.ToString(timeFormat)
                            });
                }
            }

            return sb.ToString();
        }
        #region FILTERING
        /// <summary>
        /// Apply the filter down to individual nodes
        /// First filter all records.
        /// </summary>
        private void Filter()
        {
            // Filtering and sorting are bracketed by BeginUpdate and EndUpdate, so the view
            // redraws once after both finish.
            m_view.BeginUpdate();
            try
            {
                m_view.Filter();
                m_view.SortGrid();
            }
            finally
            {
                m_view.EndUpdate();
            }
        }
        #endregion

        #region LIST DISPLAYING
        /// <summary>
        /// Called only inside Display's BeginUpdate bracket, so it adds records without its own
        /// bracket and filters once at the end without sorting.
        /// </summary>
        private void DisplayRecords()
        {
            DateTime start = DateTime.Now;
            // The generator receives a new Roster that carries only the presenter's Area, not the
            // Roster passed to Display.
            Roster roster = new Roster();
            roster.Area = this.Area;
            EmployeeAvailabilityGenerator availabilityGenerator = IoC.Resolve<EmployeeAvailabilityGenerator>();
            // Area enforcement defaults to off when the site setting is missing.
            availabilityGenerator.IsEmployeeAreasEnforced = m_config.GetBoolean(SiteSettingConfigSwitches.EnforceEmployeeAreas,false);
            availabilityGenerator.IsRoster = m_rosterMode;
            // The records are read once, in the loop below, and each is added to the view in the
            // order the generator yields it.
            IEnumerable<EmployeeAvailabilityRecord> employees = availabilityGenerator.GenerateAvailability(RosterDetails,RosterDate,roster,
                m_replacedShift, m_user);
            foreach (EmployeeAvailabilityRecord employee in employees)
            {
                m_view.AddRecord(employee);
            }

            m_view.Filter();
            DateTime end = DateTime.Now;

            // Generation and loading time is logged as elapsed seconds between the two
            // DateTime.Now readings.
            log.InfoFormat("Availability Generated in {0}s", (end - start).TotalSeconds);
        }
        #endregion

        private void PreSelectRecords(DateTime rosterDate, Guid rosterId,
            PayrollContainer rosterDetails)
        {
            // The query is deferred and runs in the loops below. For each employee it keeps, per
            // date, only summary lines that are rostered on this roster.
            var records = from e in rosterDetails.Employees
                          select new
                          {
                              e.Employee,
                              Dates = from d in e.PayrollDates
                                      orderby d.CalendarDate
                                      select new
                                      {
                                          d.CalendarDate,
                                          Details = from s in d.Summary
                                                    where s.IsRostered && s.RosterId == rosterId
                                                    orderby s.StartTime
                                                    select new { s.StartTime, s.EndTime, s.Area, s.DutyCode }
                                      }
                          };
            // A new collection on each call, so ids from an earlier Display do not carry over.
            m_preSelectedRecords = new Collection<Guid>();
            var selected = records.Where(o => o.Employee != null)
                .OrderBy(o => o.Employee.LastName)
                .ThenBy(o => o.Employee.FirstName);
            foreach (var record in selected)
            {
                foreach (var ps in record.Dates)
                {
                    if (ps.CalendarDate == rosterDate)
                    {
                        foreach (var pss in ps.Details)
                        {
                            // An employee is added once, on the first matching detail. The
                            // Contains check also stops duplicates when several payroll dates fall
                            // on the same date.
                            if (!m_preSelectedRecords.Contains(record.Employee.Id))
                            {
                                m_preSelectedRecords.Add(record.Employee.Id);
                                break;
                            }
                        }
                    }
                }
            }
        }
        public void Dispose()
        {
            // The presenter owns the view, so disposing the presenter disposes the view as well.
            m_view.Dispose();
        }
    }
}
