/*
 * Drives a dialog that writes an Attache payroll timesheet file or an employee file. Display
 * attaches the presenter to the view, fills the pay cycle and pay period lists, and shows the view
 * modally. While it is open, the view calls back into SetWeeklyStatus, SetExportType, SetPaycycle,
 * IncludeSentPeriods and Filename, which update the shared week-ending, export type, cycle,
 * include-sent flag and file name. Export asks before overwriting, then sends the work to the
 * payroll or employee path. Both paths write the file through an exporter and store its directory
 * in a per-user registry key, and the next default file name is built from that directory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using log4net;
using Microsoft.Win32;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Attache;
using Workforce.Views.Interfaces;
using RENDALOR.Configuration;

namespace Workforce.Views.Presenters
{
    public class AttacheExportPresenter
        : IPayrollExportPresenter, IDisposable
    {
        /// <summary>
        /// File names are fixed; only the directory changes, taken from the registry or from a file
        /// name the user chose.
        /// </summary>
        private const string AttachePayrollFilename = "PAYTSHT.INP";
        /// <summary>
        /// Names of the registry values that hold the last directory used for each export type.
        /// </summary>
        private const string PayrollExportPath = "PayrollExportPath";
        private const string AttacheEmployeeFilename = "EMPLOYEE.KFI";
        private const string EmployeeExportPath = "EmployeeExportPath";

        private IAttacheExportView mView;
        private IPayrollInterface mPayrollInterface;
        private IWeeklyStatusManager mWeeklyStatusManager;
        private IEmployeeManager mEmployeeManager;
        private IEmployeeCodeManager mEmployeeCodeManager;
        private IConfiguration mConfig;
        /// <summary>
        /// DateTime.MinValue means no week has been chosen, and ExportPayroll returns false while
        /// it stays that way.
        /// </summary>
        private DateTime mWeekEnding;
        private ExportType mCurrentExport;
        private PayrollCycle mCurrentPayCycle;
        /// <summary>
        /// One flag with two uses: it adds already-exported weeks to the pay period list, and it
        /// includes terminated employees in an employee export.
        /// </summary>
        private Boolean mDisplayAll;
        private String mExportPath;
        private String mExportFilename;

        private static readonly ILog log = LogManager.GetLogger(typeof(AttacheExportPresenter));
        /// <summary>
        /// Static, so every instance reads and writes the same per-user key under
        /// HKEY_CURRENT_USER.
        /// </summary>
        private static readonly IConfiguration payrollConfig = new RegistryConfiguration(Registry.CurrentUser, @"Software\LorlaTor\InterfacePlugins\AttacheExport");

        public AttacheExportPresenter(IAttacheExportView view,
                                      IPayrollInterface payrollInterface,
                                      IWeeklyStatusManager weeklyStatusManager,
                                      IEmployeeManager employeeManager,
                                      IEmployeeCodeManager employeeCodeManager,
                                      IConfiguration configuration)
        {
            // AssertNotNull always reports the parameter name "obj", so the exception does not say
            // which argument was null.
            AssertNotNull(view);
            AssertNotNull(payrollInterface);
            AssertNotNull(weeklyStatusManager);
            AssertNotNull(employeeManager);
            AssertNotNull(employeeCodeManager);
            AssertNotNull(configuration);

            this.mView = view;
            this.mPayrollInterface = payrollInterface;
            this.mWeeklyStatusManager = weeklyStatusManager;
            this.mEmployeeManager = employeeManager;
            this.mEmployeeCodeManager = employeeCodeManager;
            // The code manager takes this interface's application id here, before ExportEmployees
            // calls AssignCurrentEmployeeCodes.
            this.mEmployeeCodeManager.ApplicationId = this.mPayrollInterface.Identification.ApplicationId;
            this.mConfig = configuration;
            this.mCurrentExport = ExportType.PayrollProcess;
            this.mCurrentPayCycle = PayrollCycle.Weekly;

            // mCurrentExport is already PayrollProcess at this point, so the start directory is
            // the PayrollExportPath value, or C:\ when that value is absent. The file name stays
            // empty until a week or an export type is chosen.
            this.ReadExportFilepath();
            this.mWeekEnding = DateTime.MinValue;
            this.mExportFilename = String.Empty;
            this.mDisplayAll = false;
        }

        public String Filename
        {
            get { return this.mExportFilename; }
            set { this.SetExportFilename(value); }
        }

        /// <summary>
        /// Returns the view's result. The presenter is attached only while the view is shown, and
        /// the finally block detaches it even if filling the lists throws.
        /// </summary>
        public Boolean Display()
        {
            this.mView.AttachPresenter(this);
            try
            {
                this.mView.SetIsProcessedPayrollDisplayed(this.mDisplayAll);
                this.AddPayCycles();
                this.AddPayPeriods();
                return this.mView.Display();
            }
            finally
            {
                this.mView.RemovePresenter();
            }
        }

        /// <summary>
        /// If the user declines the overwrite prompt, nothing is written and false is returned; an
        /// export type the method does not handle also returns false. The employee path ignores
        /// weekending and passes mDisplayAll as its include-terminated flag.
        /// </summary>
        public Boolean Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
        {
            if (File.Exists(this.mExportFilename))
            {
                if (!this.mView.DisplayPrompt(String.Format("{0} already exists.\r\nDo you wish to replace it?", this.mExportFilename), "Overwrite Existing File?"))
                {
                    return false;
                }
            }
            if (exportType == ExportType.PayrollProcess)
            {
                return this.ExportPayroll(weekending, groupId, ref messages);
            }
            else if (exportType == ExportType.Employee)
            {
                return this.ExportEmployees(this.mDisplayAll, groupId, ref messages);
            }
            return false;
        }

        /// <summary>
        /// weekending is not used. For example, mExportPath "D:\Pay" with PayrollProcess gives
        /// "D:\Pay\PAYTSHT.INP"; any other export type gives an empty string.
        /// </summary>
        public String GenerateFileName(DateTime weekending, ExportType exportType)
        {
            String exportFilename = String.Empty;
            switch (exportType)
            {
                case ExportType.PayrollProcess:
                    exportFilename = Path.Combine(this.mExportPath, AttachePayrollFilename);
                    break;
                case ExportType.Employee:
                    exportFilename = Path.Combine(this.mExportPath, AttacheEmployeeFilename);
                    break;
            }
            return exportFilename;
        }

        public Boolean Export(ref Collection<PayrollMessage> messages)
        {
            // This overload exports using the presenter's current state and the group id from
            // configuration.
            return this.Export(this.mCurrentExport, this.mWeekEnding, this.mConfig.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), ref messages);
        }

        public void Dispose()
        {
            this.mView.Dispose();
        }

        /// <summary>
        /// A null status is ignored, so the previous week and file name stay in place.
        /// </summary>
        public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            if (weeklyStatus != null)
            {
                this.mWeekEnding = weeklyStatus.Weekending;
                this.GenerateDefaultFilename();
            }
        }

        public void SetPaycycle(PayrollCycle payCycle)
        {
            this.mCurrentPayCycle = payCycle;
        }

        /// <summary>
        /// Changing the type rebuilds the default file name from that type's registry directory,
        /// which replaces any file name the user had chosen.
        /// </summary>
        public void SetExportType(ExportType exportType)
        {
            this.mCurrentExport = exportType;
            this.mView.SetIsProcessedPayrollDisplayed(this.mDisplayAll);
            this.GenerateDefaultFilename();
        }

        /// <summary>
        /// The period list is reloaded only when the value actually changes.
        /// </summary>
        public void IncludeSentPeriods(Boolean value)
        {
            if (this.mDisplayAll != value)
            {
                this.mDisplayAll = value;
                this.AddPayPeriods();
            }
        }

        private static void AssertNotNull(Object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
        }

        private Boolean ExportPayroll(DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
        {
            if (weekending == DateTime.MinValue)
            {
                return false;
            }

            GenericPayrollImporter payrollImporter = new GenericPayrollImporter(this.mPayrollInterface, this.mConfig);
            Collection<PayrollExportRecord> payrollRecords = new Collection<PayrollExportRecord>();
            // Loads payroll activity for the group and week, using the cycle currently selected in
            // the view.
            payrollRecords.AddRange(payrollImporter.ImportPayrollActivity(groupId, weekending, true, mCurrentPayCycle));

            // A check of the amount of payroll for the current export, any amounts beyond a configuration will not pass
            Decimal totalAmount=payrollRecords.Sum(o => Math.Abs(o.Amount));


            //Get the Payroll threshold
            if (totalAmount > this.mConfig.GetDecimal(SiteSettingConfigSwitches.MaxTargetPayAmount, Decimal.MaxValue))
            {
                // The total adds absolute values, so records of 100 and -100 count as 200 against
                // the limit. If MaxTargetPayAmount is not set, the default Decimal.MaxValue means
                // the limit is never hit. When it is exceeded, no file is written and the week's
                // status stays unchanged.
                this.mView.DisplayWarning(String.Format(
                       "WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: {0:c}",
                        totalAmount) ,"Warning");
                return false;
            }

            // Records are sorted by employee, then department, then site before they are written.
            var records = payrollRecords.OrderBy(o => o.EmployeeCode).ThenBy(o => o.DepartmentCode).ThenBy(o => o.SiteCode);
            // FileMode.Create truncates an existing file; Export has already asked the user before
            // overwriting.
            using (FileStream outfilestream = new FileStream(this.mExportFilename, FileMode.Create))
            {
                AttachePayrollCsvExporter.Export(outfilestream, records, ref messages);
            }

            // The week is marked PayrollExported only after the file is written; from then on
            // AddPayPeriods lists it only when sent periods are included.
            WeeklyStatus weeklyStatus = new WeeklyStatus(groupId, weekending) { WeeklyStatusCode = WeeklyStatusCode.PayrollExported };
            this.mWeeklyStatusManager.Update(weekending, groupId, weeklyStatus);
            // The directory is saved so the next default file name for this export type starts
            // there.
            this.mExportPath = Path.GetDirectoryName(this.mExportFilename);
            payrollConfig.SetProperty(PayrollExportPath, this.mExportPath);
            return true;
        }

        private Boolean ExportEmployees(Boolean includeTerminated, Guid groupId, ref Collection<PayrollMessage> messages)
        {
            // Employees marked DoNotExport are dropped. The Where filters are lazy, so Count,
            // AssignCurrentEmployeeCodes, the loop and the exporter each enumerate the filtered
            // sequence again.
            IEnumerable<Employee> employees = this.mEmployeeManager.RetrieveList(groupId).Where(o => o.PayrollReporting != PayrollReporting.DoNotExport);
            if (!includeTerminated)
            {
                employees = employees.Where(o => o.EmployeeStatusCode != EmploymentStatus.Terminated);
            }
            if (employees.Count() == 0)
            {
                this.mView.DisplayWarning("Nothing to export. This is possibly caused by no new employees to be uploaded (if option to Update Existing Employees is turned off).", "Nothing to Export");
                return false;
            }

            // Codes are generated for the whole group, and then the current codes are assigned to
            // the filtered employees.
            this.mPayrollInterface.GenerateEmployeeCodes(groupId);
            this.mEmployeeCodeManager.AssignCurrentEmployeeCodes(employees);

            foreach (Employee employee in employees)
            {
                // Each employee's default classification is added to its classification list
                // before the file is written.
                employee.EmployeeTypeClassification.Add(this.mEmployeeManager.RetrieveDefaultClassification(employee.Id));
            }

            // This cycle comes from site configuration, with Weekly as the default, not from the
            // cycle selected in the view.
            PayrollCycle currentPayCycle = (PayrollCycle)this.mConfig.GetInt(SiteSettingConfigSwitches.PayrollCycle, (int)PayrollCycle.Weekly);
            using (FileStream outfilestream = new FileStream(this.mExportFilename, FileMode.Create))
            {
                AttacheEmployeeCsvExporter.Export(outfilestream, employees, currentPayCycle, ref messages);
            }
            this.mExportPath = Path.GetDirectoryName(this.mExportFilename);
            payrollConfig.SetProperty(EmployeeExportPath, this.mExportPath);
            return true;
        }

        /// <summary>
        /// The directory is taken only from a non-empty name. A null or empty name clears the file
        /// name in the view but keeps the previous directory.
        /// </summary>
        private void SetExportFilename(String filename)
        {
            if (!String.IsNullOrEmpty(filename))
            {
                this.mExportPath = Path.GetDirectoryName(filename);
            }
            this.mExportFilename = filename;
            this.mView.ExportFileName = filename;
        }

        private String GenerateDefaultFilename()
        {
            // Reading the registry directory first means it replaces any directory that was taken
            // from a file name the user chose.
            this.ReadExportFilepath();
            String exportFilename = this.GenerateFileName(this.mWeekEnding, this.mCurrentExport);
            this.SetExportFilename(exportFilename);
            return exportFilename;
        }

        /// <summary>
        /// Any other export type leaves mExportPath unchanged.
        /// </summary>
        private void ReadExportFilepath()
        {
            if (this.mCurrentExport == ExportType.PayrollProcess)
            {
                this.mExportPath = payrollConfig.GetString(PayrollExportPath, @"C:\");
            }
            else if (this.mCurrentExport == ExportType.Employee)
            {
                this.mExportPath = payrollConfig.GetString(EmployeeExportPath, @"C:\");
            }
        }

        private void AddPayCycles()
        {
            this.mView.ClearPayCycles();
            // The cycle is read from configuration with no default, and this overwrites any
            // earlier SetPaycycle choice each time Display runs. Three cycles are offered, and the
            // configured one is marked as selected.
            this.mCurrentPayCycle = (PayrollCycle)this.mConfig.GetInt(SiteSettingConfigSwitches.PayrollCycle);
            this.mView.AddPayrollCycle(PayrollCycle.Weekly, (this.mCurrentPayCycle == PayrollCycle.Weekly));
            this.mView.AddPayrollCycle(PayrollCycle.Every2Weeks, (this.mCurrentPayCycle == PayrollCycle.Every2Weeks));
            this.mView.AddPayrollCycle(PayrollCycle.Every4Weeks, (this.mCurrentPayCycle == PayrollCycle.Every4Weeks));
        }

        private void AddPayPeriods()
        {
            // When mDisplayAll is false, the second element stays at default(WeeklyStatusCode).
            WeeklyStatusCode[] codes = new WeeklyStatusCode[2];
            codes[0] = WeeklyStatusCode.Locked;
            if (this.mDisplayAll)
            {
                codes[1] = WeeklyStatusCode.PayrollExported;
            }

            // Uses the same configured group id that the parameterless Export uses.
            IEnumerable<WeeklyStatus> statuses = this.mWeeklyStatusManager.RetrieveList(this.mConfig.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), codes);
            this.mView.ClearPayPeriods();
            foreach (WeeklyStatus status in statuses)
            {
                this.mView.AddWeeklyStatus(status);
            }
        }
    }
}
