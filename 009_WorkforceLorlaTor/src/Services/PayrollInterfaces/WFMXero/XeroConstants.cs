namespace Workforce.LorlaTor.Services.PayrollInterfaces.WFMXero
{
    public static class XeroConstants
    {
        // https://developer.xero.com/documentation/api/payroll/employees.

        public const string CallbackPort = "4000"; //may need to create firewall rule for this. 
        public const string CallbackUri = "https://localhost:{0}/callback";

        //AU Oauth App
        public const string ClientId1 = "YOUR_CLIENT_ID_1";
        public const string ClientSecret1 = "YOUR_CLIENT_SECRET_1";

        //UK Classic Oauth App
        public const string ClientId2 = "YOUR_CLIENT_ID_2";
        public const string ClientSecret2 = "YOUR_CLIENT_SECRET_2";

        //UK New Oauth App
        public const string ClientId3 = "";
        public const string ClientSecret3 = "";

        //AU app
        public const string ClientId4 = "";
        public const string ClientSecret4 = "";

        public const string Scope =
            "openid profile email files payroll.employees payroll.payruns payroll.payslip payroll.settings payroll.timesheets accounting.settings offline_access";

        public const string XeroAuthCodeFileName = "code";
        public const string XeroDateFormat = "yyyy-MM-dd";
        public const string XeroTokenFileName = "access";
    }
}
