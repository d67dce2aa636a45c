namespace Workforce.LorlaTor.Services.PayrollInterfaces.PayGlobal
{
    public class PayGlobalIdentification : IPayrollIdentification
    {
        public int ApplicationId
        {
            get { return 10; }
        }

        public string ApplicationCode
        {
            get { return "PayGlobal"; }
        }

        public string Name
        {
            get { return "PayGlobal"; }
        }

        public bool AllowManualCodeSetup
        {
            get { return true; }
        }

        public bool CreateSummaryData
        {
            get { return true; }
        }
    }
}
