/*
 * Shows one employee's availability for viewing or editing and stores it through the availability
 * manager. Display records the employee and enables editing only for users with the
 * EditEmployeeAvailability right. It then sets the day's time range from the site of the
 * employee's default area, loads the availability and returns the view's result. Save reads that
 * employee, so it works only while Display is running.
 */
using System;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

using RENDALOR.Configuration;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Employee availability business logic.
    /// </summary>
    public class EmployeeAvailabilityPresenter : IDisposable
    {
        private SecurityManager m_securityManager;
        private IEmployeeAvailabilityView m_view;
        private IEmployeeAvailabilityManager m_eaManager;
        private IAreaManager m_areaManager;
        private EmployeeAvailability eAvailability;
        /// <summary>
        /// Set for the length of Display and cleared in its finally block.
        /// </summary>
        private Employee emp;
        private Guid m_groupId = Guid.Empty;

        /// <summary>
        /// Constructor -- initialises the view aspect of this presenter.
        /// </summary>
        /// <param name="view"></param>
        public EmployeeAvailabilityPresenter(IEmployeeAvailabilityView view, IConfiguration configuration,
                                             IEmployeeAvailabilityManager eaMgr, IAreaManager areaManager, SecurityManager securityManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;

            if (eaMgr == null) throw new ArgumentNullException("eaMgr");
            m_eaManager = eaMgr;

            if (areaManager == null) throw new ArgumentNullException("areaManager");
            m_areaManager = areaManager;

            m_groupId = configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);

            if (securityManager == null) throw new ArgumentNullException("securityManager");
            m_securityManager = securityManager;
        }

        /// <summary>
        /// The availability that is being presented.
        /// </summary>
        public EmployeeAvailability Availability
        {
            get { return (eAvailability); }
            set { eAvailability = value; }
        }

        private void SetTimeRange()
        {
            // The default area's SiteId is itself looked up as an area, and that site's start and
            // end of day bound the times the view offers.
            Area area = m_areaManager.Retrieve(emp.DefaultArea.Id);
            Area site = m_areaManager.Retrieve(area.SiteId);
            m_view.AreaStartTime = site.AreaStartOfDay;
            m_view.AreaEndTime = site.AreaEndOfDay;
        }

        public bool Display(Employee employee)
        {
            m_view.AttachPresenter(this);
            try
            {
                emp = employee;
                // Editing is enabled only when the security manager grants the
                // EditEmployeeAvailability function.
                m_view.IsEditEnabled = m_securityManager.HasAccessTo((int)FunctionCode.EditEmployeeAvailability);

                SetTimeRange();
                // Availability is loaded before the view displays, so the view can read it through
                // the Availability property.
                Availability = RetrieveAvailability(emp.Id);

                return m_view.Display(emp);
            }
            finally
            {
                m_view.RemovePresenter();
                // Cleared so the presenter holds no employee between displays.
                emp = null;
            }
        }

        /// <summary>
        /// Retrieves the employee availability instance associated with the employee identifier supplied.
        /// </summary>
        /// <param name="employeeId"></param>
        /// <returns></returns>
        public EmployeeAvailability RetrieveAvailability(Guid employeeId)
        {
            return m_eaManager.RetrieveAvailability(employeeId);
        }

        /// <summary>
        /// Saves the employee availability to the database.
        /// </summary>
        public void Save()
        {
            // Stores the current Availability for the displayed employee through Create, then
            // clears the view's changed flag.
            m_eaManager.Create(emp.Id, Availability);
            m_view.Changed = false;
        }

        public void Cancel()
        {
            // Cancel stores nothing; it only clears the view's changed flag.
            m_view.Changed = false;
        }

        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        public void Dispose()
        {
            // The view given at construction is disposed here and cannot be used afterwards.
            m_view.Dispose();
        }
    }
}
