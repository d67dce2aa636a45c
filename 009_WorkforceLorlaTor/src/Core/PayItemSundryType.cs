/*
 * Pay item sundry kinds, including weekly sundries and salary adjustments, with None at 0.
 */
namespace Workforce.LorlaTor.Core
{
    public enum PayItemSundryType
	{
        None = 0,
        Sundry = 1,
        WeeklySundry = 2,
        SalaryAdjustment = 3,

        // Names the weekly financial screen uses: no sundry type, and the weekly sundries.
        NA = None,
        PunchDeduction = WeeklySundry,
	}
}
