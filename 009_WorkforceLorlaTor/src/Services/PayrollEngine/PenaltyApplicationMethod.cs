namespace Workforce.LorlaTor.Services.PayrollEngine
{
    /// <summary>
    /// Whether a general allowance is entered by hand or calculated, as stored in its Field3.
    /// </summary>
    public enum PenaltyApplicationMethod
    {
        Manual = 0,
        AutoCalculate = 1
    }
}
