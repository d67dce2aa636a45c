#pragma warning disable 1591
namespace Workforce.LorlaTor.Core
{
	public enum CostType
	{
		Actual = 0,
		Scheduled = 1,
	}
}
