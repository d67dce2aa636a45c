using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Services.Imports.Employees.WageEasy
{
    /// <summary>
    /// One employee as read from a WageEasy payroll database. PayRateKey maps each of the
    /// employee's WageEasy pay rate keys to its amount: the default department's rate first, then
    /// any other rates of an hourly employee.
    /// </summary>
    public class EmployeeWageEasyImportRecord
    {
        public EmployeeWageEasyImportRecord()
        {
            EmployeeNo = string.Empty;
            Title = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Gender = string.Empty;
            HomeAddress = string.Empty;
            HomeCity = string.Empty;
            HomeState = string.Empty;
            HomePostcode = string.Empty;
            Phone = string.Empty;
            PhoneDescription = string.Empty;
            EmailAddress = string.Empty;
            PayPeriodDescription = string.Empty;
            AwardKey = string.Empty;
            DepartmentNo = string.Empty;
            Birthday = DateTime.MinValue;
            EmploymentDate = DateTime.MinValue;
            TerminateDate = DateTime.MinValue;
            PayRateKey = new Dictionary<string, decimal>();
        }

        /// <summary>
        /// WageEasy's own id of the employee row.
        /// </summary>
        public int Id { get; set; }
        public string EmployeeNo { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime Birthday { get; set; }
        public string Gender { get; set; }
        public string HomeAddress { get; set; }
        public string HomeCity { get; set; }
        public string HomeState { get; set; }
        public string HomePostcode { get; set; }
        public string Phone { get; set; }
        public string PhoneDescription { get; set; }
        public string EmailAddress { get; set; }
        public DateTime EmploymentDate { get; set; }
        public DateTime TerminateDate { get; set; }
        public string PayPeriodDescription { get; set; }
        public decimal PayRateAmount { get; set; }
        public Dictionary<string, decimal> PayRateKey { get; private set; }
        public string AwardKey { get; set; }
        public string DepartmentNo { get; set; }
        public bool IsSalaried { get; set; }
    }
}
