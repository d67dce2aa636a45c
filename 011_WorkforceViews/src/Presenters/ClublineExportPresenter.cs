/*
 * Builds the Clubline payroll export dialog and writes a week's roster times to a CSV file.
 * Display attaches this presenter to the view, reads the last export folder from a per-user
 * registry key, and fills the view with pay periods and pay cycles. It detaches from the view when
 * the view closes. The view's calls to SetWeeklyStatus, SetExportType and SetExportFileName keep
 * the week ending, export type and file name that the parameterless Export later uses. Export
 * turns each roster detail in the cycle into timed entries, writes them through ClublineExporter,
 * marks the week as exported and saves the folder back to the registry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.Interfaces;
using RENDALOR.Configuration;
using System.IO;
using System.Linq;

namespace Workforce.Views.Presenters
{
    public class ClublineExportPresenter : IPayrollExportPresenter, IDisposable
    {
        /// <summary>
        /// Class logger, used for the record counts during export and for write failures.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ClublineExportPresenter));

        /// <summary>
        /// View attached only for the length of Display, and disposed together with this presenter.
        /// </summary>
        private IClublineExportView mView;

        private IPayrollInterface mPayrollInterface;
        private IConfiguration mConfiguration;
        private IWeeklyStatusManager mWeeklyStatusManager;
        private IEmployeeManager mEmployeeManager;
        private IEmployeeCodeManager mCodeManager;
        private IRosterDetailManager mRosterDetailManager;

        /// <summary>
        /// Export type picked in the view, read by the parameterless Export and by file name
        /// generation.
        /// </summary>
        private ExportType mCurrentExport;

        /// <summary>
        /// Folder that generated file names are placed in; Display replaces it with the saved
        /// registry value and every non-empty file name set replaces it with that file's folder.
        /// </summary>
        private string mExportPath = "C:";
        private string mExportFilename = string.Empty;
        /// <summary>
        /// Group read from site settings, used both to list pay periods and to fetch roster
        /// details.
        /// </summary>
        private Guid mGroupId;
        /// <summary>
        /// MinValue means no period has been selected yet, and ExportPayroll then returns false
        /// without writing anything.
        /// </summary>
        private DateTime mWeekEnding = DateTime.MinValue;

        /// <summary>
        /// Cycle used to work out the first day of the export range; AddPayCycles overwrites it
        /// from site configuration on every Display.
        /// </summary>
        private PayrollCycle mCurrentPayCycle = PayrollCycle.WeeklyCycle;
        /// <summary>
        /// When true, periods already exported are listed along with approved ones.
        /// </summary>
        private bool mDisplayAll = false;

        /// <summary>
        /// Per-user registry store that keeps the last folder written to under the "Path" value.
        /// </summary>
        private IConfiguration mPayollConfiguration = new RegistryConfiguration(Microsoft.Win32.Registry.CurrentUser, @"Software\LorlaTor\InterfacePlugins\Clubline");

        public ClublineExportPresenter(IClublineExportView view, IConfiguration configuration,
            IWeeklyStatusManager weeklyStatusManager, IEmployeeManager employeeManager, IEmployeeCodeManager codeManager,
            IRosterDetailManager rosterDetailManager, IPayrollInterface payrollInterface)
        {
            if (ReferenceEquals(null, view)) throw new ArgumentNullException("view");
            if (ReferenceEquals(null, configuration)) throw new ArgumentNullException("configuration");

            if (ReferenceEquals(null, weeklyStatusManager)) throw new ArgumentNullException("weeklyStatusManager");
            if (ReferenceEquals(null, employeeManager)) throw new ArgumentNullException("employeeManager");
            if (ReferenceEquals(null, codeManager)) throw new ArgumentNullException("codeManager");
            if (ReferenceEquals(null, rosterDetailManager)) throw new ArgumentNullException("rosterDetailManager");
            if (ReferenceEquals(null, payrollInterface)) throw new ArgumentNullException("payrollInterface");

            
            this.mView = view;
            this.mConfiguration = configuration;

            this.mWeeklyStatusManager = weeklyStatusManager;
            this.mEmployeeManager = employeeManager;
            this.mCodeManager = codeManager;
            this.mRosterDetailManager = rosterDetailManager;
            this.mPayrollInterface = payrollInterface;

            // Must come after both fields are assigned, so that EmployeeCode lookups during export
            // return the codes held for this payroll interface's application.
            this.mCodeManager.ApplicationId = this.mPayrollInterface.Identification.ApplicationId;

            mGroupId = this.mConfiguration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
        }

        /// <summary>
        /// Returns whatever the view's Display returns; the finally block detaches the presenter
        /// even if loading the lists or the view throws.
        /// </summary>
        public bool Display()
        {
            mView.AttachPresenter(this);
            try
            {
                // Falls back to "C:\" when no folder has been saved yet.
                mExportPath = mPayollConfiguration.GetString("Path", "C:\\");
                // Every display starts with only approved periods listed.
                mDisplayAll = false;
                InitialiseView();
                return mView.Display();
        
            }
            finally
            {
                mView.RemovePresenter();
            }
        }
        
        /// <summary>
        /// Only payroll export is handled; any other type returns false with nothing written and no
        /// messages added.
        /// </summary>
        public bool Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
        {
            if (exportType == ExportType.Payroll)
                return ExportPayroll(weekending, groupId, ref messages);
            return false;
        }

        /// <summary>
        /// The week ending is formatted as two-digit day, two-digit month and four-digit year with
        /// no separators, and the name is joined onto the current export folder.
        /// </summary>
        public string GenerateFileName(DateTime weekending, ExportType exportType)
        {
            if (exportType == ExportType.Payroll)
                return Path.Combine(mExportPath, string.Format("ClublineTAExport_{0:ddMMyyyy}.csv", weekending));
            else
                return Path.Combine(mExportPath, string.Format("Clubline__Export_{0:ddMMyyyy}.csv", weekending));
        }

        /// <summary>
        /// Setting goes through SetExportFileName, so the export folder and the view stay in step
        /// with the stored name.
        /// </summary>
        public string Filename
        {
            get
            {
                return mExportFilename;
            }
            set
            {
                SetExportFileName(value);
            }
        }

        public void Dispose()
        {
            this.mView.Dispose();
        }

        /// <summary>
        /// Relies on the export type, week ending and group already collected through the setters
        /// and the constructor.
        /// </summary>
        public bool Export(ref Collection<PayrollMessage> messages)
        {
            return this.Export(mCurrentExport, mWeekEnding, mGroupId, ref messages);
        }

        /// <summary>
        /// A null or empty name leaves the folder as it was, but the stored and displayed file
        /// names are still replaced with it.
        /// </summary>
        public void SetExportFileName(string filename)
        {
            if (!string.IsNullOrEmpty(filename))
                mExportPath = Path.GetDirectoryName(filename);

            this.mExportFilename = filename;
            mView.ExportFilename = filename;
        }

        /// <summary>
        /// Reloads the period list only when the flag actually changes, which avoids a repeat query
        /// for the same list.
        /// </summary>
        public void IncludeSentPeriods(bool value)
        {
            if (mDisplayAll == value)
                return;

            mDisplayAll = value;
            AddPayPeriods();
        }

        /// <summary>
        /// Regenerating the name here replaces any file name the user had typed with the default
        /// for the new type.
        /// </summary>
        public void SetExportType(ExportType exportType)
        {
            mCurrentExport = exportType;
            if (exportType == ExportType.Payroll)
                mView.SetIsProcessedPayrollDisplayed(mDisplayAll);
            GenerateFileName();
        }

        /// <summary>
        /// A null status is ignored, so the previous week ending and file name stay in place.
        /// </summary>
        public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            if (!ReferenceEquals(null, weeklyStatus))
            {
                mWeekEnding = weeklyStatus.Weekending;
                GenerateFileName();
            }
        }

        /// <summary>
        /// Only stores the cycle; the next Display resets it from site configuration.
        /// </summary>
        public void SetPaycycle(PayrollCycle payCycle)
        {
            mCurrentPayCycle = payCycle;
        }

        private void InitialiseView()
        {
            AddPayPeriods();
            AddPayCycles();
        }

        /// <summary>
        /// Adds all three cycles and flags as selected the one equal to the configured value; if
        /// the configured number matches none of them, none is flagged.
        /// </summary>
        private void AddPayCycles()
        {
            mView.ClearPayCycles();

            mCurrentPayCycle = (PayrollCycle)mConfiguration.GetInt(SiteSettingConfigSwitches.PayrollCycle);

            mView.AddPayrollCycle(PayrollCycle.WeeklyCycle, mCurrentPayCycle == PayrollCycle.WeeklyCycle);
            mView.AddPayrollCycle(PayrollCycle.FortnightlyCycle, mCurrentPayCycle == PayrollCycle.FortnightlyCycle);
            mView.AddPayrollCycle(PayrollCycle.FourWeeklyCycle, mCurrentPayCycle == PayrollCycle.FourWeeklyCycle);
        }
        
        private void AddPayPeriods()
        {
                // Exported is added to the status filter only when sent periods are to be shown.
                WeeklyStatusCode[] statii = new WeeklyStatusCode[2];
                statii[0] = WeeklyStatusCode.Approved;
                if (mDisplayAll)
                {
                    statii[1] = WeeklyStatusCode.Exported;
                }

                IEnumerable<WeeklyStatus> weeklyStatii = mWeeklyStatusManager.RetrieveList(mGroupId, statii);
                // The list is cleared only after the query returns, and is then rebuilt from the
                // results.
                mView.ClearPayPeriods();

                foreach (WeeklyStatus status in weeklyStatii)
                {
                    mView.AddWeeklyStatus(status);
                }
        }


        private string GenerateFileName()
        {
            string filename = GenerateFileName(mWeekEnding, mCurrentExport);
            SetExportFileName(filename);
            return filename;
        }

        private bool ExportPayroll(DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
        {
            if (weekending == DateTime.MinValue) return false;

            // The range runs from the start of the pay cycle that ends on this week ending, worked
            // out from the roster cycle start date and the current cycle, up to the week ending
            // itself.
            DateTime startday = DateUtilities.PayrollCycleStartDate(weekending, mConfiguration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate), mCurrentPayCycle);

            IEnumerable<RosterDetail> rosterDetails = mRosterDetailManager.RetrieveRosterDetailForGroup(this.mGroupId, startday, weekending);

            // Count() enumerates the sequence here, and the loop below enumerates it again.
            log.DebugFormat("Exporting {0} roster detail records to Clubline Payroll", rosterDetails.Count());

            List<ClublineExportRecord> payrollRecords = new List<ClublineExportRecord>();

            string employeeCode;
            foreach (RosterDetail detail in rosterDetails)
            {
                // An employee with no code gets no entries at all, because the conversion returns
                // an empty list for an empty code.
                employeeCode = this.mCodeManager.EmployeeCode(detail.Employee.Id);

                payrollRecords.AddRange(RosterDetailToClublineRecords(detail, employeeCode));
            }

            if (payrollRecords.Count == 0)
            {
                // Shown both when the range holds no roster details and when none of the employees
                // in it has a code.
                mView.DisplayWarning("No Payroll records to export - check employee codes are set up for Clubline.", "Nothing to Export");
                return false;
            } 
            
            log.DebugFormat("Converted roster detail records to {0} export records", payrollRecords.Count);
 
            return WriteToCSV(weekending, groupId, payrollRecords, ref messages);
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file at the chosen name. If the exporter reports
        /// failure, its messages are appended and the week's status is left as it was. Any
        /// exception is logged, shown to the user and turned into false, so the folder is saved
        /// only after a full success.
        /// </summary>
        private bool WriteToCSV(DateTime weekending, Guid groupId, IEnumerable<ClublineExportRecord> records, ref Collection<PayrollMessage> messages)
        {
            ClublineExporter exporter = new ClublineExporter(groupId, this.mEmployeeManager);
            try
            {
                using (var fileStream = new FileStream(this.mExportFilename, FileMode.Create))
                {
                   if (!exporter.ExportToPayroll(fileStream, records))
                   {
                       messages.AddRange(exporter.Messages);
                       return false;
                   }

                   // The status update runs inside the using block, so an exception thrown here is
                   // reported as a failed export even though the file has already been written.
                   WeeklyStatus status = new WeeklyStatus(groupId, weekending);
                   status.WeeklyStatusCode = WeeklyStatusCode.Exported;
                   mWeeklyStatusManager.Update(weekending, groupId, status);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error occurred while writing to the CSV file stream: ", ex);
                mView.DisplayWarning("Error occurred while exporting to Clubline: " + ex.Message, "Export Failed");
                return false;
            }


            // Saves the folder of the written file so the next Display offers it again.
            mExportPath = Path.GetDirectoryName(mExportFilename);
            mPayollConfiguration.SetProperty("Path", mExportPath);

            return true;
        }

        /// <summary>
        /// Entries come out in a fixed order: clock start, then the start and end of breaks one,
        /// two and three, then clock end. A time equal to MinValue counts as not recorded and is
        /// skipped, and paid breaks add nothing. For example, a shift with both clock times and one
        /// unpaid break gives four entries.
        /// </summary>
        private static IEnumerable<ClublineExportRecord> RosterDetailToClublineRecords(RosterDetail record, string employeeCode)
        {
            List<ClublineExportRecord> recordsList = new List<ClublineExportRecord>();

            // An empty list rather than null, so the caller's AddRange simply adds nothing.
            if (string.IsNullOrEmpty(employeeCode)) return recordsList;

            ClublineExportRecord clRecord;

            if (record.Actual.Clock.Start != DateTime.MinValue)
            {
                clRecord = new ClublineExportRecord();
                clRecord.RecordType = ClublineExportRecordType.SignIn;
                clRecord.EntryTime = record.Actual.Clock.Start;
                clRecord.UserPin = employeeCode;

                recordsList.Add(clRecord);
            }

            if (record.Actual.Break1.Start != DateTime.MinValue & !record.Actual.Break1.IsPaid)
            {

                clRecord = new ClublineExportRecord();
                clRecord.RecordType = ClublineExportRecordType.BreakOut;
                clRecord.EntryTime = record.Actual.Break1.Start;
                clRecord.UserPin = employeeCode;

                recordsList.Add(clRecord);
            }

            if (record.Actual.Break1.End != DateTime.MinValue & !record.Actual.Break1.IsPaid)
            {
                clRecord = new ClublineExportRecord();
                clRecord.RecordType = ClublineExportRecordType.BreakOut;
                clRecord.EntryTime = record.Actual.Break1.End;
                clRecord.UserPin = employeeCode;

                recordsList.Add(clRecord);
            }

            if (record.Actual.Break2.Start != DateTime.MinValue & !record.Actual.Break2.IsPaid)
            {
                clRecord = new ClublineExportRecord();
                clRecord.RecordType = ClublineExportRecordType.BreakOut;
                clRecord.EntryTime = record.Actual.Break2.Start;
                clRecord.UserPin = employeeCode;

                recordsList.Add(clRecord);
            }

            if (record.Actual.Break2.End != DateTime.MinValue & !record.Actual.Break2.IsPaid)
            {
                clRecord = new ClublineExportRecord();
                clRecord.RecordType = ClublineExportRecordType.BreakOut;
                clRecord.EntryTime = record.Actual.Break2.End;
                clRecord.UserPin = employeeCode;

                recordsList.Add(clRecord);
            }

            if (record.Actual.Break3.Start != DateTime.MinValue & !record.Actual.Break3.IsPaid)
            {
                clRecord = new ClublineExportRecord();
                clRecord.RecordType = ClublineExportRecordType.BreakOut;
                clRecord.EntryTime = record.Actual.Break3.Start;
                clRecord.UserPin = employeeCode;

                recordsList.Add(clRecord);
            }

            if (record.Actual.Break3.End != DateTime.MinValue & !record.Actual.Break3.IsPaid)
            {
                clRecord = new ClublineExportRecord();
                clRecord.RecordType = ClublineExportRecordType.BreakOut;
                clRecord.EntryTime = record.Actual.Break3.End;
                clRecord.UserPin = employeeCode;

                recordsList.Add(clRecord);
            }

            if (record.Actual.Clock.End != DateTime.MinValue)
            {
                clRecord = new ClublineExportRecord();
                clRecord.RecordType = ClublineExportRecordType.SignOut;
                clRecord.EntryTime = record.Actual.Clock.End;
                clRecord.UserPin = employeeCode;

                recordsList.Add(clRecord);
            }

            return recordsList;
        }
    }
}
