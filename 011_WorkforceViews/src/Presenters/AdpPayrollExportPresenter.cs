/*
 * Runs a payroll export dialog: it fills the view with week-ending periods and pay cycles, tracks
 * the user's choices and writes a CSV file of imported payroll activity. Display attaches itself
 * to the view, loads periods and cycles, returns the view's own Display result and detaches in
 * every case. Choosing a weekly status or export type rebuilds the file name from the remembered
 * directory. Export imports records, checks their absolute total against a configured maximum,
 * writes the file, marks the week as payroll-interface completed and saves the directory to the
 * registry.
 */
namespace Workforce.Views.Presenters
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using Microsoft.Win32;
    using Workforce.LorlaTor.Core;
    using Workforce.LorlaTor.Services.Interfaces;
    using Workforce.LorlaTor.Services.PayrollInterfaces;
    using Workforce.LorlaTor.Services.PayrollInterfaces.Adp;
    using Workforce.Views.Interfaces;

    public class AdpPayrollExportPresenter : IPayrollExportPresenter, IDisposable
    {
        /// <summary>
        /// Registry store whose "Path" value holds the last export directory; it is read in the
        /// constructor and in Display and written after each successful export.
        /// </summary>
        private RENDALOR.Configuration.IConfiguration m_payollConfig = new RENDALOR.Configuration.RegistryConfiguration(Registry.CurrentUser, @"Software\LorlaTor\InterfacePlugins\ADPPayrollExport");
        private IPayrollInterface m_payrollInterface;
        private IAdpPayrollExportView m_view;
        private RENDALOR.Configuration.IConfiguration m_configuration;
        private IWeeklyStatusManager m_weeklyStatusManager;
        private ExportType m_currentExport = ExportType.Gross;
        private DateTime m_weekending;
        /// <summary>
        /// Starting value only; AddPayCycles replaces it with the site setting whenever the dialog
        /// is displayed.
        /// </summary>
        private PayrollCycle m_currentPayCycle = PayrollCycle.Weekly;
        private string m_exportFileName = string.Empty;
        private string m_exportPath = string.Empty;
        private bool m_displayAll = false;

        public AdpPayrollExportPresenter(IAdpPayrollExportView view, RENDALOR.Configuration.IConfiguration configuration,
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

            // Falls back to C:\ when no directory has been saved yet.
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
        }

        /// <summary>
        /// Throws ArgumentNullException for a null argument; the constructor calls it before
        /// storing each dependency.
        /// </summary>
        private void AssertNull(object obj)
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
            get { return m_exportFileName; }
            set { SetExportFileName(value); }
        }

        /// <summary>
        /// The path is re-read and sent periods are hidden again on every display, so a previous
        /// session's checkbox state does not carry over.
        /// </summary>
        public bool Display()
        {
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
            m_displayAll = false;

            m_view.AttachPresenter(this);
            try
            {
                m_view.SetIsProcessedPayrollDisplayed(false);
                AddPayPeriods();
                AddPayCycles();
                return m_view.Display();
            }
            finally
            {
                // Runs even if the view throws, so the view never keeps a reference to this
                // presenter after Display.
                m_view.RemovePresenter();
            }
        }

        public bool Export(ref Collection<PayrollMessage> messages)
        {
            // Uses the selections gathered through the setters, with the group taken from site
            // settings.
            return Export(m_currentExport, m_weekending, m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), ref messages);
        }

        public bool Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
        {
            bool result;
            // MinValue is the field's default until SetWeeklyStatus supplies a period, so
            // exporting with nothing selected returns false without a message.
            if (weekending == DateTime.MinValue)
            {
                result = false;
            }
            else
            {
                GenericPayrollImporter payrollImporter = new GenericPayrollImporter(m_payrollInterface, m_configuration);
                Collection<PayrollExportRecord> exportRecords = new Collection<PayrollExportRecord>();
                CollectionUtilities.AddRange(exportRecords, payrollImporter.ImportPayrollActivity(groupId, weekending, true, m_currentPayCycle));

                // Absolute values make negative lines count toward the total; amounts 500 and -200
                // give 700, not 300.
                decimal totalAmount = exportRecords.Sum(o => Math.Abs(o.Amount));
                // With no configured maximum the default is decimal.MaxValue, so the check never
                // trips.
                if (totalAmount > m_configuration.GetDecimal(SiteSettingConfigSwitches.MaxTargetPayAmount, decimal.MaxValue))
                {
                    m_view.DisplayWarning(string.Format("WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: {0:c}", totalAmount), "Warning");
                    result = false;
                }
                else
                {
                    // FileMode.Create overwrites an existing file of the same name; the week's
                    // status is updated only after the CSV has been written.
                    using (FileStream fstream = new FileStream(m_exportFileName, FileMode.Create))
                    {
                        AdpPayrollCSVExporter.Export(fstream, exportRecords);
                        
                        WeeklyStatus weekEndDetails = new WeeklyStatus(groupId, weekending);
                        weekEndDetails.WeeklyStatusCode = WeeklyStatusCode.PayrollInterfaceCompleted;
                        m_weeklyStatusManager.Update(weekending, groupId, weekEndDetails);
                    }

                    // Remembers the folder of the file actually written, which may differ from the
                    // generated one if Filename was set.
                    m_exportPath = Path.GetDirectoryName(m_exportFileName);

                    m_payollConfig.SetProperty("Path", m_exportPath);
                    result = true;
                }
            }

            return result;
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

        public void SetExportType(ExportType exportType)
        {
            m_currentExport = exportType;
            // For Gross exports the processed-payroll display is put back in line with the
            // include-sent setting.
            if (exportType == ExportType.Gross)
                m_view.SetIsProcessedPayrollDisplayed(m_displayAll);
            GenerateFileName();
        }

        private void AddPayCycles()
        {
            m_view.ClearPayCycles();

            // The integer site setting is cast straight to the enum, and the matching cycle is
            // preselected below.
            m_currentPayCycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);

            m_view.AddPayrollCycle(PayrollCycle.Weekly, m_currentPayCycle == PayrollCycle.Weekly);
            m_view.AddPayrollCycle(PayrollCycle.Fortnight, m_currentPayCycle == PayrollCycle.Fortnight);
            m_view.AddPayrollCycle(PayrollCycle.FirstThirdMonth, m_currentPayCycle == PayrollCycle.FirstThirdMonth);
        }

        private void AddPayPeriods()
        {
            // When m_displayAll is false the second element keeps the enum's default value, so the
            // array always holds two codes.
            WeeklyStatusCode[] statusCodes = new WeeklyStatusCode[2];
            statusCodes[0] = WeeklyStatusCode.ArCompleted;
            if (m_displayAll)
            {
                statusCodes[1] = WeeklyStatusCode.PayrollInterfaceCompleted;
            }

            var weekStatus = m_weeklyStatusManager.RetrieveList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), statusCodes);
            m_view.ClearPayPeriods();

            foreach (WeeklyStatus status in weekStatus)
                m_view.AddWeeklyStatus(status);
        }

        public string GenerateFileName(DateTime weekending, ExportType exportType)
        {
            switch (exportType)
            {
                case ExportType.Gross:
                    // The week ending is written as eight digits (year, month, day) in
                    // "Payroll_<digits>.txt", placed in the current export directory; other export
                    // types get an empty name.
                    return Path.Combine(m_exportPath, string.Format(@"Payroll_{0}.txt", weekending.ToString("yyyyMMdd")));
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
            // Only a non-empty name moves the export directory, so later generated names follow a
            // folder the user picked.
            if (!string.IsNullOrEmpty(filename))
                m_exportPath = Path.GetDirectoryName(filename);

            m_exportFileName = filename;
            m_view.ExportFileName = filename;
        }

        public void IncludeSentPeriods(bool value)
        {
            // Periods are reloaded only when the setting actually changes, avoiding a repeat query
            // to the status manager.
            if (m_displayAll != value)
            {
                m_displayAll = value;
                AddPayPeriods();
            }
        }
    }
}
