/*
 * Tells actual revenue (zero, the enum's default value) apart from forecasted revenue (one).
 */
namespace Workforce.LorlaTor.Core
{
    public enum RevenueForecastDerivationMethodType
    {
        Actuals = 0,

        Forecasted = 1,

    }
}
