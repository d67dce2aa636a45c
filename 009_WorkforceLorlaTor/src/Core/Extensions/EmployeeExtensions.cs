using System;
using System.Collections.Generic;
using log4net;

using Workforce.LorlaTor.Core;
using Xero.NetStandard.OAuth2.Model.PayrollAu;
using Employee = Workforce.LorlaTor.Core.Employee;

namespace Workforce.LorlaTor.Core.Extensions
{
    public static class EmployeeExtensions
    {

        static readonly ILog _log = LogManager.GetLogger(typeof(EmployeeExtensions));

        #region Xero Pay

        public static Xero.NetStandard.OAuth2.Model.PayrollAu.Employee ToXeroEmployee(this Employee employee,
                                                                            ItemCode ordinaryItemCode, Dictionary<PayrollCycle, Guid> payrollCalendarIds, string statementText)
        {

            // MIN + ID
            var xeroEmployee =  new Xero.NetStandard.OAuth2.Model.PayrollAu.Employee();

            if (!string.IsNullOrEmpty( employee.PayrollCode))
                xeroEmployee.EmployeeID = new Guid(employee.PayrollCode);

            if (!string.IsNullOrEmpty(employee.Salutation.Description))
                xeroEmployee.Title = employee.Salutation.Description;

            xeroEmployee.FirstName = employee.FirstName;
            xeroEmployee.LastName = employee.LastName;

            if (employee.DateOfBirth != DateTime.MinValue) xeroEmployee.DateOfBirth = employee.DateOfBirth;
            if (employee.Sex == 0)
                xeroEmployee.Gender = Xero.NetStandard.OAuth2.Model.PayrollAu.Employee.GenderEnum.F;
            else
                xeroEmployee.Gender = Xero.NetStandard.OAuth2.Model.PayrollAu.Employee.GenderEnum.M;
            
            //addressline1, city, region, country, postalcode
            if ( !string.IsNullOrEmpty(employee.Address1) || !string.IsNullOrEmpty( employee.Address2 ) )
                {
                    xeroEmployee.HomeAddress = new HomeAddress();
                    if ( !string.IsNullOrEmpty( employee.Address1))
                        xeroEmployee.HomeAddress.AddressLine1 = employee.Address1;

                    if (!string.IsNullOrEmpty(employee.Address2))
                        xeroEmployee.HomeAddress.AddressLine2 = employee.Address2;

                    if (!string.IsNullOrEmpty(employee.Suburb))
                        xeroEmployee.HomeAddress.City = employee.Suburb;


                    if (!string.IsNullOrEmpty(employee.State.Description))
                        xeroEmployee.HomeAddress.Region = EnumHelper<Xero.NetStandard.OAuth2.Model.PayrollAu.State>.GetValueFromMemberAttribute(employee.State.Description.ToUpper());
                        

                    if (!string.IsNullOrEmpty(employee.Postcode))
                        xeroEmployee.HomeAddress.PostalCode = employee.Postcode;

                    if (!string.IsNullOrEmpty(employee.CountryCode))
                        xeroEmployee.HomeAddress.Country = employee.CountryCode;
                }
                

            //phonenumber, mobile
            if (!string.IsNullOrEmpty(employee.HomePhone)) xeroEmployee.Phone = employee.HomePhone;
            if (!string.IsNullOrEmpty(employee.MobilePhone)) xeroEmployee.Mobile = employee.MobilePhone;

            if (employee.StartDate != DateTime.MinValue) xeroEmployee.StartDate = employee.StartDate;

            //email
            if (!string.IsNullOrEmpty(employee.Email))
                xeroEmployee.Email = employee.Email;

            //xero only has default, but we map to ordinary..
            xeroEmployee.Classification = employee.DefaultClassification.WageClassification.Description;

                if (ordinaryItemCode != null)
                    xeroEmployee.OrdinaryEarningsRateID = ordinaryItemCode.Id;
  


                if (payrollCalendarIds.ContainsKey(employee.PayrollCycle))
                    xeroEmployee.PayrollCalendarID = payrollCalendarIds[employee.PayrollCycle];



            // if we pass this a blank string for tfn it will BlankTaxFileNumberReason = NoTFN even if we have tfn..
            if (!string.IsNullOrEmpty(employee.TaxFileNumber))
            {
                xeroEmployee.TaxDeclaration = new TaxDeclaration() { TaxFileNumber = employee.TaxFileNumber };
                if (employee.WorkType.Id == (int)WorkTypeCode.Casual )
                    xeroEmployee.TaxDeclaration.EmploymentBasis = EmploymentBasis.CASUAL;
                else if (employee.WorkType.Id == (int)WorkTypeCode.Fulltime)
                    xeroEmployee.TaxDeclaration.EmploymentBasis = EmploymentBasis.FULLTIME;
                else if (employee.WorkType.Id == (int)WorkTypeCode.PartTime)
                    xeroEmployee.TaxDeclaration.EmploymentBasis = EmploymentBasis.PARTTIME;
                else if (employee.WorkType.Id == (int)WorkTypeCode.Salary)
                    xeroEmployee.TaxDeclaration.EmploymentBasis = EmploymentBasis.FULLTIME;
                else
                    xeroEmployee.TaxDeclaration.EmploymentBasis = EmploymentBasis.LABOURHIRE;
            }
            // Bank Account
            if (!string.IsNullOrEmpty(employee.AccountName) && !string.IsNullOrEmpty(employee.BankStateBranch)
                && !string.IsNullOrEmpty(employee.AccountNo))
            {
                var bankAccount = new BankAccount();
                if (!string.IsNullOrEmpty(statementText))
                    bankAccount.StatementText = statementText;

                if (!string.IsNullOrEmpty(employee.AccountName))
                    bankAccount.AccountName = employee.AccountName;

                if (!string.IsNullOrEmpty(employee.BankStateBranch))
                    bankAccount.BSB = employee.BankStateBranch;

                if (!string.IsNullOrEmpty(employee.AccountNo))
                    bankAccount.AccountNumber = employee.AccountNo;

                // remainder is only one we support.
                bankAccount.Remainder = true;

                xeroEmployee.BankAccounts = new List<BankAccount>();
                xeroEmployee.BankAccounts.Add(bankAccount);
            }

            if (employee.TerminationDate != DateTime.MinValue)
                xeroEmployee.TerminationDate = employee.TerminationDate;

            return xeroEmployee;

        }
        #endregion
    }
}
