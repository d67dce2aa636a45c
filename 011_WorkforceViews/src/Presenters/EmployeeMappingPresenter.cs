/*
 * Drives a view that pairs workforce employees with point-of-sale users. Display attaches itself
 * to the view, fills the user list and, unless remoteOnly, the employee list, then shows the view
 * and returns the user last chosen through SelectUser. While the view is open, SelectEmployee and
 * SelectUser move the view's selection across the two lists and Link records a pairing through the
 * employee manager. The IsVisible overloads let the view hide already-paired entries unless
 * DisplayAll is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.Solvevio;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class EmployeeMappingPresenter : IDisposable
    {
		#region Fields

		/// <summary>
		/// Nesting counter for SelectEmployee and SelectUser: while it is above zero further select
		/// calls are ignored, so a selection change the view raises while the presenter is updating
		/// it cannot bounce back and forth.
		/// </summary>
		private int m_updating;
		private PointOfSaleUser selected;

		private IEmployeeMappingView m_view;
		private IEmployeeManager m_employeeManager;
		private IConfiguration m_configuration;
		private IPointOfSaleUserManager m_userManager;
		/// <summary>
		/// Ids of users already paired with an employee, filled from the loaded employees and by
		/// Link; IsVisible(user) hides these.
		/// </summary>
		private List<Guid> m_addedUserId = new List<Guid>();
        SolvevioDataImporter m_dataImporter;
		#endregion

		#region Constructor

		public EmployeeMappingPresenter(IEmployeeMappingView view, IConfiguration configuration, IEmployeeManager employeeManager, IPointOfSaleUserManager userManager, SolvevioDataImporter dataImporter)
		{
			if (view == null) throw new ArgumentNullException("view");
			m_view = view;
			if (employeeManager == null) throw new ArgumentNullException("employeeManager");
			m_employeeManager = employeeManager;
			// Switches off automatic card reading on the injected employee manager before any list
			// is retrieved.
			m_employeeManager.AutoReadEmployeeCards = false;
			if (configuration == null) throw new ArgumentNullException("configuration");
			m_configuration = configuration;
			if (userManager == null) throw new ArgumentNullException("userManager");
			m_userManager = userManager;
            if (dataImporter == null) throw new ArgumentNullException("dataImporter");
            m_dataImporter = dataImporter;
		}
		#endregion

		#region Properties
		
		public bool DisplayAll
		{
			get; set;
		}
		#endregion

		#region Public Methods

		public bool IsVisible(PointOfSaleUser user)
		{
			// A user is shown when DisplayAll is set, or when it is neither paired nor marked
			// removed.
			return DisplayAll || (!m_addedUserId.Contains(user.Id) && !user.IsRemoved);
		}

		public bool IsVisible(Employee employee)
		{
			// An employee counts as unpaired when its point-of-sale user id is Guid.Empty.
			return DisplayAll || employee.PointOfSaleUser.Id == Guid.Empty;
		}

        public void ReloadSolvevioUsers()
        {
            // Runs the import first, then rebuilds the user list; AddRemoteEmployee clears the
            // list before refilling, so a reload does not duplicate rows.
            m_dataImporter.Import();
            AddRemoteEmployee();
        }

		private void AddWorkforceEmployees()
		{
			var groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
			var employees = m_employeeManager.RetrieveList(groupId, false).OrderBy(o => o.LastName).ToList();
			foreach (var employee in employees)
			{
				if (employee.PointOfSaleUser.Id != Guid.Empty)
				{
					m_addedUserId.Add(employee.PointOfSaleUser.Id);
				}
				m_view.AddEmployee(employee);
			}
		}

		private void AddRemoteEmployee()
		{
            m_view.ClearRemoteUsers();

			var users = m_userManager.RetrieveList().OrderBy(o => o.ShortName).ToList();
			foreach (var user in users)
			{
				m_view.AddUser(user);
			}
		}

		public PointOfSaleUser Display()
		{
			return Display(false);
		}

		public PointOfSaleUser Display(bool remoteOnly)
		{
			m_view.AttachPresenter(this);
			try
			{
				AddRemoteEmployee();
				m_view.RemoteOnly = remoteOnly;
				if (!remoteOnly)
				{
					AddWorkforceEmployees();
				}
				m_view.Display();
				// Null when no user was selected before the view returned.
				return selected;
			}
			finally
			{
				// Detaches even if loading the lists or showing the view throws.
				m_view.RemovePresenter();
			}
		}

		public void SelectEmployee(Employee employee)
		{
			if (employee != null)
			{
				if (m_updating == 0)
				{
					m_updating++;
					try
					{
						m_view.SelectUser(employee.PointOfSaleUser.UserId);
					}
					finally
					{
						m_updating--;
					}
				}
			}
		}

		public void SelectUser(PointOfSaleUser user)
		{
			if (user != null)
			{
				if (m_updating == 0)
				{
					m_updating++;
					try
					{
						selected = user;
						m_view.SelectEmployee(user.Id);
					}
					finally
					{
						m_updating--;
					}
				}
			}
		}

		public void Link(Employee employee, PointOfSaleUser user)
		{
			if (employee != null && user != null)
			{
				// Persists the pairing first, then stores the user's Clone on the in-memory
				// employee so IsVisible(employee) treats it as paired; the user id is recorded
				// once.
				m_employeeManager.IntegrateWithPointOfSale(employee.Id, user.Id, true);
				employee.PointOfSaleUser = (PointOfSaleUser)user.Clone();
				if (!m_addedUserId.Contains(user.Id))
				{
					m_addedUserId.Add(user.Id);
				}
			}
		}
		#endregion

		public void Dispose()
		{
			// The presenter owns the view and disposes it.
			m_view.Dispose();
		}
	}
}
