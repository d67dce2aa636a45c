/*
 * Builds a read-only weekly hours report. Display stores the week ending, attaches to the view,
 * runs DoPayroll to fill it, shows the view and then detaches. DoPayroll runs the payroll
 * preprocessor for the configured group and the current user and turns each matching employee into
 * an EmployeeWeeklyHoursRecord. It then adds the rows to the view sorted by employee name.
 */
using log4net;

using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

using RENDALOR.Configuration;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.EmployeeWeeklyHours;
using Workforce.Views.Interfaces;

namespace WorkforceManagement.Views.EmployeeWeeklyHours
{
	public class EmployeeWeeklyHoursPresenter : IDisposable
	{
        private static readonly ILog log = LogManager.GetLogger(typeof(EmployeeWeeklyHoursPresenter));

        private IEmployeeWeeklyHoursView m_view;
        private PayrollPreprocesser m_preProcesser;
        private IConfiguration m_configuration;
        private IAreaManager m_areaManager;
        private IEmployeeManager m_employeeManager;
        private DateTime m_currentWeekEnding = DateTime.MinValue;

        private SecurityUser m_user;

		public EmployeeWeeklyHoursPresenter(IEmployeeWeeklyHoursView view,
            SecurityUser securityUser,
			PayrollPreprocesser preProcesser,
			IConfiguration configuration,
            IEmployeeManager employeeManager,
			IAreaManager areaManager)
		{
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;

            if (preProcesser == null) throw new ArgumentNullException("preProcesser");
            m_preProcesser = preProcesser;
			// Set once here, so every Preprocess call made by this presenter runs in reporting
			// mode.
			m_preProcesser.ReportingMode = true;

            if (configuration == null) throw new ArgumentNullException("configuration");
            m_configuration = configuration;

            if (areaManager == null) throw new ArgumentNullException("areaManager");
            m_areaManager = areaManager;

            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            m_employeeManager = employeeManager;

            if (securityUser == null) throw new ArgumentNullException("securityUser");
            m_user = securityUser;
		}

        private void DoPayroll()
        {
            m_view.ClearPayroll();
			// The configured colour is an integer passed to Color.FromArgb, with 255 given as the
			// lookup's default.
			m_view.HighlightColour = Color.FromArgb(m_configuration.GetInt(SiteSettingConfigSwitches.NotAvailableColour, 255));
            var groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);

            System.DateTime PreProcessStart = DateTime.Now;
            var container = m_preProcesser.Preprocess(m_user.Id, m_currentWeekEnding, groupId, CostType.Hours);
            System.DateTime PreProcessFinish = DateTime.Now;

			var allEmployees = m_employeeManager.RetrieveSummaryList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), m_user.Id, true);
			var hours = new List<EmployeeWeeklyHoursRecord>();

            foreach (var pe in container.Employees.Where(o => o.Employee != null ))
			{
				// A row is made only for an employee who has working hours assigned and appears in
				// the user's summary list for the group.
				if (pe.Employee.WorkingHours.Id != Guid.Empty && (pe.Employee == null || allEmployees.Any(o => o.Id == pe.Employee.Id)))
				{
					EmployeeWeeklyHoursRecord record = new EmployeeWeeklyHoursRecord();
					// Minutes become hours, and scheduled hours exclude leave: 2,400 paid minutes
					// with 480 leave minutes gives 32 scheduled and 8 leave hours, or 40 in total.
					decimal totalLeave = pe.LeaveMinutesInWeek() / 60.0m;
					record.EmployeeName = pe.Employee.ToString();
					// The work type Id is cast directly to WorkTypeCode, so the two numberings
					// must match.
					record.WorkType = (WorkTypeCode) pe.Employee.WorkType.Id;
					record.ScheduledHours = pe.PaidMinutesInWeek() / 60.0m - totalLeave;
					record.LeaveHours = totalLeave;
					record.HoursToBeWorked = (decimal)pe.Employee.WorkingHours.DefaultHoursPerWeek;
					record.PreferredHours = (decimal)pe.Employee.PreferredHours;
					// Actual hours come from the container's payroll entry for this employee Id.
					record.ActualHours = container.AddPayrollEmployee(pe.Employee.Id).ActualHours();
					hours.Add(record);
				}
			}

            // The roster cycle setting is read with 0 as its default.
            m_view.SetCycleEnding(m_currentWeekEnding, (RosterCycle) m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId, 0));

            foreach (var record in hours.OrderBy(o => o.EmployeeName).ToList())
			{
				m_view.AddWeeklyHours(record);
			}
        }

        public void Display(DateTime weekEnding)
        {
            m_currentWeekEnding = weekEnding;
            m_view.AttachPresenter(this);
            DoPayroll();
            // Detaching sits in finally, so it runs however the modal display ends.
            try
            {
                m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }

        }

		#region IDisposable Members

		/// <summary>
		/// Disposing the presenter also disposes its view.
		/// </summary>
		public void Dispose()
		{
			m_view.Dispose();
		}

		#endregion
	}
}
