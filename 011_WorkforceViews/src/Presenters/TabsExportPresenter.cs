/*
 * Exports approved payroll for a week to a TABS XML file and then marks that week as sent to
 * payroll. Display loads pay periods and pay cycles into the view. The view then feeds choices
 * back through SetWeeklyStatus, SetExportType, SetPaycycle and Filename, which keep the
 * weekending, cycle and file name fields current. Export reads those fields, and the last
 * directory used is kept in the current user's registry between runs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Win32;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Tabs;
using Workforce.Views.Interfaces;
using RENDALOR.Configuration;

namespace Workforce.Views.Presenters
{
	public class TabsExportPresenter : IPayrollExportPresenter
	{
		/// <summary>
		/// This default is replaced in the constructor and in Display by the registry "Path" value,
		/// which itself defaults to C:\.
		/// </summary>
		private string m_exportPath = @"C:";
		private string m_exportFilename = string.Empty;
        private DateTime m_weekending = DateTime.MinValue;
        private PayrollCycle m_currentPayCycle = PayrollCycle.Weekly;


        IPayrollInterface m_payrollInterface = null;
		private ITabsExportView m_view = null;
        IConfiguration m_configuration = null;
        IConfiguration m_payollConfig = new RegistryConfiguration(Registry.CurrentUser,
                                          @"Software\LorlaTor\InterfacePlugins\TABSPayrollExport");
        IWeeklyStatusManager m_weeklyStatusManager = null;
        ExportType m_currentExport;
		private bool m_displayAll = false;

		public TabsExportPresenter(ITabsExportView view, IConfiguration configuration, 
			IWeeklyStatusManager weeklyStatusManager,
			IPayrollInterface payrollInterface)
		{
			if (null == view)
				throw new ArgumentNullException("view");

			m_view = view ;

			if (null == configuration)
				throw new ArgumentNullException("configuration");

			m_configuration = configuration;

			if (null == weeklyStatusManager)
				throw new ArgumentNullException("weeklyStatusManager");

			m_weeklyStatusManager = weeklyStatusManager;

			if (null == payrollInterface)
				throw new ArgumentNullException("payrollInterface");

			m_payrollInterface = payrollInterface;

			// Reads the export directory only after every argument has passed its null check.
			m_exportPath = m_payollConfig.GetString("Path", @"C:\");
		}

		public void SetExportFileName(string filename)
		{
			if (!string.IsNullOrEmpty(filename))
				m_exportPath = System.IO.Path.GetDirectoryName(filename);
            
            m_exportFilename = filename;

            m_view.ExportFilename = filename;
		}

		private void AddPayCycles()
		{
            // The configured cycle becomes the current one, and the view marks the matching entry
            // as selected.
            m_currentPayCycle = (PayrollCycle)m_configuration
                .GetInt(SiteSettingConfigSwitches.PayrollCycle);

            m_view.AddPayrollCycle(PayrollCycle.Weekly, m_currentPayCycle == PayrollCycle.Weekly);
            m_view.AddPayrollCycle(PayrollCycle.SemiMonthly, m_currentPayCycle == PayrollCycle.SemiMonthly);
            m_view.AddPayrollCycle(PayrollCycle.Monthly, m_currentPayCycle == PayrollCycle.Monthly);
		}

        private void AddPayPeriods()
        {
            Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);

            // The second status code is set only when sent periods are included; otherwise that
            // slot keeps the enum's default value.
            var statusCodes = new WeeklyStatusCode[2];
            statusCodes[0] = WeeklyStatusCode.ApprovedWaitingPayroll;

            if (m_displayAll)
            {
                statusCodes[1] = WeeklyStatusCode.SentToPayroll;
            }

            var items = m_weeklyStatusManager.RetrieveList(groupId, statusCodes);

            m_view.ClearPayPeriods();
            foreach (var weeklyStatus in items)
            {
                m_view.AddWeeklyStatus(weeklyStatus);
            }
        }

		public void IncludeSentPeriods(bool value)
		{
			// Reloads the periods only when the setting actually changes.
			if(m_displayAll != value)
			{
				m_displayAll = value;
				AddPayPeriods();
			}
		}

        public void SetExportType(ExportType exportType)
        {
            m_currentExport = exportType;

            // Only the Gross export type tells the view whether processed payroll is shown; every
            // type regenerates the file name.
            if (ExportType.Gross == exportType)
                m_view.SetIsProcessedPayrollDisplayed(m_displayAll);

            GenerateFileName();
        }

		#region IDisposable Members
		public void Dispose()
		{
			m_view.Dispose();
		}
		#endregion

		#region IPayrollExportPresenter Members

        public bool Display()
		{
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
			// Each Display starts with sent periods hidden, whatever an earlier session chose.
			m_displayAll = false;
			m_view.AttachPresenter(this);
			try
			{
				AddPayPeriods();
				AddPayCycles();
                return m_view.Display();
			}
			finally
			{
                m_view.RemovePresenter();
			}
		}

        public bool Export(ref Collection<PayrollMessage> messages)
		{
			return Export(m_currentExport, m_weekending, m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), ref messages);
		}

        public bool Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
		{
            // An unset weekending (still DateTime.MinValue because no status was chosen) makes the
            // export fail before anything is imported or written.
            if (weekending == DateTime.MinValue)
                return false;

			GenericPayrollImporter importer = new GenericPayrollImporter(m_payrollInterface, m_configuration);
			TabsPayrollExporter exporter = new TabsPayrollExporter();


            Collection<PayrollExportRecord> exportRecords = new Collection<PayrollExportRecord>();
            // Records are imported with the presenter's current pay cycle.
            exportRecords.AddRange(importer.ImportPayrollActivity(groupId, weekending, true, m_currentPayCycle));

            // Absolute values are summed, so a negative adjustment of 50 and a payment of 100
            // count as 150 against the limit.
            decimal totalPay = exportRecords.Sum(o => Math.Abs(o.Amount));

            // With no MaxTargetPayAmount configured, the limit is decimal.MaxValue, so this check
            // never trips.
            if (totalPay > m_configuration.GetDecimal(SiteSettingConfigSwitches.MaxTargetPayAmount, decimal.MaxValue))
            {
                m_view.DisplayWarning(String.Format("WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: {0:c}", totalPay), "Warning");
                return false;
            }

            using (MemoryStream stream = new MemoryStream())
            {
                // The payroll is built in memory first; if export fails, its messages go to the
                // caller and no file is written.
                if (!exporter.ExportPayroll(stream, exportRecords))
                {
                    messages.AddRange(exporter.Messages);
                    return false;
                }
                // The file is written before the week is marked SentToPayroll, so an exception
                // while writing leaves the status unchanged.
                File.WriteAllBytes(m_exportFilename, stream.ToArray());
            
                var weeklyStatus = new WeeklyStatus(groupId, weekending);
                weeklyStatus.WeeklyStatusCode = WeeklyStatusCode.SentToPayroll;
                m_weeklyStatusManager.Update(weekending, groupId, weeklyStatus);

            }

            m_exportPath = System.IO.Path.GetDirectoryName(m_exportFilename);
            // The directory is saved to the registry only after a successful export and becomes
            // the default for the next Display.
            m_payollConfig.SetProperty("Path", m_exportPath );
			return true;
		}
        		
		public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
		{
			if (null != weeklyStatus)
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
            // The name depends only on the export directory and weekending: "pd" followed by year,
            // month, day, 12-hour hour, minutes and seconds. The export type argument is not used.
            return System.IO.Path.Combine(m_exportPath,
                String.Format(@"pd{0:yyyyMMddhhmmss}.xml", weekending));
        }

        private string GenerateFileName()
        {
            string filename = GenerateFileName(m_weekending, m_currentExport);
            // Routing through SetExportFileName also updates the export directory and the view's
            // file name.
            SetExportFileName(filename);
            return filename;
        }

        public string Filename 
        {
            get
            {
                return m_exportFilename;
            }

            set
            {

                SetExportFileName(value);
            }
        }
		#endregion
	}
}
