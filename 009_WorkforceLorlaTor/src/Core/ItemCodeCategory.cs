/*
 * Categories of item codes (ItemCode.CategoryId). The numbers are those the Meridian exporter
 * switches on: 1 base rate, 2 allowance, 4 deductions, 5 overtime, 7 annual leave, 16 taxable
 * additions and 17 other additions.
 */
namespace Workforce.LorlaTor.Core
{
    public enum ItemCodeCategory
    {
        None = 0,
        Ordinary = 1,
        Allowance = 2,
        OtherDeduction = 4,
        Overtime = 5,
        Leave = 7,
        Earnings = 16,
        Reimbursement = 17
    }
}
