namespace Workforce.LorlaTor.Services.PayrollEngine
{
    /// <summary>
    /// Values of PayrollActivity.ProcessRecord: an activity with Process is taken into payroll.
    /// </summary>
    public enum HandleActivity
    {
        Process = 1
    }
}
