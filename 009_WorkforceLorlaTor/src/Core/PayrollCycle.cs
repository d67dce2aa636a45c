/*
 * Payroll periods: Default is 0, then Weekly, Fortnightly and Monthly take 1–3 implicitly, and
 * Daily, TwiceWeekly, TwiceMonthly and Every4Weeks follow as 4–7. The other names are those the
 * payroll export screens show for the same periods; each offers three periods read from the
 * PayrollCycle site setting, in the order weekly, fortnightly, monthly (or four weekly).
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
		Daily,
		TwiceWeekly,
		TwiceMonthly,
		Every4Weeks,

		Unknown = Default,

		WEEKLY = Weekly,
		WeeklyCycle = Weekly,
		Week1 = Weekly,
		Employee = Weekly,

		FORTNIGHTLY = Fortnightly,
		FortNightly = Fortnightly,
		Fortnight = Fortnightly,
		FortnightlyCycle = Fortnightly,
		Every2Weeks = Fortnightly,
		Week2 = Fortnightly,
		Allowance = Fortnightly,

		MONTHLY = Monthly,
		FirstThirdMonth = Monthly,
		Last2WeeksInMonthly = Monthly,
		SuperGuarantee = Monthly,

		SemiMonthly = TwiceMonthly,

		FourWeek = Every4Weeks,
		FourWeeklyCycle = Every4Weeks,
	}
}
