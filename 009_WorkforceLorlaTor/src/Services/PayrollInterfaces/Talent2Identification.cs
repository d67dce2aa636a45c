namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    public class Talent2Identification : IPayrollIdentification
    {
        public int ApplicationId
        {
            get { return 14; }
        }

        public string ApplicationCode
        {
            get { return "Talent2"; }
        }

        public string Name
        {
            get { return "Talent2"; }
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
