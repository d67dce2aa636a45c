using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.MyobAccountRight
{
    /// <summary>
    /// Writes employee cards as a MYOB AccountRight import file: a tab-separated header, then per
    /// employee the last and first name, card id (employee code), card status, address, phone, email,
    /// gender, birth, start and termination dates (dd/MM/yyyy, empty when not set) and tax file
    /// number. Employees without a code are left out with a message.
    /// </summary>
    public class MyobAccountRightEmployeeExporter
    {
        private const string Header = "Co./Last Name\tFirst Name\tCard ID\tCard Status\tAddr 1 - Line 1\t- Line 2\t- City\t- State\t- Postcode\t- Phone No. 1\t- Phone No. 2\t- Email\tGender\tBirth Date\tStart Date\tTermination Date\tTax File Number";
        private const string DateFormat = "dd/MM/yyyy";

        private readonly IPayrollInterface m_payrollInterface;
        private readonly List<PayrollMessage> m_messages = new List<PayrollMessage>();

        public MyobAccountRightEmployeeExporter(IPayrollInterface payrollInterface)
        {
            if (payrollInterface == null)
                throw new ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;
        }

        public IEnumerable<PayrollMessage> Messages
        {
            get { return m_messages; }
        }

        public void ExportEmployee(Stream output, IEnumerable<Employee> employees)
        {
            m_messages.Clear();

            using (var writer = new StreamWriter(output))
            {
                writer.WriteLine(Header);

                foreach (Employee employee in employees)
                {
                    string code = m_payrollInterface.EmployeeCodeManager.EmployeeCode(employee.Id);
                    if (string.IsNullOrEmpty(code))
                    {
                        m_messages.Add(new PayrollMessage("Failed to export due to missing Employee Code", employee.ToString()));
                        continue;
                    }

                    writer.WriteLine(string.Join("\t", new string[]
                                                           {
                                                               employee.LastName,
                                                               employee.FirstName,
                                                               code,
                                                               employee.EmployeeStatusCode == EmploymentStatus.Terminated ? "Inactive" : "Active",
                                                               employee.Address1,
                                                               employee.Address2,
                                                               employee.Suburb,
                                                               employee.State == null ? string.Empty : employee.State.Description,
                                                               employee.Postcode,
                                                               employee.HomePhone,
                                                               employee.MobilePhone,
                                                               employee.Email,
                                                               employee.Sex == 0 ? "Female" : "Male",
                                                               FormatDate(employee.DateOfBirth),
                                                               FormatDate(employee.StartDate),
                                                               FormatDate(employee.TerminationDate),
                                                               employee.TaxFileNumber
                                                           }));
                }
            }
        }

        private static string FormatDate(DateTime date)
        {
            return date == DateTime.MinValue ? string.Empty : date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }
    }
}
