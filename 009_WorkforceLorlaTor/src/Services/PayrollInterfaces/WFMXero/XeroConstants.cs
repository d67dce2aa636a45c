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

        // Payroll (AU) API endpoints, requested with the OAuth1 session in Xero.XeroManager.
        public const string EmployeesEndpoint = "https://api.xero.com/payroll.xro/1.0/Employees";
        public const string PayItemsEndpoint = "https://api.xero.com/payroll.xro/1.0/PayItems";
        public const string PayRunsEndpoint = "https://api.xero.com/payroll.xro/1.0/PayRuns";
        public const string PayrollCalendarsEndpoint = "https://api.xero.com/payroll.xro/1.0/PayrollCalendars";
        public const string PayslipEndpoint = "https://api.xero.com/payroll.xro/1.0/Payslip";
        public const string TimesheetsEndpoint = "https://api.xero.com/payroll.xro/1.0/Timesheets";

        // Scopes asked for when authorising access to each endpoint; several are joined with commas.
        public const string EmployeesAuthorisationSuffix = "payroll.employees";
        public const string PayItemsAuthorisationSuffix = "payroll.payitems";
        public const string PayRunsAuthorisationSuffix = "payroll.payruns";
        public const string PayrollCalendarsAuthorisationSuffix = "payroll.payrollcalendars";
        public const string PayslipAuthorisationSuffix = "payroll.payslip";
        public const string TimesheetsAuthorisationSuffix = "payroll.timesheets";
    }
}
