/*
 * Lists the employees of the group that the user may see, and opens the employee details screen
 * to add or edit one. Adding, editing and deleting follow the user's employee flags; the send to
 * kiosk command is offered when the registration allows kiosks.
 */
using System;
using System.Windows.Forms;
using RENDALOR.Configuration;
using RENDALOR.Security;
using Workforce.Alvoto.FaceID;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class EmployeeDetailsListPresenter : IDisposable
    {
        private IEmployeeDetailsListView m_view;
        private IEmployeeManager m_employeeManager;
        private IConfiguration m_configuration;
        private SecurityManager m_securityManager;
        private Guid m_groupId;

        public EmployeeDetailsListPresenter(IEmployeeDetailsListView view, IEmployeeManager employeeManager, IConfiguration configuration,
            SecurityManager securityManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (securityManager == null) throw new ArgumentNullException("securityManager");

            m_view = view;
            m_employeeManager = employeeManager;
            m_configuration = configuration;
            m_securityManager = securityManager;
        }

        public void Display()
        {
            m_view.AttachPresenter(this);
            try
            {
                m_view.BeginUpdate();
                try
                {
                    m_groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
                    m_view.IsAddEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeesAdd);
                    m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeesEdit);
                    m_view.IsDeleteEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeesDelete);
                    m_view.IsSendToKioskCommandVisible = m_configuration.GetInt(SiteSettingConfigSwitches.RegistrationMaxKioskCount, 0) > 0;
                    m_view.IsIntegratedWithSolvevio = m_configuration.GetBoolean(SiteSettingConfigSwitches.GarlaZaIntegration, false);

                    m_view.Clear();
                    Guid userId = m_securityManager.UserToken == null ? Guid.Empty : m_securityManager.UserToken.Id;
                    foreach (Employee employee in m_employeeManager.RetrieveList(m_groupId, userId, false))
                    {
                        m_view.AddEmployee(employee);
                    }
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

        public void Add()
        {
            if (!m_securityManager.HasAccessTo(SecurityFlag.EmployeesAdd))
                throw new AccessDeniedException("No permissions to add employees");

            Employee employee = new Employee();
            employee.GroupId = m_groupId;
            using (EmployeeDetailsPresenter presenter = IoC.Resolve<EmployeeDetailsPresenter>())
            {
                if (presenter.Display(employee))
                {
                    m_view.AddEmployee(presenter.Employee);
                }
            }
        }

        public void Edit(Employee employee)
        {
            if (employee == null) return;
            if (!m_securityManager.HasAccessTo(SecurityFlag.EmployeesEdit))
                throw new AccessDeniedException("No permissions to edit employees");

            using (EmployeeDetailsPresenter presenter = IoC.Resolve<EmployeeDetailsPresenter>())
            {
                if (presenter.Display(m_employeeManager.Retrieve(employee.Id)))
                {
                    m_view.Update(presenter.Employee);
                }
            }
        }

        public void Delete(Employee employee)
        {
            if (employee == null) return;
            if (!m_securityManager.HasAccessTo(SecurityFlag.EmployeesDelete))
                throw new AccessDeniedException("No permissions to delete employees");

            m_employeeManager.Delete(employee.Id);
            m_view.RemoveEmployee(employee);
        }

        public void SendToKiosk(Employee employee)
        {
            if (employee == null) return;

            DeviceImporter importer = IoC.Resolve<DeviceImporter>();
            if (importer != null && importer.SendEmployeeDetailsToKiosk(m_employeeManager.Retrieve(employee.Id)))
                m_view.DisplayMessage("The employee's details were sent to the kiosks.", "Send to Kiosk", MessageBoxIcon.Information);
            else
                m_view.DisplayMessage("The employee's details could not be sent to the kiosks.", "Send to Kiosk", MessageBoxIcon.Warning);
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}
