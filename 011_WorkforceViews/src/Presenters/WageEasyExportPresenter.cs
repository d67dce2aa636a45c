/*
 * Lets a user pick a pay period and export type, then writes a payroll, employee, location or
 * department export file. Changing the week ending or export type rebuilds the default file name
 * in the export folder and shows it in the view. Display attaches the presenter only for as long
 * as the dialog is open and fills it with pay periods. Export then branches on the type. The
 * payroll branch runs approved timesheets through the preprocessor week by week, collects time
 * cards, writes them in time card order and marks the week as sent, while the other branches
 * gather employees or areas and pass them to the matching exporter.
 */
namespace Workforce.Views.Presenters
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using log4net;
    using RENDALOR.Configuration;
    using Workforce.LorlaTor.Core;
    using Workforce.LorlaTor.Services;
    using Workforce.LorlaTor.Services.Interfaces;
    using Workforce.LorlaTor.Services.PayrollEngine;
    using Workforce.LorlaTor.Services.PayrollInterfaces;
    using Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll;
    using Workforce.Views.Interfaces;

    public class WageEasyExportPresenter :
                    IPayrollExportPresenter,
                    IDisposable
    {
        static readonly ILog log = LogManager.GetLogger(typeof(WageEasyExportPresenter));
        /// <summary>
        /// When true, pay periods already sent are listed alongside processed ones.
        /// </summary>
        private bool m_displayAll;

        private bool m_exportTerminated;

        private bool m_exportLeave;
        private bool m_exportPayRates;

        private string m_exportfilename = string.Empty;

        /// <summary>
        /// Folder used by GenerateFileName; SetExportPath keeps this default when given null or
        /// empty text.
        /// </summary>
        private string m_exportpath = "C:";

        private DateTime m_weekending = DateTime.MinValue;

        private ExportType m_exportType = ExportType.WageEasyPayroll;

        private PayrollCycle m_payrollCycle = PayrollCycle.Week1;

        private IConfiguration m_configuration;

        private IWeeklyStatusManager m_weeklyStatusManager;

        private IPayrollInterface m_payrollInterface;

        private PayrollPreprocesser m_preprocesser;

        private IEmployeeManager m_employeeManager;

        private IAreaManager m_areaManager;
        IWageEasyExportView m_view;

        public WageEasyExportPresenter(IWageEasyExportView view,
                                       IConfiguration configuration,
                                       IWeeklyStatusManager weeklyStatusManager,
                                       IPayrollInterface payrollInterace,
                                       PayrollPreprocesser preprocesser,
                                       IEmployeeManager employeeManager,
                                       IAreaManager areaManager)
        {
            m_view = view;
            m_weeklyStatusManager = weeklyStatusManager;
            m_configuration = configuration;
            m_payrollInterface = payrollInterace;
            m_preprocesser = preprocesser;
            m_employeeManager = employeeManager;
            m_areaManager = areaManager;
        }

        #region Implementation of IPayrollExportPresenter
        /// <summary>
        /// Setting the file name goes through SetExportFileName, so the view's displayed name stays
        /// in step with the stored one.
        /// </summary>
        public string Filename
        {
            get
            {
                return m_exportfilename;
            }
            set
            {
                SetExportFileName(value);
            }
        }

        /// <summary>
        /// Always asks for processed periods and adds sent ones only when m_displayAll is set, then
        /// clears the view's list before refilling it so toggling does not duplicate entries.
        /// </summary>
        private void AddPayPeriods()
        {
            WeeklyStatusCode[] statusCodes = new WeeklyStatusCode[2];
            statusCodes[0] = WeeklyStatusCode.Processed;
            if (m_displayAll)
            {
                statusCodes[1] = WeeklyStatusCode.Sent;
            }
            var result = m_weeklyStatusManager.RetrieveList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), statusCodes);
            m_view.ClearPayPeriods();
            foreach (var o in result)
            {
                m_view.AddWeeklyStatus(o);
            }
        }

        /// <summary>
        /// Each name is the type's prefix plus the week ending formatted as eight digits year,
        /// month and day, placed in the export folder; a type with no case here gets an empty name.
        /// </summary>
        public string GenerateFileName(DateTime weekending, ExportType exportType)
        {
            switch (exportType)
            {
                case ExportType.WageEasyPayroll:
                    return Path.Combine(m_exportpath, string.Format("Payroll_{1}.wtc", m_exportpath, weekending.ToString("yyyyMMdd")));
                case ExportType.MyobPowerPayLocation:
                    return Path.Combine(m_exportpath, string.Format("Locations__{1}.wtc", m_exportpath, weekending.ToString("yyyyMMdd")));
                case ExportType.EmployeeLoad:
                    return Path.Combine(m_exportpath, string.Format("Employees_{1}.txt", m_exportpath, weekending.ToString("yyyyMMdd")));
                case ExportType.MyobPowerPayDepartment:
                    return Path.Combine(m_exportpath, string.Format("Departments_{1}.wtc", m_exportpath, weekending.ToString("yyyyMMdd")));
                default:
                    return string.Empty;
            }

        }

        private void GenerateFileName()
        {
            SetExportFileName(GenerateFileName(m_weekending, m_exportType));
        }

        public void SetExportFileName(string filename)
        {
            m_exportfilename = filename;
            m_view.ExportFileName = filename;
        }

        /// <summary>
        /// A new path is not applied to the current file name; it takes effect the next time the
        /// name is generated from the week ending or export type.
        /// </summary>
        public void SetExportPath(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                m_exportpath = path;
            }
        }

        /// <summary>
        /// Currently processed to paydate 
        /// </summary>
        public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            // A null status is ignored, leaving the week ending and file name unchanged.
            if (weeklyStatus != null)
            {
                m_weekending = weeklyStatus.Weekending;
                GenerateFileName();
            }
        }
        public void SetExportType(ExportType exportType)
        {
            m_exportType = exportType;
            GenerateFileName();
        }

        public void SetPayrollCycle(PayrollCycle payrollCycle)
        {
            m_payrollCycle = payrollCycle;
        }

        /// <summary>
        /// The pay period list is reloaded only when the setting actually changes.
        /// </summary>
        public void IncludeSentPeriods(bool value)
        {
            if (m_displayAll != value)
            {
                m_displayAll = value;
                AddPayPeriods();
            }
        }

        /// <summary>
        /// The presenter is attached just for the life of the dialog and detached in finally even
        /// if loading or display throws.
        /// </summary>
        public bool Display()
        {
            m_view.AttachPresenter(this);
            try
            {
                AddPayPeriods();
                return m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        public void IsExportingTerminatedEmployees(bool value)
        {
            m_exportTerminated = value;
        }

        public void SetExportLeave(bool value)
        {
            m_exportLeave = value;
        }

        public void SetExportPayRates(bool value)
        {
            m_exportPayRates = value;
        }

        #endregion
        #region Implementation of IIntegrationPresenter

        /// <summary>
        /// A name the user typed survives only when both the week ending and the export type match
        /// the stored ones; if either changes, the name is cleared and rebuilt from the new values.
        /// </summary>
        public bool Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
        {
            if (m_weekending != weekending) m_exportfilename = string.Empty;
            m_weekending = weekending;
            if (m_exportType != exportType) m_exportfilename = string.Empty;
            m_exportType = exportType;
            if (string.IsNullOrEmpty(m_exportfilename))
            {
                GenerateFileName();
            }
            return Export(ref messages);
        }
        #endregion
        #region IPayrollDisplayPresenter Members

        /// <summary>
        /// The switch has no default, so an export type without a case writes nothing and still
        /// returns true; false is returned only when the user declines to overwrite an existing
        /// payroll file.
        /// </summary>
        public bool Export(ref Collection<PayrollMessage> messages)
        {
            switch (m_exportType)
            {
                case ExportType.WageEasyPayroll:
                    {
                        // Only the payroll export asks before overwriting; the other branches open
                        // their files with FileMode.Create, which replaces an existing file
                        // without a prompt.
                        if (File.Exists(m_exportfilename))
                            if (!m_view.DisplayPrompt("Export file exists. Do you wish to overwrite?", "Please Choose..."))
                                return false;

                        var groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);

                        var payCycle = ((PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle));
                        var rosterCycle = ((RosterCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId));
                        var exporter = new WageEasyPayrollExporter();
                        var importer = new WageEasyImporter(m_payrollInterface,
                                                             m_configuration,
                                                             IoC.Resolve<IPayrollActivityManager>(),
                                                             IoC.Resolve<ICalendarManager>(),
                                                             IoC.Resolve<IWageRateManager>(),
                                                             IoC.Resolve<IWorkingHoursManager>(),
                                                             IoC.Resolve<IPenaltyManager>());
                        // The importer appends into this one collection across every week
                        // processed below, so the file holds all weeks of the cycle.
                        var timecard = new Collection<TimeCard>();
                        // Restricts the preprocessing below to approved time.
                        m_preprocesser.ApprovedOnly = true;
                        // When the chosen payroll cycle differs from the roster cycle, each week
                        // in the cycle is preprocessed on its own; a one-week roster paid on Week1
                        // or a two-week roster paid on Week2 takes the single-call path instead.
                        if ((rosterCycle == RosterCycle.OneWeek && m_payrollCycle != PayrollCycle.Week1) ||
                            (rosterCycle == RosterCycle.TwoWeeks && m_payrollCycle != PayrollCycle.Week2))
                        {
                            var startWeekending = m_weekending;
                            if (m_payrollCycle == PayrollCycle.Week1)
                                startWeekending = DateUtilities.RosterCycleStartDate(m_weekending, m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate), RosterCycle.OneWeek);
                            else if (m_payrollCycle == PayrollCycle.Week2)
                            {
                                startWeekending = DateUtilities.RosterCycleStartDate(m_weekending, m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate), RosterCycle.TwoWeeks);
                            }
                            else if (m_payrollCycle == PayrollCycle.Last2WeeksInMonthly)
                            {
                                startWeekending = DateUtilities.RosterCycleStartDate(m_weekending, m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate), RosterCycle.FourWeeks);
                            }
                            // Adding six days moves from the cycle's start day to its first week
                            // ending, and the loop then steps seven days at a time up to and
                            // including the selected week ending; if the start is day D, weeks
                            // D+6, D+13 and so on are processed.
                            startWeekending = startWeekending.AddDays(6);

                            var endWeekending = m_weekending;
                            log.InfoFormat("Exporting Wage Easy Payroll for Weekending Range {0} to {1}", startWeekending, endWeekending);
                            for (; startWeekending <= endWeekending; startWeekending = startWeekending.AddDays(7))
                            {
                                var payroll = m_preprocesser.Preprocess(SecurityUser.SupportUser.Id, startWeekending, m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), CostType.Both);
                                importer.Import(timecard, payroll, m_exportLeave, m_exportPayRates, m_payrollCycle);
                            }
                        }
                        else
                        {
                            var endWeekending = m_weekending;
                            // In this branch the computed start is used only in the log line; one
                            // Preprocess call for the selected week ending supplies the data.
                            var startWeekending = DateUtilities.PayrollCycleStartDate(m_weekending, m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate), m_payrollCycle);
                            startWeekending = startWeekending.AddDays(6);

                            log.InfoFormat("Exporting Wage Easy Payroll for Weekending Range {0} to {1}", startWeekending, endWeekending);
                            var payroll = m_preprocesser.Preprocess(SecurityUser.SupportUser.Id, m_weekending, m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), CostType.Both);
                            importer.Import(timecard, payroll, m_exportLeave, m_exportPayRates, m_payrollCycle);
                        }

                        using (var timecardExport = new FileStream(m_exportfilename, FileMode.Create))
                        {
                            // Time cards are sorted by number at write time, whatever order the
                            // weekly imports added them in.
                            exporter.ExportPayroll(timecardExport, timecard.OrderBy(o => o.TimeCardNumber));
                        }

                        // Only the payroll branch marks the week as sent, and it does so after the
                        // file stream has been written and closed.
                        var weeklyStatus = new WeeklyStatus(groupId, m_weekending);
                        weeklyStatus.WeeklyStatusCode = WeeklyStatusCode.Sent;

                        m_weeklyStatusManager.Update(m_weekending, groupId, weeklyStatus);

                        break;
                    }
                case ExportType.EmployeeLoad:
                    {
                        var employeeExporter = new WageEasyEmployeeExporter(m_payrollInterface);
                        var groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
                        // The query is lazy: the source list is fetched here, but the
                        // PayrollReporting and terminated filters are applied each time it is
                        // enumerated, both in the loop below and in the exporter.
                        var employees = from o in m_employeeManager.RetrieveList(groupId)
                                        where o.PayrollReporting != PayrollReporting.NoIntegration
                                        select o;
                        if (!m_exportTerminated)
                        {
                            employees = from o in employees
                                        where o.EmployeeStatusCode != EmploymentStatus.Terminated
                                        select o;
                        }

                        // Each employee is given the default classification for its Id before the
                        // file is written.
                        foreach (Employee employee in employees)
                        {
                            employee.EmployeeTypeClassification.Add(m_employeeManager.RetrieveDefaultClassification(employee.Id));
                        }

                        // Employee codes for the group are generated before the file is opened so
                        // the exporter can use them.
                        m_payrollInterface.GenerateEmployeeCodes(groupId);

                        using (var employeeExport = new FileStream(m_exportfilename, FileMode.Create))
                        {
                            employeeExporter.Export(employeeExport, employees);
                        }

                        break;
                    }
                case ExportType.MyobPowerPayLocation:
                    {
                        var locationExporter = new MyobPowerPayLocationExporter(m_payrollInterface);
                        // Only active sites are kept, and this lazy query is enumerated both by
                        // the loop below and by the exporter.
                        var areas = from o in m_areaManager.RetrieveSiteList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId))
                                    where o.IsActive
                                    select o;
                        // Codes are generated for each active site and its areas before the
                        // location file is written.
                        foreach (Area area in areas)
                        {
                            m_payrollInterface.GenerateAreaCodes(area, m_areaManager.RetrieveAreaList(area.Id));
                        }

                        using (var exportFile = new FileStream(m_exportfilename, FileMode.Create))
                        {
                            locationExporter.ExportLocation(exportFile, areas);
                        }

                        break;
                    }
                case ExportType.MyobPowerPayDepartment:
                    {
                        // This exporter gets the area manager and group Id and gathers its own
                        // department data from them.
                        var departmentExporter = new MyobPowerPayDepartmentExporter(m_payrollInterface, m_areaManager);
                        using (var exportFile = new FileStream(m_exportfilename, FileMode.Create))
                        {
                            departmentExporter.ExportDepartments(exportFile, m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));
                        }

                        break;
                    }
            }
            return true;
        }
        #endregion
        /// <summary>
        /// The presenter disposes the view it was given, so the view must not be used after this
        /// call.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}
