/*
 * Names the security flag that the employee availability screen checks, as the SecurityFlag numbers
 * that SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class FunctionCode
    {
        public const int EditEmployeeAvailability = SecurityFlag.EmployeeAvailabilityEdit;
    }
}
