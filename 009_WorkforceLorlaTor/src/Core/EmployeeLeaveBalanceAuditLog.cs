/*
 * One entry of the history of an employee's leave balance, as IEmployeeManager returns it.
 */
namespace Workforce.LorlaTor.Core
{
    public class EmployeeLeaveBalanceAuditLog
    {
    }
}
