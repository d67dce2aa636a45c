/*
 * Builds Payline timesheet export files for a payroll group, one per site, and then marks the
 * exported week as sent. Display fills the view with approved pay periods, and optionally sent
 * ones, plus the three payroll cycles, then hands control to the view. Picking a period through
 * SetWeeklyStatus records its weekending and derives the default file name. Export first asks
 * before overwriting any existing target file; then, for each site, it regenerates area codes,
 * imports the timesheet and writes it, and finally sets the week's status to Sent. The cycle,
 * cost-account flag, export path and weekending are kept in fields that these calls share.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.PaylineInterface;
using Workforce.Views.Interfaces;
using RENDALOR.Configuration;

#endregion

#pragma warning disable 1591

namespace Workforce.Views.Presenters
{
    public class PaylinePayExportPresenter : IPayrollExportPresenter, IDisposable
    {
        /// <summary>
        /// When true, the pay period list also includes weeks already sent; it is changed only
        /// through IncludeSentPeriods.
        /// </summary>
        private bool m_displayAll;
        /// <summary>
        /// Weekending of the period to export; DateTime.MinValue means none has been chosen, and
        /// Export(ExportType, ...) rejects that value.
        /// </summary>
        private DateTime m_weekending = DateTime.MinValue;
        private IPaylinePayExportView m_view;
        private IWeeklyStatusManager m_weeklyStatusManager;
        private IPayrollInterface m_payrollInterface;
        private IAreaManager m_areaManager;
        /// <summary>
        /// Cycle passed to the importer; Display overwrites it with the configured cycle before the
        /// view opens, so SetPaycycle only takes effect after that point.
        /// </summary>
        private PayrollCycle m_currentPayCycle = PayrollCycle.Weekly;
        private IConfiguration m_configuration;
        /// <summary>
        /// Passed to each site's import to choose whether cost accounts are used.
        /// </summary>
        private Boolean m_useCostAccount = true;

        private string m_exportFilename = String.Empty;

        /// <summary>
        /// Folder that every generated file name starts with; SetExportPath replaces it only with a
        /// non-empty value.
        /// </summary>
        private string m_exportPath = "C:";

        public PaylinePayExportPresenter(IPaylinePayExportView view, IConfiguration configuration,
            IWeeklyStatusManager weeklyStatusManager, IAreaManager areaManager, IPayrollInterface payrollInterface)
        {
            m_view = view;
            m_weeklyStatusManager = weeklyStatusManager;
            m_configuration = configuration;
            m_areaManager = areaManager;
            m_payrollInterface = payrollInterface;
        }

        public string Filename
        {
            get { return m_exportFilename; }
            // Setting goes through SetExportFileName so the view shows the same name.
            set { SetExportFileName(value); }
        }

        public void IncludeSentPeriods(Boolean value)
        {
            // Reloads the list only when the flag actually changes, so repeated calls with the
            // same value skip the query.
            if (m_displayAll != value)
            {
                m_displayAll = value;
                AddPayPeriods();
            }
        }

        public void UseCostAccount(Boolean value)
        {
            m_useCostAccount = value;
        }

        public Boolean Display()
        {
            // The presenter is attached before the lists are filled and removed in the finally
            // block, even if filling or displaying throws.
            m_view.AttachPresenter(this);
            try
            {

                AddPayPeriods();
                AddPayCycles();
                // Returns whatever the view's display call reports.
                return m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }


        private void AddPayCycles()
        {
            // The configured integer is cast straight to PayrollCycle, and the matching entry
            // among the three added below is passed as selected.
            m_currentPayCycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);
            m_view.AddPayrollCycle(PayrollCycle.Weekly, (m_currentPayCycle == PayrollCycle.Weekly));
            m_view.AddPayrollCycle(PayrollCycle.Fortnightly, (m_currentPayCycle == PayrollCycle.Fortnightly));
            m_view.AddPayrollCycle(PayrollCycle.Monthly, (m_currentPayCycle == PayrollCycle.Monthly));
        }

        private void AddPayPeriods()
        {
            // Status codes to fetch for the group; Sent is stored as the second entry only when
            // sent periods are requested.
            WeeklyStatusCode[] codes = new WeeklyStatusCode[2];
            codes[0] = WeeklyStatusCode.Approved;

            if (m_displayAll)
            {
                codes[1] = WeeklyStatusCode.Sent;
            }


            IEnumerable<WeeklyStatus> statuses = m_weeklyStatusManager.RetrieveList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), codes );
            // The view is cleared after the query returns, so it is refilled with just the
            // retrieved statuses.
            m_view.ClearPayPeriods();

            foreach (WeeklyStatus status in statuses)
            {
                m_view.AddWeeklyStatus(status);
            }

        }

        public void SetPaycycle(PayrollCycle payCycle)
        {
            m_currentPayCycle = payCycle;
        }

        public void SetExportFileName(string filename)
        {
            m_exportFilename = filename;
            m_view.ExportFilename = filename;
        }

        public void SetExportPath(string path)
        {
            // Null or empty paths are ignored, and the previous folder, initially "C:", stays.
            if (!string.IsNullOrEmpty(path))
            {
                m_exportPath = path;
            }
        }

        private void GenerateFilename()
        {
            // Produces "<path>\<yyyyMMdd>.txt", a name made of the eight-digit date, and pushes it
            // to the view.
            SetExportFileName(string.Format("{0}\\{1}.txt", m_exportPath, m_weekending.ToString("yyyyMMdd")));
        }

        public string GenerateFileName(DateTime weekending, ExportType exportType)
        {
            // Uses the same format as the private builder but takes the passed date; nothing is
            // stored.
            return string.Format("{0}\\{1}.txt", m_exportPath, weekending.ToString("yyyyMMdd"));
        }




        private string GenerateFileName(Guid siteId, Boolean uniquePerSite)
        {
            // With several sites, the site Id goes before the date so each site gets its own file,
            // giving "<path>\<siteId>_<yyyyMMdd>.txt"; with one site the name is just the date.
            if (uniquePerSite)
                return string.Format("{0}\\{1}_{2}.txt", m_exportPath, siteId, m_weekending.ToString("yyyyMMdd"));
            else
                return string.Format("{0}\\{1}.txt", m_exportPath, m_weekending.ToString("yyyyMMdd"));
        }

        public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            // A null selection leaves the current weekending and file name unchanged.
            if (weeklyStatus != null)
            {
                m_weekending = weeklyStatus.Weekending;
                GenerateFilename();
            }
        }

        /// <summary>
        /// Exports the payroll data to Payline Timesheet File
        /// </summary>
        /// <returns>True if export OK</returns>
        public Boolean Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
        {

            // An unset date stops the export before any file check or write.
            if (weekending == DateTime.MinValue)
            {
                return false;
            }
            m_weekending = weekending;
            return Export(ref messages);
        }


        public bool Export(ref Collection<PayrollMessage> messages)
        {
            Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            Collection<Area> SITES = m_areaManager.RetrieveSiteList(groupId);
            foreach (var site in SITES)
            {
                // Uses the same name rule as the write loop below, so the check covers exactly the
                // files that will be created.
                string filename = GenerateFileName(site.Id, (SITES.Count > 1));
                if (File.Exists(filename))
                {
                    if (!m_view.DisplayPrompt(string.Format("{0} already exists.\nDo you wish to replace it?", filename),
                                              "Overwrite file"))
                    {
                        // Declining any one overwrite cancels the whole export before any file is
                        // written or any status changes.
                        return false;
                    }
                }
            }
            // Import services are resolved from the container, not taken from this presenter's
            // fields.
            var importer = new PaylinePayrollImporter(IoC.Resolve<IPayrollInterface>(), IoC.Resolve<IConfiguration>(),
                                                      IoC.Resolve<IPayrollActivityManager>(), IoC.Resolve<IPenaltyManager>(),
                                                      IoC.Resolve<IEmployeeManager>());
            var exporter = new PaylinePayrollExporter();

            foreach (var site in SITES)
            {
                // Area codes for the site are regenerated before its timesheet is imported.
                m_payrollInterface.GenerateAreaCodes(site, m_areaManager.RetrieveAreaList(site.Id));
                var timesheet = importer.Import(site.Id, groupId, m_weekending, m_useCostAccount, m_currentPayCycle);
                // FileMode.Create replaces an existing file; the prompts above already asked the
                // user about each one.
                exporter.Export(new FileStream(GenerateFileName(site.Id, (SITES.Count > 1)), FileMode.Create),
                                timesheet);
            }
            // Runs only after every site has been written; the group's week is then saved as Sent,
            // so it drops out of the list unless sent periods are included.
            var weekStatus = new WeeklyStatus(groupId, m_weekending);
            weekStatus.WeeklyStatusCode = WeeklyStatusCode.Sent;
            m_weeklyStatusManager.Update(m_weekending, groupId, weekStatus);
            return true;
        }

        public void Dispose()
        {
            // Disposing the presenter also disposes its view.
            m_view.Dispose();
        }
    }
}
