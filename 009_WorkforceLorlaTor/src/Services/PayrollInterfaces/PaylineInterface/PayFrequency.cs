namespace Workforce.LorlaTor.Services.PayrollInterfaces.PaylineInterface
{
    /// <summary>
    /// Represents the payroll related pay frequeny enum
    /// </summary>
    public enum PayFrequency
    {
        Weekly,
        Fortnightly,
        Monthly
    }
}
