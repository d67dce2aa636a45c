/*
 * Runs a payroll export dialog and writes the selected week's payroll to a file. It fills the view
 * with pay periods and pay cycles, then keeps the chosen week ending, export type, pay cycle and
 * file name as the view calls back into it. Export builds one Talent2 record per generated payroll
 * item and checks the total against a configured ceiling. It writes the file only after the
 * exporter succeeds, then marks the week as Sent. The export directory comes from a per-user
 * registry key when the presenter is built and on each Display, and is saved back after a
 * successful export.
 */
using RENDALOR.Configuration;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Workforce.Views.Presenters
{
    using Workforce.LorlaTor.Core;
    using Workforce.LorlaTor.Services;
    using Workforce.LorlaTor.Services.Interfaces;
    using Workforce.LorlaTor.Services.PayrollInterfaces;
    using Workforce.Views.Interfaces;

    public class Talent2ExportPresenter : IPayrollExportPresenter, IDisposable
    {
        /// <summary>
        /// Starting value only; the constructor replaces it with the stored registry path.
        /// </summary>
        private string m_exportPath = "C:";
        private string m_exportFilename = string.Empty;
        /// <summary>
        /// MinValue means no pay period has been chosen yet, and Export returns false while it
        /// stays that way.
        /// </summary>
        private DateTime m_weekending = DateTime.MinValue;
        private PayrollCycle m_currentPayCycle = PayrollCycle.Weekly;

        private IPayrollInterface m_payrollInterface;
        private ITalent2PayrollExportView m_view;
        private IConfiguration m_configuration;
        /// <summary>
        /// Per-user registry key whose "Path" value remembers the last export directory between
        /// sessions.
        /// </summary>
        private IConfiguration m_payollConfig = new RENDALOR.Configuration.RegistryConfiguration(Registry.CurrentUser, @"Software\LorlaTor\InterfacePlugins\Talent2Export");
        private IWeeklyStatusManager m_weeklyStatusManager;
        private ExportType m_currentExport;
        /// <summary>
        /// Caches department codes by area id, so each area is looked up from the department code
        /// manager only once per presenter.
        /// </summary>
        private Dictionary<Guid, string> m_departmentCodes = new Dictionary<Guid, string>();

        /// <summary>
        /// When true, Sent pay periods are listed as well as Approved ones.
        /// </summary>
        private bool m_displayAll = false;

        public Talent2ExportPresenter(ITalent2PayrollExportView view, IConfiguration configuration, IWeeklyStatusManager weeklyStatusManager, IPayrollInterface payrollInterface) {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;
            if (configuration == null) throw new ArgumentNullException("configuration");
            m_configuration = configuration;
            if (weeklyStatusManager == null) throw new ArgumentNullException("weeklyStatusManager");
            m_weeklyStatusManager = weeklyStatusManager;
            if (payrollInterface == null) throw new ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;
            // Falls back to the root of C: when no path has been stored yet.
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
        }

        /// <summary>
        /// Sets the export file name.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public void SetExportFileName(string filename) {
            // Remembers the chosen directory so later generated names use it; a null or empty name
            // leaves the directory unchanged but is still stored and shown.
            if (!string.IsNullOrEmpty(filename)) m_exportPath = Path.GetDirectoryName(filename);
            m_exportFilename = filename;
            m_view.ExportFilename = filename;
        }

        /// <summary>
        /// Adds the pay cycles to the view.
        /// </summary>
        private void AddPayCycles() {
            m_view.ClearPayCycles();
            // The site setting is cast straight to the enum, and the matching entry of the three
            // added below is marked as selected.
            m_currentPayCycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);
            m_view.AddPayrollCycle(PayrollCycle.Weekly, m_currentPayCycle == PayrollCycle.Weekly);
            m_view.AddPayrollCycle(PayrollCycle.Fortnightly, m_currentPayCycle == PayrollCycle.Fortnightly);
            m_view.AddPayrollCycle(PayrollCycle.Monthly, m_currentPayCycle == PayrollCycle.Monthly);
        }

        /// <summary>
        /// Adds the pay periods to the view.
        /// </summary>
        private void AddPayPeriods() {
            WeeklyStatusCode[] codes = new WeeklyStatusCode[2];
            codes[0] = WeeklyStatusCode.Approved;
            if (m_displayAll) {
                // The second status code is set to Sent only when sent periods are included.
                codes[1] = WeeklyStatusCode.Sent;
            }
            // Periods are retrieved for the site's configured group id.
            var items = m_weeklyStatusManager.RetrieveList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), codes);
            m_view.ClearPayPeriods();
            foreach (var item in items) {
                m_view.AddWeeklyStatus(item);
            }
        }

        /// <summary>
        /// Sets the include all.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void IncludeSentPeriods(bool value) {
            // The list is queried again only when the flag actually changes.
            if (m_displayAll != value) {
                m_displayAll = value;
                AddPayPeriods();
            }
        }

        /// <summary>
        /// Sets the type of the export.
        /// </summary>
        /// <param name="exportType">Type of the export.</param>
        public void SetExportType(ExportType exportType) {
            m_currentExport = exportType;
            // For a processed export, the view is told whether sent payroll is currently being
            // shown.
            if (exportType == ExportType.Processed) m_view.SetIsProcessedPayrollDisplayed(m_displayAll);
            GenerateFileName();
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose() {
            m_view.Dispose();
        }

        /// <summary>
        /// Displays this instance.
        /// </summary>
        /// <returns></returns>
        public bool Display() {
            // Each Display reloads the stored path and resets the sent flag, so the dialog opens
            // with only Approved periods listed.
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
            m_displayAll = false;
            m_view.AttachPresenter(this);

            var result = false;

            try {
                AddPayPeriods();
                AddPayCycles();

                result = m_view.Display();
            }
            finally {
                // Detaching in finally means the view never keeps a presenter reference, even if
                // loading or display throws.
                m_view.RemovePresenter();
            }

            return result;
        }

        /// <summary>
        /// Exports the specified messages since the presenter supplies ExportType and WeekEnding parameters.
        /// </summary>
        /// <param name="messages">The messages.</param>
        /// <returns></returns>
        public bool Export(ref Collection<PayrollMessage> messages) {
            // Uses the export type and week ending chosen earlier through the view, plus the
            // site's group id.
            return Export(m_currentExport, m_weekending, m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), ref messages);
        }

        /// <summary>
        /// Exports the specified export type.
        /// </summary>
        /// <param name="exportType">Type of the export.</param>
        /// <param name="weekending">The weekending.</param>
        /// <param name="messages">The messages.</param>
        /// <returns></returns>
        public bool Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages) {
            // Nothing is exported until a week has been selected, and the messages are left
            // untouched in that case.
            if (weekending == DateTime.MinValue) return false;
            if (string.IsNullOrEmpty(m_exportFilename)) {
                // Builds the default name in the export directory if none has been set.
                GenerateFileName();
            }

            messages.Clear();

            if (File.Exists(m_exportFilename)) {
                // Declining the overwrite prompt stops the export before anything is generated.
                if (!m_view.DisplayPrompt(string.Format("{0} already exists.\nDo you wish to replace it?", m_exportFilename), "Overwrite file")) return false;
            }

            //create the export and generate the export.
            var generator = new Talent2PayrollGenerator(m_payrollInterface, m_configuration);
            var exporter = new Talent2PayrollExporter();
            var payrollItems = new Collection<PayrollExportRecord>();
            payrollItems.AddRange(generator.ImportPayrollActivity(groupId, weekending, true, m_currentPayCycle));


            // Check Payroll Amounts
            //
            var totalPayAmount = payrollItems.Sum(o => Math.Abs(o.Amount));
            // Absolute values are summed, so negative amounts still count toward the total:
            // amounts of 100 and -40 give 140. With no setting, the ceiling is decimal.MaxValue
            // and the check never trips.
            var maxTargetPayAmount = m_configuration.GetDecimal(SiteSettingConfigSwitches.MaxTargetPayAmount, decimal.MaxValue);
            if (totalPayAmount > maxTargetPayAmount) {
                m_view.DisplayWarning(string.Format("WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: {0:c}", totalPayAmount), "Warning");
                return false;
            }

            // select staff, a case statement must exist within the partner payroll module to ensure that this does not
            //include agency staff.
            var employeeManager = Workforce.LorlaTor.Services.IoC.Resolve<IEmployeeManager>();
            // Only employees with the Salary work type are used when matching employees to payroll
            // codes below.
            var employees = employeeManager.RetrieveList(groupId, weekending).Where(o => o.WorkType.Id == (int)Workforce.LorlaTor.Core.WorkTypeCode.Salary);

            // importer will have assigned standard employee code.
            //we need to update here in case employee code has been changed.
            m_payrollInterface.EmployeeCodeManager.AssignCurrentEmployeeCodes(employees);

            var items = new List<Talent2ExportRecord>();
            // Payroll codes of matched employees whose ordinary-hours record has already been
            // exported.
            var exportedEmployees = new List<string>();
            foreach (var item in payrollItems) {
                var hours = item.Quantity;

                // Ordinary time items only, meaning anything that is not salary, leave, allowance,
                // deduction or super guarantee.
                if (!item.IsSalary && !item.IsLeave && !item.IsAllowance && !item.IsDeduction && !item.IsSuperGuarantee) {
                    // Later ordinary items for an employee already handled produce no record.
                    // Employees with no match are never added here, so every one of their items is
                    // kept.
                    if (exportedEmployees.Contains(item.EmployeeCode)) {
                        continue;
                    }

                    var employee = employees.FirstOrDefault(o => o.PayrollCode == item.EmployeeCode);

                    if (employee != null) {
                        
                        // use the employee's default weekly hours where set
                        
                        if (employee.WorkingHours.DefaultHoursPerWeek > 0) {
                            // The employee's default weekly hours replace the item's own quantity.
                            hours = (decimal)employee.WorkingHours.DefaultHoursPerWeek;
                        }
                        
                        
                        // Leave hours for the same employee are subtracted. For example, 38
                        // default hours with 8 hours of leave gives 30, and 45 hours of leave is
                        // clamped to 0.
                        var leaveTotal = payrollItems.Where(o => o.EmployeeCode == item.EmployeeCode && o.IsLeave).Sum(o => o.Quantity);
                        if (leaveTotal > 0.0M) {
                            hours -= leaveTotal;  // adjust for leave

                            if (hours < 0.0M) hours = 0.0M; // hours never go below zero
                        }

                        exportedEmployees.Add(item.EmployeeCode);
                    }
                }

                // Fields common to every record; the cost centre starts as the item's department
                // code.
                var newItem = new Talent2ExportRecord
                    {
                        ClientId = item.SiteCode,
                        PayProcessNumber = string.Empty,
                        EmployeeId = item.EmployeeCode,
                        PayNumber = "1",
                        DollInd = string.Empty,
                        CostCentre = item.DepartmentCode
                    };
                // Leave records carry their date range, the item's hours and the item's rate.
                if (item.IsLeave) {
                    newItem.LeaveDateFrom = item.ApplicableFrom;
                    newItem.LeaveDateTo = item.ApplicableTo;
                    newItem.CurrentHours = hours;
                    newItem.RateAmount = item.Rate;
                }
                else {
                    if (item.IsAllowance || item.IsDeduction) {
                        // RateAmount is not required for allowances and deductions,
                        // the total amount is sent as an override value
                        newItem.AllowanceDeductionValue = item.Amount;
                        // Allowances and deductions are sent as an override amount and carry no
                        // hours.
                        newItem.DollInd = "D"; // *** D - Override value, Blank - normal rate
                    } else {
                        newItem.CurrentHours = hours;
                        if (item.IsSalary) {
                            // Salary items take their cost centre from the employee's default area
                            // and their rate from the salary hourly rate. If no employee matches,
                            // the item's department code stays and no rate is set.
                            var employee = employees.FirstOrDefault(o => o.PayrollCode == item.EmployeeCode);

                            if (employee != null) {
                                newItem.CostCentre = DepartmentCode(employee.DefaultArea.Id);
                                newItem.RateAmount = employee.SalaryHourlyRate;
                            }
                        } else {
                            // Ordinary time uses the rate from the payroll item.
                            newItem.RateAmount = item.Rate;
                        }
                    }
                }
                
                newItem.PayComponentNumber = item.ItemCode;
                newItem.CostHours = 0;
                newItem.CostValue = 0;
                // Every record is costed at zero and spread over a single tax period.
                newItem.TaxPeriods = 1.0M;
                
                
                newItem.RateSet = String.Empty;
                items.Add(newItem);
            }

            // The export is built in memory, so an existing file is left untouched when the
            // exporter fails.
            var stream = new MemoryStream();
            try {
                //if export returns false then return no further proccesing and return messages from exporter
                if (!exporter.ExportPayroll(stream, items)) {
                    // The exporter's messages are handed back to the caller so the reasons for the
                    // failure can be shown.
                    messages.AddRange(exporter.Messages);

                    return false;
                }
                // Replaces any existing file; the user already agreed to the overwrite above.
                File.WriteAllBytes(m_exportFilename, stream.ToArray());

                var weeklyStatus = new WeeklyStatus(groupId, weekending);
                weeklyStatus.WeeklyStatusCode = WeeklyStatusCode.Sent;
                // Marking the week Sent removes it from the Approved-only list the next time
                // periods load.
                m_weeklyStatusManager.Update(weekending, groupId, weeklyStatus);
            } finally {
                stream.Dispose();
            }

            //store the pay path
            m_exportPath = Path.GetDirectoryName(m_exportFilename);
            // The next construction or Display reads this saved directory.
            m_payollConfig.SetProperty("Path", m_exportPath);
            return true;
        }

        /// <summary>
        /// Sets the type of the weekly status.
        /// </summary>
        /// <param name="weeklyStatus">The weekly status.</param>
        public void SetWeeklyStatus(WeeklyStatus weeklyStatus) {
            // A null status is ignored and keeps the previous week ending.
            if (weeklyStatus != null) {
                m_weekending = weeklyStatus.Weekending;
                GenerateFileName();
            }
        }

        /// <summary>
        /// Only changes the cycle used by the next Export; Display resets it from the site setting.
        /// </summary>
        public void SetPaycycle(PayrollCycle payCycle) {
            m_currentPayCycle = payCycle;
        }

        /// <summary>
        /// Generates the name of the file.
        /// </summary>
        /// <param name="weekending">The weekending.</param>
        /// <param name="exportType">Type of the export.</param>
        /// <returns></returns>
        public string GenerateFileName(DateTime weekending, ExportType exportType)
        {
            // Generate file name if exported file e.g. c:\path\tm_load
            return Path.Combine(m_exportPath, @"tm_load");
        }

        /// <summary>
        /// Pushes the generated name through SetExportFileName, so the view and the export
        /// directory stay in step with it.
        /// </summary>
        private string GenerateFileName()
        {
            var result = GenerateFileName(m_weekending, m_currentExport);
            SetExportFileName(result);
            return result;
        }

        /// <summary>
        /// Gets the exported filename.
        /// </summary>
        /// <value>The filename.</value>
        public string Filename
        {
            get
            {
                return m_exportFilename;
            }
            set
            {
                // Assigning goes through SetExportFileName, so the directory and the view are
                // updated along with the stored name.
                SetExportFileName(value);
            }
        }

        private string DepartmentCode(Guid areaId) {
            if (!m_departmentCodes.ContainsKey(areaId)) {
                // The first request for an area queries the department code manager, and later
                // requests for it come from the cache.
                m_departmentCodes.Add(areaId, m_payrollInterface.DepartmentCodeManager.DepartmentCode(areaId).Code);
            }

            return m_departmentCodes[areaId];
        }
    }
}
