/*
 * Runs a dialog that exports one pay period's payroll for a group as an IIF file of time-activity
 * rows. Display fills the view with pay periods and pay cycles, attaches this presenter, and shows
 * the view. While it is open, the view calls back through SetWeeklyStatus, SetPaycycle,
 * SetExportType, IncludeSentPeriods and Filename, which update the shared weekending, cycle,
 * folder and file name. Export reads those fields, checks the payroll total against a configured
 * limit, builds one row per payroll record, writes the file, marks the week as exported and saves
 * the folder for later sessions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Reckon;
using Workforce.LorlaTor.Services.PayrollInterfaces.MyobAccountRight;
using Workforce.Views.Interfaces;
using RENDALOR.Configuration;

namespace Workforce.Views.Presenters
{
    public class ReckonExportPresenter : IPayrollExportPresenter, IDisposable
    {
        private IPayrollInterface m_payrollInterface;
        private IReckonExportView m_view = null;
        private IConfiguration m_configuration = null;
        private IWeeklyStatusManager m_weeklyStatusManager = null;
        /// <summary>
        /// Per-user registry settings for this export. Its "Path" value holds the last export
        /// folder: it is read on construction and in Display, and written after each successful
        /// export.
        /// </summary>
        private IConfiguration m_payollConfig = new RegistryConfiguration(Microsoft.Win32.Registry.CurrentUser, @"Software\LorlaTor\InterfacePlugins\ReckonPayroll");
        private string m_exportPath = string.Empty;
        private string m_exportFilename = string.Empty;
        private DateTime m_weekending = DateTime.MinValue;
        private ExportType m_currentExport;
        private PayrollCycle m_currentPayCycle = PayrollCycle.Employee;
        private bool m_displayAll = false;
        private Dictionary<Guid, string> m_departmentCodes = new Dictionary<Guid, string>();

        public ReckonExportPresenter(IReckonExportView view, IConfiguration configuration, IWeeklyStatusManager weeklyStatusManager, IPayrollInterface payrollInterface)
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

            // Falls back to the root of C: when no folder has been saved yet.
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
        }

        public void SetExportFileName(string filename)
        {
            // Keeps the chosen file's folder, so names generated later land in the same directory.
            // An empty name leaves the folder as it is but clears the stored name, and Export then
            // generates a fresh one.
            if (!string.IsNullOrEmpty(filename))
                m_exportPath = Path.GetDirectoryName(filename);

            m_exportFilename = filename;
            m_view.ExportFilename = filename;
        }

        private void AddPayCycles()
        {
            m_view.ClearPayCycles();

            // The site's configured pay cycle is cast to the enum and becomes the current cycle.
            // Of the three entries added below, only the matching one is flagged as selected.
            var paycycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);
            m_currentPayCycle = paycycle;

            m_view.AddPayrollCycle(PayrollCycle.Employee, m_currentPayCycle == PayrollCycle.Employee);
            m_view.AddPayrollCycle(PayrollCycle.Allowance, m_currentPayCycle == PayrollCycle.Allowance);
            m_view.AddPayrollCycle(PayrollCycle.SuperGuarantee, m_currentPayCycle == PayrollCycle.SuperGuarantee);
        }

        private void AddPayPeriods()
        {
            // When sent periods are excluded, the second slot is left at the enum's default value
            // rather than removed.
            var statusCodes = new WeeklyStatusCode[2];
            statusCodes[0] = WeeklyStatusCode.PayrollAllowancesAndDeductionsFinalised;

            if (m_displayAll)
            {
                statusCodes[1] = WeeklyStatusCode.PayrollExported;
            }

            var weeks = m_weeklyStatusManager.RetrieveList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), statusCodes);

            m_view.ClearPayPeriods();

            foreach (var week in weeks)
            {
                m_view.AddWeeklyStatus(week);
            }
        }

        public void IncludeSentPeriods(bool value)
        {
            // The period list is rebuilt only when the setting actually changes.
            if (m_displayAll != value)
            {
                m_displayAll = value;
                AddPayPeriods();
            }
        }

        public void SetExportType(ExportType exportType)
        {
            m_currentExport = exportType;

            // For live exports, the view is told whether already-processed payroll is currently
            // shown.
            if (exportType == ExportType.Live)
                m_view.SetIsProcessedPayrollDisplayed(m_displayAll);

            GenerateFileName();
        }

        public void Dispose()
        {
            m_view.Dispose();
        }

        public bool Display()
        {
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
            m_displayAll = false;

            // The presenter is attached before the lists are filled, so view callbacks raised
            // during loading reach it. The finally block detaches it even if loading or Display
            // throws.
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
            // Uses the state gathered from the view. Note that Export reads m_currentPayCycle in
            // either overload.
            return Export(m_currentExport, m_weekending, m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), ref messages);
        }

        public bool Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
        {
            // Returns false when no pay period has been chosen. Nothing is written, and messages
            // are left unchanged.
            if (weekending == DateTime.MinValue)
                return false;

            if (string.IsNullOrEmpty(m_exportFilename))
            {
                GenerateFileName();
            }

            messages.Clear();

            // If the user declines to overwrite an existing file, the export stops before any
            // payroll is read.
            if (File.Exists(m_exportFilename))
            {
                if (!m_view.DisplayPrompt(string.Format("{0} already exists.\nDo you wish to replace it?", m_exportFilename), "Overwrite file"))
                    return false;
            }

            var generator = new ReckonPayrollGenerator(m_payrollInterface, m_configuration);

            var payrollIIFExporter = new ReckonPayrollIIFExporter();

            var payroll = new Collection<PayrollExportRecord>();
            payroll.AddRange(generator.ImportPayrollActivity(groupId, weekending, false, m_currentPayCycle, false));

            // Adds up absolute amounts, so an amount of 500 and one of -120 give 620. The limit
            // defaults to decimal.MaxValue, which means no limit when the setting is missing.
            // Going over it only shows a warning and returns false.
            var verifiedTotal = payroll.Sum(o => Math.Abs(o.Amount));

            if (verifiedTotal > m_configuration.GetDecimal(SiteSettingConfigSwitches.MaxTargetPayAmount, decimal.MaxValue))
            {
                m_view.DisplayWarning(string.Format("WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: {0:c}", verifiedTotal), "Warning");
                return false;
            }

            IEmployeeManager employeeManager = IoC.Resolve<IEmployeeManager>();
            // Only salaried employees are kept, and their current codes are assigned so that
            // PayrollCode can be matched against each record's EmployeeCode below.
            var employees = employeeManager.RetrieveList(groupId, weekending).Where(o => o.WorkType.Id == (int)WorkTypeCode.Salary);
            m_payrollInterface.EmployeeCodeManager.AssignCurrentEmployeeCodes(employees);

            var timeActivities = new System.Collections.Generic.List<ReckonExportRecord>();

            var employeesWithSalary = new System.Collections.Generic.List<string>();
            foreach (var item in payroll)
            {

                double quantity = decimal.ToDouble(item.Quantity);
                // For pure salary records, only the first record per employee becomes a row. Later
                // ones hit the continue. If the employee isn't found, the record's own quantity is
                // used, but the employee is still marked as done.
                if (item.IsSalary && !item.IsLeave && !item.IsAllowance && !item.IsDeduction && !item.IsSuperGuarantee)
                {
                    if (employeesWithSalary.Contains(item.EmployeeCode))
                        continue;

                    var empDetail = employees.FirstOrDefault(o => o.PayrollCode == item.EmployeeCode);
                    if (empDetail != null)
                    {
                        // Salary hours come from the standard weekly hours, minus that employee's
                        // leave hours, and never go below zero. For example, 38 standard hours
                        // with 7.6 hours of leave gives 30.4 hours. With 40 hours of leave the
                        // result is 0.
                        if (empDetail.WorkingHours.DefaultHoursPerWeek > 0)
                            quantity = empDetail.WorkingHours.DefaultHoursPerWeek;

                        //deduct leave
                        var leaveAmount = payroll.Where(o => o.EmployeeCode == item.EmployeeCode && o.IsLeave).Sum(o => o.Quantity);
                        if (leaveAmount > 0.0m)
                        {
                            quantity -= decimal.ToDouble(leaveAmount);
                            if (quantity < 0) quantity = 0.0d;
                        }
                    }

                    employeesWithSalary.Add(item.EmployeeCode);
                }

                var timeActivity = new ReckonExportRecord();

                // Duration is whole hours, then two-digit minutes. For example, 30.4 hours is 30
                // full hours plus 24 minutes, giving "30:24", and 7.5 hours gives "7:30".
                var ts = TimeSpan.FromHours(quantity);

                timeActivity.RecordType = "TIMEACT";
                timeActivity.Date = item.RosterDetailDate;
                timeActivity.JobNumber = "";
                // The employee is written as "LastName, FirstName" inside double quotes.
                timeActivity.Emp = "\"" + item.LastName + ", " + item.FirstName + "\"";
                timeActivity.Item = "";
                timeActivity.PItem = item.ItemCode;
                timeActivity.Duration = string.Format("{0}:{1:00}", (int)ts.TotalHours, ts.Minutes);
                timeActivity.Proj = item.DepartmentCode;
                timeActivity.Note = "N";
                timeActivity.XFerToPayroll = "";
                timeActivity.BillingStatus = "";

                timeActivities.Add(timeActivity);
            }

            // The rows are rendered into memory first, so the file on disk is written only when
            // the exporter succeeds. On failure, the exporter's messages are passed back and any
            // existing file is left untouched.
            using (var stream = new MemoryStream())
            {
                if (!payrollIIFExporter.ExportPayroll(stream, timeActivities))
                {
                    messages.AddRange(payrollIIFExporter.Messages);

                    return false;
                }
                File.WriteAllBytes(m_exportFilename, stream.ToArray());

                // The week is marked PayrollExported only after the file is written. From then on
                // it is listed only when sent periods are included.
                var weeklyStatus = new WeeklyStatus(groupId, weekending);
                weeklyStatus.WeeklyStatusCode = WeeklyStatusCode.PayrollExported;
                m_weeklyStatusManager.Update(weekending, groupId, weeklyStatus);
            }

            // Saves the folder of the file just written as the default for the next session.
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
            // The name is "Payroll_" followed by the weekending as yyyyMMdd, with an .IIF
            // extension, placed in the current export folder.
            var filename = string.Format("Payroll_{0}.IIF", weekending.ToString("yyyyMMdd"));

            return System.IO.Path.Combine(m_exportPath, filename);
        }

        private string GenerateFileName()
        {
            // Rebuilds the name from the current weekending and folder. This replaces any name
            // entered earlier, and it runs whenever the period or export type changes.
            var exportFilename = GenerateFileName(m_weekending, m_currentExport);

            SetExportFileName(exportFilename);   

            return exportFilename;
        }

        /// <summary>
        /// Setting the name goes through SetExportFileName, so the view and the remembered folder
        /// stay in step.
        /// </summary>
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
    }
}
