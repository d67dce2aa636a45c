using System;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.MyobPowerPayImporter
{
    /// <summary>
    /// A line of a PowerPay pay file could not be read.
    /// </summary>
    [Serializable]
    public class PowerPayRecordException : Exception
    {
        public PowerPayRecordException(string message)
            : base(message)
        {
        }
    }
}
