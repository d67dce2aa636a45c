/*
 * Validates employee rows read from an import file against lookup tables loaded from the managers,
 * shows each row's fields and errors in the view, and saves the rows that passed. Display attaches
 * the presenter and fills the lookup tables, which ImportFile needs because each Validate method
 * searches them by description, ignoring case. ImportFile reads the file, runs Validate on each
 * employee, and collects those with no errors in m_validEmployee. Save then creates only the
 * collected employees whose payroll code has no existing employee id, all inside one transaction
 * scope.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.EmployeeImporter;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Presenter for the employee import view; it holds the lookup tables and the list of rows that
    /// passed validation between ImportFile and Save.
    /// </summary>
    public class EmployeeImportPresenter
    {
        private IEmployeeImportView m_view;
        private IEmployeeManager m_employeeManager;
        private IWorkingHoursManager m_workingHoursManager;
        private IAreaManager m_areaManager;
        private IWageAwardManager m_wageAwardManager;
        private IEmployeeTypeManager m_employeeTypeManager;
        private ITaxScalesManager m_taxScaleManager;
        private ICodeManager m_codeManager;
        private IWageRateManager m_wageRateManager;
        private ICalendarManager m_calendarManager;
        private IPayrollInterface m_payrollInterface;
        private IConfiguration m_configuration;

        List<ICode> m_salutations = new List<ICode>();
        List<WorkingHours> m_workingHours = new List<WorkingHours>();
        List<EmployeeType> m_employeeType = new List<EmployeeType>();
        List<WageAward> m_wageAward = new List<WageAward>();
        List<TaxScale> m_taxScale = new List<TaxScale>();
        List<ICode> m_state = new List<ICode>();
        List<ICode> m_superfunds = new List<ICode>();
        List<Area> m_sites = new List<Area>();
        Dictionary<Guid, List<Area>> m_areas = new Dictionary<Guid, List<Area>>();
        List<Employee> m_validEmployee = new List<Employee>();
        List<Calendar> m_calendars = new List<Calendar>();

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException naming that
        /// parameter, checked in the order the fields are assigned.
        /// </summary>
        public EmployeeImportPresenter(IEmployeeImportView view, IConfiguration configuration, IPayrollInterface payrollInterface, ICodeManager codeManager,
            IWorkingHoursManager workingHoursManager, IWageAwardManager wageAwardManager, IEmployeeTypeManager employeeTypeManager, IWageRateManager wageRateManager,
            ITaxScalesManager taxScaleManager, IAreaManager areaManager, IEmployeeManager employeeManager, ICalendarManager calendarManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;

            if (configuration == null) throw new ArgumentNullException("configuration");
            m_configuration = configuration;

            if (areaManager == null) throw new ArgumentNullException("areaManager");
            m_areaManager = areaManager;

            if (workingHoursManager == null) throw new ArgumentNullException("workingHoursManager");
            m_workingHoursManager = workingHoursManager;

            if (codeManager == null) throw new ArgumentNullException("codeManager");
            m_codeManager = codeManager;

            if (wageAwardManager == null) throw new ArgumentNullException("wageAwardManager");
            m_wageAwardManager = wageAwardManager;

            if (employeeTypeManager == null) throw new ArgumentNullException("employeeTypeManager");
            m_employeeTypeManager = employeeTypeManager;

            if (wageRateManager == null) throw new ArgumentNullException("wageRateManager");
            m_wageRateManager = wageRateManager;

            if (taxScaleManager == null) throw new ArgumentNullException("taxScaleManager");
            m_taxScaleManager = taxScaleManager;

            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            m_employeeManager = employeeManager;

            if (payrollInterface == null) throw new ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;

            if (calendarManager == null) throw new ArgumentNullException("calendarManager");
            m_calendarManager = calendarManager;
        }

        /// <summary>
        /// Matches the imported revenue site name against the loaded sites, ignoring case, and on
        /// success writes the site's Id into DefaultArea.SiteId, which ValidateArea needs next.
        /// </summary>
        private string ValidateSite(Employee employee)
        {
            Area result = m_sites.FirstOrDefault(o => o.Description.Equals(employee.DefaultArea.RevenueSite.Description, StringComparison.InvariantCultureIgnoreCase));
            if (result != null)
            {
                employee.DefaultArea.SiteId = result.Id;
                return string.Empty;
            }
            return "Invalid Site";
        }

        /// <summary>
        /// The imported Comments field carries the calendar name; a match sets CalendarId, and
        /// Validate clears Comments afterwards.
        /// </summary>
        private string ValidateCalendar(Employee employee)
        {
            Calendar result = m_calendars.FirstOrDefault(o => o.Description.Equals(employee.Comments, StringComparison.InvariantCultureIgnoreCase));
            if (result != null)
            {
                employee.CalendarId = result.Id;
                return string.Empty;
            }
            return "Invalid Calendar";
        }

        /// <summary>
        /// Relies on ValidateSite having set SiteId first; an empty or unknown SiteId reports
        /// "Invalid Site" again rather than trying to match the area.
        /// </summary>
        private string ValidateArea(Employee employee)
        {
            if (employee.DefaultArea.SiteId == Guid.Empty) return "Invalid Site";
            if (!m_areas.ContainsKey(employee.DefaultArea.SiteId))
            {
                return "Invalid Site";
            }

            var areas = m_areas[employee.DefaultArea.SiteId];
            // Areas are matched only within the employee's own site, so the same area name under
            // another site does not match.
            Area result = areas.FirstOrDefault(o => o.Description.Equals(employee.DefaultArea.Description, StringComparison.InvariantCultureIgnoreCase));
            if (result != null)
            {
                // The whole DefaultArea is replaced by a clone of the matched area, so any
                // imported RevenueSite text on it is replaced as well.
                employee.DefaultArea = (Area)result.Clone();
            }
            else
            {
                return "Invalid Area";
            }

            return string.Empty;
        }

        private string ValidateSalutation(Employee employee)
        {
            ICode result = m_salutations.FirstOrDefault(o => o.Description.Equals(employee.Salutation.Description, StringComparison.InvariantCultureIgnoreCase));
            if (result != null)
            {
                employee.Salutation = (ICode)result.Clone();
                return string.Empty;
            }
            return "Invalid Salutation";
        }

        /// <summary>
        /// Superfund is optional: a blank description passes without a lookup, and only a non-blank
        /// unknown name is an error.
        /// </summary>
        private string ValidateSuperfund(Employee employee)
        {
            if (string.IsNullOrEmpty(employee.Superfund.Description)) return string.Empty;

            ICode result = m_superfunds.FirstOrDefault(o => o.Description.Equals(employee.Superfund.Description, StringComparison.InvariantCultureIgnoreCase));
            if (result != null)
            {
                employee.Superfund = (ICode)result.Clone();
                return string.Empty;
            }
            return "Invalid Superfund";
        }

        private string ValidateState(Employee employee)
        {
            ICode result = m_state.FirstOrDefault(o => o.Description.Equals(employee.State.Description, StringComparison.InvariantCultureIgnoreCase));
            if (result != null)
            {
                employee.State = (ICode)result.Clone();
                return string.Empty;
            }
            return "Invalid State";
        }

        /// <summary>
        /// A matching type must also have the same WorkType Id as the employee; for example, a type
        /// found by name whose WorkType differs returns the mismatch message and leaves the
        /// imported EmployeeType in place.
        /// </summary>
        private string ValidateEmployeeType(Employee employee)
        {
            EmployeeType result = m_employeeType.FirstOrDefault(o => o.Description.Equals(employee.DefaultClassification.EmployeeType.Description, StringComparison.InvariantCultureIgnoreCase));
            if (result != null)
            {
                if (result.WorkType.Id != employee.WorkType.Id)
                {
                    return "WorkType does not match employee work type";
                }
                employee.DefaultClassification.EmployeeType = (EmployeeType)result.Clone();
                return string.Empty;
            }
            return "Invalid Employeetype";
        }

        /// <summary>
        /// Looks up wage classifications for the matched type's base wage rate when one is set,
        /// otherwise for the type's own wage rate, then matches by Category number rather than by
        /// description.
        /// </summary>
        private string ValidateClassificationCategory(Employee employee)
        {
            List<WageClassification> classifications = new List<WageClassification>();
            if (employee.DefaultClassification.EmployeeType.WageRate.BaseWageRate != null)
            {
                classifications.AddRange(m_wageRateManager.RetrieveWageClassificationList(employee.DefaultClassification.EmployeeType.WageRate.BaseWageRate.Id));
            }
            else
            {
                classifications.AddRange(m_wageRateManager.RetrieveWageClassificationList(employee.DefaultClassification.EmployeeType.WageRate.Id));
            }

            WageClassification result = classifications.FirstOrDefault(o => o.Category == employee.DefaultClassification.WageClassification.Category);
            if (result != null)
            {
                employee.DefaultClassification.WageClassification = (WageClassification)result.Clone();
                return string.Empty;
            }
            return "Invalid Wage Classification for Employee Type";
        }

        /// <summary>
        /// Depends on ValidateEmployeeType running first, because it compares the award with the
        /// wage award on the matched employee type's wage rate.
        /// </summary>
        private string ValidateWageAward(Employee employee)
        {
            WageAward result = m_wageAward.FirstOrDefault(o => o.Description.Equals(employee.WageAward.Description, StringComparison.InvariantCultureIgnoreCase));
            if (result != null)
            {
                if (employee.DefaultClassification.EmployeeType.WageRate.WageAward.Id != result.Id)
                {
                    return "Wage Award does not match Employee Type Wage Award";
                }
                employee.WageAward = (WageAward)result.Clone();
                return string.Empty;
            }
            return "Invalid Wage Award";
        }

        /// <summary>
        /// Only the Id of the matched working hours is copied onto the employee's existing
        /// WorkingHours; the object itself is not replaced.
        /// </summary>
        private string ValidateWorkingHours(Employee employee)
        {
            WorkingHours result = m_workingHours.FirstOrDefault(o => o.Description.Equals(employee.WorkingHours.Description, StringComparison.InvariantCultureIgnoreCase));
            if (result != null)
            {
                employee.WorkingHours.Id = result.Id;
                return string.Empty;
            }
            return "Invalid Working Hours";
        }

        /// <summary>
        /// Accepts dates from 1 January 1900 up to 6 June 2079 at 23:59; a default
        /// DateTime.MinValue fails here as well as in the required-field check.
        /// </summary>
        private string ValidateDateOfBirth(Employee employee)
        {
            if (employee.DateOfBirth < new DateTime(1900, 01, 01) || employee.DateOfBirth > new DateTime(2079, 06, 06, 23, 59, 0))
            {
                return "Employee Date of Birth outside valid range";
            }
            return string.Empty;
        }

        private string ValidateSalaryAmount(Employee employee)
        {
            // Only salary work types need a weekly amount; any other work type passes even with
            // zero.
            if (employee.WorkType.Id == (int)WorkTypeCode.Salary && employee.SalaryWeeklyAmount == 0) return "Salary employees require a weekly pay amount";
            return string.Empty;
        }

        private string ValidateRequiredField(string input, string field)
        {
            if (string.IsNullOrEmpty(input)) return String.Format("{0} is a required field", field);
            return string.Empty;
        }

        /// <summary>
        /// DateTime.MinValue stands for a date the import left unset, so it counts as missing.
        /// </summary>
        private string ValidateRequiredField(DateTime input, string field)
        {
            if (input == DateTime.MinValue) return String.Format("{0} is a required field", field);
            return string.Empty;
        }

        /// <summary>
        /// A blank tax scale falls back to the entry whose trimmed description is the "Setup in
        /// Payroll (do not interface)" text; a non-blank one must match a trimmed description,
        /// ignoring case.
        /// </summary>
        private string ValidateTaxScale(Employee employee)
        {
            TaxScale result = null;

            if (string.IsNullOrEmpty(employee.TaxScale.Description))
            {
                result = m_taxScale.FirstOrDefault(o => o.Description.Trim().Equals("Setup in Payroll (do not interface)", StringComparison.InvariantCultureIgnoreCase));
            }
            else
            {
                result = m_taxScale.FirstOrDefault(o => o.Description.Trim().Equals(employee.TaxScale.Description, StringComparison.InvariantCultureIgnoreCase));
            }

            if (result != null)
            {
                employee.TaxScale = (TaxScale)result.Clone();
                return string.Empty;
            }

            return "Invalid TaxScale";
        }

        /// <summary>
        /// Builds one display record per imported field, in the column order the view shows, and
        /// adds the employee to m_validEmployee only when no record carries an error message.
        /// </summary>
        IEnumerable<EmployeeImportRecord> Validate(Employee employee)
        {

            List<EmployeeImportRecord> records = new List<EmployeeImportRecord>();
            // The payroll code record comes first and gets its error set directly, since there is
            // no separate validator for it.
            EmployeeImportRecord record = new EmployeeImportRecord(employee.PayrollCode);
            if (string.IsNullOrEmpty(employee.PayrollCode))
            {
                record.ErrorMessage = "Invalid Payroll Code";
            }
            
            records.Add(record);

            // Each record's display value is evaluated before its validator runs, so the view
            // shows the imported text even when the validator replaces the object with the matched
            // lookup entry.
            records.Add(new EmployeeImportRecord(employee.Salutation.Description, ValidateSalutation(employee)));
            records.Add(new EmployeeImportRecord(employee.FirstName, ValidateRequiredField(employee.FirstName, "Firstname")));
            records.Add(new EmployeeImportRecord(employee.LastName, ValidateRequiredField(employee.LastName, "Lastname")));
            // Any value other than Male is shown as "Female".
            records.Add(new EmployeeImportRecord((employee.Sex == EmployeeSexType.Male ? "Male" : "Female")));

            // Both date-of-birth checks feed one record, each failure on its own line; an unset
            // date yields both the required-field and the range message.
            StringBuilder dobValidation = new StringBuilder();
            string temp = ValidateRequiredField(employee.DateOfBirth, "DateOfBirth");
            if (!string.IsNullOrEmpty(temp)) dobValidation.AppendLine(temp);
            temp = ValidateDateOfBirth(employee);
            if (!string.IsNullOrEmpty(temp)) dobValidation.AppendLine(temp);

            records.Add(new EmployeeImportRecord(employee.DateOfBirth.ToShortDateString(), dobValidation.ToString()));

            records.Add(new EmployeeImportRecord(employee.WorkType.Description));
            records.Add(new EmployeeImportRecord(employee.SalaryWeeklyAmount.ToString("c"), ValidateSalaryAmount(employee)));
            records.Add(new EmployeeImportRecord(employee.WorkingHours.Description, ValidateWorkingHours(employee)));
            records.Add(new EmployeeImportRecord(employee.StartDate.ToShortDateString(), ValidateRequiredField(employee.StartDate, "StartDate")));
            records.Add(new EmployeeImportRecord(employee.PreferredHours.ToString()));
            records.Add(new EmployeeImportRecord(employee.PayrollReporting.ToString()));
            records.Add(new EmployeeImportRecord(employee.EmployeeStatusCode.ToString()));
            // Order matters from here: the employee type must be matched before the wage award and
            // classification checks read its wage rate, and the site before the area.
            records.Add(new EmployeeImportRecord(employee.DefaultClassification.EmployeeType.Description, ValidateEmployeeType(employee)));
            records.Add(new EmployeeImportRecord(employee.WageAward.Description, ValidateWageAward(employee)));
            records.Add(new EmployeeImportRecord(employee.DefaultClassification.WageClassification.Category.ToString(), ValidateClassificationCategory(employee)));
            records.Add(new EmployeeImportRecord(employee.DefaultArea.RevenueSite.Description, ValidateSite(employee)));
            records.Add(new EmployeeImportRecord(employee.DefaultArea.Description, ValidateArea(employee)));
            records.Add(new EmployeeImportRecord(employee.Address1, ValidateRequiredField(employee.Address1, "Address1")));
            records.Add(new EmployeeImportRecord(employee.Address2));
            records.Add(new EmployeeImportRecord(employee.Suburb, ValidateRequiredField(employee.Suburb, "Suburb")));
            records.Add(new EmployeeImportRecord(employee.Postcode, ValidateRequiredField(employee.Postcode, "Postcode")));
            records.Add(new EmployeeImportRecord(employee.State.Description, ValidateState(employee)));
            records.Add(new EmployeeImportRecord(employee.HomePhone));
            records.Add(new EmployeeImportRecord(employee.MobilePhone));
            records.Add(new EmployeeImportRecord(employee.Email));
            records.Add(new EmployeeImportRecord(employee.ContactName));
            records.Add(new EmployeeImportRecord(employee.ContactPhone));
            records.Add(new EmployeeImportRecord(employee.PayrollExtras.ToString()));            
            records.Add(new EmployeeImportRecord(employee.TaxFileNumber));
            records.Add(new EmployeeImportRecord(employee.BankStateBranch));
            records.Add(new EmployeeImportRecord(employee.AccountNo));
            records.Add(new EmployeeImportRecord(employee.AccountName));            
            records.Add(new EmployeeImportRecord(employee.TaxScale.Description, ValidateTaxScale(employee)));
            records.Add(new EmployeeImportRecord(employee.Superfund.Description, ValidateSuperfund(employee)));
            records.Add(new EmployeeImportRecord(employee.MemberNumber));
            // Calendar lookup uses Comments, so it must run before Comments is cleared below.
            records.Add(new EmployeeImportRecord(employee.Comments,ValidateCalendar(employee)));

            employee.Comments = string.Empty;

            // A single error in any field excludes the whole employee from saving.
            if (!records.Any(o => !string.IsNullOrEmpty(o.ErrorMessage)))
            {
                // Accepted employees are stamped with the configured group id, the same one used
                // to load the site list.
                employee.GroupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
                m_validEmployee.Add(employee);
            }

            return records;
        }

        /// <summary>
        /// Each call starts fresh: previous accepted employees and view rows are cleared and saving
        /// is disabled until this file has been validated.
        /// </summary>
        public void ImportFile(string fileName)
        {
            m_validEmployee.Clear();
            m_view.RequiresSave = false;
            m_view.Clear();
            try
            {
                EmployeeStreamImporter employeeImporter = new EmployeeStreamImporter();
                List<Employee> imports = new List<Employee>();
                // The file is opened read-only but shares read and write access, so it can still
                // be read while another process has it open for writing.
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    imports.AddRange(employeeImporter.Import(stream));
                }
                // Rows are shown sorted by payroll code, not in file order.
                foreach (Employee employee in imports.OrderBy(o => o.PayrollCode))
                {
                    IEnumerable<EmployeeImportRecord> records = Validate(employee);
                    m_view.AddEmployeeRecord(records.ToArray());
                }
                // Saving is offered only when at least one employee passed every check.
                m_view.RequiresSave = m_validEmployee.Any();
            }
            catch (Exception ex)
            {
                m_view.DisplayError("Error importing File: " + ex.Message, "Error");
            }
        }

        /// <summary>
        /// Creates the accepted employees inside one transaction scope, counting only those
        /// actually created.
        /// </summary>
        public void Save()
        {            
            int newEmployees = 0;
            using (var scope = TransactionScopeBuilder.CreateDefault())
            {
                foreach (var employee in m_validEmployee)
                {
                    // An employee whose payroll code already maps to an id is skipped without
                    // error and is not counted.
                    var id = m_payrollInterface.EmployeeCodeManager.EmployeeId(employee.PayrollCode);
                    if (id == Guid.Empty)
                    {
                        m_employeeManager.Create(employee);
                        // The classification is added with employee.Id as it stands after Create,
                        // so these calls must keep this order.
                        m_employeeManager.AddEmployeeClassification(employee.Id, employee.DefaultClassification);

                        // The number of standard working weeks to set up comes from site
                        // configuration.
                        m_calendarManager.InitialiseStandardWorkingWeek(employee, m_configuration.GetInt(SiteSettingConfigSwitches.StandardWorkingWeekCount));

                        // The payroll code is recorded against the new employee last, after the
                        // employee, classification and working weeks have been set up.
                        m_payrollInterface.EmployeeCodeManager.UpdateCode(employee.Id, employee.PayrollCode);
                        newEmployees++;
                    }
                }
                // Complete is reached only after every employee has been processed; an exception
                // before this leaves the scope without Complete and propagates out of Save,
                // skipping the reset and message below.
                scope.Complete();
            }

            m_view.RequiresSave = false;
            m_view.DisplayMessage(string.Format("Created {0} new employee records", newEmployees), "Import Complete");
        }

        /// <summary>
        /// Fills the lookup tables Validate searches; it appends to the lists, and salutations,
        /// states and superfunds use only the active codes of each kind.
        /// </summary>
        private void SetupValidationTables()
        {
            m_salutations.AddRange(m_codeManager.RetrieveActiveList(NonStaticCode.Salutation));
            m_state.AddRange(m_codeManager.RetrieveActiveList(NonStaticCode.State));
            m_superfunds.AddRange(m_codeManager.RetrieveActiveList(NonStaticCode.SuperFunds));
            m_workingHours.AddRange(m_workingHoursManager.RetrieveList());
            m_wageAward.AddRange(m_wageAwardManager.RetrieveList());
            m_employeeType.AddRange(m_employeeTypeManager.RetrieveActiveList());
            m_taxScale.AddRange(m_taxScaleManager.RetrieveList());
            m_calendars.AddRange(m_calendarManager.RetrieveCalendarList());
            // Only the sites for the configured group are loaded, so employees naming a site from
            // another group fail ValidateSite.
            m_sites.AddRange(m_areaManager.RetrieveSiteList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId)));
            foreach (var area in m_sites)
            {
                // Areas are cached per site id; ValidateArea looks them up by the SiteId that
                // ValidateSite sets.
                m_areas.Add(area.Id, new List<Area>(m_areaManager.RetrieveAreaList(area.Id)));
            }
        }

        /// <summary>
        /// Attaches this presenter, loads the lookup tables and shows the view; RemovePresenter
        /// runs whether loading or display returns normally or throws.
        /// </summary>
        public void Display()
        {
            m_view.AttachPresenter(this);
            try
            {
                m_view.RequiresSave = false;
                SetupValidationTables();
                m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }
    }
}
