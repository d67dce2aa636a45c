/*
 * Ties one payroll product to the rostering data. The constructor takes an identification, a
 * validator, a code generator and a set of data managers, puts the identification's ApplicationId
 * onto most of those managers, and reads the group id from configuration. The public methods then
 * work through those shared managers. CategoryId maps internal payment codes to external
 * categories, GenerateAreaCodes and GenerateEmployeeCodes assign location, department and employee
 * codes, and ReloadPayRevenue, ClearPayrollSummary and CreatePayrollSummary rebuild or remove pay
 * period, revenue, import and summary data. Each rebuild or clear runs inside one
 * TransactionScope, so a failure before Complete rolls every step back together.
 */
using System;
using System.Collections.Generic;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Validator;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    public class BasePayrollInterface : IPayrollInterface
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BasePayrollInterface));

        /// <summary>
        /// Group read once from configuration in the constructor. Only ReloadPayRevenue uses it;
        /// the other group-level methods take the group as an argument.
        /// </summary>
        private Guid m_groupId;
        private IEmployeeManager m_employeeManager;
        private IItemCodeManager m_itemCodeManager;
        private IPayItemManager m_payItemManager;
        private IDepartmentCodeManager m_dptManager;
        private IEmployeeCodeManager m_empCodeManager;
        private IPayEntitlementManager m_entitlementManager;
        private IPaySummaryManager m_paySummaryManager;
        private IPayRevenueManager m_revenueManager;
        private IPayPeriodManager m_payPeriodManager;
        private IPayImportManager m_payImportManager;
        private IConfiguration m_configuration;
        /// <summary>
        /// Built by the constructor from this instance and the configuration rather than injected.
        /// ClearPayrollSummary and CreatePayrollSummary use it to delete, clear and generate pay
        /// import data.
        /// </summary>
        private GenericPayrollImporter m_payrollImporter;
        private ILocationCodeManager m_locationManager;

        private IPayrollIdentification m_identification;
        private IPayrollCodeValidator m_validator;
        private IPayrollCodeGenerater m_codeGenerator;

        /// <summary>
        /// Every argument is required, and a null one throws ArgumentNullException naming that
        /// argument. The checks run in a fixed order, so the first null in that order is the one
        /// reported. The importer is created right after the code generator is stored, before any
        /// manager field below is assigned.
        /// </summary>
        public BasePayrollInterface(IConfiguration configuration, IPayrollIdentification identification, IPayrollCodeValidator validator, IPayrollCodeGenerater codeGenerator,
                                    IPayItemManager payItemManager, IDepartmentCodeManager departmentManager, IEmployeeCodeManager employeeCodeManager,
                                    IPayEntitlementManager entitlementManager, IPaySummaryManager paySummaryManager, IPayRevenueManager revenueManager,
                                    IPayPeriodManager payPeriodManager, ILocationCodeManager locationCodeManager, IItemCodeManager itemCodeManager,
                                    IPayImportManager payImportManager, IEmployeeManager employeeManager)
        {
            if (identification == null)
                throw new ArgumentNullException("identification");
            m_identification = identification;

            if (configuration == null)
                throw new ArgumentNullException("configuration");
            m_configuration = configuration;

            if (validator == null)
                throw new ArgumentNullException("validator");
            m_validator = validator;

            if (codeGenerator == null)
                throw new ArgumentNullException("codeGenerator");
            m_codeGenerator = codeGenerator;

            // Assign Payroll Importer
            m_payrollImporter = new GenericPayrollImporter(this, m_configuration);

            //Assign Payroll Import Manager
            if (payImportManager == null)
                throw new ArgumentNullException("payImportManager");
            m_payImportManager = payImportManager;
            // The managers that hold product-specific codes get the identification's
            // ApplicationId. The summary, revenue, pay period and employee managers are stored
            // without it.
            m_payImportManager.ApplicationId = m_identification.ApplicationId;

            // Assign manager items required for acess to the database
            if (payItemManager == null)
                throw new ArgumentNullException("payItemManager");
            m_payItemManager = payItemManager;
            m_payItemManager.ApplicationId = m_identification.ApplicationId;

            if (departmentManager == null)
                throw new ArgumentNullException("departmentManager");
            m_dptManager = departmentManager;
            m_dptManager.ApplicationId = m_identification.ApplicationId;

            if (employeeCodeManager == null)
                throw new ArgumentNullException("employeeCodeManager");
            m_empCodeManager = employeeCodeManager;
            m_empCodeManager.ApplicationId = m_identification.ApplicationId;

            if (entitlementManager == null)
                throw new ArgumentNullException("entitlementManager");
            m_entitlementManager = entitlementManager;
            m_entitlementManager.ApplicationId = m_identification.ApplicationId;

            if (paySummaryManager == null)
                throw new ArgumentNullException("paySummaryManager");
            m_paySummaryManager = paySummaryManager;

            if (revenueManager == null)
                throw new ArgumentNullException("revenueManager");
            m_revenueManager = revenueManager;

            if (payPeriodManager == null)
                throw new ArgumentNullException("payPeriodManager");
            m_payPeriodManager = payPeriodManager;

            if (locationCodeManager == null)
                throw new ArgumentNullException("locationCodeManager");
            m_locationManager = locationCodeManager;
            m_locationManager.ApplicationId = m_identification.ApplicationId;

            if (itemCodeManager == null)
                throw new ArgumentNullException("itemCodeManager");
            m_itemCodeManager = itemCodeManager;
            m_itemCodeManager.ApplicationId = m_identification.ApplicationId;

            if (employeeManager == null)
                throw new ArgumentNullException("employeeManager");
            m_employeeManager = employeeManager;

            // The group value is used for all access in this implementation
            m_groupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
        }


        public IPayItemManager PayItemManager
        {
            get { return m_payItemManager; }
        }

        public IDepartmentCodeManager DepartmentCodeManager
        {
            get { return m_dptManager; }
        }

        public IEmployeeCodeManager EmployeeCodeManager
        {
            get { return m_empCodeManager; }
        }

        public IPayEntitlementManager EntitlementManager
        {
            get { return m_entitlementManager; }
        }

        public IPaySummaryManager PaySummaryManager
        {
            get { return m_paySummaryManager; }
        }

        public IPayRevenueManager RevenueManager
        {
            get { return m_revenueManager; }
        }

        public IPayPeriodManager PayPeriodManager
        {
            get { return m_payPeriodManager; }
        }

        public ILocationCodeManager LocationCodeManager
        {
            get { return m_locationManager; }
        }

        public IItemCodeManager ItemCodeManager
        {
            get { return m_itemCodeManager; }
        }

        public IPayImportManager PayImportManager
        {
            get { return m_payImportManager; }
        }

        public IPayrollCodeValidator Validator
        {
            get { return m_validator; }
        }

        public IPayrollIdentification Identification
        {
            get { return m_identification; }
        }

        /// <summary>
        /// Protected rather than public, so settings are readable only from this class and derived
        /// classes.
        /// </summary>
        protected IConfiguration Configuration
        {
            get { return m_configuration; }
        }

        /// <summary>
        /// Convert to external Payroll Category Id
        /// Default to Ordinary time
        /// </summary>
        /// <param name="code"></param>        
        public int CategoryId(int code)
        {
            // Worked cases: code 2 gives 6, and codes 9, 10, 12, 14 and 15 all give 13. Code 4
            // gives 1, the same value that any unlisted code, such as 7, falls through to.
            switch (code)
            {
                case 4:// Payment4 - Br/Hlds @1.25
                    return 1;

                case 2:// Payment2 - Wd Ot @1.5
                    return 6;

                case 5:// Payment5 - Sat Ot @1.5
                    return 7;

                case 13:// Payment13 - Hol Ot @1.5
                    return 8;

                case 6:// Payment6 - Sun Ot @1.5
                    return 9;

                case 3:// Payment3 - Wd Ot @2.0
                    return 10;

                case 9:// Payment9  - Wd @1.0 Double
                case 15:// Payment15 - Sat @1.0 Double
                case 12:// Payment12 - Sun @1.0 Double
                case 14:// Payment14 - Hol @1.0 Double
                case 10:// Payment10 - Wkd Double Ot
                    return 13;

                case 1:// Payment1 - Leave paid
                    return 14;

                default:
                    return 1;
            }
        }

        /// <summary>
        /// Recreate Payroll revenue data for the selected weekending date and site
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="weekending"></param>
        public void ReloadPayRevenue(Guid siteId, DateTime weekending)
        {
            // Missing settings fall back to RosterCycle value 0, DateTime.MinValue as the cycle
            // start date and Monday as the first day of the week.
            RosterCycle rosterCycle = (RosterCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId, 0);
            DateTime rosterCycleDate = m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate, DateTime.MinValue);
            DayOfWeek startOfWeek = m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek, DayOfWeek.Monday);

            // start is DateUtilities.Weekending applied to the cycle start date computed for
            // weekending, using the configured start day. end is the cycle end date computed for
            // the same weekending.
            DateTime start = DateUtilities.Weekending(DateUtilities.RosterCycleStartDate(weekending, rosterCycleDate, rosterCycle), startOfWeek);
            DateTime end = DateUtilities.RosterCycleEndDate(weekending, rosterCycleDate, rosterCycle);

            // Pay period creation and the revenue reload commit together. An exception before
            // Complete disposes the scope uncommitted, which rolls both back.
            using (var transactionScope = TransactionScopeBuilder.CreateDefault())
            {
                // Create pay period
                PayPeriod payPeriod = m_payPeriodManager.Retrieve(end, m_groupId);
                // The pay period is keyed by the cycle end date and the configured group, not by
                // the weekending passed in. It is created only when none exists.
                if (payPeriod == null)
                {
                    payPeriod = new PayPeriod(end, m_groupId);
                    m_payPeriodManager.Create(payPeriod);
                }

                // Reload Pay Revenue, based on the Start and End dates
                m_revenueManager.ReloadPayRevenue(siteId, payPeriod, start, end);

                transactionScope.Complete();
            }
        }

        /// <summary>
        /// Generate location and department codes for a site and its areas
        /// </summary>
        /// <param name="site">Site area</param>
        /// <param name="areas">Areas of the site</param>
        public void GenerateAreaCodes(Area site, IEnumerable<Area> areas)
        {
            // Orphaned department codes are removed first, before any Exists lookup below runs.
            m_dptManager.RemoveOrphaned();
            Guid newLocationId = Guid.Empty;
            // An existing site keeps its code and only its label is refreshed. A new site gets a
            // code generated at level 0.
            if (m_locationManager.Exists(site.Id))
            {
                newLocationId = m_locationManager.UpdateLabel(site.Id, site.Description);
            }
            else
            {
                newLocationId = m_locationManager.Create(site.Id, m_codeGenerator.GenerateCode(site.Description, 6, 0), site.Description);
            }

            // An empty id from UpdateLabel or Create means no area is coded on this call.
            if (newLocationId != Guid.Empty)
            {
                int level;
                string newCode;
                foreach (Area area in areas)
                {
                    if (m_dptManager.Exists(newLocationId, area.Id))
                    {
                        m_dptManager.UpdateLabel(area.Id, newLocationId, area.Description);
                    }
                    else
                    {
                        // A new area starts at level 0 and moves up one level per collision until
                        // the code is unused in this location. For example, if the level 0 and
                        // level 1 codes are taken, the level 2 code is stored.
                        level = 0;
                        newCode = m_codeGenerator.GenerateCode(area.Description, 6, level);
                        while (m_dptManager.Exists(newLocationId, newCode))
                        {
                            newCode = m_codeGenerator.GenerateCode(area.Description, 6, ++level);
                        }

                        m_dptManager.UpdateDepartmentCode(area, newLocationId, newCode);
                    }
                }
            }
        }

        private void CreatePayrollDepartment(string departmentName)
        {
        }

        /// <summary>
        /// Generator employee codes where no code exists
        /// </summary>
        /// <param name="groupId">Group unique id</param>        
        public void GenerateEmployeeCodes(Guid groupId)
        {
            // Orphaned employee codes are cleared first. After that, only employees the manager
            // returns as lacking a code for this application are considered.
            m_empCodeManager.RemoveOrphaned();
            IEnumerable<Employee> employees = m_employeeManager.RetrieveWithoutEmployeeCode(groupId, Identification.ApplicationId);

            // Seed starts from the saved setting, or 0 if unset, and is written back after the
            // loop. A generator that advances it therefore continues from the last issued value on
            // the next run.
            m_codeGenerator.Seed = m_configuration.GetInt(SiteSettingConfigSwitches.EmployeeCodeSeed, 0);

            log.DebugFormat("Current Code Generator Seed={0}", m_codeGenerator.Seed);

            int level;
            string locationCode;
            string code;
            // Map from site id to location code, read once. An employee whose default area's site
            // has no entry gets an empty location code.
            var locationCodes = m_locationManager.RetrieveAll();
            foreach (Employee employee in employees)
            {
                // Check required in case employee has no location
                level = 0;
                locationCode = string.Empty;
                if (locationCodes.ContainsKey(employee.DefaultArea.SiteId))
                    locationCode = locationCodes[employee.DefaultArea.SiteId];


                // Employees that already have a code are skipped, so this method never replaces an
                // existing code.
                if (!m_empCodeManager.Exists(employee.Id))
                {
                    code = m_codeGenerator.GenerateEmployeeCode(locationCode, employee, level);
                    // An empty generated code is stored as it is, without entering the uniqueness
                    // loop.
                    if (string.IsNullOrEmpty(code))
                    {
                        m_empCodeManager.UpdateCode(employee.Id, string.Empty);
                    }
                    else
                    {
                        // Each retry raises level by one. Once the code for level 51 has been
                        // produced the method throws, so one employee gets at most 52 attempts.
                        // The seed is then not saved, because that happens only after the loop.
                        while (m_empCodeManager.Exists(code))
                        {
                            level++;
                            code = m_codeGenerator.GenerateEmployeeCode(locationCode, employee, level);

                            log.DebugFormat("Created EmployeeCode, NewSeed={0}", m_codeGenerator.Seed);

                            if (level > 50)
                            {
                                throw new InvalidOperationException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Unable to create a unique code for employee {0}", employee.Id));
                            }
                        }

                        m_empCodeManager.UpdateCode(employee.Id, code);
                    }
                }
            }

            log.DebugFormat("Writing EmployeeCode, NewSeed={0}", m_codeGenerator.Seed);

            // The new seed is set on the configuration and then saved through its
            // WorkforceDatabaseConfiguration form.
            m_configuration.SetProperty(SiteSettingConfigSwitches.EmployeeCodeSeed, m_codeGenerator.Seed);
            (m_configuration as WorkforceDatabaseConfiguration).Save();
        }

        /// <summary>
        /// Removes pay import and revenue data for the weekending and group. When
        /// removeSummaryAndPayPeriod is true it also removes the pay summary and the pay period
        /// itself. All deletes share one transaction, so none persist unless every one succeeds.
        /// </summary>
        public void ClearPayrollSummary(DateTime weekending, Guid groupId, bool removeSummaryAndPayPeriod)
        {
            using (var transactionScope = TransactionScopeBuilder.CreateDefault())
            {
                m_payrollImporter.Delete(weekending, groupId);
                m_revenueManager.Delete(weekending, groupId);
                if (removeSummaryAndPayPeriod)
                {
                    m_paySummaryManager.Delete(weekending, groupId);
                    m_payPeriodManager.Delete(weekending, groupId);
                }

                transactionScope.Complete();
            }
        }

        /// <summary>
        /// The default overload removes everything, including the summary and the pay period.
        /// </summary>
        public void ClearPayrollSummary(DateTime weekending, Guid groupId)
        {
            ClearPayrollSummary(weekending, groupId, true);
        }

        /// <summary>
        /// Rebuilds summary data for the whole group inside one transaction. It marks or creates
        /// the weekending's pay period as not updated and clears unfinalised import data. It then
        /// optionally regenerates import data for every period RetrieveList returns, generates the
        /// summary, and finally marks those periods as updated.
        /// </summary>
        public void CreatePayrollSummary(DateTime weekending, Guid groupId)
        {
            using (var transactionScope = TransactionScopeBuilder.CreateDefault())
            {
                // Check to see if the payrollperiod record exists
                PayPeriod payPeriod = m_payPeriodManager.Retrieve(weekending, groupId);
                // An existing period is reset to IsSummaryUpdated false. A new one is built from
                // weekending and groupId alone.
                if (payPeriod != null)
                {
                    payPeriod.IsSummaryUpdated = false;
                    m_payPeriodManager.Update(payPeriod);
                }
                else
                {
                    // Create a new payroll period record                    
                    payPeriod = new PayPeriod();
                    payPeriod.Weekending = weekending;
                    payPeriod.GroupId = groupId;
                    m_payPeriodManager.Create(payPeriod);
                }

                // Delete any unfinalised records
                m_payrollImporter.ClearUnfinalised(groupId, m_identification.CreateSummaryData);

                // The same list drives both the regeneration and the final IsSummaryUpdated flags,
                // so only periods it returns are marked as updated.
                IEnumerable<PayPeriod> pps = m_payPeriodManager.RetrieveList(groupId, true);
                // When the identification turns summary data off, import data stays as
                // ClearUnfinalised left it, and only GenerateSummaryData runs.
                if (m_identification.CreateSummaryData)
                {
                    foreach (var current in pps)
                    {
                        // For each period the old import data is deleted, then generated again in
                        // three passes: Normal, Contractor and SpecialWorkingConditions.
                        PayPeriod pp = current;

                        // Clear Existing Payroll Import data for this pay period
                        m_payrollImporter.Delete(pp.Weekending, groupId);

                        // Generate Pay Import data                        
                        m_payrollImporter.GeneratePayImport(groupId, pp.Weekending, PayrollReporting.Normal);
                        m_payrollImporter.GeneratePayImport(groupId, pp.Weekending, PayrollReporting.Contractor);
                        m_payrollImporter.GeneratePayImport(groupId, pp.Weekending, PayrollReporting.SpecialWorkingConditions);
                    }
                }

                // Summary generation runs once for the whole group, after every period's import
                // data is in place.
                PaySummaryManager.GenerateSummaryData(groupId);

                foreach (var current in pps)
                {
                    PayPeriod pp = current;
                    // Flags are set only after GenerateSummaryData returns. Any earlier failure
                    // leaves the whole transaction uncommitted, so no flag changes.
                    pp.IsSummaryUpdated = true;
                    m_payPeriodManager.Update(pp);
                }

                transactionScope.Complete();
            }
        }
    }
}
