/*
 * Drives an export dialog that writes either a timesheet file or an employee file for one pay
 * period of the configured site group. Display reads the last-used export folder from a per-user
 * registry key, attaches itself to the view, fills the pay-period and pay-cycle lists, and blocks
 * in the view's Display until the dialog closes. While the dialog is open, the view calls
 * SetWeeklyStatus, SetExportType, SetExportFileName and SetPaycycle, which update the shared week,
 * export-type, file-name and cycle fields and regenerate the default file name. Export reads those
 * fields, builds and writes the chosen file, marks a payroll week as Exported, and saves the
 * folder back to the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.MyobAccountRight;
using Workforce.Views.Interfaces;
using RENDALOR.Configuration;
using Microsoft.Win32;

namespace Workforce.Views.Presenters
{
    public class MyobPremierExportPresenter : IPayrollExportPresenter
    {
        private IMyobPremierExportView m_view;
        private IPayrollInterface m_payrollInterface;
        private IWeeklyStatusManager m_weeklyStatusManager;
        private IEmployeeManager m_employeeManager;
        private IAreaManager m_areaManager;
        private IConfiguration m_configuration;
        private MyobAccountRightPayrollImporter m_importer;
        private string m_exportFileName = string.Empty;
        private string m_exportPath = string.Empty;
        /// <summary>
        /// MinValue means no pay period has been chosen yet, and Export returns false while it
        /// stays at this value.
        /// </summary>
        private DateTime m_weekending = DateTime.MinValue;
        private PayrollCycle m_currentPayCycle = PayrollCycle.WEEKLY;
        /// <summary>
        /// GenerateFileName only names PAYROLL and EMPLOYEES, so for any other value the file name
        /// it produces is empty.
        /// </summary>
        private ExportType m_currentExport = default(ExportType);
        private bool m_displayAll = false;
        /// <summary>
        /// Per-user registry store whose "Path" value holds the last export folder. The constructor
        /// and Display read it, and a successful Export writes it.
        /// </summary>
        private IConfiguration m_payollConfig = (new RegistryConfiguration(Registry.CurrentUser, @"Software\LorlaTor\InterfacePlugins\MYOBPREMPAYROLLEXPORT"));
        /// <summary>
        /// When false, employees whose status is Terminated are filtered out of the employee
        /// export.
        /// </summary>
        private bool m_exportTerminated = false;

        public MyobPremierExportPresenter(IMyobPremierExportView view, MyobAccountRightPayrollImporter payrollImporter, IWeeklyStatusManager weeklyStatusManager, IConfiguration configuration, 
             IPayrollInterface payrollInterface, IEmployeeManager employeeManager, IAreaManager areaManager)
        {
            AssertNull(weeklyStatusManager);
            m_weeklyStatusManager = weeklyStatusManager;

            AssertNull(configuration);
            m_configuration = configuration;

            AssertNull(view);
            m_view = view;

            AssertNull(payrollInterface);
            m_payrollInterface = payrollInterface;

            AssertNull(employeeManager);
            m_employeeManager = employeeManager;

            AssertNull(areaManager);
            m_areaManager = areaManager;

            AssertNull(payrollImporter);
            m_importer = payrollImporter;

            // Falls back to the C:\ root when no folder has been saved yet. Display reads this
            // value again each time it opens.
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
        }

        /// <summary>
        /// Guard used by the constructor, so a null dependency fails at construction instead of on
        /// first use.
        /// </summary>
        private void AssertNull(Object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
        }

        private void AddPayCycles()
        {
            m_view.ClearPayCycles();

            // The site's cycle setting is stored as an int and cast here. It decides which list
            // entry starts selected, and it is the cycle passed to the payroll importer unless the
            // view later calls SetPaycycle.
            m_currentPayCycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);

            // All three cycles are always listed. An entry is preselected only when it equals the
            // configured value, so an unrecognised value leaves none selected.
            m_view.AddPayrollCycle(PayrollCycle.WEEKLY, m_currentPayCycle == PayrollCycle.WEEKLY);
            m_view.AddPayrollCycle(PayrollCycle.FORTNIGHTLY, m_currentPayCycle == PayrollCycle.FORTNIGHTLY);
            m_view.AddPayrollCycle(PayrollCycle.MONTHLY, m_currentPayCycle == PayrollCycle.MONTHLY);
        }
            
        public void SetPaycycle(PayrollCycle payCycle)
        {
            m_currentPayCycle = payCycle;
        }

        private void AddPayPeriods()
        {
            // The status filter always has two slots. The second holds Exported only when sent
            // periods are shown; otherwise it keeps the enum's default value.
            WeeklyStatusCode[] weeklyStatus = new WeeklyStatusCode[2];

            weeklyStatus[0] = WeeklyStatusCode.ProcessedPayroll;

            if (m_displayAll)
            {
                weeklyStatus[1] = WeeklyStatusCode.Exported;
            }

            var weeklyStatuses = m_weeklyStatusManager.RetrieveList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), weeklyStatus);
            // The list is cleared only after retrieval succeeds, so the view is repopulated rather
            // than appended to.
            m_view.ClearPayPeriods();

            foreach (WeeklyStatus status in weeklyStatuses)
            {
                m_view.AddWeeklyStatus(status);
            }
        }

        public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            // A null selection is ignored, which keeps the previous week and file name.
            if (weeklyStatus != null)
            {
                m_weekending = weeklyStatus.Weekending;
                // Regenerating replaces any name the user typed with the default for the newly
                // chosen week.
                GenerateFileName();
            }
        }

        public void SetExportType(ExportType exportType)
        {
            m_currentExport = exportType;

            // Shows the checkbox that matches the export type: processed payroll periods for
            // payroll, terminated employees for the employee export.
            if (exportType == ExportType.PAYROLL)
                m_view.SetIsProcessedPayrollDisplayed(m_displayAll);
            else if (exportType == ExportType.EMPLOYEES)
                m_view.SetIsTerminatedEmployeeDisplayed(m_exportTerminated);

            GenerateFileName();
        }


        public void IncludeSentPeriods(bool value)
        {
            // The period list is reloaded only when the flag actually changes, which avoids a
            // repeat query.
            if (m_displayAll != value)
            {
                m_displayAll = value;
                AddPayPeriods();
            }
        }

        public void IsExportingTerminatedEmployees(bool value)
        {
            m_exportTerminated = value;
        }

        public void SetExportFileName(string filename)
        {
            // The chosen file's directory becomes the base folder, so later generated defaults
            // land in the same place. An empty name clears the file name but keeps the folder.
            if (!string.IsNullOrEmpty(filename))
                m_exportPath = Path.GetDirectoryName(filename);
            m_exportFileName = filename;
            m_view.ExportFileName = filename;
        }

        public bool Display()
        {
            // Each time the dialog opens, it restarts from the saved folder and hides
            // already-exported periods.
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
            m_displayAll = false;
            m_view.AttachPresenter(this);
            try
            {
                m_view.Title = m_payrollInterface.Identification.Name;

                AddPayPeriods();
                AddPayCycles();

                return (m_view.Display());
            }
            finally
            {
                // Runs even when loading or showing the dialog throws, so the view never keeps a
                // reference to this presenter afterwards.
                m_view.RemovePresenter();
            }
        }

        /// <summary>
        /// Builds the name from the current folder, a type prefix and the week in eight-digit
        /// year-month-day form, for example &lt;folder&gt;\Timesheets_yyyyMMdd.txt.
        /// </summary>
        public string GenerateFileName(DateTime weekending, ExportType exportType)
        {
            switch (exportType)
            {
                case ExportType.PAYROLL:
                    return Path.Combine(m_exportPath, String.Format("Timesheets_{0}.txt", weekending.ToString("yyyyMMdd")));

                case ExportType.EMPLOYEES:
                    return Path.Combine(m_exportPath, String.Format("Employees_{0}.txt", weekending.ToString("yyyyMMdd")));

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

        public bool IncludeDepartmentCodes { get; set; }

        /// <summary>
        /// A changed week or type discards the current name so the default is regenerated. The same
        /// week and type keep a name the user picked. A null messages collection throws only after
        /// the week check has passed.
        /// </summary>
        public bool Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
        {
            if (weekending == DateTime.MinValue)
                return false;

            if (messages == null)
                throw new ArgumentNullException("messages");

            if (m_weekending != weekending)
                m_exportFileName = string.Empty;

            m_weekending = weekending;

            if (m_currentExport != exportType)
                m_exportFileName = string.Empty;

            m_currentExport = exportType;

            if (string.IsNullOrEmpty(m_exportFileName))
            {
                GenerateFileName();
            }

            // Only messages from this run are returned to the caller.
            messages.Clear();

            if (File.Exists(m_exportFileName))
            {
                // If the user declines to replace an existing file, nothing is written and the
                // week status stays unchanged.
                if (!m_view.DisplayPrompt(String.Format("{0} already exists.\nDo you wish to replace it?", m_exportFileName), "Overwrite file"))
                {
                    return false;
                }
            }

            if (exportType == ExportType.PAYROLL)
            {
                var payrollExporter = new MyobAccountRightPayrollExporter();

                Collection<PayrollExportRecord> copyRecords = new Collection<PayrollExportRecord>();

                // Imports the lines for the group and week, using the current pay cycle.
                var imported = m_importer.ImportPayrollForMyobAccountRight(groupId, weekending, m_currentPayCycle);

                // Lines that share employee, name, item code, roster date and department are
                // merged. For example, two lines for the same employee, item and day with amounts
                // 40 and 60 become one record of 100, and their quantities are added together.
                var grouped = from o in imported
                              group o by new { o.EmployeeCode, o.FirstName, o.LastName, o.ItemCode, o.RosterDetailDate, o.DepartmentCode };

                var displayEntries = from grouping in grouped
                                     select new
                                     {
                                        Key = grouping.Key,
                                        Amount = grouping.Sum(x => x.Amount),
                                        Quantity = grouping.Sum(x => x.Quantity)
                                     };

                foreach (var record in displayEntries)
                {
                    PayrollExportRecord newRecord = new PayrollExportRecord();

                    newRecord.Quantity = record.Quantity;
                    newRecord.EmployeeCode = record.Key.EmployeeCode;
                    newRecord.DepartmentCode = record.Key.DepartmentCode;
                    newRecord.ItemCode = record.Key.ItemCode;
                    newRecord.LastName = record.Key.LastName;
                    newRecord.FirstName = record.Key.FirstName;
                    newRecord.PeriodEnding = weekending;
                    newRecord.RosterDetailDate = record.Key.RosterDetailDate;
                    newRecord.Amount = record.Amount;

                    copyRecords.Add(newRecord);
                }

                // Absolute values are summed, so refunds also count toward the limit: amounts of
                // 500 and -200 give 700. When the setting is missing, the limit is
                // decimal.MaxValue and the check cannot trip.
                var sum = copyRecords.Sum(o => Math.Abs(o.Amount));
                if (sum > m_configuration.GetDecimal(SiteSettingConfigSwitches.MaxTargetPayAmount, decimal.MaxValue))
                {
                    m_view.DisplayWarning(string.Format("WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: {0:c}", sum), "Warning");
                    // Returns before anything is written or any status is changed.
                    return false;
                }

                // The payroll is rendered into memory first, so a failed render leaves any
                // existing file untouched. Only on success are the bytes written and the week
                // marked Exported.
                using (MemoryStream stream = new MemoryStream())
                {
                    if (!payrollExporter.ExportPayroll(stream, IncludeDepartmentCodes, copyRecords))
                    {
                        messages.AddRange(payrollExporter.Messages);
                        return false;
                    }
                    File.WriteAllBytes(m_exportFileName, stream.ToArray());

                    WeeklyStatus status = new WeeklyStatus(groupId, m_weekending);
                    status.WeeklyStatusCode = WeeklyStatusCode.Exported;

                    m_weeklyStatusManager.Update(m_weekending, groupId, status);
                }
            }
            else if (m_currentExport == ExportType.EMPLOYEES)
            {
                // Area codes are generated for each site and its areas before the employees are
                // exported.
                var areaList = m_areaManager.RetrieveSiteList(groupId);

                foreach (var area in areaList)
                {
                    m_payrollInterface.GenerateAreaCodes(area, m_areaManager.RetrieveAreaList(area.Id));
                }

                var employeeExporter = new MyobAccountRightEmployeeExporter(m_payrollInterface);

                // Employees marked as excluded from payroll reporting are always skipped.
                var employees = m_employeeManager.RetrieveList(groupId).Where(o => o.PayrollReporting != PayrollReporting.Excluded);

                if(! m_exportTerminated)
                    employees = employees.Where(o => o.EmployeeStatusCode != EmploymentStatus.Terminated); 

                foreach (var employee in employees)
                    employee.EmployeeTypeClassification.Add(m_employeeManager.RetrieveDefaultClassification(employee.Id));

                // Employee codes for the group are generated before the file is written.
                m_payrollInterface.GenerateEmployeeCodes(groupId);

                // export to the datafile.
                using (FileStream fileStream = new FileStream(m_exportFileName, FileMode.Create))
                {
                    // FileMode.Create replaces an existing file. This branch does not change the
                    // week's status, and it returns true together with any exporter messages.
                    employeeExporter.ExportEmployee(fileStream, employees);
                }

                messages.AddRange(employeeExporter.Messages);                        
            }

            // Saves the folder of the file just written, so the next dialog opens there.
            m_exportPath = Path.GetDirectoryName(m_exportFileName);
            m_payollConfig.SetProperty("Path", m_exportPath);

            return true;
        }

        public bool Export(ref Collection<PayrollMessage> messages)
        {
            // Parameterless overload that uses the type and week chosen through the view
            // callbacks, plus the site's configured group id.
            return this.Export(m_currentExport, m_weekending, m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), ref messages);
        }


        public string Filename
        {
            get
            {
                return m_exportFileName;
            }
            set
            {
                // The setter goes through SetExportFileName so the folder and the view stay in
                // sync with the name.
                SetExportFileName(value);
            }
        }


        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}
