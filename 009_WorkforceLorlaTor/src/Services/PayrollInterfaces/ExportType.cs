namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
   public enum ExportType
   {
      None,
      Payroll,
      Employees,
      Departments,
      Locations
   }
}
