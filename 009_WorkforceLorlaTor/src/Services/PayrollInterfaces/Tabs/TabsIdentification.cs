/*
 * Identifies the TABs payroll system through IPayrollIdentification with fixed answers:
 * application id 7 and code TABS. Unlike Preceda, it does not allow manual code setup, but it
 * still creates summary data.
 */
using System;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Tabs
{
    public class TabsIdentification : IPayrollIdentification
    {
        public int ApplicationId
        {
            get { return 7; }
        }

        public string ApplicationCode
        {
            get { return "TABS"; }
        }

        public string Name
        {
            get { return "TABs"; }
        }

        public bool AllowManualCodeSetup
        {
            get { return false; }
        }

        public bool CreateSummaryData
        {
            get { return true; }
        }
    }
}
