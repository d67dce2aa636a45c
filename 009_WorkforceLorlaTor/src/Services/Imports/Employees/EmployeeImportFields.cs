/*
 * Declares the upper-case field keys used when importing employee records, as public string
 * constants in one static class, so import code can name each key by a member rather than a
 * literal.
 */
namespace Workforce.LorlaTor.Services.Imports.Employees
{
    /// <summary>
    /// These are const, so their values are copied into every assembly that uses them at compile
    /// time; changing one means rebuilding those assemblies too.
    /// </summary>
    public static class EmployeeImportFields
    {
        /// <summary>
        /// EMPLOYEES and EMPLOYEE differ only by the final S, as do WAGERATES and WAGERATE below,
        /// so take care not to swap them.
        /// </summary>
        public const string Employees = "EMPLOYEES";
        public const string Employee = "EMPLOYEE";
        public const string EmployeeCode = "EMPLOYEECODE";
        public const string SiteCode = "SITECODE";
        public const string DefaultArea = "DEFAULTAREA";
        public const string Salutation = "SALUTATION";
        public const string FirstName = "FIRSTNAME";
        public const string LastName = "LASTNAME";
        /// <summary>
        /// The value is DOB rather than the member name spelled out, so searching the keys for
        /// DATEOFBIRTH will not find it.
        /// </summary>
        public const string DateOfBirth = "DOB";
        public const string Gender = "GENDER";
        public const string Address1 = "ADDRESS1";
        public const string Address2 = "ADDRESS2";
        public const string Suburb = "SUBURB";
        public const string State = "STATE";
        public const string Postcode = "POSTCODE";
        public const string PhoneHome = "PHONEHOME";
        public const string PhoneMobile = "PHONEMOBILE";
        public const string Email = "EMAIL";
        public const string ContactName = "CONTACTNAME";
        public const string ContactPhone = "CONTACTPHONE";
        public const string SalaryWeeklyAmount = "SALARYWEEKLYAMOUNT";
        public const string StartDate = "STARTDATE";
        public const string PreferredHours = "PREFERREDHOURS";
        public const string PayrollReporting = "PAYROLLREPORTING";
        public const string LimitByArea = "LIMITBYAREA";
        public const string Comments = "COMMENTS";
        public const string WorkingHours = "WORKINGHOURS";
        public const string TerminationDate = "TERMINATIONDATE";       
        public const string PayrollCycle = "PAYROLLCYCLE";
        public const string EmployeeType = "EMPLOYEETYPE";
        public const string WageRates = "WAGERATES";
        public const string WageRate = "WAGERATE";
        public const string SuperFund = "SUPERFUND";
        public const string MemberNumber = "MEMBERNUMBER";
        public const string TaxFileNumber = "TAXFILENUMBER";
        public const string Calendar = "CALENDAR";   
    }
}
