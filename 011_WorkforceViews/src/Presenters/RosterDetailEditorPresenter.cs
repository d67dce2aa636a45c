/*
 * Backs an editor for one employee's roster details on one date. Display records the scope (site,
 * department or area), the week-ending and the employee, then loads that date's details in the
 * scope and opens the view. While the view is attached, its calls come back here to pick or create
 * a detail, move it between areas, adjust times and breaks, validate it through the payroll
 * preprocessor and engine, and save or delete it. New, SelectRosterDetail and SelectArea all read
 * state that Display sets, so Display must run first. Save and Delete set IsModified, which
 * Display returns once the view's Display call has returned.
 */
using System;

using System.Collections.Generic;

using System.Collections.ObjectModel;

using System.Linq;

using Workforce.Views.Interfaces;

using Workforce.LorlaTor.Core;

using Workforce.LorlaTor.Services.Interfaces;


using Workforce.LorlaTor.Services.PayrollEngine;




namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Disposing the presenter disposes the view it was built with.
    /// </summary>
    public class RosterDetailEditorPresenter : IDisposable
    {
        /// <summary>
        /// mSite, mDepartment and mArea hold the scope passed to Display, where any of them may be
        /// null. mFilter is set to the first of area, department or site that is non-null.
        /// </summary>
        Area mSite;
        Area mDepartment;
        Area mArea;
        /// <summary>
        /// New and SelectRosterDetail fill the view's area list with the children of mFilter.
        /// </summary>
        Area mFilter;        
        /// <summary>
        /// Used only by ValidateRoster, to load the employee's availability before checking the
        /// selected detail's times.
        /// </summary>
        private IEmployeeAvailabilityManager m_availability;

        /// <summary>
        /// Display sets this from its argument, and the presenter does not read it back.
        /// </summary>
        public EmployeeAreaLookupDictionary WorkableAreas { get; set; }
        public DateTime SelectedDate
        {
            get
            {
                return mSelectedDate;
            }
        }

        IRosterDetailEditorView mView;
        IAreaManager mAreaManager;
        IWageRateManager m_wageRateManager;
        IRosterDetailManager mRosterDetailManager;
        IRosterManager mRosterManager;
        ITimeAttendanceRosterManager mTimeAttendanceRosterManager;
        IEmployeeTypeManager mEmployeeTypeManager;
        IEmployeeManager mEmployeeManager;
        ISiteTargetReader mSiteTargetReader;
        ICodeManager mCodeManager;
        



        /// <summary>
        /// The detail being edited. It stays null until New builds one or SelectRosterDetail finds
        /// one, and Save, Delete, SetDutyCode and SetEmployeeClassification do nothing while it is
        /// null.
        /// </summary>
        RosterDetail mSelected;
        Roster mSelectedRoster;
        Area mSelectedArea;
        Employee mEmployee;
        IWageRateManager mWageRateManager;
        DateTime mSelectedDate;
        /// <summary>
        /// The week-ending passed to Display. It keys every roster lookup and creation here, and it
        /// is passed to the preprocessor.
        /// </summary>
        DateTime mWeekending;
        PayrollPreprocesser mPayrollPreprocesser;        

        /// <summary>
        /// Display appends to this list on each call and nothing here clears it, so its Where
        /// filters also see areas added by earlier calls.
        /// </summary>
        private Collection<Area> areaList = new Collection<Area>();
        /// <summary>
        /// Starts as an empty container and is replaced only by LoadContainer. RetrieveRosterDetail
        /// reads whichever container is current.
        /// </summary>
        private PayrollContainer m_container = new PayrollContainer();
            

        /// <summary>
        /// Every dependency is null-checked in turn, so the first null one stops construction with
        /// ArgumentNullException.
        /// </summary>
        public RosterDetailEditorPresenter(IRosterDetailEditorView view, IAreaManager areaManager, IRosterDetailManager rosterDetailManager, ICodeManager codeManager, IEmployeeManager employeeManager, ITimeAttendanceRosterManager timeAttendanceManager, IEmployeeTypeManager employeeTypeManager, PayrollPreprocesser preProcesser, IRosterManager rosterManager, ISiteTargetReader siteTargetReader, IWageRateManager wageRateManager, IEmployeeAvailabilityManager availabilityManager)
        {
            if (view == null) {
                throw new ArgumentNullException("view");
            }
            mView = view;
            
            if (rosterDetailManager == null) {
                throw new ArgumentNullException("rosterDetailManager");
            }
            mRosterDetailManager = rosterDetailManager;

            if (employeeTypeManager == null) {
                throw new ArgumentNullException("employeeTypeManager");
            }
            mEmployeeTypeManager = employeeTypeManager;

            if (timeAttendanceManager == null) {
                throw new ArgumentNullException("timeAttendanceManager");
            }
            mTimeAttendanceRosterManager = timeAttendanceManager;

            if (areaManager == null) {
                throw new ArgumentNullException("areaManager");
            }
            mAreaManager = areaManager;

            if (employeeManager == null) {
                throw new ArgumentNullException("employeeManager");
            }
            mEmployeeManager = employeeManager;

            if (codeManager == null) {
                throw new ArgumentNullException("codeManager");
            }
            mCodeManager = codeManager;

            if (preProcesser == null) {
                throw new ArgumentNullException("preProcesser");
            }
            mPayrollPreprocesser = preProcesser;

            if (wageRateManager == null) {
                throw new ArgumentNullException("wageRateManager");
            }
            m_wageRateManager = wageRateManager;

            if (rosterManager == null) {
                throw new ArgumentNullException("rosterManager");
            }
            mRosterManager = rosterManager;

            if (siteTargetReader == null) {
                throw new ArgumentNullException("siteTargetReader");
            }
            mSiteTargetReader = siteTargetReader;

            if (wageRateManager == null)
                throw new ArgumentNullException("siteTargetReader");
            mWageRateManager = wageRateManager;
            if (availabilityManager == null) throw new ArgumentNullException("availabilityManager");
            m_availability = availabilityManager;
            IsModified = false;
        }

        /// <summary>
        /// AttachPresenter comes first and RemovePresenter sits in finally, so the view is detached
        /// even if loading the details or showing the view throws.
        /// </summary>
        public bool Display(Employee employee, DateTime date, DateTime weekending, EmployeeAreaLookupDictionary workableAreas, Area site, Area department, Area area)
        {
            mView.AttachPresenter(this);

            try {
                
                mWeekending = weekending;

                mSite = site;
                mDepartment = department;
                mArea = area;

                mEmployee = employee;
                mSelectedDate = date;

                List<Guid> areas = null;

                areas = new List<Guid>();

                // The narrowest scope wins. With an area, only entries whose own Id equals that
                // area's Id are kept. With a department, children whose SuperAreaId is the
                // department are kept. Otherwise entries on the site are kept, which needs mSite
                // to be non-null.
                if (mArea != null) {
                    mFilter = mArea;
                    areaList.AddRange(mAreaManager.RetrieveAreaListFromParent(mArea.Id));
                    foreach (Area o in areaList.Where(o => o.Id == mArea.Id))
                    {
                        areas.Add((o).Id);
                    }
                } else if (mDepartment != null) {
                    mFilter = mDepartment;
                    areaList.AddRange(mAreaManager.RetrieveAreaListFromParent(mDepartment.Id));
                    foreach (Area o in areaList.Where(o => o.SuperAreaId == mDepartment.Id))
                    {
                        areas.Add((o).Id);
                    }
                } else {
                    mFilter = mSite;
                    areaList.AddRange(mAreaManager.RetrieveAreaListFromParent(mSite.Id));
                    foreach (Area o in areaList.Where(o => o.SiteId == mSite.Id))
                    {
                        areas.Add((o).Id);
                    }
                }

                // The manager is called once, when the query is built. The ordering by scheduled
                // start runs again on each enumeration, for SetRosterDetailList, Any and First.
                var list = from j in mRosterDetailManager.RetrieveRosterDetailStartBased(areas, employee, date)
                           orderby j.Scheduled.Clock.Start
                           select j;

                mView.SetRosterDetailList(list);

                mView.SetEmployee(employee);

                mView.SetDate(date);

                WorkableAreas = workableAreas;

                // Opens the editor on the earliest-starting detail. With no details the view shows
                // none and editing stays as the view left it.
                if (list.Any()) {
                    SelectRosterDetail(list.First().Id);
                }

                mView.Display();
            } finally {
                mView.RemovePresenter();
            }
            return IsModified;
        }

        /// <summary>
        /// Needs Display to have run, for mFilter and mEmployee, and needs mSelectedArea to have
        /// been set through SelectArea, ChangeArea or the Area setter, because its Id is read
        /// below.
        /// </summary>
        public void New()
        {
            IEnumerable<Area> areas = mAreaManager.RetrieveAreaListFromParent(mFilter.Id);
            mView.SetAreaList(areas, mArea);

            // Replaces the employee's classification list in place with the list fetched for the
            // employee's id and age.
            Collection<EmployeeTypeClassification> classifications = mEmployeeManager.RetrieveEmployeeClassifications(mEmployee.Id, mEmployee.Age);

            mEmployee.EmployeeTypeClassification.Clear();
            mEmployee.EmployeeTypeClassification.AddRange(classifications);             

            // The new detail takes its classification and employee type from the employee's
            // default. Save treats an Id of Guid.Empty as not yet stored and creates it.
            mSelected = new RosterDetail {
                Employee = mEmployee,
                Area = mSelectedArea,
                ScheduledClassificationCodeId = mEmployee.DefaultClassification.WageClassification.Id,
                ScheduledEmployeeTypeId = mEmployee.DefaultClassification.EmployeeType.Id,
                RosterDetailDate = mSelectedDate
            };

            mView.IsEditEnabled = true;

            // If no roster exists for the area and week-ending, a Pending one is created with the
            // area's site target and then read back, so mSelectedRoster holds the stored roster.
            // Pending is also the only status that Save accepts.
            mSelectedRoster = mRosterManager.Retrieve(mSelectedArea.Id, mWeekending);

            if (mSelectedRoster == null) {
                var target = mSiteTargetReader.RetrieveSiteTargetForArea(mSelectedArea.Id);

                mRosterManager.Create(mSelectedArea, mWeekending, RosterStatus.Pending, target);

                mSelectedRoster = mRosterManager.Retrieve(mSelectedArea.Id, mWeekending);
            }

            mView.DisplayDetail(mSelected);
        }

        /// <summary>
        /// An empty id, or an id that the manager cannot find, leaves the previous selection,
        /// roster and edit state as they were.
        /// </summary>
        public void SelectRosterDetail(Guid rosterDetailId)
        {
            IEnumerable<Area> areas = mAreaManager.RetrieveAreaListFromParent(mFilter.Id);
            mView.SetAreaList(areas, mArea);

            if (rosterDetailId != Guid.Empty) {
                mSelected = mRosterDetailManager.RetrieveRosterDetail(rosterDetailId);

                if (mSelected != null) {
                    mSelectedRoster = mRosterManager.Retrieve(mSelected.RosterId);
                    mView.IsEditEnabled = true;
                    mView.DisplayDetail(mSelected);
                }
            }
        }

        /// <summary>
        /// Needs a selected detail. Choosing the area the detail is already in does nothing.
        /// Otherwise the detail's RosterId is moved to the target area's roster for the same
        /// week-ending, and a Pending roster is created for that area first if none exists.
        /// </summary>
        public void SelectArea(Area area)
        {
            if (RosterDetail.Area.Id != area.Id) {
                Roster r = mRosterManager.Retrieve(area.Id, mWeekending);

                if (r == null) {
                    SiteTarget target = mSiteTargetReader.RetrieveSiteTargetForArea(area.Id);

                    mRosterManager.Create(area, mWeekending, RosterStatus.Pending, target);

                    r = mRosterManager.Retrieve(area.Id, mWeekending);
                }

                mSelectedArea = mAreaManager.Retrieve(area.Id);
                Roster = r;
                RosterDetail.RosterId = Roster.Id;                
            }
        }

        /// <summary>
        /// Only reloads the selected area, with no roster lookup. New reads this area to choose its
        /// roster.
        /// </summary>
        public void ChangeArea(Area area)
        {
            mSelectedArea = mAreaManager.Retrieve(area.Id);
        }

        public PayrollPreprocesser PayrollPreprocesser
        {
            get {
                return mPayrollPreprocesser;
            }
        }

        public RosterDetail RosterDetail
        {
            get {
                return mSelected;
            }
        }

        public Employee Employee
        {
            get {
                return mEmployee;
            }
        }

        public Roster Roster
        {
            get {
                return mSelectedRoster;
            }
            set {
                mSelectedRoster = value;
            }
        }

        public Area Area
        {
            get {
                return mSelectedArea;
            }
            set {
                mSelectedArea = value;
            }
        }

        public IWageRateManager WageRateManager
        {
            get {
                return mWageRateManager;
            }
        }

        public Area Site
        {
            get {
                return mSite;
            }
        }

        public bool IsModified { get; set; }

        public PayrollContainer Container {
            get { return m_container; }
        }
        
        /// <summary>
        /// Turns on availability loading before preprocessing. Rosters in Roster or ProposedRoster
        /// status are processed with the roster's own id and week-ending at projected cost. Other
        /// statuses use the support user's id and mWeekending, at actual cost once the roster is
        /// activated and projected cost before that.
        /// </summary>
        public void LoadContainer()
        {
            mPayrollPreprocesser.LoadAvailability = true;
            if(Roster.RosterStatus == RosterStatus.Roster || Roster.RosterStatus == RosterStatus.ProposedRoster)
                m_container = mPayrollPreprocesser.Preprocess(Roster.Id, Roster.Weekending, Site.GroupId, Roster.Id, CostType.Projected, false);
            else
                m_container = mPayrollPreprocesser.Preprocess(SecurityUser.SupportUser.Id, mWeekending, Site.GroupId, Roster.Id, Roster.IsActivated ? CostType.Actual : CostType.Projected , false);
        }

        /// <summary>
        /// Flattens the container from employee to payroll date to rostered record. It keeps the
        /// employee with this id, dates whose date part equals the given date, and records of the
        /// current roster. The employee list is taken when this is called, but Roster is read only
        /// when the result is enumerated.
        /// </summary>
        public IEnumerable<PayrollDetail> RetrieveRosterDetail(DateTime date, Guid EmployeeId)
        {
            var rosterList = from e in m_container.Employees.Where(e => e.Employee.Id == EmployeeId)
                             from pd in e.PayrollDates.Where(o => o.CalendarDate.Date == date)
                             from rd in pd.RosteredRecords.Where(o => o.RosterId == Roster.Id)
                             select rd;

            return rosterList;
        }

        /// <summary>
        /// Builds a separate container for the employee's week, with Guid.Empty as the roster, and
        /// runs the shift payroll engine on it. It then collects warnings for the selected detail
        /// only, keyed by warning type.
        /// </summary>
        public Dictionary<PayrollWarningType, string> ValidateRoster()
        {
            Dictionary<PayrollWarningType, string> warnings = new Dictionary<PayrollWarningType, string>();

            PayrollContainer container = mPayrollPreprocesser.Preprocess(mEmployee.Id, mWeekending, mEmployee.GroupId, Guid.Empty, CostType.Projected, false);

            ShiftPayrollEngine engine = new ShiftPayrollEngine();            
            engine.Calculate(container);

            IEnumerable<bool> e = container.Employees.Select(em => em.Employee.Id == mEmployee.Id);

            // Availability is fetched and assigned here, per matching employee, before the
            // per-date checks below use it.
            foreach (PayrollEmployee c in container.Employees.Where(o => o.Employee != null && o.Employee.Id == mEmployee.Id)) {
                c.Availability = m_availability.RetrieveAvailability(mEmployee.Id);
                foreach (var p in c.PayrollDates) {
                    foreach (var d in p.Summary.Where(o => RosterDetail != null && o.RosterDetailId == RosterDetail.Id)) {
                        foreach (var w in d.Warnings) {
                            string v;

                            // Warnings of one type are joined into one string, one line each, as
                            // "day/month/year - message". For example, two warnings of the same
                            // type on one date give two lines with the same date prefix.
                            if (warnings.ContainsKey(w.WarningType))
                            {
                                v = warnings[w.WarningType];
                                v += Environment.NewLine + w.Date.ToString("dd/MM/yyyy") + " - " + w.Message;
                                warnings[w.WarningType] = v;
                            } else {
                                warnings.Add(w.WarningType, w.Date.ToString("dd/MM/yyyy") + " - " + w.Message);
                            }
                        }
                    }

                    // This check repeats for every payroll date of the employee, each time against
                    // the same selected detail. IndexOf keeps the message from being added again,
                    // so a week of seven dates still yields one "Employee unavailable" line.
                    if (RosterDetail != null && !c.Availability.IsAvailable(RosterDetail.RosterDetailDate, RosterDetail.Scheduled.Clock.Start, RosterDetail.Scheduled.Clock.End)) {
                        string v;
                        var message = String.Format("Employee unavailable: {0} - {1}", @RosterDetail.Scheduled.Clock.Start.ToString("hh:mm tt"), @RosterDetail.Scheduled.Clock.End.ToString("hh:mm tt"));
                        if (warnings.ContainsKey(PayrollWarningType.Availability)) {
                            if (warnings[PayrollWarningType.Availability].IndexOf(message) == -1) {
                                v = warnings[PayrollWarningType.Availability];
                                v += Environment.NewLine + message;
                                warnings[PayrollWarningType.Availability] = v;
                            }
                        } else
                            warnings.Add(PayrollWarningType.Availability, message);
                    }

                }
            }

            // Runs only for an employee with a visa whose Id is not Guid.Empty. The week's
            // scheduled hours, leave excluded, must exceed the visa maximum to warn. For example,
            // with a maximum of 20, exactly 20 hours passes and 21 hours adds the Visa warning.
            if (Employee.Visa != null && Employee.Visa.Id != Guid.Empty) {
                var hours = container.ScheduldHoursExcludingLeave(Employee.Id, mWeekending);

                int h = Employee.Visa.MaximumHoursPerWeek;

                if (hours > h) { 
                    warnings.Add(PayrollWarningType.Visa, string.Format("Cannot schedule {0} for more than {1} hours a week", Employee.ToString(), h));
                }
            }

            return warnings;
        }

        /// <summary>
        /// A null code becomes a new empty BaseCode, and any other code is cast to BaseCode. A null
        /// classification falls back to the employee's default. If that is also null, the type and
        /// classification ids keep their previous values, but the detail is still redisplayed.
        /// </summary>
        public void SetDutyCode(ICode newDutyCode, EmployeeTypeClassification classification)
        {
            if (mSelected != null) {
                mSelected.ScheduledDutyCode = newDutyCode == null ? new BaseCode() : (BaseCode)newDutyCode;
               
                if (classification == null) {
                    classification = mEmployeeManager.RetrieveDefaultClassification(mSelected.Employee.Id);
                }
                if (classification != null) {
                    mSelected.ScheduledEmployeeTypeId = classification.EmployeeType.Id;
                    mSelected.ScheduledClassificationCodeId = classification.WageClassification.Id;                    
                }
                mView.DisplayDetail(mSelected);
            }
        }

        /// <summary>
        /// Sets the Employee Classification Code and
        /// Employee Type for the RosterDetail.
        /// </summary>        
        public void SetEmployeeClassification(EmployeeTypeClassification employeeclassification)
        {
            // The same fallback applies as in SetDutyCode. When no default classification exists
            // either, the detail keeps its ids and is only redrawn.
            if (mSelected != null) {
                if (employeeclassification == null) {
                    employeeclassification = mEmployeeManager.RetrieveDefaultClassification(mSelected.Employee.Id);
                }
                if (employeeclassification != null) {
                    mSelected.ScheduledEmployeeTypeId = employeeclassification.EmployeeType.Id;
                    mSelected.ScheduledClassificationCodeId = employeeclassification.WageClassification.Id;
                }
                mView.DisplayDetail(mSelected);
            }
        }

        /// <summary>
        /// Only details on a Pending roster are written. Other statuses show a warning and leave
        /// IsModified untouched. ForceRoster is called before Create or Update, and IsModified is
        /// set first, so it is already true if either call throws.
        /// </summary>
        public void Save()
        {
            if (mSelected != null) {
                if (Roster.RosterStatus == RosterStatus.Pending) {
                    IsModified = true;
                    mTimeAttendanceRosterManager.ForceRoster(mSelected, RosterStatus.Pending);

                    if (mSelected.Id == Guid.Empty)
                        mTimeAttendanceRosterManager.Create(mSelected);
                    else
                        mTimeAttendanceRosterManager.Update(mSelected.Id, mSelected);
                } else {
                    mView.DisplayWarning("Roster must be in Schedule status to Add/Edit times", "Roster State Warning");
                }
            }
        }

        /// <summary>
        /// Unlike Save, this does not check roster status. mSelected keeps pointing at the deleted
        /// detail afterwards.
        /// </summary>
        public void Delete()
        {
            if (mSelected != null) {
                IsModified = true;
                mTimeAttendanceRosterManager.Delete(mSelected.Id);
            }
        }
        
        public EmployeeType GetEmployeeType(Guid employeeTypeId)
        {
            EmployeeType type = mEmployeeTypeManager.Retrieve(employeeTypeId);

            return type;
        }

        /// <summary>
        /// Returns null for a null type, for a type that yields no classifications, or when no
        /// classification has the given id.
        /// </summary>
        public WageClassification GetClassification(EmployeeType type, Guid id)
        {
            if (type == null)
                return null;
            IEnumerable<WageClassification> classifications = GetClassifications(type);

            return classifications.FirstOrDefault(o => o.Id == id);
        }

        /// <summary>
        /// A null type, an empty type id or a Business work type gives an empty list. Any other
        /// type lists the classifications of its actual wage rate.
        /// </summary>
        public IEnumerable<WageClassification> GetClassifications(EmployeeType type)
        {
            if (type == null || type.Id == Guid.Empty)
                return new List<WageClassification>();
            if (type.WorkType.Id == (int)WorkType.WorkTypeClassification.Business)
                return new List<WageClassification>();
            
            return m_wageRateManager.RetrieveWageClassificationList(type.WageRate.ActualWageRate.Id);
        }

        public void Dispose()
        {
            mView.Dispose();
        }

        /// <summary>
        /// The area is reloaded from the roster's area, so its day boundaries are current. The
        /// projected start goes through SetClockStartTime, while the actual start is set directly
        /// below.
        /// </summary>
        public void SetStartTime(RosterDetail rosterDetail, DateTime newStartTime)
        {
            rosterDetail.Area = mAreaManager.Retrieve(Roster.Area.Id);
            rosterDetail.SetClockStartTime(CostType.Projected, newStartTime);                            

            // DateTime.MinValue clears the actual start. Any other value keeps only its time of
            // day and places it on the detail date.
            if (newStartTime == DateTime.MinValue) {
                rosterDetail.Actual.Clock.Start = DateTime.MinValue;
            } else {
                DateTime start = rosterDetail.RosterDetailDate;
                rosterDetail.Actual.Clock.Start = new DateTime(start.Year, start.Month, start.Day, newStartTime.Hour, newStartTime.Minute, newStartTime.Second);

                // A start earlier than both the area's start and end of day moves to the next day.
                // For example, if StartOfDay gives 06:00 and EndOfDay a later time, a 02:00 start
                // becomes 02:00 on the following day.
                if (rosterDetail.Actual.Clock.Start < rosterDetail.Area.StartOfDay(rosterDetail.RosterDetailDate) &&
                    rosterDetail.Actual.Clock.Start < rosterDetail.Area.EndOfDay(rosterDetail.RosterDetailDate))
                    rosterDetail.Actual.Clock.Start = rosterDetail.Actual.Clock.Start.AddDays(1);
                
            }
        }

        /// <summary>
        /// The end is placed on the detail date and moved a day forward if it falls before the
        /// actual start. For example, a start of 22:00 and an end of 06:00 give 06:00 the next day.
        /// Set the start first, because the comparison uses whatever start is already stored.
        /// </summary>
        public void SetEndTime(RosterDetail rosterDetail, DateTime newEndTime)
        {
            if (newEndTime == DateTime.MinValue) {
                rosterDetail.Actual.Clock.End = DateTime.MinValue;
            } else {
                DateTime end = rosterDetail.RosterDetailDate;
                rosterDetail.Actual.Clock.End = new DateTime(end.Year, end.Month, end.Day, newEndTime.Hour, newEndTime.Minute, newEndTime.Second);

                if (rosterDetail.Actual.Clock.End < rosterDetail.Actual.Clock.Start) {
                    rosterDetail.Actual.Clock.End = rosterDetail.Actual.Clock.End.AddDays(1);
                }
            }
        }

        /// <summary>
        /// Break starts are compared with the shift's actual start. For example, with a shift
        /// starting at 20:00, a break at 01:00 lands on the next day. MinValue clears the break
        /// start.
        /// </summary>
        static void SetBreakStartTime(RosterTimeSpan breakTime, RosterDetail rosterDetail, DateTime newStartTime)
        {
            if (newStartTime == DateTime.MinValue) {
                breakTime.Start = DateTime.MinValue;
            } else {
                DateTime start = rosterDetail.RosterDetailDate;
                breakTime.Start = new DateTime(start.Year, start.Month, start.Day, newStartTime.Hour, newStartTime.Minute, newStartTime.Second);

                if (breakTime.Start < rosterDetail.Actual.Clock.Start) {
                    breakTime.Start = breakTime.Start.AddDays(1);
                }
            }
        }

        /// <summary>
        /// Numbers 1 and 2 pick those breaks. Any other number, including 0 or 4, sets Break3.
        /// </summary>
        public void SetBreakStartTime(RosterDetail rosterDetail, int breakNumber, DateTime newStartTime)
        {
            if (breakNumber == 1) {
                SetBreakStartTime(rosterDetail.Actual.Break1, rosterDetail, newStartTime);
            } else if (breakNumber == 2) {
                SetBreakStartTime(rosterDetail.Actual.Break2, rosterDetail, newStartTime);
            } else {
                SetBreakStartTime(rosterDetail.Actual.Break3, rosterDetail, newStartTime);
            }
        }

        /// <summary>
        /// Break ends roll a day forward when they are earlier than their own break's start. For
        /// example, a break from 23:45 to 00:15 ends at 00:15 the next day. This relies on the
        /// break start being set first.
        /// </summary>
        static void SetBreakEndTime(RosterTimeSpan breakTime, RosterDetail rosterDetail, DateTime newEndTime)
        {
            if (newEndTime == DateTime.MinValue) {
                breakTime.End = DateTime.MinValue;
            } else {
                DateTime end = rosterDetail.RosterDetailDate;
                breakTime.End = new DateTime(end.Year, end.Month, end.Day, newEndTime.Hour, newEndTime.Minute, newEndTime.Second);

                if (breakTime.End < breakTime.Start) {
                    breakTime.End = breakTime.End.AddDays(1);
                }
            }
        }

        /// <summary>
        /// The same number mapping as SetBreakStartTime applies: anything other than 1 or 2 updates
        /// Break3.
        /// </summary>
        public void SetBreakEndTime(RosterDetail rosterDetail, int breakNumber, DateTime newEndTime)
        {
            if (breakNumber == 1) {
                SetBreakEndTime(rosterDetail.Actual.Break1, rosterDetail, newEndTime);
            } else if (breakNumber == 2) {
                SetBreakEndTime(rosterDetail.Actual.Break2, rosterDetail, newEndTime);
            } else {
                SetBreakEndTime(rosterDetail.Actual.Break3, rosterDetail, newEndTime);
            }
        }

        /// <summary>
        /// Unlike the time setters, numbers outside 1 to 3 change nothing here.
        /// </summary>
        public void SetBreakPaid(int breakNumber, RosterDetail rosterDetail, bool isPaid)
        {
            if (breakNumber == 1) {
                rosterDetail.Actual.Break1.IsPaid = isPaid;
            } else if (breakNumber == 2) {
                rosterDetail.Actual.Break2.IsPaid = isPaid;
            } else if (breakNumber == 3) {
                rosterDetail.Actual.Break3.IsPaid = isPaid;
            }
        }
    }
}
