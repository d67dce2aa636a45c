/*
 * Step counter running from None (0) through Range1 to Range3, then Finished (4).
 */
namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public enum PenaltyRangeCounter
    {
        None,
        Range1,
        Range2,
        Range3,
        Finished
    }
}
