using System;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.RosterAvailability
{
	/// <summary>
	/// Takes into account the employee record that certain employees may only be rostered into certain areas
	/// </summary>
	public class EmployeeAreaSuitabilityRule : ISuitabilityRule
	{
		public Suitability CheckSuitability(Roster roster, EmployeeTypeClassification classification, PayrollDate date)
		{
			// if the employee is not limited by area it's OK
			Suitability s = null;
			if (date.PayrollEmployee.Employee != null) {
				if (date.PayrollEmployee.Employee.LimitByArea) {
					// check if the area(s) they are allowed to work in matches the current roster area
					if (!date.PayrollEmployee.Employee.EmployeeArea.Contains(roster.Area.Id)) {
						s = new Suitability();
						s.Code = EmployeeSuitability.InvalidAreaEmployee;
					}
				}
			}

			return s; // null for suitable pass, Suitability object for fail
		}
	}
}
