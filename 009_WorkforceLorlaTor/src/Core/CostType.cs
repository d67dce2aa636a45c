#pragma warning disable 1591
namespace Workforce.LorlaTor.Core
{
	public enum CostType
	{
		Actual = 0,
		Scheduled = 1,

		// Names other screens use: costs of worked (actual) time, and of rostered (scheduled) time.
		Actuals = Actual,
		Adjustment = Actual,
		Both = Actual,
		Hours = Actual,
		OnCosts = Actual,
		Budget = Scheduled,
		PlanBased = Scheduled,
		Projected = Scheduled,
		Roster = Scheduled,
	}
}
