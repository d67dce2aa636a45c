/*
 * Links local employees to active Xero employees by storing each Xero employee id, as text, in the
 * local employee's PayrollCode. Refresh loads the local employees other than super-only ones
 * together with their current codes, then fetches the active Xero employees sorted by last name
 * and then first name. Link changes the in-memory employees and queues the new code in mChanges
 * under the employee's id. Save writes the queue through EmployeeCodeManager, while CancelChanges
 * only empties it. Unless DisplayAll is set, both IsVisible overloads show only unlinked employees
 * on each side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.Views.Presenters;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.WFMXero;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Xero;
using XeroApi.OAuth;
using DevDefined.OAuth.Framework;
using log4net;

namespace Workforce.Views.XeroPayrollExport
{
    public class XeroPayrollLinkEmployeePresenter : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(XeroPayrollLinkEmployeePresenter));

        private IXeroPayrollLinkEmployeeView mView = null;
        private IXeroAuthenticationView mAuthenticationView = null;
        private IEmployeeManager mEmployeeManager = null;
        private IPayrollInterface mPayrollInterface = null;
        private Guid mGroupId = Guid.Empty;
        /// <summary>
        /// Set by RefreshWorkforceEmployees. Link, both IsVisible overloads and SelectXeroEmployee
        /// query it, so Display or Refresh must run before them.
        /// </summary>
        private IEnumerable<Employee> mEmployees;
        /// <summary>
        /// Pending links: employee id to the new code. There is at most one entry per employee,
        /// since Link removes an entry before adding one.
        /// </summary>
        private Dictionary<Guid, string> mChanges;

        public XeroPayrollLinkEmployeePresenter(IXeroPayrollLinkEmployeeView view, IXeroAuthenticationView authenticationView, IPayrollInterface payrollInterface, IEmployeeManager employeeManager, IConfiguration configuration)
        {
            if (view == null) throw new ArgumentNullException("view");
            if (authenticationView == null) throw new ArgumentNullException("authenticationView");
            if (payrollInterface == null) throw new ArgumentNullException("payrollInterface");
            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            if (configuration == null) throw new ArgumentNullException("configuration");

            mView = view;
            mAuthenticationView = authenticationView;
            mPayrollInterface = payrollInterface;
            mEmployeeManager = employeeManager;
            mGroupId = configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            DisplayAll = false;
            mChanges = new Dictionary<Guid, string>();
        }

        public void Display()
        {
            mView.AttachPresenter(this);

            try
            {
                // Attached first so the view can call back during the refresh and display. It is
                // detached in the finally block.
                Refresh();
                mView.Display();
            }
            finally
            {
                mView.RemovePresenter();
            }
        }

        public void Refresh()
        {
            mView.BeginUpdate();

            try
            {
                // Local employees load first because the Xero list's IsVisible checks against
                // mEmployees. RequiresSave is reset, but pending entries in mChanges are kept.
                RefreshWorkforceEmployees();
                RefreshXeroEmployees();
                mView.RequiresSave = false;
            }
            finally
            {
                mView.EndUpdate();
            }
        }

        public bool DisplayAll { get; set; }

        public void Save()
        {
            string code;

            foreach (Guid employeeId in mChanges.Keys)
            {
                // The code is passed to Remove before UpdateCode assigns it to this employee.
                code = mChanges[employeeId];
                mPayrollInterface.EmployeeCodeManager.Remove(code);
                mPayrollInterface.EmployeeCodeManager.UpdateCode(employeeId, code);
            }

            mChanges.Clear();
            mView.RequiresSave = false;
        }

        public void Link(XeroLinkedEmployeeContainer xero, Employee workforce)
        {
            if (xero != null && workforce != null)
            {
                string newCode = xero.Id.ToString();
                // can't link same Xero employee to more than one employee in Workforce
                Employee tempEmployee = mEmployees.FirstOrDefault(o => o.PayrollCode == newCode);

                if (tempEmployee != null)
                {
                    // unlink original employee ready for new link
                    tempEmployee.PayrollCode = string.Empty;
                    mChanges.Remove(tempEmployee.Id);
                }

                mChanges.Remove(workforce.Id);
                mChanges.Add(workforce.Id, newCode);
                workforce.PayrollCode = newCode;
            }
        }

        public void CancelChanges()
        {
            // Only the queue and the save flag are reset. PayrollCode values already changed in
            // memory stay until the next Refresh.
            mChanges.Clear();
            mView.RequiresSave = false;
        }

        public bool IsVisible(Employee employee)
        {
            // Shown when DisplayAll is set or the employee has no payroll code yet.
            return DisplayAll || string.IsNullOrEmpty(employee.PayrollCode);
        }

        public bool IsVisible(XeroLinkedEmployeeContainer employee)
        {
            // Shown when DisplayAll is set or no local employee holds this Xero id as its code.
            return DisplayAll || !mEmployees.Any(o => o.PayrollCode == employee.Id.ToString());
        }

        public void SelectWorkforceEmployee(Employee employee)
        {
            Guid id = Guid.Empty;

            // A null employee, or a code that is not a Guid, leaves Guid.Empty, and that value is
            // still passed to the view.
            if (employee != null)
                Guid.TryParse(employee.PayrollCode, out id);

            mView.SelectXeroEmployee(id);
        }

        public void SelectXeroEmployee(XeroLinkedEmployeeContainer employee)
        {
            Guid id = Guid.Empty;

            if (employee != null)
            {
                // Finds the local employee already linked to this Xero employee, if any, and gives
                // Guid.Empty otherwise.
                Employee temp = mEmployees.FirstOrDefault(o => o.PayrollCode == employee.Id.ToString());

                if (temp != null)
                    id = temp.Id;
            }

            mView.SelectWorkforceEmployee(id);
        }

        public void Dispose()
        {
            mView.Dispose();
            mAuthenticationView.Dispose();
        }

        private IToken GenerateXeroAccessToken(XeroApiPublicSession session, string authorisationEndpointSuffix)
        {
            mAuthenticationView.VerificationCode = string.Empty;
            IToken accessToken = mAuthenticationView.GenerateXeroAccessToken(session, authorisationEndpointSuffix);

            return accessToken;
        }

        private void RefreshXeroEmployees()
        {
            XeroApiPublicSession session = XeroManager.XeroSession();
            IToken accessToken = GenerateXeroAccessToken(session, XeroConstants.EmployeesAuthorisationSuffix);

            if (accessToken == null)
            {
                mView.DisplayWarning("Failed to authenticate.", "Error");
            }
            else
            {
                // Only employees whose Status is ACTIVE are requested. If no request can be built,
                // the method returns without a warning.
                var request = XeroManager.XeroFilteredRequest(session, accessToken, XeroConstants.EmployeesEndpoint, "Status==\"ACTIVE\"");

                if (request == null)
                    return;

                string response = string.Empty;

                // The Xero list is reset only when the request succeeds. A failed send leaves the
                // previous list and shows no warning.
                if (XeroManager.SendRequest(request, out response))
                {
                    var list = XeroManager.ResponseToXeroEmployeeList(response).OrderBy(o => o.LastName).ThenBy(o => o.FirstName);
                    mView.ResetXeroEmployees();

                    foreach (XeroLinkedEmployeeContainer o in list)
                        mView.AddXeroEmployee(o);
                }
            }
        }

        private void RefreshWorkforceEmployees()
        {
            mView.ResetWorkforceEmployees();
            // Employees reported as super-only are excluded. AssignCurrentEmployeeCodes then fills
            // in the codes that the visibility and selection checks compare.
            mEmployees = mEmployeeManager.RetrieveList(mGroupId, false).Where(o => o.PayrollReporting != PayrollReporting.SuperOnly);
            mPayrollInterface.EmployeeCodeManager.AssignCurrentEmployeeCodes(mEmployees);

            foreach (Employee o in mEmployees)
                mView.AddEmployee(o);
        }
    }
}
