using System.Globalization;
using System.IO;
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    /// <summary>
    /// Writes employees for MYOB PowerPay: a tab-separated header, then per employee the employee code,
    /// surname, first name, address, suburb, postcode, phone, date of birth, start date, tax file
    /// number, location code and department code (of the default area). Employees without a code are
    /// left out with a message.
    /// </summary>
    public class MyobPowerPayEmployeeExporter
    {
        #region Private Variables
        private const string DateFormat = "dd/MM/yyyy";
        private IPayrollInterface m_payrollInterface;
        private List<PayrollMessage> m_messages = new List<PayrollMessage>();
        #endregion

        #region Constructor
        public MyobPowerPayEmployeeExporter(IPayrollInterface payrollInterface)
        {
            if (payrollInterface == null)
                throw new ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;
        }
        #endregion

        #region Employee General
        private static string WriteEmployeeHeader()
        {
            return "Employee Code\tSurname\tFirst Name\tAddress 1\tAddress 2\tSuburb\tPostcode\tPhone\tDate of Birth\tStart Date\tTax File Number\tLocation Code\tDepartment Code";
        }

        private string WriteEmployeeDetail(string code, Employee employee)
        {
            var fields = new List<string>();
            fields.Add(code);
            fields.Add(employee.LastName);
            fields.Add(employee.FirstName);
            fields.Add(employee.Address1);
            fields.Add(employee.Address2);
            fields.Add(employee.Suburb);
            fields.Add(employee.Postcode);
            fields.Add(string.IsNullOrEmpty(employee.HomePhone) ? employee.MobilePhone : employee.HomePhone);
            fields.Add(FormatDate(employee.DateOfBirth));
            fields.Add(FormatDate(employee.StartDate));
            fields.Add(employee.TaxFileNumber);
            fields.Add(m_payrollInterface.LocationCodeManager.LocationCode(employee.DefaultArea.SiteId));
            fields.Add(m_payrollInterface.DepartmentCodeManager.DepartmentCode(employee.DefaultArea.Id).Code);
            return string.Join("\t", fields);
        }

        private static string FormatDate(DateTime date)
        {
            return date == DateTime.MinValue ? string.Empty : date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }
        #endregion

        #region Export Employees

        public void ExportEmployee(Stream output, IEnumerable<Employee> employees)
        {
            m_messages.Clear();

            using (StreamWriter sw = new StreamWriter(output))
            {
                sw.WriteLine(WriteEmployeeHeader());

                foreach (Employee employee in employees)
                {
                    string code = m_payrollInterface.EmployeeCodeManager.EmployeeCode(employee.Id);
                    if (string.IsNullOrEmpty(code))
                    {
                        m_messages.Add(new PayrollMessage("Failed to export due to missing Employee Code", employee.ToString()));
                        continue;
                    }

                    sw.WriteLine(WriteEmployeeDetail(code, employee));
                }
            }
        }

        public IEnumerable<PayrollMessage> Messages
        {
            get { return m_messages; }
        }

        #endregion
    }
}
