/*
 * Interface kinds with explicit numbers, where no member has the value 2.
 */
namespace Workforce.LorlaTor.Core
{
    public enum ApplicationInterfaceType
    {
        None = 0,
        Kiosk = 1,
        Solvevio = 3,
    }
}
