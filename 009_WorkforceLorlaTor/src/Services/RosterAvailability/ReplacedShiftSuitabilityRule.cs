using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.RosterAvailability
{
	/// <summary>
	/// Checks to see if the candidate's employee type matches the shift they are being rostered in to
	/// </summary>
	public class ReplacedShiftSuitabilityRule
	{
		/// <summary>
		/// Checks the suitability.
		/// </summary>
		/// <returns>
		/// Suitability or null if suitable
		/// </returns>
		/// <param name='classification'>
		/// Classification.
		/// </param>
		/// <param name='replaceShift'>
		/// Replace shift.
		/// </param>
		public Suitability CheckSuitability(EmployeeTypeClassification classification, PayrollDetail replaceShift)
		{
			Suitability s = null;

			// only check employee's classification against the roster shift if there is a replacee
			if (replaceShift != null) {
				// when we replace there's an extra check when doing an extra, we need to make sure their classification
				// of both shifts are the same eg. Team Leader1 & Team Leader 1
				if (classification.EmployeeType.Id != replaceShift.EmployeeTypeId) {
					s = new Suitability();
					// check if wage rate id's are the same too
					if (classification.WageClassification.Id == replaceShift.WageClassificationId) {
						s.Code = EmployeeSuitability.InvalidEmployeeTypeWageRatesMatch;
					}
					else {
						s.Code = EmployeeSuitability.InvalidEmployeeType;
					}
				}
			}
			return s;
		}
	}
}
