/*
 * Applies a forecast either to the chosen revenue stream (0) or to all streams (1).
 */
namespace Workforce.LorlaTor.Core
{
    public enum RevenueForecastApplicationType
    {
        ChosenRevenueStream = 0,
        AllRevenueStream = 1,
    }
}
