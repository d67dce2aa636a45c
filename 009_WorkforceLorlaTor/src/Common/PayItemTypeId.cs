/*
 * The kind of a payroll activity's pay item as stored in PayrollActivity.PayItemTypeId: worked time
 * (0) or a penalty (1), as the payroll engine writes them.
 */
namespace RENDALOR.Common
{
    public enum PayItemTypeId
    {
        Time = 0,
        Penalty = 1
    }
}
