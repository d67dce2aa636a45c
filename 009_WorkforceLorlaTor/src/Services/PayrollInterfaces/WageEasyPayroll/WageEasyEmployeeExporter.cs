/*
 * Writes employees for loading into WageEasy as comma-separated lines: code, surname, first name,
 * address, suburb, postcode, phone, date of birth, start date, termination date, tax file number
 * and the department code of the default area. Dates are dd/MM/yyyy, empty when not set.
 * Disposing the writer closes the output stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll
{
    public class WageEasyEmployeeExporter
    {
        private const string DateFormat = "dd/MM/yyyy";

        private readonly IPayrollInterface m_payrollInterface;

        public WageEasyEmployeeExporter(IPayrollInterface payrollInterface)
        {
            if (payrollInterface == null)
                throw new ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;
        }

        public void Export(Stream output, IEnumerable<Employee> employees)
        {
            using (var writer = new StreamWriter(output))
            {
                foreach (Employee employee in employees)
                {
                    var fields = new List<string>();
                    fields.Add(m_payrollInterface.EmployeeCodeManager.EmployeeCode(employee.Id));
                    fields.Add(employee.LastName);
                    fields.Add(employee.FirstName);
                    fields.Add(employee.Address1);
                    fields.Add(employee.Address2);
                    fields.Add(employee.Suburb);
                    fields.Add(employee.Postcode);
                    fields.Add(string.IsNullOrEmpty(employee.HomePhone) ? employee.MobilePhone : employee.HomePhone);
                    fields.Add(FormatDate(employee.DateOfBirth));
                    fields.Add(FormatDate(employee.StartDate));
                    fields.Add(FormatDate(employee.TerminationDate));
                    fields.Add(employee.TaxFileNumber);
                    fields.Add(m_payrollInterface.DepartmentCodeManager.DepartmentCode(employee.DefaultArea.Id).Code);

                    writer.WriteLine(string.Join(",", fields));
                }
            }
        }

        private static string FormatDate(DateTime date)
        {
            return date == DateTime.MinValue ? string.Empty : date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }
    }
}
