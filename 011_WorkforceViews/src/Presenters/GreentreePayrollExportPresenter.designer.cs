using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Greentree;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	/// <summary>
	/// Payroll Exporter Presenter, specifically for Greentree Payroll interface.
	/// </summary>
	public class GreentreePayrollExportPresenter : IPayrollExportPresenter, IDisposable
	{
		private IPayrollInterface m_payrollInterface;
		private IGreentreePayrollExportView m_view;
		private RENDALOR.Configuration.IConfiguration m_configuration;
		private RENDALOR.Configuration.IConfiguration m_payollConfig = new RENDALOR.Configuration.RegistryConfiguration(Microsoft.Win32.Registry.CurrentUser, @"Software\LorlaTor\InterfacePlugins\GreentreePayrollExport");
		private IWeeklyStatusManager m_weeklyStatusManager;
		private ExportType m_currentExport = ExportType.Export;
		private DateTime m_weekending = DateTime.MinValue;
		private PayrollCycle m_currentPayCycle = PayrollCycle.Weekly;
		private Boolean m_displayAll = false;
		private String m_exportFileName = string.Empty;
		private String m_exportPath = string.Empty;

		static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(GreentreePayrollExportPresenter));

		/// <summary>
		/// Greentree payroll interface presenter constructor.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="configuration"></param>
		/// <param name="weeklyStatusManager"></param>
		/// <param name="payrollInterface"></param>
		public GreentreePayrollExportPresenter(IGreentreePayrollExportView view,
            RENDALOR.Configuration.IConfiguration configuration,
            IWeeklyStatusManager weeklyStatusManager,
            IPayrollInterface payrollInterface)
		{
			AssertNull(view); m_view = view;
			AssertNull(configuration); m_configuration = configuration;
            AssertNull(weeklyStatusManager); m_weeklyStatusManager = weeklyStatusManager;
            AssertNull(payrollInterface); m_payrollInterface = payrollInterface;
            m_exportPath = m_payollConfig.GetString("Path", @"C:\");
		}

		/// <summary>
		/// Assert null helper.
		/// </summary>
		/// <param name="obj"></param>
		private void AssertNull(object obj)
		{
			if (obj == null)
				throw new System.ArgumentNullException("obj");
		}

		/// <summary>
		/// Dispose the view.
		/// </summary>
		public void Dispose()
		{
			m_view.Dispose();
		}

		/// <summary>
		/// Get/Set Export filename property.
		/// </summary>
		public String Filename
		{
			get { return m_exportFileName; }
			set { SetExportFileName(value); }
		}

		/// <summary>
		/// Show the view.
		/// </summary>
		/// <returns></returns>
		public bool Display()
		{
			m_exportPath = m_payollConfig.GetString("Path", @"C:\");
			// Make sure we're not showing pay periods that have been processed.
			m_displayAll = false;

			m_view.AttachPresenter(this);
			try
			{
				m_view.SetIsProcessedPayrollDisplayed(false);
				AddPayPeriods();
				AddPayCycles();
				return m_view.Display();
			}
			finally
			{
				m_view.RemovePresenter();
			}
		}

		/// <summary>
		/// Export using current selections.
		/// </summary>
		/// <param name="messages"></param>
		/// <returns></returns>
		public bool Export(ref System.Collections.ObjectModel.Collection<PayrollMessage> messages)
		{
			return Export(this.m_currentExport,
				this.m_weekending,
				this.m_configuration.GetValue<Guid>( SiteSettingConfigSwitches.GroupId ),
				ref messages
				);
		}

		/// <summary>
		/// Export to payroll.
		/// </summary>
		/// <param name="exportType"></param>
		/// <param name="weekending"></param>
		/// <param name="groupId"></param>
		/// <param name="messages"></param>
		public bool Export(ExportType exportType, DateTime weekending, Guid groupId, ref System.Collections.ObjectModel.Collection<PayrollMessage> messages)
		{
			// If we have nothing to export then report an error to the view.
			if (weekending == DateTime.MinValue)
			{
				return false;
			}

			// Output the timesheets.
            GenericPayrollImporter importer = new GenericPayrollImporter( m_payrollInterface, m_configuration );
            System.Collections.ObjectModel.Collection<PayrollExportRecord> records = new System.Collections.ObjectModel.Collection<PayrollExportRecord>();

            records.AddRange( importer.ImportPayrollActivity( groupId, weekending, false, m_currentPayCycle ).OrderBy( o => o.EmployeeCode ).ThenBy( o => o.RosterDetailDate ) );

            string weekEndingDescription = "WEEK " + weekending.ToString( "d MMM yyy" );

            // Calculate the pay total.
            decimal total = records.Sum( o => Math.Abs( o.Amount ) );
            if( total > m_configuration.GetDecimal( SiteSettingConfigSwitches.MaxTargetPayAmount, System.Decimal.MaxValue ) )
            {
                m_view.DisplayWarning( string.Format( "WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: {0:c}", total ), "Warning" );
                return false;
            }

            IEmployeeManager employeeManager = IoC.Resolve<IEmployeeManager>();
            IEnumerable<Employee> employees = employeeManager.RetrieveList( groupId, weekending ).Where( o => o.WorkType.Id == (int)WorkTypeCode.Salary );

            m_payrollInterface.EmployeeCodeManager.AssignCurrentEmployeeCodes( employees );

            List<PayrollExportRecord> adjustedRecords = new List<PayrollExportRecord>();

            List<String> updatedLeave = new List<string>();

            foreach( PayrollExportRecord item in records )
            {
                decimal quantity = item.Quantity;

                // Calculate a "partial" leave shift by removing leave hours

                if( item.IsSalary
                    && !item.IsLeave
                    && !item.IsAllowance
                    && !item.IsDeduction
                    && !item.IsSuperGuarantee )  // if we're dealing with a shift that's not a leave, deduction, allowance..
                {
                    if( updatedLeave.Contains( item.EmployeeCode ) )   // if we've already calculated this leave..
                        continue;

                    Employee employee = employees.FirstOrDefault( o => o.PayrollCode == item.EmployeeCode );

                    if( employee != null )
                    {
                        if( employee.WorkingHours.DefaultHoursPerWeek > 0 )
                        {
                            quantity = (decimal)employee.WorkingHours.DefaultHoursPerWeek;

                            log.InfoFormat( "EmployeeCode={0} DefaultHoursPerWeek={1}", item.EmployeeCode, quantity );
                        }

                        decimal? leaveHours = records.Where( o => o.EmployeeCode == item.EmployeeCode && o.IsLeave ).Sum( o => o.Quantity );

                        if( leaveHours.HasValue && leaveHours.Value > 0.0m )
                        {
                            quantity -= leaveHours.Value;

                            if( quantity < 0.0m )
                                quantity = 0.0m;

                            log.InfoFormat( "leaveHours.Value={0}", leaveHours.Value );
                        }
                    }

                    updatedLeave.Add( item.EmployeeCode );
                }

                PayrollExportRecord adj = new PayrollExportRecord();

                // Manipulate data where applicable

                adj.EmployeeCode = item.EmployeeCode;
                adj.ItemCode = item.ItemCode;
                adj.RosterDetailDate = item.RosterDetailDate;
                adj.Quantity = quantity;
                adj.SiteCode = item.SiteCode;
                adj.DepartmentCode = item.DepartmentCode;
                adj.FirstName = item.FirstName;
                adj.LastName = item.LastName;
                adj.AreaId = item.AreaId;
                adj.ClassificationDescription = item.ClassificationDescription;

                adjustedRecords.Add( adj );
            }

            using( FileStream exportStream = new FileStream( m_exportFileName, System.IO.FileMode.Create ) )
            {
                GreentreePayrollCSVExporter exporter = new GreentreePayrollCSVExporter();

                exporter.Export( exportStream, adjustedRecords, weekEndingDescription );

                // Update this week to say that it's been processed
                WeeklyStatus weeklyStatus = new WeeklyStatus( groupId, weekending );
                weeklyStatus.WeeklyStatusCode = WeeklyStatusCode.Created;
                m_weeklyStatusManager.Update( weekending, groupId, weeklyStatus );
            }

            this.m_exportPath = System.IO.Path.GetDirectoryName( m_exportFileName );
            this.m_payollConfig.SetProperty( @"Path", m_exportPath );

            return true;
		}

		/// <summary>
		/// set the current weekly status being used in the presenter and
		/// generate an export filename from this.
		/// This presenter also assumes the weekending date is the end of the payroll
		/// export.
		/// </summary>
		/// <param name="weeklyStatus"></param>
		public void SetWeeklyStatus(WeeklyStatus weeklyStatus)
		{
			// if the status is null then just short circuit here.
			if (weeklyStatus != null)
			{
				m_weekending = weeklyStatus.Weekending;
				// .. and generate a new filename for the supplied weekending date.
				GenerateFileName();
			}
		}

		/// <summary>
		/// Set the pay cycle to be used in payroll export.
		/// </summary>
		/// <param name="payCycle"></param>
		public void SetPaycycle(PayrollCycle payCycle)
		{
			m_currentPayCycle = payCycle;
		}

		/// <summary>
		/// Set the Export type.
		/// </summary>
		/// <param name="exportType"></param>
		public void SetExportType(ExportType exportType)
		{
			m_currentExport = exportType;
			if (exportType == ExportType.Export)
				// .. if we are exporting then show all pay periods available .. except those processed.
				m_view.SetIsProcessedPayrollDisplayed(m_displayAll);
 			GenerateFileName();
		}

		/// <summary>
		/// Add pay cycles to the view.
		/// </summary>
		private void AddPayCycles()
		{
			m_view.ClearPayCycles();
			m_currentPayCycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);
			m_view.AddPayrollCycle(PayrollCycle.Weekly, m_currentPayCycle == PayrollCycle.Weekly);
			m_view.AddPayrollCycle(PayrollCycle.Fortnightly, m_currentPayCycle == PayrollCycle.Fortnightly);
			m_view.AddPayrollCycle(PayrollCycle.Monthly, m_currentPayCycle == PayrollCycle.Monthly);
		}

        /// <summary>
		/// Add available Periods to the view.
		/// </summary>
        private void AddPayPeriods()
        {
            IEnumerable<WeeklyStatus> statuses;
            WeeklyStatusCode[] arrayCode = new WeeklyStatusCode[2];
            arrayCode[0] = WeeklyStatusCode.Verified;

            if (m_displayAll)
            {
                // Allow sent periods to be shown
                arrayCode[1] = WeeklyStatusCode.Created;
            }

            statuses = m_weeklyStatusManager.RetrieveList( m_configuration.GetValue<Guid>( SiteSettingConfigSwitches.GroupId ), arrayCode );

            m_view.ClearPayPeriods();

            foreach (WeeklyStatus weeklyStatus in statuses)
            {
                m_view.AddWeeklyStatus(weeklyStatus);
            }
        }

		#region Export Filename Handling stuff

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
					return System.IO.Path.Combine( m_exportPath, String.Format( @"Payroll_{0}.csv", weekending.ToString( "yyyyMMdd" ) ) );
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Generates a filename based on current values.
		/// </summary>
		/// <returns></returns>
		private string GenerateFileName()
		{
			String tmp = GenerateFileName(this.m_weekending, this.m_currentExport);;
			SetExportFileName(tmp);
			m_view.ExportFileName = tmp;
			return tmp;
		}

		/// <summary>
		/// Set Methods to assign filenames based on how many filenames are available.
		/// </summary>
		/// <param name="filename"></param>
		public void SetExportFileName(string filename)
		{
		    if ( !String.IsNullOrEmpty( filename ) )
		        m_exportPath = System.IO.Path.GetDirectoryName( filename );
			m_exportFileName = filename;
			m_view.ExportFileName = filename;
		}

		#endregion

		/// <summary>
		/// Include Sent/Processes periods?
		/// </summary>
		/// <param name="value"></param>
		public void IncludeSentPeriods(bool value)
		{
			if (m_displayAll != value)
			{
				m_displayAll = value;
				// showing different pay periods to user ..
				// lets update the view.
				this.AddPayPeriods();
			}
		}
	}
}
