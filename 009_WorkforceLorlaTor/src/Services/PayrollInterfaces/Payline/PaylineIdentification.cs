/*
 * Describes the Payline payroll interface: a fixed application id of 5, an empty application code,
 * the display name "Payline", and flags that turn on manual code setup and summary data creation.
 */
using System;
using System.Web;
using Core = Workforce.LorlaTor.Core;
using RENDALOR;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Payline
{
    public class PaylineIdentification : IPayrollIdentification
    {
        #region IPayrollIdentification Members

        public int ApplicationId
        {
            get
            {
                // Current adjunct Payline ApplicationId
                return 5;
            }
        }

        public string ApplicationCode
        {
            get
            {
                // No application code is supplied, so callers get an empty string rather than
                // null.
                return string.Empty;
            }
        }

        public string Name
        {
            get { return "Payline"; }
        }
        public bool AllowManualCodeSetup { get { return true; } }

        public bool CreateSummaryData { get { return true; } }

        #endregion
    }
}
