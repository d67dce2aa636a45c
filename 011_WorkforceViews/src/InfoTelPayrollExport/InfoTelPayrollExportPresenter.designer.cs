using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.InfoTel;
using Workforce.Views.Presenters;

namespace Workforce.Views.InfoTelPayrollExport
{
    /// <summary>
    /// Summary description for InfoTelPayrollExportPresenter.
    /// </summary>
    public class InfoTelPayrollExportPresenter : IPayrollExportPresenter, IDisposable
    {
		private IInfoTelPayrollExportView mView;
		private IPayrollInterface mPayrollInterface;
		private RENDALOR.Configuration.IConfiguration mConfiguration;
		private IWeeklyStatusManager mWeeklyStatusManager;
		private IEmployeeManager mEmployeeManager;
		private IEmployeeCodeManager mEmployeeCodeManager;
		private IItemCodeManager mItemCodeManager;
		private PayrollCycle mCurrentPayCycle;
		private DateTime mWeekEnding = DateTime.MinValue;
		private ExportType mCurrentExport = ExportType.Invalid;
		private String mExportPath;
        private Boolean mDisplayAll = false;

		static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(InfoTelPayrollExportPresenter));

		private RENDALOR.Configuration.IConfiguration mPayollConfig;

		public InfoTelPayrollExportPresenter(IInfoTelPayrollExportView view, IPayrollInterface payrollInterface, 
			RENDALOR.Configuration.IConfiguration configuration, IWeeklyStatusManager weeklyStatusManager, 
			IEmployeeManager employeeManager, IEmployeeCodeManager employeeCodeManager, IItemCodeManager itemCodeManager)
		{
			AssertNotNull(view, "view");
			AssertNotNull(payrollInterface, "payrollInterface");
			AssertNotNull(configuration, "configuration");
			AssertNotNull(weeklyStatusManager, "weeklyStatusManager");
			AssertNotNull(employeeManager, "employeeManager");
			AssertNotNull(employeeCodeManager, "employeeCodeManager");
			AssertNotNull(itemCodeManager, "itemCodeManager");

			mView = view;
			mPayrollInterface = payrollInterface;
			mConfiguration = configuration;
			mWeeklyStatusManager = weeklyStatusManager;
			mEmployeeManager = employeeManager;
			mEmployeeCodeManager = employeeCodeManager;
			mItemCodeManager = itemCodeManager;

			mWeekEnding = DateTime.MinValue;
			mCurrentExport = ExportType.Invalid;
            mDisplayAll = false;

            mPayollConfig = new RENDALOR.Configuration.RegistryConfiguration( Microsoft.Win32.Registry.CurrentUser,
                @"Software\LorlaTor\InterfacePlugins\InfoTelPayrollExport" );
            mExportPath = mPayollConfig.GetString( "Path", System.IO.Directory.GetCurrentDirectory() );
		}

		#region Public Methods

        /// <summary>
        /// Display this view.
        /// </summary>
        /// <returns></returns>
		public bool Display()
		{
			mView.AttachPresenter(this);

			try
			{
				AddPayPeriods();
				AddPayCycles();
                mView.ExportPath = mExportPath;
				return mView.Display();
			}
			finally
			{
				mView.RemovePresenter();
			}
		}

		public bool Export(ExportType exportType, DateTime weekending, Guid groupId, ref Collection<PayrollMessage> messages)
		{
			if (weekending == DateTime.MinValue)
			{
				return false;
			}

			if (messages == null)
				throw new ArgumentNullException("messages");

			mWeekEnding = weekending;
			mCurrentExport = exportType;

			messages.Clear();

			if (exportType == ExportType.Export)
				// .. export the timesheets.
				return ExportPayroll(weekending, groupId, mCurrentPayCycle, ref messages);
			else
                return false;

		}

		/// <summary>
		/// Generates a filename depending on supplied parameters.
		/// </summary>
		/// <param name="weekending"></param>
		/// <param name="exportType"></param>
		public string GenerateFileName(DateTime weekending, ExportType exportType)
		{
			switch (exportType)
			{
				case ExportType.Export:
					return System.IO.Path.Combine( mExportPath, String.Format( @"InfoTelPayroll_{0}.csv", weekending.ToString( @"yyyyMMdd" ) ) );
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Get/Set Export Filename property.
		/// </summary>
		public string Filename
		{
			get 
			{
				return GenerateFileName(this.mWeekEnding, this.mCurrentExport);
			}
            set
            {
                if ( !string.IsNullOrEmpty( value ) )
                {
                    String dir = System.IO.Path.GetDirectoryName( value );
                    if ( !String.IsNullOrEmpty( dir ) )
                    {
                        mExportPath = dir;
                        mPayollConfig.SetProperty( @"Path", mExportPath );
                    }
                }
            }
		}

		/// <summary>
		/// Include Sent/Processes periods?
		/// </summary>
		/// <param name="value"></param>
		public void IncludeSentPeriods(bool value)
		{
			if (mDisplayAll != value)
			{
				mDisplayAll = value;
				// showing different pay periods to user ..
				// lets update the view.
				this.AddPayPeriods();
			}
		}

		/// <summary>
		/// Get/Set Export path property.
		/// </summary>
		public string ExportPath
		{
			get { return mExportPath; }
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					mExportPath = value;
					// .. the set the path to our settings ..
					mPayollConfig.SetProperty(@"Path", mExportPath);

					// .. and update the view.
					mView.ExportPath = mExportPath;
				}
			}
		}

		#endregion

		public void Dispose()
		{
			mView.Dispose();
		}

        public bool Export( ref System.Collections.ObjectModel.Collection<PayrollMessage> messages )
        {
            return Export( this.mCurrentExport,
                this.mWeekEnding,
                this.mConfiguration.GetValue<Guid>( SiteSettingConfigSwitches.GroupId ),
                ref messages
                );
        }

		private void AssertNotNull(object notNull, string name)
		{
			if (notNull == null)
				throw new ArgumentNullException(name);
		}

		/// <summary>
		/// Add pay cycles to the view.
		/// </summary>
		private void AddPayCycles()
		{
			mView.ClearPayCycles();
			mCurrentPayCycle = (PayrollCycle)mConfiguration.GetInt(SiteSettingConfigSwitches.PayrollCycle);
			mView.AddPayrollCycle(PayrollCycle.Weekly, mCurrentPayCycle == PayrollCycle.Weekly);
			mView.AddPayrollCycle(PayrollCycle.Fortnightly, mCurrentPayCycle == PayrollCycle.Fortnightly);
			mView.AddPayrollCycle(PayrollCycle.Monthly, mCurrentPayCycle == PayrollCycle.Monthly);
		}

		/// <summary>
		/// Set the pay cycle to be used in payroll export.
		/// </summary>
		/// <param name="payCycle"></param>
		public void SetPaycycle(PayrollCycle payCycle)
		{
			mCurrentPayCycle = payCycle;
		}

		/// <summary>
		/// Add available Periods to the view.
		/// </summary>
		private void AddPayPeriods()
		{
            IEnumerable<WeeklyStatus> statuses;
            WeeklyStatusCode[] arrayCode = new WeeklyStatusCode[2];
            arrayCode[0] = WeeklyStatusCode.Verified;

            if (mDisplayAll)
            {
                // Allow sent periods to be shown
                arrayCode[1] = WeeklyStatusCode.Created;
            }

            statuses = mWeeklyStatusManager.RetrieveList( mConfiguration.GetValue<Guid>( SiteSettingConfigSwitches.GroupId ), arrayCode );

			mView.ClearPayPeriods();

			foreach (WeeklyStatus weeklyStatus in statuses)
			{
				mView.AddWeeklyStatus(weeklyStatus);
			}
		}

		/// <summary>
		/// Set the weekly status for payroll.
		/// </summary>
		/// <param name="weeklyStatus"></param>
		public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
		{
			if (weeklyStatus != null)
				mWeekEnding = weeklyStatus.Weekending;
		}

		/// <summary>
		/// Set the current export operation.
		/// </summary>
		/// <param name="exportType"></param>
		public void SetExportType(ExportType exportType)
		{
			mCurrentExport = exportType;
		}

		#region ExportPayroll

		/// <summary>
		/// Format this groups payroll into the mainframe csv format and write it to the relevant output file.
		/// </summary>
		/// <param name="weekending"></param>
		/// <param name="groupId"></param>
		/// <param name="cycle"></param>
		/// <param name="messages"></param>
		/// <returns></returns>
		private bool ExportPayroll(DateTime weekending, Guid groupId, PayrollCycle cycle, ref Collection<PayrollMessage> messages)
		{
			bool success = false;
			GenericPayrollImporter importer = new GenericPayrollImporter(mPayrollInterface, mConfiguration);
			Collection<PayrollExportRecord> items = new Collection<PayrollExportRecord>();

			items.AddRange(importer.ImportPayrollActivity(groupId, weekending, false, cycle));

			if (items.Count > 0)
			{
				// Calculate the pay total.
                Decimal amount = items.Sum( o => Math.Abs( o.Amount ) );

                if( amount > mConfiguration.GetDecimal( SiteSettingConfigSwitches.MaxTargetPayAmount, System.Decimal.MaxValue ) )
				{
                    mView.DisplayWarning( string.Format( "WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: {0:c}", amount ), "Warning" );

					return false;
				}

				success = this.WritePayrollToFile(items, weekending, ref messages);
			}
			else
				this.mView.DisplayWarning("Nothing to export - please ensure that the pay run has been finalised for the selected period.", "Nothing to Export!");

			if (success)
			{
				// Update this week to say that it's been processed
				WeeklyStatus weeklyStatus = new WeeklyStatus(groupId, mWeekEnding);
				weeklyStatus.WeeklyStatusCode = WeeklyStatusCode.Created;
				mWeeklyStatusManager.Update(mWeekEnding, groupId, weeklyStatus);
			}
			
			return success;
		}

		private bool WritePayrollToFile(System.Collections.Generic.IEnumerable<PayrollExportRecord> records, DateTime endDate, ref Collection<PayrollMessage> messages)
		{
			string filename = GenerateFileName(endDate, ExportType.Export);

			if (!string.IsNullOrEmpty(filename))
			{
				try
				{
					using (FileStream outputStream = new FileStream(filename, FileMode.Create))
					{
						InfoTelPayrollExporter payrollFormatter = new InfoTelPayrollExporter();

						using (Stream payroll = payrollFormatter.ExportPayroll(records))
						{
							payroll.CopyTo(outputStream);

							return true;
						}
					}
				}
				catch (Exception e)
				{
					log.Error("Error in WritePayrollToFile:", e);

					messages.Add(new PayrollMessage(e.Message));
				}
			}

			return false;
		}

		#endregion
    }
}
