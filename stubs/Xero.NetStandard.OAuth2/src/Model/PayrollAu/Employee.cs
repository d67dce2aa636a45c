/*
 * Stand-in for the Xero.NetStandard.OAuth2 SDK (not served by NuGet here): a Payroll (AU)
 * employee, with the fields EmployeeExtensions.ToXeroEmployee fills in.
 */
using System;
using System.Collections.Generic;

namespace Xero.NetStandard.OAuth2.Model.PayrollAu
{
    public class Employee
    {
        public enum GenderEnum
        {
            N = 1,
            M = 2,
            F = 3,
            I = 4
        }

        public Guid? EmployeeID { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public GenderEnum? Gender { get; set; }
        public HomeAddress HomeAddress { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public DateTime? StartDate { get; set; }
        public string Email { get; set; }
        public string Classification { get; set; }
        public Guid? OrdinaryEarningsRateID { get; set; }
        public Guid? PayrollCalendarID { get; set; }
        public TaxDeclaration TaxDeclaration { get; set; }
        public List<BankAccount> BankAccounts { get; set; }
        public DateTime? TerminationDate { get; set; }
    }
}
