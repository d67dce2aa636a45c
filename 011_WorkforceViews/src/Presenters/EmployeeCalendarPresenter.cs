/*
 * Shows an employee's calendar a month at a time: the days of leave and unavailability with how
 * available the employee is on each, the working hours categories, and - when employee selection
 * is allowed (MasterEmployeeSelectionFlag) - the other employees to switch to. Editing is enabled
 * for users with the employee calendars edit flag.
 */
using System;
using RENDALOR.Configuration;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class EmployeeCalendarPresenter : IDisposable
    {
        public static readonly int MaximumYear = 2050;
        public static readonly int MinimumYear = 2000;

        private IEmployeeCalendarView m_view;
        private ICalendarManager m_calendarManager;
        private IEmployeeManager m_employeeManager;
        private IWorkingHoursManager m_workingHoursManager;
        private IConfiguration m_configuration;
        private SecurityManager m_securityManager;
        private Employee m_employee;
        private int m_month;
        private int m_year;

        public EmployeeCalendarPresenter(IEmployeeCalendarView view, ICalendarManager calendarManager, IEmployeeManager employeeManager,
            IWorkingHoursManager workingHoursManager, IConfiguration configuration, SecurityManager securityManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            if (calendarManager == null) throw new ArgumentNullException("calendarManager");
            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            if (workingHoursManager == null) throw new ArgumentNullException("workingHoursManager");
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (securityManager == null) throw new ArgumentNullException("securityManager");

            m_view = view;
            m_calendarManager = calendarManager;
            m_employeeManager = employeeManager;
            m_workingHoursManager = workingHoursManager;
            m_configuration = configuration;
            m_securityManager = securityManager;
            MasterEmployeeSelectionFlag = true;
        }

        /// <summary>
        /// Whether the user may switch to other employees; off when the calendar is opened for
        /// one employee from another screen.
        /// </summary>
        public bool MasterEmployeeSelectionFlag { get; set; }

        public Employee Employee
        {
            get { return m_employee; }
        }

        public void Display(Guid employeeId)
        {
            Display(employeeId, DateTime.Today);
        }

        /// <summary>
        /// Shows the employee's calendar at the month of the date.
        /// </summary>
        public void Display(Guid employeeId, DateTime date)
        {
            m_view.AttachPresenter(this);
            try
            {
                m_view.BeginUpdate();
                try
                {
                    m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeCalendarsEdit);
                    m_view.IsEmployeeSelectionAvailable = MasterEmployeeSelectionFlag;
                    m_view.StartDayOfWeek = m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek) - 1;
                    m_view.SetYearRange(MinimumYear, MaximumYear);

                    m_employee = m_employeeManager.Retrieve(employeeId);
                    AddEmployees();
                    AddCategories();

                    m_month = date.Month;
                    m_year = date.Year;
                    DisplayMonth();
                }
                finally
                {
                    m_view.EndUpdate();
                }
                m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        public void ChangeEmployee(Employee employee)
        {
            if (employee != null && MasterEmployeeSelectionFlag)
            {
                m_employee = m_employeeManager.Retrieve(employee.Id);
                DisplayMonth();
            }
        }

        public void SetMonth(int month)
        {
            m_month = month;
            DisplayMonth();
        }

        public void SetYear(int year)
        {
            m_year = year;
            DisplayMonth();
        }

        public void Next()
        {
            if (m_month == 12)
            {
                m_month = 1;
                m_year++;
            }
            else
            {
                m_month++;
            }
            DisplayMonth();
        }

        public void Previous()
        {
            if (m_month == 1)
            {
                m_month = 12;
                m_year--;
            }
            else
            {
                m_month--;
            }
            DisplayMonth();
        }

        /// <summary>
        /// Leave that is still requested, or whose cancellation is requested, shows as such;
        /// denied leave leaves the employee available; other leave is full or part day.
        /// </summary>
        public static EmployeeAvailabilityType Availability(CalendarEmployee day)
        {
            switch (day.Status)
            {
                case EmployeeLeaveRequestApprovalStatus.Unapproved:
                    return EmployeeAvailabilityType.LeaveRequest;
                case EmployeeLeaveRequestApprovalStatus.Cancelled:
                    return EmployeeAvailabilityType.LeaveCancellationRequest;
                case EmployeeLeaveRequestApprovalStatus.Denied:
                    return EmployeeAvailabilityType.None;
                default:
                    return day.NotAvailable.IsFullDay ? EmployeeAvailabilityType.Full : EmployeeAvailabilityType.Partial;
            }
        }

        private void AddEmployees()
        {
            m_view.ClearEmployees();
            if (MasterEmployeeSelectionFlag)
            {
                Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
                Guid userId = m_securityManager.UserToken == null ? Guid.Empty : m_securityManager.UserToken.Id;
                foreach (Employee employee in m_employeeManager.RetrieveSummaryList(groupId, userId, false))
                {
                    m_view.AddEmployee(employee, m_employee != null && employee.Id == m_employee.Id);
                }
            }
            else if (m_employee != null)
            {
                m_view.AddEmployee(m_employee, true);
            }
        }

        private void AddCategories()
        {
            m_view.ClearCategories();
            foreach (WorkingHoursCategory category in m_workingHoursManager.RetrieveCategories())
            {
                m_view.AddWorkingHourCategory(category, false);
            }
        }

        private void DisplayMonth()
        {
            m_view.BeginUpdate();
            try
            {
                m_view.SetYear(m_year);
                m_view.SetMonth(m_month);
                m_view.IsPreviousEnabled = !(m_month == 1 && m_year == MinimumYear);
                m_view.IsNextEnabled = !(m_month == 12 && m_year == MaximumYear);
                m_view.ClearCalendar();

                if (m_employee != null)
                {
                    foreach (CalendarEmployee day in m_calendarManager.RetrieveEmployeeCalendar(m_employee, m_month, m_year))
                    {
                        m_view.AddCalendarEmployee(day, Availability(day));
                    }
                }
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}
