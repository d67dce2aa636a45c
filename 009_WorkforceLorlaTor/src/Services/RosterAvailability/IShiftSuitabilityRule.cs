/*
 * Rates a roster's suitability for an employee classification on a payroll date and detail, also
 * given a replaceShift detail.
 */
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.RosterAvailability
{
   public interface IShiftSuitabilityRule
   {
      Suitability CheckSuitability(Roster roster, EmployeeTypeClassification classification, PayrollDate date, PayrollDetail detail, PayrollDetail replaceShift);
   }
}
