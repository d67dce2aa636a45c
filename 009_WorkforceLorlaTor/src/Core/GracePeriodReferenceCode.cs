/*
 * Grace period references: kiosk, area or employee, with None at 0.
 */
namespace Workforce.LorlaTor.Core
{
    public enum GracePeriodReferenceCode
    {
        None = 0,
        Kiosk = 1,
        Area = 2,
        Employee = 3,
        Unused = None,
    }
}
