/*
 * Drives the leave request list screen: it fills the view with the group's requests and filter
 * choices, answers the view's visibility checks from two filter indices, and carries out the
 * approve, deny, reason and type changes the view asks for. Display attaches itself to the view,
 * loads and shows it, then detaches in a finally block, so the view calls back into this presenter
 * only while shown. Approving saves the request and writes calendar entries inside one
 * transaction; denying only saves. Group, roster cycle and week settings are read once in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RENDALOR.Configuration;
using RENDALOR.Security;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using System.Transactions;

namespace Workforce.Views.Presenters
{
    public class LeaveRequestListPresenter : IDisposable
    {
        private readonly ILeaveRequestListView m_view;
        private readonly IEmployeeLeaveRequestManager m_requestManager;
        private readonly ICalendarManager m_calendarManager;
        private readonly IDayTypeManager m_dayTypeManager;
        private readonly IWorkingHoursManager m_workingHoursManager;
        /// <summary>
        /// Acting user recorded on approvals and denials and used to scope which requests are
        /// retrieved.
        /// </summary>
        private SecurityUser m_user;
        private Guid m_groupId = Guid.Empty;
        /// <summary>
        /// Roster cycle settings that feed the standard-week calculation when building calendar
        /// entries.
        /// </summary>
        private int m_standardWorkWeeks;
        private DayOfWeek m_startDayOfWeek;
        private DateTime m_rosterCycleStartDate;
        private readonly SecurityManager m_securityManager;

        public LeaveRequestListPresenter(ILeaveRequestListView view, IEmployeeLeaveRequestManager requestManager,
            ICalendarManager calendarManager, IDayTypeManager dayTypeManager, IWorkingHoursManager workingHoursManager, IConfiguration configuration, SecurityManager securityManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            if (requestManager == null) throw new ArgumentNullException("requestManager");
            if (calendarManager == null) throw new ArgumentNullException("calendarManager");
            if (dayTypeManager == null) throw new ArgumentNullException("dayTypeManager");
            if (workingHoursManager == null) throw new ArgumentNullException("workingHoursManager");
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (securityManager == null) throw new ArgumentNullException("securityManager");

            m_view = view;
            m_requestManager = requestManager;
            m_dayTypeManager = dayTypeManager;
            m_calendarManager = calendarManager;
            m_workingHoursManager = workingHoursManager;
            m_securityManager = securityManager;
            // The acting user comes from the container, not from the caller.
            m_user = IoC.Resolve<SecurityUser>();

            m_groupId = configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            // Convert.ToDateTime throws FormatException if the stored setting is not a parsable
            // date, so a bad setting fails construction.
            m_rosterCycleStartDate = Convert.ToDateTime(configuration.GetProperty(SiteSettingConfigSwitches.RosterCycleStartDate));
            m_standardWorkWeeks = configuration.GetInt(SiteSettingConfigSwitches.StandardWorkingWeekCount);
            m_startDayOfWeek = configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek); 

            // -1 means no filter, so IsVisible shows every request until the view sets an index.
            StatusFilterIndex = -1;
            TypeFilterIndex = -1;
        }

        public int StatusFilterIndex { get; set; }

        public int TypeFilterIndex { get; set; }

        public void Display()
        {
            m_view.AttachPresenter(this);

            try
            {
                // Set before loading so the grid is built knowing whether editing is allowed.
                m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityPermissions.EditEmployeeLeaveRequest);

                LoadView(true);
                m_view.UnselectAll();
                m_view.Display();
            }
            finally
            {
                // Runs even if loading or showing throws, so the view never keeps a reference to
                // this presenter afterwards.
                m_view.DetachPresenter();
            }
        }

        /// <summary>
        /// With initialiseFilters false the status and type lists are not reloaded, but the grid is
        /// set up and requests are loaded again.
        /// </summary>
        public void LoadView(bool initialiseFilters)
        {
            m_view.BeginUpdate();
            try
            {
                m_view.SetupGrid();

                if (initialiseFilters)
                {
                    m_view.LoadStatuses();
                    LoadRequestTypes();
                }

                LoadRequests();

                // Sorting and filtering run after all rows are added, so they cover every loaded
                // request.
                m_view.SortGrid();

                m_view.FilterGrid();
            }
            finally
            {
                // In finally so a failed load still ends the view's update mode.
                m_view.EndUpdate();
            }
        }

        public void ViewEmployeeCalendar(Guid employeeId, DateTime forDate)
        {
            // An empty id does nothing; no calendar is opened.
            if (employeeId != Guid.Empty)
            {
                using (EmployeeCalendarPresenter presenter = IoC.Resolve<EmployeeCalendarPresenter>())
                {
                    presenter.Display(employeeId, forDate);
                }
            }
        }

        public void ViewPublicCalendar()
        {
            using (PublicCalendarPresenter presenter = IoC.Resolve<PublicCalendarPresenter>())
            {
                presenter.Display();
            }
        }

        public bool Approve(EmployeeLeaveRequest request)
        {
            log.DebugFormat("Approve request {0} in group {1} for employee {2}",
                request.Id, request.GroupId, request.Employee.Id);
            bool result = true;

            // The approval, the save and every calendar write share one scope; if any throws
            // before Complete, the scope is disposed uncompleted and enlisted work is rolled back.
            using (TransactionScope transaction = new TransactionScope())
            {
                request.Approve(m_user);
                m_requestManager.Save(request);
                AddToEmployeeCalendar(request);

                transaction.Complete();
            }

            return result;
        }

        public bool Deny(EmployeeLeaveRequest request)
        {
            log.DebugFormat("Deny request {0} in group {1} for employee {2}",
                request.Id, request.GroupId, request.Employee.Id);
                    
            bool result = true;

            // Nothing is saved when the dialog is not confirmed; the method then returns false and
            // Deny is never called on the request.
            using (ILeaveRequestDenialView view = IoC.Resolve<ILeaveRequestDenialView>())
            {
                if (view.Display())
                {
                    request.Deny(view.DenialReason, m_user);
                    m_requestManager.Save(request);
                }
                else
                    result = false;
            }

            return result;
        }

        public bool ViewReason(EmployeeLeaveRequest request)
        {
			log.DebugFormat("View reason for request {0} in group {1} for employee {2}",
				request.Id, request.GroupId, request.Employee.Id);

			bool result = true;

            using (ILeaveRequestReasonView view = IoC.Resolve<ILeaveRequestReasonView>())
            {
                view.AttachPresenter(this);
				// This is the unfiltered active list, unlike the leave-request-only list used for
				// the filter, so the dialog may offer more types.
				Collection<DayType> types = m_dayTypeManager.RetrieveActiveList();
				view.ClearDayTypes();
				foreach (DayType dayType in types)
				{
					// Matching on Id preselects the request's current type even if the instances
					// differ.
					view.AddDayType(dayType, dayType.Id == request.DayType.Id);
				}

            	try
                {
                    result = view.Display(request);
                }
                finally
                {
                    view.DetachPresenter();
                }
            }

            return result;
        }

        /// <summary>
        /// The two filters combine with AND; the type check runs only if the status check passed.
        /// Example: StatusFilterIndex 1 and TypeFilterIndex -1 shows only requests whose
        /// ApprovalStatus casts to 1, of any type.
        /// </summary>
        public bool IsVisible(EmployeeLeaveRequest request)
        {
            bool visible = true;

            if (StatusFilterIndex != -1)
            {
                if ((int)request.ApprovalStatus != StatusFilterIndex)
                    visible = false;
            }

            if (visible)
            {
                if (TypeFilterIndex != -1)
                {
                    // The type filter index is compared directly with the day type's Id.
                    if (request.DayType.Id != TypeFilterIndex)
                        visible = false;
                }
            }

            return visible;
        }

        public void ChangeLeaveType(EmployeeLeaveRequest request, DayType leaveType)
        {
            request.DayType = leaveType;
            // Saved immediately, then refiltered, because the new type may no longer match the
            // type filter.
            m_requestManager.Save(request);
            m_view.FilterGrid();
        }

        public void Dispose()
        {
            // The presenter owns the view it was given and disposes it.
            m_view.Dispose();
        }

        private void LoadRequestTypes()
        {
            Collection<DayType> types = m_dayTypeManager.RetrieveActiveList(DayTypeListType.LeaveRequest);
            m_view.LoadRequestTypes(types);
        }

        private void LoadRequests()
        {
            IEnumerable<EmployeeLeaveRequest> requests = m_requestManager.RetrieveList(m_groupId, m_user);

            foreach (EmployeeLeaveRequest request in requests)
                m_view.AddLeaveRequest(request);
        }

        /// <summary>
        /// Builds one not-available calendar entry for a single day of the request.
        /// </summary>
        private CalendarEmployee ConvertToCalendarEmployee(EmployeeLeaveRequest request, DateTime calendarDate)
        {
            CalendarEmployee calendarEmployee = new CalendarEmployee();

            Guid employeeId = request.Employee.Id;
            int workType = request.Employee.WorkType.Id;

            calendarEmployee.CalendarDate = calendarDate;
            calendarEmployee.EmployeeId = employeeId;
            calendarEmployee.UserComments = request.RequestReason;

            calendarEmployee.NotAvailable.DayType = request.DayType;
            // Casual employees never get paid leave; others follow the day type's paid flag.
            calendarEmployee.NotAvailable.IsPaid = workType != WorkType.Casual && request.DayType.IsLeavePaid;
            calendarEmployee.NotAvailable.Area = (Area)request.Employee.DefaultArea.Clone();

            // Start and end both 0 mark a whole-day request; any other pair is stored as a
            // part-day time range.
            if (request.StartTime == 0 && request.EndTime == 0)
            {
                calendarEmployee.NotAvailable.IsFullDay = true;
            }
            else
            {
                calendarEmployee.NotAvailable.IsFullDay = false;
                calendarEmployee.NotAvailable.StartTime = request.StartTime;
                calendarEmployee.NotAvailable.EndTime = request.EndTime;
            }

            // Only Permanent and WorkAsRequired employees get a category, taken from their
            // standard week for that date; others keep the default.
            if (workType == WorkType.Permanent || workType == WorkType.WorkAsRequired)
            {
                int standardWeekNumber = DateUtilities.StandardWeekNumber(calendarEmployee.CalendarDate, m_rosterCycleStartDate, m_standardWorkWeeks, m_startDayOfWeek);
                EmployeeStandardWeek sw = m_calendarManager.RetrieveEmployeeStandardWeek(employeeId, calendarEmployee.CalendarDate, standardWeekNumber);
                calendarEmployee.Category = sw.Category;
            }

            // Records the week ending the entry falls in, based on the configured start day of the
            // week.
            calendarEmployee.ProcessedInWeekending = DateUtilities.Weekending(calendarEmployee.CalendarDate, m_startDayOfWeek);

            return calendarEmployee;
        }

        private void AddToEmployeeCalendar(EmployeeLeaveRequest request)
        {
            log.DebugFormat("Adding to employee calendar request {0} in group {1} for employee {2}",
                request.Id, request.GroupId, request.Employee.Id);

            List<CalendarEmployee> calendarEmployees = new List<CalendarEmployee>();

            // Inclusive of both ends, one entry per day: a request from Monday to Wednesday yields
            // three entries.
            for (DateTime date = request.FromDateTime; date <= request.ToDateTime; date = date.AddDays(1))
            {
                calendarEmployees.Add(ConvertToCalendarEmployee(request, date));
            }

            // All entries are built before any is written, so a failure while building writes
            // nothing.
            foreach (CalendarEmployee calendarEmployee in calendarEmployees)
            {
                m_calendarManager.UpdateInsertEmployeeCalendar(calendarEmployee);
            }
        }

        #region Logging
     
        private static readonly ILog log = LogManager.GetLogger(typeof(LeaveRequestListPresenter));

        #endregion
    }
}
