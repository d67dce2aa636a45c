/*
 * Penalty pay kind; StandardWages is 0, so it is the default value.
 */
namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public enum PenaltyPaymentType
    {
        StandardWages,
        OvertimeWages
    }
}
