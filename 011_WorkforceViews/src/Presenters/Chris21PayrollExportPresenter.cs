/*
 * Drives a payroll export dialog. It fills the view with pay periods awaiting processing (and
 * optionally already-sent ones) and with the pay cycles, and tracks the chosen week-ending, export
 * type and target file. On export it turns the group's payroll activity for that week into export
 * records and writes them to a .DAT file. Choosing a weekly status or export type regenerates the
 * file name from the remembered export directory, which is read from a per-user registry key and
 * written back after each successful export. Export checks a payroll cap, adjusts salary hours for
 * leave, builds the output in memory before writing the file, then marks the week as sent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Chris21;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Provide methods for managing the Export Payroll Interface
    /// </summary>
    public class Chris21PayrollExportPresenter : IPayrollExportPresenter, IDisposable
    {
        #region Fields

        private IPayrollInterface m_payrollInterface;
        private IChris21PayrollExportView m_view = null;
        /// <summary>
        /// Site settings that supply the group id, the payroll cycle and the maximum payroll total
        /// used by Export.
        /// </summary>
        private IConfiguration m_configuration = null;      // Contains the interface setttings..
        /// <summary>
        /// Per-user registry store; this class reads and writes only its "Path" value, the last
        /// export directory.
        /// </summary>
        private IConfiguration m_payollConfig = new RegistryConfiguration(Microsoft.Win32.Registry.CurrentUser, "Software\\LorlaTor\\InterfacePlugins\\Chris21Payroll"); // Contains other data to keep track of..

        /// <summary>
        /// Directory that generated file names are built in; it is seeded from the registry and
        /// replaced whenever a file name with a directory part is set.
        /// </summary>
        private string m_exportPath = string.Empty;
        private string m_exportFilename = string.Empty;
        private IWeeklyStatusManager m_weeklyStatusManager = null;
        /// <summary>
        /// Stays at MinValue until SetWeeklyStatus receives a status, and Export returns false
        /// while it does.
        /// </summary>
        private DateTime m_weekending = DateTime.MinValue;
        private PayrollCycle m_currentPayCycle = PayrollCycle.Weekly;
        private ExportType m_currentExport;
        /// <summary>
        /// Cache of department codes keyed by area id, filled on demand by DepartmentCode.
        /// </summary>
        private Dictionary<Guid, string> m_departmentCodes = new Dictionary<Guid, string>();
        private bool m_displayAll;

        #endregion

        #region Constructors

        public Chris21PayrollExportPresenter(IChris21PayrollExportView view,
            IConfiguration configuration,
            IWeeklyStatusManager weeklyStatusManager,
            IPayrollInterface payrollInterface)
        {
            if (view == null)
				throw new ArgumentNullException("view");
			m_view = view;

			if (configuration == null)
				throw new ArgumentNullException("configuration");
			m_configuration = configuration;

			if (weeklyStatusManager == null)
				throw new ArgumentNullException("weeklyStatusManager");
			m_weeklyStatusManager = weeklyStatusManager;

			if (payrollInterface == null)
				throw new ArgumentNullException("payrollInterface");
			m_payrollInterface = payrollInterface;

			// Falls back to the root of C: when no directory has been remembered yet; Display
			// reloads this value each time the dialog opens.
			m_exportPath = m_payollConfig.GetString("Path", "C:\\");
		}

		#endregion

		#region Methods

		public void SetExportFileName(string filename)
        {
			// An empty name keeps the previous directory, so later generated names still have
			// somewhere to go.
			if (!string.IsNullOrEmpty(filename))
				m_exportPath = Path.GetDirectoryName(filename);

			m_exportFilename = filename;
			m_view.ExportFilename = filename;
		}

        private void AddPayCycles()
        {
            m_view.ClearPayCycles();
			// Display the settings

            m_currentPayCycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);
            m_view.AddPayrollCycle(PayrollCycle.Weekly, m_currentPayCycle == PayrollCycle.Weekly);
            m_view.AddPayrollCycle(PayrollCycle.FortNightly, m_currentPayCycle == PayrollCycle.FortNightly);
            m_view.AddPayrollCycle(PayrollCycle.Monthly, m_currentPayCycle == PayrollCycle.Monthly);
        }

        private void AddPayPeriods()
        {
			// Pending periods are always requested, and the second slot is set to Sent only when
			// sent periods are to be shown.
			WeeklyStatusCode[] validCodes = new WeeklyStatusCode[2];
			validCodes[0] = WeeklyStatusCode.PendingProcessing;

			if (m_displayAll)
			{
				validCodes[1] = WeeklyStatusCode.Sent;
			}

			// Periods are fetched for the configured group id, and the view is cleared first so
			// that a rebuild does not duplicate entries.
			var weeklyList = m_weeklyStatusManager.RetrieveList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), validCodes);

			m_view.ClearPayPeriods();
            foreach (WeeklyStatus weeklyStatus in weeklyList)
            {
                m_view.AddWeeklyStatus(weeklyStatus);
            }
        }

		private string DepartmentCode(Guid areaId)
		{
			// The manager is asked once per area id, and later calls for the same id return the
			// cached code.
			if (!m_departmentCodes.ContainsKey(areaId))
			{
				m_departmentCodes.Add(areaId, m_payrollInterface.DepartmentCodeManager.DepartmentCode(areaId).Code);
			}
			return m_departmentCodes[areaId];
		}

		/// <summary>
		/// Determine if the list should display sent periods.
		/// </summary>
		/// <param name="value"></param>
		public void IncludeSentPeriods(bool value)
		{
			// The list is rebuilt only when the flag actually changes.
			if (m_displayAll != value)
			{
				m_displayAll = value;
				AddPayPeriods();
			}
		}

		public void SetExportType(ExportType exportType)
		{
			m_currentExport = exportType;
			if (exportType == ExportType.Payroll)
				m_view.SetIsProcessedPayrollDisplayed(m_displayAll);

			// Regenerating replaces any file name the user had set by hand.
			GenerateFileName();
		}

		public void Dispose()
		{
			m_view.Dispose();
		}

		public bool Display()
		{
			// Each time the dialog opens it shows pending periods only and uses the directory
			// currently stored in the registry.
			m_exportPath = m_payollConfig.GetString("Path", "C:\\");
			m_displayAll = false;
			m_view.AttachPresenter(this);

			try
			{
				// First add the Pay periods
				AddPayPeriods();
				AddPayCycles();
				return m_view.Display();
			}
			finally
			{
				// The presenter is detached even if filling the lists or showing the view throws.
				m_view.RemovePresenter();
			}
		}

		public bool Export(ref Collection<PayrollMessage> messages)
		{
			// Uses the state collected from the dialog, so it returns false until a weekly status
			// has been chosen.
			return Export(m_currentExport, m_weekending, m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), ref messages);
		}

        public bool Export(ExportType exportType, DateTime weekending, Guid groupId,
			ref Collection<PayrollMessage> messages)
        {
            Chris21PayrollGenerator reader;
            Chris21PayrollTCBExporter exporter;

            if (weekending == DateTime.MinValue)
                return false;

            // With no name set, the default name is generated from the week-ending and the export
            // directory.
            if (string.IsNullOrEmpty(m_exportFilename))
			{
                GenerateFileName();
            }

			// Messages are cleared before the overwrite prompt, so declining returns false with an
			// empty list.
			messages.Clear();
			if (File.Exists(m_exportFilename))
            {
				if (!m_view.DisplayPrompt(string.Format("{0} already exists.\nDo you wish to replace it?", m_exportFilename),
					"Overwrite file"))
				{
					return false;
				}
			}

			reader = new Chris21PayrollGenerator(m_payrollInterface, m_configuration);
			exporter = new Chris21PayrollTCBExporter();

			Collection<PayrollExportRecord> payrollData = new Collection<PayrollExportRecord>();
			// Activity is imported for the pay cycle currently held, which is the configured one
			// unless SetPaycycle changed it after Display.
			payrollData.AddRange(reader.ImportPayrollActivity(groupId, weekending, true, m_currentPayCycle, true));

			// The cap compares the sum of absolute amounts, so lines of 500 and -200 give 700.
			// When no cap is configured the fallback is decimal.MaxValue, which means no limit. If
			// the cap is exceeded, nothing is written and the week status is unchanged.
			decimal total = payrollData.Sum(o => Math.Abs(o.Amount));

			decimal maxTotal = m_configuration.GetDecimal(SiteSettingConfigSwitches.MaxTargetPayAmount, decimal.MaxValue);
			if (total > maxTotal)
			{
				m_view.DisplayWarning(string.Format("WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: {0:c}", 
					total), 
					"Warning");

				return false;
			}

			IEmployeeManager employeeManager = IoC.Resolve<IEmployeeManager>();
			// Only salary employees are loaded, and their current codes are assigned so that
			// PayrollCode can be matched against each record's EmployeeCode below.
			IEnumerable<Employee> employees = employeeManager.RetrieveList(groupId, weekending).Where(o => o.WorkType.Id == (int)WorkTypeCode.Salary);
			m_payrollInterface.EmployeeCodeManager.AssignCurrentEmployeeCodes(employees);
			// Find the list of records to be actually export
			List<Chris21ExportRecord> records = new List<Chris21ExportRecord>();
			List<string> salaryEmployees = new List<string>();

			foreach (PayrollExportRecord record in payrollData)
			{
				decimal hours = record.Quantity;

				if (record.IsSalary 
					&& !record.IsLeave 
					&& !record.IsAllowance 
					&& !record.IsDeduction
					&& !record.IsSuperGuarantee)
				{
					// Only the first plain salary record for each employee code produces a row;
					// later ones are skipped entirely.
					if (salaryEmployees.Contains(record.EmployeeCode))
						continue;

					Employee emp = employees.FirstOrDefault(o => o.PayrollCode == record.EmployeeCode);
					if (emp != null)
					{
						// Positive standard weekly hours replace the record quantity, then the
						// employee's leave quantities are subtracted, with a floor of zero. For
						// example, 38 hours less 7.6 of leave gives 30.4, while 40 hours of leave
						// gives 0.
						if (emp.WorkingHours.DefaultHoursPerWeek > 0)
						{
							hours = (decimal)emp.WorkingHours.DefaultHoursPerWeek;
						}

						decimal? leaveHours = payrollData.Where(o => o.EmployeeCode == record.EmployeeCode && o.IsLeave).Sum(o => o.Quantity);
						if (leaveHours.HasValue && leaveHours.Value > 0.0m)
						{
							hours -= leaveHours.Value;
							if (hours < 0.0m)
								hours = 0.0m;
						}
					}
					// The code is marked even when no matching employee was found, so its later
					// salary records are still skipped.
					salaryEmployees.Add(record.EmployeeCode);
				}

				Chris21ExportRecord newRow = new Chris21ExportRecord();
				newRow.StaffMemberNumber = record.EmployeeCode;
				newRow.Date = record.PeriodEnding;
				newRow.AdjustmentCode = record.ItemCode;
				// Hours are written with two decimals and the point removed, so 30.4 becomes
				// "30.40" and then "3040".
				newRow.Hours = hours.ToString("F").Replace(".", string.Empty);
				newRow.CostCentreCode = record.SiteCode;
				newRow.AreaCode = record.DepartmentCode;
				if (record.IsLeave)
				{
					// Leave rows also carry the leave's start and end dates.
					newRow.LeaveStartDate = record.ApplicableFrom;
					newRow.LeaveEndDate = record.ApplicableTo;
				}
				else
				{
					// For other time write the Hours calculation.
					newRow.Hours = hours.ToString("F").Replace(".", string.Empty);
				}

				// UNPAID rows are dropped only here, after the total check and the salary marking,
				// so they still count toward the cap and can mark an employee as handled.
				if(newRow.AdjustmentCode != "UNPAID")
					records.Add(newRow);
			}

			// The whole export is built in memory first, so a failed export leaves any existing
			// file untouched and returns the exporter's messages.
			using (MemoryStream stream = new MemoryStream())
			{
				if (!exporter.ExportPayroll(stream, records))
				{
					messages.AddRange(exporter.Messages);
					return false;
				}
				File.WriteAllBytes(m_exportFilename, stream.ToArray());

				// The week is marked Sent only after the file has been written, so the default
				// period list no longer offers it.
				WeeklyStatus currentStatus = new WeeklyStatus(groupId, weekending);
				currentStatus.WeeklyStatusCode = WeeklyStatusCode.Sent;
				m_weeklyStatusManager.Update(weekending, groupId, currentStatus);
			}
			// The directory of the written file is remembered in the registry for the next
			// Display.
			m_exportPath = Path.GetDirectoryName(m_exportFilename);
			m_payollConfig.SetProperty("Path", m_exportPath);
			return true;
		}

		public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            if (weeklyStatus != null)
            {
                m_weekending = weeklyStatus.Weekending;
                GenerateFileName();
            }
        }

        public void SetPaycycle(PayrollCycle payCycle)
        {
            m_currentPayCycle = payCycle;
        }

        public string GenerateFileName(DateTime weekending, ExportType exportType)
        {
            // The name is "Payroll_", then the week-ending as yyyyMMdd, then ".DAT", inside the
            // current export directory.
            return Path.Combine(m_exportPath, string.Format("Payroll_{0}.DAT", weekending.ToString("yyyyMMdd")));
        }

		private string GenerateFileName()
		{
			string filename = GenerateFileName(m_weekending, m_currentExport);
            // The name goes through SetExportFileName so that the field, the export directory and
            // the view stay in step.
            SetExportFileName(filename);
			return filename;
		}

		#endregion

		#region Properties

		public string Filename
		{
			get { return m_exportFilename; }
			// Setting the name also moves the export directory to the name's directory.
			set { SetExportFileName(value); }
		}

		#endregion
	}
}
