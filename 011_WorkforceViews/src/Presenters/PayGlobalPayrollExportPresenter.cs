/*
 * Drives an export dialog that writes a payroll file for one pay period of the configured site
 * group. Display reads the last folder from a per-user registry key, attaches to the view, loads
 * pay periods and cycles, and detaches when the dialog closes. View callbacks set the week, export
 * type and file name in shared fields, which the parameterless Export then uses. Export imports
 * the week through an importer built with managers resolved from the IoC container, writes the
 * file, marks the week Exported, and remembers the folder.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Transactions;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.PayGlobal;
using Workforce.Views.Interfaces;
using RENDALOR.Configuration;
using Microsoft.Win32;

namespace Workforce.Views.Presenters
{
    public class PayGlobalPayrollExportPresenter : IPayrollExportPresenter
    {
        private IPayrollInterface m_payrollInterface;
        private IPayGlobalPayrollExportView m_view;
        private IConfiguration m_configuration;
        private IWeeklyStatusManager m_weeklyStatusManager;
        /// <summary>
        /// MinValue means no period is selected, and Export returns false while it stays at this
        /// value.
        /// </summary>
        private DateTime m_weekending = DateTime.MinValue;
        private string m_exportFileName = string.Empty;
        private string m_exportPath = string.Empty;
        private ExportType m_currentExport = ExportType.PAYROLL;
        private PayrollCycle m_currentPayCycle = PayrollCycle.WEEKLY;
        /// <summary>
        /// Per-user registry store whose "Path" value keeps the export folder between sessions.
        /// </summary>
        private IConfiguration m_payollConfig = (new RegistryConfiguration(Registry.CurrentUser, @"Software\LorlaTor\InterfacePlugins\PayGlobalPayrollExport"));
        private bool m_displayAll = false;

        public PayGlobalPayrollExportPresenter(IPayGlobalPayrollExportView view, IConfiguration configuration, 
            IWeeklyStatusManager weeklyStatusManager, IPayrollInterface payrollInterface)
        {
            AssertNull(view);
            m_view = view;

            AssertNull(configuration);
            m_configuration = configuration;

            AssertNull(weeklyStatusManager);
            m_weeklyStatusManager = weeklyStatusManager;

            AssertNull(payrollInterface);
            m_payrollInterface = payrollInterface;

            // Falls back to the C:\ root when no folder has been saved.
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");

        }

        private void AssertNull(Object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
        }
    


        public void Dispose()
        {
            m_view.Dispose();
        }

        public string Filename
        {
            get
            {
                return m_exportFileName;
            }
            set
            {
                SetExportFileName(value);
            }
        }

        public bool Display()
        {
            // Each opening starts from the saved folder, with exported periods hidden and the
            // processed-payroll checkbox cleared.
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
            m_displayAll = false;
            m_view.AttachPresenter(this);
            try
            {

                m_view.SetIsProcessedPayrollDisplayed(false);
                AddPayPeriods();
                AddPayCycles();

                return (m_view.Display());
            }
            finally
            {
                // Detaches even if loading or showing the dialog throws.
                m_view.RemovePresenter();
            }
        }

        public bool Export(ref Collection<PayrollMessage> messages)
        {
            return this.Export(m_currentExport, m_weekending, m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), ref messages);
        }

        public bool Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
        {
            if (weekending == DateTime.MinValue)
                return false;

            // The area and roster managers come from the IoC container rather than the
            // constructor.
            var importer = new PayGlobalImporter(m_payrollInterface, IoC.Resolve<IAreaManager>(), IoC.Resolve<IRosterDetailManager>());

            var exporter = new PayGlobalPayrollCSVExporter();

            // The import runs before the file name is checked, so it happens even when no file is
            // written.
            var export = importer.Import(groupId, weekending);

            // With an empty file name, nothing is written, no status changes, and the method still
            // returns true.
            if (! string.IsNullOrEmpty(m_exportFileName))
            {
                // FileMode.Create replaces an existing file without asking the user.
                using (FileStream fileStream = new FileStream(m_exportFileName, FileMode.Create))
                {
                    exporter.Export(fileStream, export);

                    WeeklyStatus status = new WeeklyStatus(groupId, weekending);
                    status.WeeklyStatusCode = WeeklyStatusCode.Exported;

                    // The week is marked Exported only after the exporter has written to the
                    // stream.
                    m_weeklyStatusManager.Update(weekending, groupId, status);
                }

                 // Remembers the folder so the next Display and the generated defaults start
                 // there.
                 m_exportPath = Path.GetDirectoryName(m_exportFileName);
                 m_payollConfig.SetProperty("Path", m_exportPath);
            }

            return true;
        }

        public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            if (weeklyStatus != null)
            {
                // A null selection is ignored, which keeps the previous week and name. Otherwise
                // the regenerated default replaces any typed name.
                m_weekending = weeklyStatus.Weekending;
                GenerateFileName();
            }
        }

        public void SetPaycycle(PayrollCycle payCycle)
        {
            m_currentPayCycle = payCycle;
        }

        public void SetExportType(ExportType exportType)
        {
            m_currentExport = exportType;

            // Only the payroll type refreshes the processed-payroll checkbox.
            if (exportType == ExportType.PAYROLL)
                m_view.SetIsProcessedPayrollDisplayed(m_displayAll);

            GenerateFileName();
        }

        private void AddPayCycles()
        {
            m_view.ClearPayCycles();

            // The site's int setting decides which cycle starts selected. None is selected if it
            // matches none of the three.
            m_currentPayCycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);

            m_view.AddPayrollCycle(PayrollCycle.WEEKLY, m_currentPayCycle == PayrollCycle.WEEKLY);
            m_view.AddPayrollCycle(PayrollCycle.FORTNIGHTLY, m_currentPayCycle == PayrollCycle.FORTNIGHTLY);
            m_view.AddPayrollCycle(PayrollCycle.MONTHLY, m_currentPayCycle == PayrollCycle.MONTHLY);
        }

        private void AddPayPeriods()
        {
            // The second filter slot holds Exported only when sent periods are shown; otherwise it
            // keeps the enum default.
            WeeklyStatusCode[] weeklyStatus = new WeeklyStatusCode[2];

            weeklyStatus[0] = WeeklyStatusCode.ProcessedPayroll;

            if (m_displayAll)
            {
                weeklyStatus[1] = WeeklyStatusCode.Exported;
            }

            var weeklyStatuses = m_weeklyStatusManager.RetrieveList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), weeklyStatus);
            m_view.ClearPayPeriods();

            foreach (WeeklyStatus status in weeklyStatuses)
            {
                m_view.AddWeeklyStatus(status);
            }
        }

        public string GenerateFileName(DateTime weekending, ExportType exportType)
        {
            switch (exportType)
            {
                case ExportType.PAYROLL:
                    // Only PAYROLL gets a name, <folder>\Payroll_yyyyMMdd.txt. Any other type
                    // yields an empty name, which makes Export skip writing.
                    return Path.Combine(m_exportPath, String.Format("Payroll_{0}.txt", weekending.ToString("yyyyMMdd")));

                default:
                    return string.Empty;
            }
        }

        private string GenerateFileName()
        {
            string filename = GenerateFileName(m_weekending, m_currentExport);
            SetExportFileName(filename);
            return filename;
        }

        public void SetExportFileName(string filename)
        {
            // The directory of a non-empty name becomes the base folder for later defaults.
            if (!string.IsNullOrEmpty(filename))
                m_exportPath = Path.GetDirectoryName(filename);
            m_exportFileName = filename;
            m_view.ExportFileName = filename;
        }

        public void IncludeSentPeriods(bool value)
        {
            // Reloads the period list only when the flag changes.
            if (m_displayAll != value)
            {
                m_displayAll = value;
                AddPayPeriods();
            }
        }
    }
}
