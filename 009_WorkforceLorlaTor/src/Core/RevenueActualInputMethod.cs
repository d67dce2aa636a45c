/*
 * Actual revenue input methods: PosImport is 45 and ManualEntry is 46.
 */
namespace Workforce.LorlaTor.Core
{
    public enum RevenueActualInputMethod
    {
        None = 0,

        PosImport = 45,
        ManualEntry = 46,

        Unknown = None,
    }
}
