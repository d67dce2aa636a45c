/*
 * Import kinds; DoNotImport equals None (0) and PayrollAdjustments equals Payroll (2).
 */
namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
   public enum ImportType
   {
      None,
      ItemCodes,
      Payroll,

      DoNotImport = None,
      PayrollAdjustments = Payroll
   }
}
