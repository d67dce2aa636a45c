namespace Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll
{
    public class WageEasyIdentification : IPayrollIdentification
    {
        public int ApplicationId
        {
            get { return 3; }
        }

        public string ApplicationCode
        {
            get { return "WageEasy"; }
        }

        public string Name
        {
            get { return "Wage Easy"; }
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
