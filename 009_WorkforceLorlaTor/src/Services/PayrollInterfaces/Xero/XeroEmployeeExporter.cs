/*
 * Turns a sequence of employees into an XML document with an Employees root and returns it as a
 * UTF-8 stream. The constructor works out one statement text from the area description, and every
 * bank account node then reuses it. WriteXml checks each employee and skips anyone missing bank
 * details or a first or last name, recording one message per skip in the caller's collection. Each
 * accepted employee goes to EmployeeNode, which builds the person's fields in a fixed order and
 * nests the home address, tax declaration and bank account nodes. Optional values are left out
 * when they are empty, or for dates when they equal DateTime.MinValue.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using System.Xml;
using System.Xml.XPath;
using log4net;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Xero
{
    public class XeroEmployeeExporter : BaseXmlWriter
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(XeroEmployeeExporter));
        /// <summary>
        /// Set once in the constructor, holds at most 18 characters and is empty when no area is
        /// found for the group; BankAccountsNode writes it as StatementText only when it is not
        /// empty.
        /// </summary>
        private string mStatementText;

        public XeroEmployeeExporter(Guid groupId)
        {
            IAreaManager areaManager = IoC.Resolve<IAreaManager>();
            Area area = areaManager.Retrieve(groupId);
            if (area != null)
            {
                // Descriptions longer than 18 characters are cut to their first 18, so a
                // 25-character description keeps characters 0 to 17; shorter ones are copied
                // whole.
                if (area.Description.Length > 18)
                {
                    mStatementText = area.Description.Substring(0, 18);
                }
                else
                {
                    mStatementText = area.Description;
                }
            }
            else
            {
                mStatementText = string.Empty;
            }
        }

        /// <summary>
        /// The caller must pass a non-null messages collection, because each skipped employee adds
        /// to it; accepted employees produce no message.
        /// </summary>
        public Stream WriteXml(IEnumerable<Employee> employees, ItemCode ordinaryItemCode, Dictionary<PayrollCycle, Guid> payrollCalendarIds, ref Collection<PayrollMessage> messages)
        {
            // The inherited Clear runs before a fresh Employees element is built for this call.
            Clear();
            IXPathNavigable node = CreateElement("Employees");
            foreach (Employee employee in employees)
            {
                // The checks run in this order and stop at the first failure, so an employee
                // lacking both a bank account and a first name is reported only for the bank
                // details.
                if (String.IsNullOrEmpty(employee.BankStateBranch) || String.IsNullOrEmpty(employee.AccountName) || String.IsNullOrEmpty(employee.AccountNo))
                {
                    log.DebugFormat("Skipping {0} due to missing bank account details", employee);
                    PayrollMessage message = new PayrollMessage();
                    message.Employee = employee.ToString();
                    message.Message = "Skipped due to missing bank account details";
                    messages.Add(message);
                }
                else if (String.IsNullOrEmpty(employee.FirstName))
                {
                    log.DebugFormat("Skipping {0} due to missing first name", employee);
                    PayrollMessage message = new PayrollMessage();
                    message.Employee = employee.ToString();
                    message.Message = "Skipped due to missing first name";
                    messages.Add(message);
                }
                else if (String.IsNullOrEmpty(employee.LastName))
                {
                    log.DebugFormat("Skipping {0} due to missing last name", employee);
                    PayrollMessage message = new PayrollMessage();
                    message.Employee = employee.ToString();
                    message.Message = "Skipped due to missing last name";
                    messages.Add(message);
                }
                else
                {
                    AppendChild(node, EmployeeNode(employee, ordinaryItemCode, payrollCalendarIds));
                }
            }
            // The single-argument AppendChild runs after the loop, once every accepted Employee
            // child is already under the root.
            AppendChild(node);

            // The writer is flushed but not closed, because closing an XmlTextWriter would also
            // close the MemoryStream; the caller gets an open stream rewound to position 0.
            Stream s = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(s, UTF8Encoding.UTF8);
            Document.CreateNavigator().WriteSubtree(writer);
            writer.Flush();
            s.Position = 0;
            return s;
        }

        private IXPathNavigable EmployeeNode(Employee employee, ItemCode ordinaryItemCode, Dictionary<PayrollCycle, Guid> payrollCalendarIds)
        {
            IXPathNavigable node = CreateElement("Employee");

            if (!string.IsNullOrEmpty(employee.PayrollCode))
            {
                WriteWideString(node, "EmployeeID", employee.PayrollCode);
            }
            // Salutation must be non-null here, since its Description is read without a check.
            if (!String.IsNullOrEmpty(employee.Salutation.Description))
            {
                WriteWideString(node, "Title", employee.Salutation.Description);
            }
            WriteWideString(node, "FirstName", employee.FirstName);
            WriteWideString(node, "LastName", employee.LastName);
            // DateTime.MinValue stands for "no date"; other dates use yyyy-MM-dd, so 5 March 1980
            // becomes "1980-03-05".
            if (employee.DateOfBirth != DateTime.MinValue)
            {
                WriteWideString(node, "DateOfBirth", employee.DateOfBirth.ToString("yyyy-MM-dd"));
            }
            // Only a Sex value of 0 gives "F"; every other value gives "M", so Gender is always
            // written.
            if (employee.Sex == 0)
            {
                WriteWideString(node, "Gender", "F");
            }
            else
            {
                WriteWideString(node, "Gender", "M");
            }
            // HomeAddress is added only when at least one address line is present, so a suburb or
            // postcode on its own produces no address element.
            if (!String.IsNullOrEmpty(employee.Address1) || !String.IsNullOrEmpty(employee.Address2))
            {
                AppendChild(node, HomeAddressNode(employee));
            }
            if (!String.IsNullOrEmpty(employee.HomePhone))
            {
                WriteWideString(node, "Phone", employee.HomePhone);
            }
            if (!String.IsNullOrEmpty(employee.MobilePhone))
            {
                WriteWideString(node, "Mobile", employee.MobilePhone);
            }
            if (employee.StartDate != DateTime.MinValue)
            {
                WriteWideString(node, "StartDate", employee.StartDate.ToString("yyyy-MM-dd"));
            }
            if (!String.IsNullOrEmpty(employee.Email))
            {
                WriteWideString(node, "Email", employee.Email);
            }
            // Classification is written unconditionally, so DefaultClassification and its
            // WageClassification must be set for every exported employee.
            WriteWideString(node, "Classification", employee.DefaultClassification.WageClassification.Description);
            if (ordinaryItemCode != null)
            {
                WriteWideString(node, "OrdinaryEarningsRateID", (object)ordinaryItemCode.Id);
            }
            // PayrollCalendarID appears only when the employee's cycle is a key in the dictionary;
            // an employee whose cycle is missing just has no calendar element.
            if (payrollCalendarIds.ContainsKey(employee.PayrollCycle))
            {
                WriteWideString(node, "PayrollCalendarID", (object)payrollCalendarIds[employee.PayrollCycle]);
            }
            // TaxDeclaration is added only with a tax file number, so within this path the
            // matching check in TaxDeclarationNode always passes.
            if (!string.IsNullOrEmpty(employee.TaxFileNumber))
            {
                AppendChild(node, TaxDeclarationNode(employee));
            }
            // BankAccounts is always added; WriteXml has already rejected employees with an empty
            // BSB, account name or number, so those three fields are always present here.
            AppendChild(node, BankAccountsNode(employee));
            if (employee.TerminationDate != DateTime.MinValue)
            {
                WriteWideString(node, "TerminationDate", employee.TerminationDate.ToString("yyyy-MM-dd"));
            }
            return node;
        }

        private IXPathNavigable HomeAddressNode(Employee employee)
        {
            IXPathNavigable home = CreateElement("HomeAddress");
            if (!String.IsNullOrEmpty(employee.Address1))
            {
                WriteWideString(home, "AddressLine1", employee.Address1);
            }
            if (!String.IsNullOrEmpty(employee.Address2))
            {
                WriteWideString(home, "AddressLine2", employee.Address2);
            }
            if (!String.IsNullOrEmpty(employee.Suburb))
            {
                WriteWideString(home, "City", employee.Suburb);
            }
            if (!String.IsNullOrEmpty(employee.State.Description))
            {
                WriteWideString(home, "Region", employee.State.Description);
            }
            if (!String.IsNullOrEmpty(employee.Postcode))
            {
                WriteWideString(home, "PostalCode", employee.Postcode);
            }
            if (!String.IsNullOrEmpty(employee.CountryCode))
            {
                WriteWideString(home, "Country", employee.CountryCode);
            }
            return home;
        }

        private IXPathNavigable TaxDeclarationNode(Employee employee)
        {
            IXPathNavigable tax = CreateElement("TaxDeclaration");
            string employmentType = string.Empty;
            // Salary maps to FULLTIME like Fulltime does, and any WorkType id not listed here
            // falls through to LABOURHIRE.
            if (employee.WorkType.Id == (int)WorkTypeCode.Casual)
            {
                employmentType = "CASUAL";
            }
            else if(employee.WorkType.Id == (int)WorkTypeCode.Fulltime)
            {
                employmentType = "FULLTIME";
            }
            else if (employee.WorkType.Id == (int)WorkTypeCode.PartTime)
            {
                employmentType = "PARTTIME";
            }
            else if (employee.WorkType.Id == (int)WorkTypeCode.Salary)
            {
                employmentType = "FULLTIME";
            }
            else
            {
                employmentType = "LABOURHIRE";
            }
            WriteWideString(tax, "EmploymentBasis", employmentType);
            if (!String.IsNullOrEmpty(employee.TaxFileNumber))
            {
                WriteWideString(tax, "TaxFileNumber", employee.TaxFileNumber);
            }
            return tax;
        }

        private IXPathNavigable BankAccountsNode(Employee employee)
        {
            IXPathNavigable accounts = CreateElement("BankAccounts");
            IXPathNavigable account = CreateElement("BankAccount");
            if (!String.IsNullOrEmpty(mStatementText))
            {
                WriteWideString(account, "StatementText", mStatementText);
            }
            if (!String.IsNullOrEmpty(employee.AccountName))
            {
                WriteWideString(account, "AccountName", employee.AccountName);
            }
            if (!String.IsNullOrEmpty(employee.BankStateBranch))
            {
                WriteWideString(account, "BSB", employee.BankStateBranch);
            }
            if (!String.IsNullOrEmpty(employee.AccountNo))
            {
                WriteWideString(account, "AccountNumber", employee.AccountNo);
            }
            // The single account is marked as the remainder account.
            WriteWideString(account, "Remainder", "true");
            AppendChild(accounts, account);
            return accounts;
        }

        /// <summary>
        /// Returns an empty SuperMemberships element with no children.
        /// </summary>
        private IXPathNavigable SuperMembershipsNode(Employee employee)
        {
            return CreateElement("SuperMemberships");
        }
    }
}
