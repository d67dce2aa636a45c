namespace Workforce.LorlaTor.Services.PayrollInterfaces.PaylineInterface
{
    /// <summary>
    /// Represents the payroll related sundry type enum
    /// </summary>
    public enum SundryType
    {
        Addition,
        Deduction,
        EmployerContribution,
        ExtraTax
    }
}
