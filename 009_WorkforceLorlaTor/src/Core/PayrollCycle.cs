/*
 * Payroll periods: Default is 0, then Weekly, Fortnightly and Monthly take 1–3 implicitly.
 */
#pragma warning disable 1591
namespace Workforce.LorlaTor.Core
{
	public enum PayrollCycle
	{
		Default = 0,
		Weekly,
		Fortnightly,
		Monthly,
	}
}
