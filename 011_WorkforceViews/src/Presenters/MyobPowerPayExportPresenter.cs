/*
 * Runs a payroll export dialog: it fills the view with pay periods and pay cycles, tracks the
 * chosen week ending, export type and file name, and writes one of four text exports (payroll,
 * employees, locations or departments) to disk. The export folder is read from a per-user registry
 * key on construction and on each Display. It follows the folder of any file name that is set, and
 * is written back when Export runs to its end. Display attaches the presenter to the view only
 * while the view's Display runs. A payroll export also marks the week as PayrollCreated once its
 * file is written.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;


using RENDALOR.Configuration;

namespace Workforce.Views.Presenters
{
    public class MyobPowerPayExportPresenter : IPayrollExportPresenter
    {
        /// <summary>
        /// The export kind picks both the file name prefix and the branch Export takes; the pay
        /// cycle is passed to the payroll import and does not change the file name.
        /// </summary>
        private ExportType m_currentExport = ExportType.Payroll;
        private PayrollCycle m_currentPayCycle = PayrollCycle.Weekly;
        /// <summary>
        /// m_exportFileName is the full target path, and an empty value makes Export build one;
        /// m_exportPath is only the folder that GenerateFileName combines with.
        /// </summary>
        private string m_exportFileName = string.Empty;
        private string m_exportPath = string.Empty;

        private IAreaManager m_areaManager;
        private IEmployeeManager m_employeeManager;
        private IConfiguration m_configuration;
        private IWeeklyStatusManager m_weeklyStatusManager;
        private IPayrollInterface m_payrollInterface;
        private IMyobPowerPayExportView m_view;

        /// <summary>
        /// m_displayAll decides whether periods already exported (PayrollCreated) are listed
        /// besides Completed ones; m_exportTerminated decides whether terminated employees go into
        /// the employee export.
        /// </summary>
        private DateTime m_weekending;
        private bool m_displayAll;
        private bool m_exportTerminated;

        /// <summary>
        /// Per-user registry settings; in this class only the "Path" value is read and written.
        /// </summary>
        private IConfiguration m_payollConfig = new RegistryConfiguration(Microsoft.Win32.Registry.CurrentUser, @"Software\LorlaTor\InterfacePlugins\MYOBPayrollExport");

        /// <summary>
        /// The exception always names "obj", whichever constructor argument was null.
        /// </summary>
        private void AssertNull(object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
        }

        public string Filename
        {
            get { return m_exportFileName; }
            set { SetExportFileName(value); }
        }

        public MyobPowerPayExportPresenter(IMyobPowerPayExportView view
                                            , IWeeklyStatusManager weeklyStatusManager
                                            , IConfiguration configuration
                                            , IPayrollInterface payrollInterface
                                            , IEmployeeManager employeeManager
                                            , IAreaManager areaManager
                                            )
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
            // The second argument is the fallback when no path has been saved yet.
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
        }

        #region IPayrollPresenter Members
        /// <summary>
        /// The path is re-read so that a folder saved by an earlier export is used, and
        /// m_displayAll is reset so only Completed periods show at first. The view is detached in
        /// finally even if loading the lists throws.
        /// </summary>
        public bool Display()
        {
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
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

        private void AddPayCycles()
        {
            m_view.ClearPayCycles();

            // The site setting is cast straight to the enum; a value matching none of the three
            // cycles leaves no cycle marked as selected.
            m_currentPayCycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);

            m_view.AddPayrollCycle(PayrollCycle.Weekly, (m_currentPayCycle == PayrollCycle.Weekly));
            m_view.AddPayrollCycle(PayrollCycle.Fortnightly, (m_currentPayCycle == PayrollCycle.Fortnightly));
            m_view.AddPayrollCycle(PayrollCycle.Monthly, (m_currentPayCycle == PayrollCycle.Monthly));
        }

        public void SetPaycycle(PayrollCycle payCycle)
        {
            m_currentPayCycle = payCycle;
        }

        private void AddPayPeriods()
        {
            // Both array elements are always passed; the second is set only when sent periods are
            // included.
            WeeklyStatusCode[] statusCodes = new WeeklyStatusCode[2];
            statusCodes[0] = WeeklyStatusCode.Completed;
            
            if (m_displayAll)
            {
                statusCodes[1] = WeeklyStatusCode.PayrollCreated;
            }

            // The view's list is cleared only after retrieval succeeds, so a failing lookup leaves
            // the old list showing.
            IEnumerable<WeeklyStatus> weeklyStatusCollection = m_weeklyStatusManager.RetrieveList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), statusCodes);

            m_view.ClearPayPeriods();
            foreach (WeeklyStatus weeklyStatus in weeklyStatusCollection)
            {
                m_view.AddWeeklyStatus(weeklyStatus);
            }
        }

        public void IncludeSentPeriods(bool value)
        {            
            // Reloads only on an actual change, so repeated clicks with the same value do not
            // query again.
            if(m_displayAll != value)
            {
                m_displayAll = value;
                AddPayPeriods();

            }
        }

        public void IsExportingTerminatedEmployees(bool value)
        {
            m_exportTerminated = value;
        }

        /// <summary>
        /// The week ending is written as yyyyMMdd (eight digits, year first), so a payroll file
        /// becomes Payroll_ followed by those digits and .txt inside m_exportPath. An unknown type
        /// gives an empty string.
        /// </summary>
        public string GenerateFileName(DateTime weekending, ExportType exportType)
        {
            switch (exportType)
            {
                case ExportType.Payroll:
                    return Path.Combine(m_exportPath, string.Format("Payroll_{0}.txt", weekending.ToString("yyyyMMdd")));
                case ExportType.Location:
                    return Path.Combine(m_exportPath, string.Format("Locations_{0}.txt", weekending.ToString("yyyyMMdd")));
                case ExportType.Employee:
                    return Path.Combine(m_exportPath, string.Format("Employees_{0}.txt", weekending.ToString("yyyyMMdd")));
                case ExportType.Department:
                    return Path.Combine(m_exportPath, string.Format("Departments_{0}.txt", weekending.ToString("yyyyMMdd")));
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Besides returning the name, this stores it and pushes it to the view through
        /// SetExportFileName.
        /// </summary>
        private string GenerateFileName()
        {
            string fileName = GenerateFileName(m_weekending, m_currentExport);
            SetExportFileName(fileName);

            return fileName;
        }

        public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            // A null status is ignored, keeping the previous week ending and file name.
            if (weeklyStatus != null)
            {
                m_weekending = weeklyStatus.Weekending;

                GenerateFileName();
            }
        }

        /// <summary>
        /// A non-empty name moves m_exportPath to its folder, so later generated names stay in the
        /// folder the user picked; an empty name leaves the folder unchanged.
        /// </summary>
        public void SetExportFileName(string filename)
        {
            if(!string.IsNullOrEmpty(filename))
                m_exportPath = Path.GetDirectoryName(filename);
        
            m_exportFileName = filename;
            m_view.ExportFileName = filename;
        }

        /// <summary>
        /// The view shows the option that matters for the chosen type. The file name is then
        /// regenerated, which replaces any name the user typed.
        /// </summary>
        public void SetExportType(ExportType exportType)
        {
            m_currentExport = exportType;

            if (exportType == ExportType.Payroll)
                m_view.SetIsProcessedPayrollDisplayed(m_displayAll);
            else if(exportType == ExportType.Employee)
                m_view.SetIsTerminatedEmployeeDisplayed(m_exportTerminated);

            GenerateFileName();
        }

        /// <summary>
        /// A week ending of DateTime.MinValue means none is selected and returns false before
        /// messages is checked or cleared. A name set through Filename is kept only while the week
        /// ending and export type stay the same; a change to either clears it so a fresh one is
        /// generated. Returns false when the user declines an overwrite, the payroll limit is
        /// exceeded or the payroll exporter fails.
        /// </summary>
        public bool Export(ExportType exportType, System.DateTime weekending, System.Guid groupId, ref System.Collections.ObjectModel.Collection<PayrollMessage> messages)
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

            // Messages are cleared only after the argument checks, so an early return of false
            // leaves the caller's old messages.
            messages.Clear();

            // Declining the overwrite prompt returns false before any data is gathered.
            if (File.Exists(m_exportFileName))
            {
                if (!m_view.DisplayPrompt(string.Format("{0} already exists.\nDo you wish to replace it?", m_exportFileName), "Overwrite file"))
                {
                    return false;
                }
            }

            if (exportType == ExportType.Payroll)
            {
                GenericPayrollImporter Importer = new GenericPayrollImporter(m_payrollInterface, m_configuration);
                MyobPowerPayPayrollExporter PayrollExporter = new MyobPowerPayPayrollExporter();

                Collection<PayrollExportRecord> payrollExportRecords = new Collection<PayrollExportRecord>();
                CollectionUtilities.AddRange(payrollExportRecords, Importer.ImportPayrollActivity(groupId, weekending, true, m_currentPayCycle));

                // Check Maximum Export quantity
                decimal TotalPayAmount = payrollExportRecords.Sum(o => Math.Abs(o.Amount));

                // With no limit configured, the default decimal.MaxValue means no total can exceed
                // it.
                if (TotalPayAmount > m_configuration.GetDecimal(SiteSettingConfigSwitches.MaxTargetPayAmount, decimal.MaxValue))
                {
                    m_view.DisplayWarning(string.Format("WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: {0:c}", TotalPayAmount), "Warning");
                    return false;
                }

                // The payroll is built in memory first, so the file is written only when the
                // exporter reports success.
                using (MemoryStream exportStream = new MemoryStream())
                {
                    if (PayrollExporter.ExportPayroll(exportStream, payrollExportRecords))
                    {
                        File.WriteAllBytes(m_exportFileName, exportStream.ToArray());
                        // If success then update status

                        WeeklyStatus ws = new WeeklyStatus(groupId, m_weekending);

                        // The week is marked PayrollCreated only after the file is written, so it
                        // drops out of the default period list.
                        ws.WeeklyStatusCode = WeeklyStatusCode.PayrollCreated;
                        
                        m_weeklyStatusManager.Update(m_weekending, groupId, ws);
                    }
                    else
                    {
                        // On failure the exporter's messages go back to the caller and the saved
                        // export folder is not updated.
                        CollectionUtilities.AddRange(messages, PayrollExporter.Messages);
                        return false;
                    }                    
                }
            }
            else if (m_currentExport == ExportType.Employee)
            {
                MyobPowerPayEmployeeExporter EmployeeExporter = new MyobPowerPayEmployeeExporter(m_payrollInterface);

                IEnumerable<Employee> employeeCollection = m_employeeManager.RetrieveList(groupId);
                // Both filters are deferred queries, so the list is evaluated again by each loop
                // that enumerates it, including the one inside ExportEmployee.
                employeeCollection = employeeCollection.Where(o => o.PayrollReporting != PayrollReporting.CannotBeReported);

                if (!m_exportTerminated)
                    employeeCollection = employeeCollection.Where(o => o.EmployeeStatusCode != EmploymentStatus.Terminated);

                foreach (Employee emp in employeeCollection)
                {
                    // Each selected employee gets its default classification added before export.
                    emp.EmployeeTypeClassification.Add(m_employeeManager.RetrieveDefaultClassification(emp.Id));
                }

                // Employee codes are generated for the group before the file is written.
                m_payrollInterface.GenerateEmployeeCodes(groupId);

                // FileMode.Create replaces an existing file, which the user has already agreed to.
                using (FileStream exportStream = new FileStream(m_exportFileName, FileMode.Create))
                {
                    EmployeeExporter.ExportEmployee(exportStream, employeeCollection);
                }

                CollectionUtilities.AddRange(messages, EmployeeExporter.Messages);
            }
            else if (m_currentExport == ExportType.Location)
            {
                MyobPowerPayLocationExporter LocationExporter = new MyobPowerPayLocationExporter(m_payrollInterface);

                // Only active sites are exported, and area codes are generated for each of them
                // first.
                IEnumerable<Area> siteCollection = m_areaManager.RetrieveSiteList(groupId).Where(o => o.IsActive);

                foreach (Area site in siteCollection)
                    m_payrollInterface.GenerateAreaCodes(site, m_areaManager.RetrieveAreaList(site.Id));

                using (FileStream exportStream = new FileStream(m_exportFileName, FileMode.Create))
                {
                    LocationExporter.ExportLocation(exportStream, siteCollection);
                    CollectionUtilities.AddRange(messages, LocationExporter.Messages);
                }
            }
            else if (m_currentExport == ExportType.Department)
            {
                // The department exporter reads areas itself, so only the group id is passed.
                MyobPowerPayDepartmentExporter DepartmentExporter = new MyobPowerPayDepartmentExporter(m_payrollInterface, m_areaManager);

                using (FileStream exportStream = new FileStream(m_exportFileName, FileMode.Create))
                {
                    DepartmentExporter.ExportDepartments(exportStream, groupId);
                    CollectionUtilities.AddRange(messages, DepartmentExporter.Messages);
                }

            }

            // The folder of the written file is saved to the registry so the next Display starts
            // there.
            m_exportPath = Path.GetDirectoryName(m_exportFileName);
            m_payollConfig.SetProperty("Path", m_exportPath);

            return true;
        }
        /// <summary>
        /// Uses the week ending and export type set through the view, and the group id from site
        /// configuration.
        /// </summary>
        public bool Export(ref System.Collections.ObjectModel.Collection<PayrollMessage> messages)
        {
            return Export(m_currentExport, m_weekending, m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), ref messages);
        }
        
        public void Dispose()
        {
            m_view.Dispose();
        }

        #endregion        
    }
}
