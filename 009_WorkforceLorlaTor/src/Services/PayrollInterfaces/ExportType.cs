/*
 * Export kinds run from None to Locations (0 to 4), with many alias names.
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
   public enum ExportType
   {
      None,
      Payroll,
      Employees,
      Departments,
      Locations,

      // Names the export screens use for the same exports.
      Invalid = None,
      /// <summary>
      /// Seven names equal Payroll (1), Employees (2) has three, and Departments and Locations have
      /// two each; comparing values cannot tell aliases apart.
      /// </summary>
      PAYROLL = Payroll,
      PayrollProcess = Payroll,
      WageEasyPayroll = Payroll,
      Gross = Payroll,
      Export = Payroll,
      Live = Payroll,
      Processed = Payroll,
      EMPLOYEES = Employees,
      Employee = Employees,
      EmployeeLoad = Employees,
      Department = Departments,
      MyobPowerPayDepartment = Departments,
      Location = Locations,
      MyobPowerPayLocation = Locations
   }
}
