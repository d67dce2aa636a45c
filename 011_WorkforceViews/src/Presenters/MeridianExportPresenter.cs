/*
 * Drives a dialog that writes one week's payroll records to a Meridian-format file. Display fills
 * the view with the configured pay cycles and the matching weekly statuses, then shows it modally.
 * While the dialog is open, the view calls back into the Set… and Export methods. Choosing a week
 * builds a default file name from the export folder saved in the registry. Export confirms any
 * overwrite, pulls records through MeridianPayrollImporter, checks their total against a
 * configured limit, writes them sorted, marks the week Processed and saves the folder back to the
 * registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Win32;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core;
using log4net;
using RENDALOR.Configuration;
using Workforce.Reports;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Meridian;

namespace Workforce.Views.Presenters
{
    public class MeridianExportPresenter : IPayrollExportPresenter, IDisposable
    {
        private const string PayrollExportPath = "PayrollExportPath";
        private const string MeridianExportFilenamePrefix = "MeridianPayrollExport_";
        private const string MeridianExportFileExtension = ".mif";

        private static readonly ILog log = LogManager.GetLogger(typeof(MeridianExportPresenter));
        /// <summary>
        /// Static and shared by every instance, this reads and writes the current user's registry
        /// key. It is separate from the injected mConfig, which supplies the site settings: group
        /// id, pay cycle and maximum target amount.
        /// </summary>
        private static readonly IConfiguration payrollConfig = new RegistryConfiguration(Registry.CurrentUser, "Software\\LorlaTor\\InterfacePlugins\\MeridianExport");

        private IMeridianExportView mView;
        private IPayrollInterface mPayrollInterface;

        private IWeeklyStatusManager mWeeklyStatusManager;

        private IConfiguration mConfig;

        /// <summary>
        /// These hold the dialog's current choices; the view changes them through the public Set…
        /// methods while it is displayed.
        /// </summary>
        private DateTime mWeekEnding;
        private ExportType mCurrentExport;
        private PayrollCycle mCurrentPayCycle;
        private bool mDisplayAll;
        private String mExportPath;
        private String mExportFilename;

        public MeridianExportPresenter(
            IMeridianExportView view,
            IPayrollInterface payrollInterface,
            IWeeklyStatusManager weeklyStatusManager,
            IConfiguration configuration)
        {
            AssertNotNull(view);
            AssertNotNull(payrollInterface);
            AssertNotNull(weeklyStatusManager);
            AssertNotNull(configuration);

            mView = view;
            mPayrollInterface = payrollInterface;
            mWeeklyStatusManager = weeklyStatusManager;

            mConfig = configuration;

            mCurrentExport = ExportType.Payroll;
            mCurrentPayCycle = PayrollCycle.Weekly;
            // ReadExportFilepath only sets mExportPath when mCurrentExport is Payroll, so it must
            // run after mCurrentExport is assigned above.
            ReadExportFilepath();
            // DateTime.MinValue marks "no week chosen"; ExportPayroll refuses to run until
            // SetWeeklyStatus replaces it.
            mWeekEnding = DateTime.MinValue;
            mExportFilename = string.Empty;
            mDisplayAll = false;
        }

        #region IPayrollExportPresenter Members

        public bool Display()
        {
            // The presenter is attached only while the modal dialog runs; the finally detaches it
            // even if filling the lists throws.
            mView.AttachPresenter(this);
            try
            {
                mView.SetIsProcessedPayrollDisplayed(mDisplayAll);

                // AddPayCycles overwrites mCurrentPayCycle from site configuration, so a
                // SetPaycycle call made before Display is discarded.
                AddPayCycles();
                AddPayPeriods();

                return mView.Display();
            }
            finally
            {
                mView.RemovePresenter();
            }
        }

        public bool Export(
           ExportType exportType,
           DateTime weekending,
           Guid groupId,
           ref Collection<PayrollMessage> messages)
        {
            // The overwrite prompt uses the current file name whatever the export type is.
            // Declining returns false before anything is written; with an empty name, File.Exists
            // is false and no prompt appears.
            if (File.Exists(mExportFilename))
            {
                string prompt = String.Format("{0} already exists.\r\nDo you wish to replace it?", mExportFilename);
                string caption = "Overwrite Existing File?";

                if (mView.DisplayPrompt(prompt, caption) == false)
                    return false;
            }

            // Only Payroll is handled; any other type returns false without writing.
            switch (exportType)
            {
                case ExportType.Payroll:
                    return ExportPayroll(weekending, groupId, ref messages);

                default:
                    return false;
            }
        }

        /// <summary>
        /// The name is the prefix, then the week-ending date as two-digit day, two-digit month and
        /// four-digit year with no separators, then ".mif", placed under mExportPath. Types other
        /// than Payroll give an empty string.
        /// </summary>
        public string GenerateFileName(DateTime weekending, ExportType exportType)
        {
            string filename = string.Empty;

            switch (exportType)
            {
                case ExportType.Payroll:
                    filename = Path.Combine(
                        mExportPath, string.Format("{0}{1}{2}", MeridianExportFilenamePrefix, weekending.ToString("ddMMyyyy"), MeridianExportFileExtension));
                    break;

            }

            return filename;
        }

        public String Filename
        {
            get { return mExportFilename; }
            set
            {
                // A non-empty name also moves mExportPath to its folder; an empty or null name
                // leaves the folder as it was. Either way the view shows the new value.
                if (!string.IsNullOrEmpty(value))
                    mExportPath = Path.GetDirectoryName(value);

                mExportFilename = value;
                mView.ExportFileName = value;
            }
        }

        public void Dispose()
        {
            mView.Dispose();
        }

        #endregion

        /// <summary>
        /// This overload exports the dialog's current type and week for the group id held in site
        /// configuration.
        /// </summary>
        public bool Export(ref Collection<PayrollMessage> messages)
        {
            return Export(mCurrentExport, mWeekEnding, mConfig.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), ref messages);
        }

        public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
        {
            // A null status is ignored, so the previous week and file name stay in place.
            if (weeklyStatus != null)
            {
                mWeekEnding = weeklyStatus.Weekending;
                GenerateDefaultFilename();
            }
        }

        public void SetPaycycle(PayrollCycle payCycle)
        {
            mCurrentPayCycle = payCycle;
        }

        public void SetExportType(ExportType exportType)
        {
            mCurrentExport = exportType;
            mView.SetIsProcessedPayrollDisplayed(mDisplayAll);
            GenerateDefaultFilename();
        }

        public void IncludeSentPeriods(bool value)
        {
            // The pay period list is reloaded only when the flag actually changes.
            if (!(mDisplayAll == value))
            {
                mDisplayAll = value;
                AddPayPeriods();
            }
        }

        #region Private Methods

        private static void AssertNotNull(object obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");
        }

        private void ReadExportFilepath()
        {
            if (mCurrentExport == ExportType.Payroll)
                mExportPath = payrollConfig.GetString(PayrollExportPath, @"C:\");
        }

        private void AddPayCycles()
        {
            mView.ClearPayCycles();

            // The configured integer is cast to PayrollCycle. All three cycles are added, and only
            // the one matching configuration is flagged as selected.
            mCurrentPayCycle = (PayrollCycle)mConfig.GetInt(SiteSettingConfigSwitches.PayrollCycle);
            mView.AddPayrollCycle(PayrollCycle.Weekly, mCurrentPayCycle == PayrollCycle.Weekly);
            mView.AddPayrollCycle(PayrollCycle.Fortnightly, mCurrentPayCycle == PayrollCycle.Fortnightly);
            mView.AddPayrollCycle(PayrollCycle.Monthly, mCurrentPayCycle == PayrollCycle.Monthly);
        }

        private void AddPayPeriods()
        {
            // Verified weeks are always requested; Processed weeks are added to the filter only
            // when mDisplayAll is set.
            WeeklyStatusCode[] statusCode = new WeeklyStatusCode[2];
            statusCode[0] = WeeklyStatusCode.Verified;

            if (mDisplayAll) statusCode[1] = WeeklyStatusCode.Processed;

            IEnumerable<WeeklyStatus> weeklyStatusList = mWeeklyStatusManager.RetrieveList(
                mConfig.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), statusCode);

            // The list is cleared only after retrieval returns, so an exception during retrieval
            // leaves the old entries shown.
            mView.ClearPayPeriods();

            foreach (WeeklyStatus weeklyStatus in weeklyStatusList)
                mView.AddWeeklyStatus(weeklyStatus);

        }

        private string GenerateDefaultFilename()
        {
            // The registry folder is reread first, so a folder saved by an earlier export takes
            // precedence over one picked through Filename. Assigning Filename then pushes the new
            // name to the view.
            ReadExportFilepath();
            string filename = GenerateFileName(mWeekEnding, mCurrentExport);
            Filename = filename;

            return filename;
        }

        private bool ExportPayroll(
            DateTime weekending,
            Guid groupId,
            ref Collection<PayrollMessage> messages)
        {

            if (weekending == DateTime.MinValue)
                return false;

            MeridianPayrollImporter importer =
                new MeridianPayrollImporter(mPayrollInterface, mConfig);

            Collection<PayrollExportRecord> records = new Collection<PayrollExportRecord>();

            records.AddRange(importer.ImportPayrollActivity(
                groupId,
                weekending,
                false,
                mCurrentPayCycle));

            if (records.Count == 0)
            {
                mView.DisplayWarning("Nothing to export.", "No Records");

                return false;
            }

            // Absolute values are summed, so negative amounts also count toward the limit. For
            // example, amounts of 100 and -40 total 140. If MaxTargetPayAmount is not configured,
            // the decimal.MaxValue default means no limit applies.
            decimal totalTransactions = records.Sum(o => Math.Abs(o.Amount));
            decimal totalToUse = mConfig.GetDecimal(SiteSettingConfigSwitches.MaxTargetPayAmount, decimal.MaxValue);

            if (totalTransactions > totalToUse)
            {
                mView.DisplayWarning(string.Format("WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: {0:c}", totalTransactions),
                    "Warning");
                return false;
            }

            // Records are written grouped by employee, then by roster date, department and site.
            var orderedList = records.OrderBy(o => o.EmployeeCode).ThenBy(o => o.RosterDetailDate).ThenBy(o => o.DepartmentCode).ThenBy(o => o.SiteCode);

            // FileMode.Create truncates an existing file; Export has already asked whether it may
            // be replaced.
            using (FileStream stream = new FileStream(mExportFilename, FileMode.Create))
            {
                MeridianPayrollExporter.Export(stream, weekending, orderedList, ref messages);
            }

            // The week is marked Processed only after the file has been written and closed. A
            // Processed week no longer appears in the default Verified-only period list.
            WeeklyStatus weeklyStatus = new WeeklyStatus(groupId, weekending);
            weeklyStatus.WeeklyStatusCode = WeeklyStatusCode.Processed;
            mWeeklyStatusManager.Update(weekending, groupId, weeklyStatus);

            // The folder actually used is saved so the next default file name starts there.
            mExportPath = Path.GetDirectoryName(mExportFilename);
            payrollConfig.SetProperty(PayrollExportPath, mExportPath);

            return true;
        }

        #endregion

    }
}
