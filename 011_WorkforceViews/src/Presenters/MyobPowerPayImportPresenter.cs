/*
 * Loads a PowerPay pay file into the workforce system's pay periods. Import parses the file,
 * groups its records by roster cycle end date, and for each cycle clears the payroll summary and
 * creates a new pay period, asking first when one already exists. It then resolves location,
 * department, item and employee codes for every record and stores one pay import per record. After
 * that it adds generated imports and reloads revenue, summaries and validation. Missing department
 * and item codes can be set up through view prompts; a location, department or item code that
 * stays unresolved ends the import at that record. Cycles already processed keep their data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.PayrollInterfaces.MyobPowerPayImporter;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

using RENDALOR.Configuration;

using log4net;

namespace Workforce.Views.Presenters
{
    public class MyobPowerPayImportPresenter : IPayrollImportPresenter
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MyobPowerPayImportPresenter));

        private IMyobPowerPayImportView m_view;
        private IPayrollInterface m_payrollInterface;
        private IConfiguration m_configuration;
        private IEmployeeManager m_employeeManager;
        private IAreaManager m_areaManager;

        /// <summary>
        /// Each argument is checked before it is stored, so a null throws ArgumentNullException
        /// naming that argument.
        /// </summary>
        public MyobPowerPayImportPresenter(IMyobPowerPayImportView view, IConfiguration configuration, IPayrollInterface payrollInterface, IEmployeeManager employeeManager, IAreaManager areaManager)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            m_view = view;

            if ((payrollInterface) == null)
                throw new ArgumentNullException("payrollInterface");

            m_payrollInterface = payrollInterface;

            if ((configuration) == null)
                throw new ArgumentNullException("configuration");

            m_configuration = configuration;

            if ((employeeManager) == null)
                throw new ArgumentNullException("employeeManager");

            m_employeeManager = employeeManager;
            
            if ((areaManager) == null)
                throw new ArgumentNullException("areaManager");

            m_areaManager = areaManager;
        }

        #region IPayrollImportPresenter Members

        /// <summary>
        /// Returns true whatever the view's Display returns.
        /// </summary>
        public bool Display()
        {
            m_view.AttachPresenter(this);
            try
            {                
                m_view.Display();

                return true;
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        /// <summary>
        /// With a file name the import runs directly, and the view stays attached while it runs
        /// because Import prompts and warns through it.
        /// </summary>
        public bool Display(string filename)
        {
            m_view.AttachPresenter(this);
            try
            {
                if (string.IsNullOrEmpty(filename))
                    m_view.Display();
                else
                    Import(filename);

                return true;
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        /// <summary>
        /// Returns the department code's id for the record at the given location, or Guid.Empty
        /// when none is found or created. An empty code or exactly "GENERL" (the comparison is
        /// case-sensitive) is rewritten to "UNALLO" on the record itself, so later warnings show
        /// the rewritten code. When the lookup finds nothing, the user picks an area: an area that
        /// already has a code at this location is refused and the prompt repeats; a null choice
        /// ends the loop with nothing created.
        /// </summary>
        private Guid FindDepartmentCode(Guid locationId, PowerPayImportRecord record)
        {
            if (string.IsNullOrEmpty(record.DepartmentCode) || record.DepartmentCode.Equals("GENERL", StringComparison.InvariantCulture))
            {
                record.DepartmentCode = "UNALLO";
            }

            DepartmentCode dCode = m_payrollInterface.DepartmentCodeManager.Retrieve(locationId, record.DepartmentCode);

            if(dCode == null)
            {
                bool repeat = true;

                while(repeat)
                {
                    repeat = false;

                    Area selectedArea = m_view.PromptForDepartment(record.DepartmentCode);

                    if (selectedArea != null)
                    {
                        if (m_payrollInterface.DepartmentCodeManager.Exists(locationId, selectedArea.Id))
                        {
                            m_view.DisplayWarning("Area is already assigined to a department code, please choose a new one", "Already Assigned");
                            repeat = true;
                        }
                        else
                        {
                            dCode = new DepartmentCode();
                            dCode.AreaId = selectedArea.Id;
                            // Labels keep at most the first 30 characters of the area description.
                            dCode.Label = StringUtilities.Left(selectedArea.Description, 30);
                            dCode.Code = record.DepartmentCode;
                            // The location id comes from the chosen area's site, not from the
                            // locationId argument.
                            dCode.LocationId = m_payrollInterface.LocationCodeManager.LocationId(selectedArea.SiteId);
                            m_payrollInterface.DepartmentCodeManager.Create(dCode);
                        }
                    }
                }
            }

            if ((dCode != null))
                return dCode.Id;
            else
                return Guid.Empty;
        }

        /// <summary>
        /// Guid.Empty here means no location code is set up, which Import treats as fatal.
        /// </summary>
        private Guid FindLocationCode(PowerPayImportRecord record)
        {
            return m_payrollInterface.LocationCodeManager.LocationId(record.LocationCode);
        }

        /// <summary>
        /// An unknown item code gives the user a chance to define it through the view before the
        /// lookup is retried. If it is still missing, a new ItemCode is returned, and Import treats
        /// its Id of Guid.Empty as unresolved.
        /// </summary>
        private ItemCode FindItemCode(PowerPayImportRecord record)
        {
            ItemCode iCode = m_payrollInterface.ItemCodeManager.Retrieve(record.ItemCode);

            if (iCode == null)
            {
                m_view.NewItemCode(record.ItemCode);
                iCode = m_payrollInterface.ItemCodeManager.Retrieve(record.ItemCode);                  
            }

            if ((iCode != null))
                return iCode;
            else
                return new ItemCode();
        }

        /// <summary>
        /// A missing file only shows a warning. Cycles are handled one at a time, and each early
        /// return leaves earlier cycles and earlier records of the current cycle stored.
        /// </summary>
        public void Import(string filename)
        {
            if (!File.Exists(filename))
            {
                m_view.DisplayWarning(string.Format("File {0} does not exist", filename), "File Dosen't Exist");
                return;
            }

            Guid groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            // Missing settings fall back to roster cycle 0 and a start date of DateTime.MinValue.
            RosterCycle rosterCycle = (RosterCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId, 0);
            DateTime rosterCycleStartDate = m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate, DateTime.MinValue);
            DayOfWeek startDayOfWeek = m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek);

            PowerPayFileImporter importer = new PowerPayFileImporter();
            
            try
            {
                IEnumerable<PowerPayImportRecord> payCollection = importer.Import(filename);

                List<DateTime> weekendingDates = new List<DateTime>();
                
                // Collects distinct cycle end dates in the order first seen, so several pay dates
                // inside one roster cycle give a single entry.
                foreach (PowerPayImportRecord payDetailRecord in payCollection)
                {
                    DateTime cycleEndDate = DateUtilities.RosterCycleEndDate(payDetailRecord.PayDate, rosterCycleStartDate, rosterCycle);
                    if(!weekendingDates.Contains(cycleEndDate))
                        weekendingDates.Add(cycleEndDate);
                }

                // Employee codes are generated before any record is matched to an employee.
                m_payrollInterface.GenerateEmployeeCodes(groupId);

                foreach (DateTime weekending in weekendingDates)
                {
                    // lastWeekending is the week ending of the cycle's start; together with
                    // payDateEnd it bounds the revenue reload below.
                    DateTime lastWeekending = DateUtilities.Weekending(DateUtilities.RosterCycleStartDate(weekending, rosterCycleStartDate, rosterCycle), startDayOfWeek);
                    DateTime payDateEnd = DateUtilities.RosterCycleEndDate(weekending, rosterCycleStartDate, rosterCycle);

                    PayPeriod payPeriod = m_payrollInterface.PayPeriodManager.Retrieve(payDateEnd, groupId);
                    // Declining the prompt stops the whole import, including any later cycles.
                    if (payPeriod != null)
                    {
                        if (!m_view.DisplayPrompt(string.Format("Pay details for week ending {0} have already been loaded into Workforce Management!\nAre you sure you wish to reload this week from Powerpay?", weekending.ToShortDateString()), "This pay period already exists, we need to delete it first"))
                        {
                            return;
                        }
                    }

                    // The old summary is cleared and a new pay period created before any record of
                    // this cycle is stored.
                    m_payrollInterface.ClearPayrollSummary(payDateEnd, groupId);
                    payPeriod = new PayPeriod(weekending, groupId);
                    m_payrollInterface.PayPeriodManager.Create(payPeriod);

                    // Picks this cycle's records by recomputing each record's cycle end date,
                    // because the query runs again over the parsed collection.
                    IEnumerable<PowerPayImportRecord> results = payCollection.Where(o => DateUtilities.RosterCycleEndDate(o.PayDate, rosterCycleStartDate, rosterCycle) == payDateEnd);

                    foreach (PowerPayImportRecord result in results)
                    {
                        Guid lId = FindLocationCode(result);

                        if (lId == Guid.Empty)
                        {
                            m_view.DisplayWarning(string.Format("No Location Code Setup for {0}, Import will terminate", result.LocationCode), "No Location Code");
                            log.WarnFormat("No Location Code Setup for {0}", result.LocationCode);
                            return;
                        }

                        Guid dcId = FindDepartmentCode(lId, result);

                        if(dcId == Guid.Empty)
                        {
                            m_view.DisplayWarning(string.Format("No Department Code Setup for {0}, Import will terminate", result.DepartmentCode), "No Department Code");
                            log.WarnFormat("No Department Code Setup for {0}, Import will terminate", result.DepartmentCode);
                            return;
                        }

                        ItemCode ic = FindItemCode(result);

                        if (ic.Id == Guid.Empty)
                        {
                            m_view.DisplayWarning(string.Format("No Item Code Setup for {0}, Import will Terminate", result.ItemCode), "No Item Code");
                            log.WarnFormat("No Item Code Setup for {0}", result.ItemCode);
                            return;
                        }

                        // An unknown employee code gets a new entry with an empty employee id, and
                        // its id is read back so the pay row can refer to it.
                        Guid empId = m_payrollInterface.EmployeeCodeManager.ifEmployeeId(result.EmployeeCode);

                        if(empId == Guid.Empty)
                        {             
                            log.WarnFormat("No Employee Code Setup for {0} will create one", result.EmployeeCode);

                            m_payrollInterface.EmployeeCodeManager.Create(Guid.Empty, result.EmployeeCode);
                            empId = m_payrollInterface.EmployeeCodeManager.ifEmployeeId(result.EmployeeCode);
                        }

                        // Only rows whose unit is HOURS, in any letter case, carry hours; other
                        // units keep 0 hours and contribute only their amount.
                        decimal hours = 0;
                        if (result.Unit.Equals("HOURS", StringComparison.InvariantCultureIgnoreCase))
                            hours = result.Quantity;

                        PayImport payImport = new PayImport();
                        payImport.JobNumber = result.JobNumber;
                        payImport.Hours = hours;
                        payImport.ItemId = ic.Id;
                        payImport.Amount = result.Amount;
                        payImport.EmployeeId = empId;
                        payImport.PayPeriodId = payPeriod.Id;
                        payImport.DepartmentId = dcId;
                        payImport.PayDate = result.PayDate;

                        // Superannuation guarantee items are still resolved and checked but are
                        // not stored as pay imports.
                        if(!ic.IsSuperGuarantee)
                            m_payrollInterface.PayImportManager.Create(payImport);                                              
                    }

                    GenericPayrollImporter GenericImporter = new GenericPayrollImporter(m_payrollInterface, m_configuration);
                    // Adds generated pay imports for employees marked CannotBeReported, who are
                    // left out of the employee export.
                    GenericImporter.GeneratePayImport(groupId, payDateEnd, PayrollReporting.CannotBeReported);

                    IEnumerable<Area> sites = m_areaManager.RetrieveSiteList(groupId);

                    foreach (Area site in sites)
                    {
                        // Revenue is reloaded for every site in the group, not only the active
                        // ones.
                        m_payrollInterface.RevenueManager.ReloadPayRevenue(site.Id, payPeriod, lastWeekending, payDateEnd);                        
                    }

                    m_payrollInterface.PaySummaryManager.GenerateSummaryData(groupId);
                    m_payrollInterface.PayPeriodManager.Validate(payDateEnd, groupId);                    
                }
            }
            catch (PowerPayRecordException ex)
            {
                // Only PowerPayRecordException is caught and reported; other exceptions reach the
                // caller.
                log.WarnFormat(string.Format("Error {0}", ex.Message), ex);
                m_view.DisplayWarning(string.Format("Error importing file: {0}", ex.Message), "Error Importing");
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            m_view.Dispose();
        }

        #endregion
    }
}
