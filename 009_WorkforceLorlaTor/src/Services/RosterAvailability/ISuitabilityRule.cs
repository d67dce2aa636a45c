using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.RosterAvailability
{
   /// <summary>
   /// Manages the availability of employees to a roster.
   /// </summary>
   public interface ISuitabilityRule
   { 
      /// <summary>
      /// Checks the Suitability of employee class for a specific roster, given a payroll date
      /// </summary>
      /// <param name="roster">Roster to check the suitability of an employee</param>
      /// <param name="classification">Employee class</param>
      /// <param name="date">Payroll date to check</param>
      /// <returns>Indicator specifying the suitability of an employee class for a roster</returns>
      Suitability CheckSuitability(Roster roster, EmployeeTypeClassification classification, PayrollDate date);
   }
}
