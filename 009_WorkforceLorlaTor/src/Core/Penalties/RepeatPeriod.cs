namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// How often a recurring allowance or deduction is paid, as held in Field1 of its penalty.
    /// Weekly is the number of the weekly allowance type (PenaltyAllowanceType.LoadingPerWeek).
    /// </summary>
    public enum RepeatPeriod
    {
        Weekly = 3,
        Fortnightly = 4
    }
}
