/*
 * An employee: personal and contact details, payroll details, the employee types and wage
 * classifications the employee may work as, and the areas, cards and standard week that belong to
 * the employee. A new employee starts with empty parts (codes, area, working hours, grace period,
 * visa and users), so callers can read their Ids and descriptions without null checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Workforce.LorlaTor.Core
{
    public class Employee
    {
        #region Constructors

        public Employee()
        {
            PayrollCode = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            GivenName = string.Empty;
            Address1 = string.Empty;
            Address2 = string.Empty;
            Suburb = string.Empty;
            Postcode = string.Empty;
            CountryCode = string.Empty;
            HomePhone = string.Empty;
            MobilePhone = string.Empty;
            Email = string.Empty;
            ContactName = string.Empty;
            ContactPhone = string.Empty;
            TaxFileNumber = string.Empty;
            BankStateBranch = string.Empty;
            AccountName = string.Empty;
            AccountNo = string.Empty;
            PayMethod = string.Empty;
            MemberNumber = string.Empty;
            Comments = string.Empty;

            Salutation = new BaseCode();
            State = new BaseCode();
            Superfund = new BaseCode();
            WorkType = new WorkType();
            WageAward = new WageAward();
            WorkingHours = new WorkingHours();
            TaxScale = new TaxScale();
            GracePeriod = new GracePeriod();
            DefaultArea = new Area();
            Visa = new EmployeeVisa();
            SecurityUser = new SecurityUser();
            PointOfSaleUser = new PointOfSaleUser();

            EmployeeTypeClassification = new List<EmployeeTypeClassification>();
            EmployeeArea = new List<Guid>();
            Cards = new List<string>();
            EmployeeStandardWeek = new List<EmployeeStandardWeek>();
        }

        public Employee(Guid id) : this()
        {
            Id = id;
        }

        #endregion

        #region Properties

        public Guid Id { get; set; }
        public Guid GroupId { get; set; }
        public string PayrollCode { get; set; }

        public ICode Salutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// The given name as the payroll knows it; FirstName is the name used at work.
        /// </summary>
        public string GivenName { get; set; }

        /// <summary>
        /// EmployeeSexType.Female (0) or EmployeeSexType.Male (1).
        /// </summary>
        public int Sex { get; set; }

        public DateTime DateOfBirth { get; set; }

        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Suburb { get; set; }
        public ICode State { get; set; }
        public string Postcode { get; set; }
        public string CountryCode { get; set; }
        public string HomePhone { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public string ContactName { get; set; }
        public string ContactPhone { get; set; }
        public bool CanReceiveEmail { get; set; }
        public bool CanReceiveSms { get; set; }

        public DateTime StartDate { get; set; }

        /// <summary>
        /// DateTime.MinValue while the employee is not terminated.
        /// </summary>
        public DateTime TerminationDate { get; set; }

        public EmploymentStatus EmployeeStatusCode { get; set; }

        public WorkType WorkType { get; set; }

        public WageAward WageAward { get; set; }
        public WorkingHours WorkingHours { get; set; }
        public double PreferredHours { get; set; }
        public decimal SalaryWeeklyAmount { get; set; }

        /// <summary>
        /// The weekly salary spread over the working hours' default hours per week, or 0 when
        /// those hours are not set.
        /// </summary>
        public decimal SalaryHourlyRate
        {
            get
            {
                if (WorkingHours == null || WorkingHours.DefaultHoursPerWeek <= 0)
                    return 0m;

                return SalaryWeeklyAmount / (decimal)WorkingHours.DefaultHoursPerWeek;
            }
        }

        public PayrollReporting PayrollReporting { get; set; }
        public PayrollCycle PayrollCycle { get; set; }
        public bool PayrollExtras { get; set; }
        public string TaxFileNumber { get; set; }
        public TaxScale TaxScale { get; set; }
        public ICode Superfund { get; set; }
        public string MemberNumber { get; set; }
        public string PayMethod { get; set; }
        public string BankStateBranch { get; set; }
        public string AccountName { get; set; }
        public string AccountNo { get; set; }

        public Guid CalendarId { get; set; }
        public Guid OverrideEntitlementCode { get; set; }
        public GracePeriod GracePeriod { get; set; }
        public EmployeeVisa Visa { get; set; }
        public string Comments { get; set; }

        public bool OverrideFingerprint { get; set; }
        public bool IntegratedPointOfSale { get; set; }
        public bool IsAlwaysAvailable { get; set; }
        public PointOfSaleUser PointOfSaleUser { get; set; }
        public SecurityUser SecurityUser { get; set; }

        public Area DefaultArea { get; set; }

        /// <summary>
        /// When set, the employee may only be rostered in the areas listed in EmployeeArea.
        /// </summary>
        public bool LimitByArea { get; set; }

        /// <summary>
        /// Ids of the areas the employee may work in.
        /// </summary>
        public List<Guid> EmployeeArea { get; private set; }

        /// <summary>
        /// Card numbers held by the employee.
        /// </summary>
        public List<string> Cards { get; private set; }

        public List<EmployeeStandardWeek> EmployeeStandardWeek { get; private set; }

        public List<EmployeeTypeClassification> EmployeeTypeClassification { get; private set; }

        /// <summary>
        /// The classification marked as the first one, or null when there is none.
        /// </summary>
        public EmployeeTypeClassification DefaultClassification
        {
            get { return EmployeeTypeClassification.FirstOrDefault(o => o.IsFirst); }
        }

        /// <summary>
        /// The age today.
        /// </summary>
        public int Age
        {
            get { return CalculateAge(DateTime.Today); }
        }

        /// <summary>
        /// The last day the employee can work: the termination date, or the day the visa runs out
        /// (ExpiryMonths after the start date) when that is earlier; DateTime.MaxValue when neither
        /// applies.
        /// </summary>
        public DateTime ExpiryDate
        {
            get
            {
                DateTime result = DateTime.MaxValue;

                if (TerminationDate != DateTime.MinValue)
                    result = TerminationDate;

                if (Visa != null && Visa.ExpiryMonths > 0 && StartDate != DateTime.MinValue)
                {
                    DateTime visaExpiry = StartDate.AddMonths(Visa.ExpiryMonths);
                    if (visaExpiry < result)
                        result = visaExpiry;
                }

                return result;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Whole years from the date of birth to the given date.
        /// </summary>
        public int CalculateAge(DateTime onDate)
        {
            int age = onDate.Year - DateOfBirth.Year;
            if (onDate.Date < DateOfBirth.Date.AddYears(age))
                age--;

            return age;
        }

        /// <summary>
        /// True when a birthday falls from startDate to endDate, both days included. A birthday on
        /// 29 February falls on 28 February in other years.
        /// </summary>
        public bool IsBirthdayInRange(DateTime startDate, DateTime endDate)
        {
            if (DateOfBirth == DateTime.MinValue)
                return false;

            for (int year = startDate.Year; year <= endDate.Year; year++)
            {
                if (year <= DateOfBirth.Year)
                    continue;

                DateTime birthday = DateOfBirth.Date.AddYears(year - DateOfBirth.Year);
                if (birthday >= startDate.Date && birthday <= endDate.Date)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True when the employee is paid in the given payroll cycle; an employee on the default
        /// cycle is paid in the cycle that is the default one.
        /// </summary>
        public bool IsValidPayrollCycle(PayrollCycle payrollCycle, bool isDefaultCycle)
        {
            return PayrollCycle == payrollCycle || (isDefaultCycle && PayrollCycle == PayrollCycle.Default);
        }

        /// <summary>
        /// True when a shift auction can reach the employee by e-mail or SMS.
        /// </summary>
        public bool CanNotifiyAboutShiftAuction()
        {
            return (CanReceiveEmail && !string.IsNullOrEmpty(Email)) ||
                   (CanReceiveSms && !string.IsNullOrEmpty(MobilePhone));
        }

        /// <summary>
        /// The name as "LastName, FirstName".
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}, {1}", LastName, FirstName);
        }

        #endregion
    }
}
