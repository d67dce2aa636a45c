using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Services.Imports.Employees
{
    /// <summary>
    /// One employee as read from an import source (a delimited file or a database query), before
    /// EmployeeConverter turns it into an Employee. Descriptions name the Workforce records
    /// (area, state, employee type...) that the converter looks up. ErrorMessage holds the
    /// problem found with the record when it was saved.
    /// </summary>
    public class EmployeeImportRecord
    {
        public EmployeeImportRecord()
        {
            EmployeeCode = string.Empty;
            SiteCode = string.Empty;
            DefaultAreaDescription = string.Empty;
            Salutation = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Gender = string.Empty;
            DateOfBirth = DateTime.MinValue;
            Address1 = string.Empty;
            Address2 = string.Empty;
            Suburb = string.Empty;
            PostCode = string.Empty;
            StateDescription = string.Empty;
            PhoneHome = string.Empty;
            PhoneMobile = string.Empty;
            Email = string.Empty;
            ContactName = string.Empty;
            ContactPhone = string.Empty;
            StartDate = DateTime.MinValue;
            PayrollReportingDescription = string.Empty;
            LimitByArea = true;
            Comments = string.Empty;
            WorkingHoursDescription = string.Empty;
            TerminationDate = DateTime.MinValue;
            PayrollCycleDescription = string.Empty;
            EmployeeTypeDescription = string.Empty;
            WageRates = new List<decimal>();
            SuperFundDescription = string.Empty;
            MemberNumber = string.Empty;
            TaxFileNumber = string.Empty;
            CalendarDescription = string.Empty;
            ErrorMessage = string.Empty;
        }

        public string EmployeeCode { get; set; }
        public string SiteCode { get; set; }
        public string DefaultAreaDescription { get; set; }
        public string Salutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Gender { get; set; }
        public DateTime DateOfBirth { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Suburb { get; set; }
        public string PostCode { get; set; }
        public string StateDescription { get; set; }
        public string PhoneHome { get; set; }
        public string PhoneMobile { get; set; }
        public string Email { get; set; }
        public string ContactName { get; set; }
        public string ContactPhone { get; set; }
        public decimal SalaryWeeklyAmount { get; set; }
        public DateTime StartDate { get; set; }
        public decimal PreferredHours { get; set; }
        public string PayrollReportingDescription { get; set; }
        public bool LimitByArea { get; set; }

        /// <summary>
        /// False when the source gave no LIMITBYAREA value, so an existing employee keeps theirs.
        /// </summary>
        public bool LimitByAreaSpecified { get; set; }
        public string Comments { get; set; }
        public string WorkingHoursDescription { get; set; }
        public DateTime TerminationDate { get; set; }
        public string PayrollCycleDescription { get; set; }
        public string EmployeeTypeDescription { get; set; }

        /// <summary>
        /// The employee's wage rates: the first is the default classification's, the others are
        /// extra classifications.
        /// </summary>
        public IEnumerable<decimal> WageRates { get; set; }
        public string SuperFundDescription { get; set; }
        public string MemberNumber { get; set; }
        public string TaxFileNumber { get; set; }
        public string CalendarDescription { get; set; }
        public string ErrorMessage { get; set; }
    }
}
