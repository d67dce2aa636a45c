/*
 * Holds the string keys that site settings are registered and looked up under, as fields, so
 * callers name a setting by field instead of retyping its key. WorkforceDefaultConfiguration
 * passes many of these keys to AddProperty to give them defaults, and the rest get no default
 * there. The fields are static readonly rather than const, so other assemblies read each string at
 * run time and a changed value takes effect without recompiling them. The string value, not the
 * field name, is the key, and the two differ in several places, so search by the string when
 * tracing a setting.
 */
namespace Workforce.LorlaTor.Core
{
    public static class SiteSettingConfigSwitches
    {
        /// <summary>
        /// All six leave e-mail and Google Calendar keys get defaults of false or empty. The key
        /// string for GoogleCalendarApiServiceKey ends in KeyFile rather than ServiceKey.
        /// </summary>
        public static readonly string LeaveEmailsEnabled = "Leave.Emails.Enabled";
        public static readonly string GoogleCalendarId = "Google.Calendar.Id";
        public static readonly string GoogleCalendarApiEnabled = "Google.Calendar.Enabled";
        public static readonly string GoogleCalendarApiServiceEmail = "Google.Calendar.ServiceEmail";
        public static readonly string GoogleCalendarApiSenderEmail = "Google.Calendar.SenderEmail";
        public static readonly string GoogleCalendarApiServiceKey = "Google.Calendar.KeyFile";

        /// <summary>
        /// ProcessHourlyRevenue defaults to true. SyncMode, SyncHost and SyncPort default to
        /// SyncMode.Disabled, empty and 9000. RevenueImportStart, SyncStart and Test have no
        /// default entry.
        /// </summary>
        public static readonly string ProcessHourlyRevenue = "HourlyRevenue.Enabled";
        public static readonly string RevenueImportStart = "RevenueImport.StartTime";
        public static readonly string SyncStart = "Sync.StartTime";
        public static readonly string Test = "Test.Mode";
        public static readonly string SyncMode = "Sync.Mode";
        public static readonly string SyncHost = "Sync.Host";
        public static readonly string SyncPort = "Sync.Port";

        /// <summary>
        /// The key for AppliedShiftLoadingPaidWithSpecialTime leaves out the word Paid, so
        /// searching for the field's wording will not find the key.
        /// </summary>
        public static readonly string RosterSummaryWeeks = "RosterSummaryWeeks";
        public static readonly string AppliedShiftLoadingPaidWithSpecialTime = "AppliedShiftLoadingWithSpecialTime";

        /// <summary>
        /// MasterCalendar is keyed "MasterCalendarId" and GroupId is keyed "DefaultGroupId".
        /// Neither of these, nor EmployeeCodeSeed, ValidFromDate or SystemCheckDate, gets a
        /// default.
        /// </summary>
        public static readonly string MasterCalendar = "MasterCalendarId";
        public static readonly string AutomaticVersionChecking = "AutoVersionCheck";
        public static readonly string EmployeeCodeSeed = "EmployeeCodeSeed";
        public static readonly string PayrollCycle = "PayrollCycle";
        public static readonly string RosterPayIncrement = "RosterPayIncrement";
        public static readonly string GroupId = "DefaultGroupId";
        public static readonly string ValidFromDate = "ValidFromDate";
        public static readonly string SystemCheckDate = "SystemCheckDate";
        public static readonly string StartDayOfWeek = "StartDayOfWeek";
        public static readonly string IsSecurityEnabled = "IsSecurityEnabled";
        /// <summary>
        /// RosterCycleId defaults to 0. The RosterCycleStartDate default is computed from today's
        /// date each time the defaults are built.
        /// </summary>
        public static readonly string RosterCycleId = "RosterCycleId";
        public static readonly string RosterCycleStartDate = "RosterCycleStartDate";

        /// <summary>
        /// The two URL keys spell URL in capitals ("RosterUploadURL", "RosterURLDomain") while the
        /// field names use Url. All three keys here default to empty strings.
        /// </summary>
        public static readonly string RosterExportDirectory = "RosterExportDirectory";
        public static readonly string RosterUploadUrl = "RosterUploadURL";
        public static readonly string RosterUrlDomain = "RosterURLDomain";

        /// <summary>
        /// MaximumBreakMinutes is keyed "ShiftSplitThresholdMinutes". Its default is 90 and
        /// MinimumBreakMinutes defaults to 30.
        /// </summary>
        public static readonly string MaximumBreakMinutes = "ShiftSplitThresholdMinutes";
        public static readonly string MinimumBreakMinutes = "MinimumBreakMinutes";

        /// <summary>
        /// Every colour key gets an int default of the same kind that Color.ToArgb returns.
        /// AvailableColour and WorkingColour share one value, and NotAvailableColour and
        /// NotWorkingColour share another.
        /// </summary>
        public static readonly string AvailableColour = "AvailableColour";
        public static readonly string UntilRequiredColour = "UntilRequiredColour";
        public static readonly string NotAvailableColour = "NotAvailableColour";
        public static readonly string HolidayColour = "HolidayColour";
        public static readonly string WorkingColour = "WorkingColour";
        public static readonly string BreakColour = "BreakColour";
        public static readonly string PaidBreakColour = "PaidBreakColour";
        public static readonly string NotWorkingColour = "NotWorkingColour";
        public static readonly string UnapprovedColour = "UnapprovedColour";
        public static readonly string AuctionedColour = "AuctionedColour";

        /// <summary>
        /// MaxTargetPayAmount defaults to decimal.MaxValue (no maximum, as the payroll exports read a
        /// missing value) and OnCostPercentage to the int 0.
        /// </summary>
        public static readonly string MaxTargetPayAmount = "MaxTargetPayAmount";
        public static readonly string OnCostPercentage = "OnCostPercentage";

        /// <summary>
        /// EnforceNumberOfRosterDayOff is keyed "EnforceNumberRDOs" and has no default.
        /// StandardWorkingWeekCount defaults to 1 and StandardWorkingWeekEnforceLimits to true.
        /// </summary>
        public static readonly string EnforceNumberOfRosterDayOff = "EnforceNumberRDOs";
        public static readonly string StandardWorkingWeekCount = "StandardWorkingWeekCount";
        public static readonly string StandardWorkingWeekEnforceLimits = "StandardWorkingWeekEnforceLimits";

        /// <summary>
        /// AutoPayroll and EmailPayroll default to false, and PayrollRecipients defaults to an
        /// empty string.
        /// </summary>
        public static readonly string AutoPayroll = "AutoPayroll";
        public static readonly string EmailPayroll = "EmailPayroll";
        public static readonly string PayrollRecipients = "PayrollRecipients";

        /// <summary>
        /// GarlaZaManualRevenueLoad defaults to true, while both integration switches default to
        /// false.
        /// </summary>
        public static readonly string GarlaZaIntegration = "GarlaZaIntegration";
        public static readonly string GarlaZaMessageIntegration = "GarlaZaMessageIntegration";
        public static readonly string GarlaZaManualRevenueLoad = "GarlaZaManualRevenueLoad";

        /// <summary>
        /// EnforceEmployeeAreas is keyed "EnforceEmpAreas" and ActualAuditEnabled is keyed
        /// "ActualsAudit". ActualAuditResetReason gets the bool default false.
        /// </summary>
        public static readonly string EnforceEmployeeAreas = "EnforceEmpAreas";
        public static readonly string PayrollIntegration = "PayrollIntegration";
        public static readonly string ForceBreaks = "ForceBreaks";
        public static readonly string ActualAuditEnabled = "ActualsAudit";
        public static readonly string ActualAuditResetReason = "ActualsAuditResetReason";
        public static readonly string HomeVenues = "HomeVenues";

        /// <summary>
        /// TabsMode has no default entry.
        /// </summary>
        public static readonly string TabsMode = "TABSMode";

        /// <summary>
        /// ShiftMinutesBeforeBreak is keyed "ShiftMinutesB4Break" and defaults to 90.
        /// </summary>
        public static readonly string ShiftMinutesBeforeBreak = "ShiftMinutesB4Break";

        /// <summary>
        /// InterfaceApplicationId is keyed "ifApplicationId" and defaults to the int 0.
        /// </summary>
        public static readonly string InterfaceApplicationId = "ifApplicationId";

        public static readonly string ReportPath = "ReportPath";

        /// <summary>
        /// The field names put the employee type after Employee, but the keys put it first, as in
        /// "CasualEmployeeColour". All four default to 0.
        /// </summary>
        public static readonly string EmployeeCasualColour = "CasualEmployeeColour";
        public static readonly string EmployeeFulltimeColour = "FullTimeEmployeeColour";
        public static readonly string EmployeePartTimeColour = "PartTimeEmployeeColour";
        public static readonly string EmployeeSalaryColour = "SalaryEmployeeColour";

        public static readonly string WageClassificationMinimumAge = "WageClassificationMinimumAge";

        /// <summary>
        /// The SMTP keys default to empty strings, except the port, which is 25, and EmailUseSSL,
        /// which is false.
        /// </summary>
        public static readonly string SmtpServer = "SMTPServer";
        public static readonly string SmtpPort = "SMTPPort";
        public static readonly string SmtpUserName = "SMTPUsername";
        public static readonly string SmtpPassword = "SMTPPassword";
        public static readonly string EmailFromAddress = "EmailFromAddress";
        public static readonly string EmailReplyToAddress = "EmailReplyToAddress";
        public static readonly string EmailUseSSL = "EmailUseSSL";

        /// <summary>
        /// SmsProvider defaults to 0, SmsShiftAuctions to false and ZenUploadUrl to empty.
        /// ZenSmsUrl, the two Zen numbers, the two Zen upload passwords, SmsDomain, SmsEmailAddress
        /// and SmsPassword have no default.
        /// </summary>
        public static readonly string SmsShiftAuctions = "Sms.ShiftAuctions.Enabled";
        public static readonly string SmsProvider = "Sms.Provider";
        public static readonly string ZenSmsUrl = "Zen.Sms.Url";
        public static readonly string ZenUploadUrl = "Zen.Upload.Url";
        public static readonly string ZenUploadPassword = "Zen.Upload.Password";
        public static readonly string ZenUploadReadPassword = "Zen.Upload.ReadPassword";
        public static readonly string ZenGlobalSerialNumber = "Zen.GlobalSerialNumber";
        public static readonly string ZenGlobalSiteNumber = "Zen.GlobalSiteNumber";
        public static readonly string SmsDomain = "SmsDomain";
        public static readonly string SmsEmailAddress = "SmsEmailAddress";
        public static readonly string SmsPassword = "SmsPassword";
        /// <summary>
        /// UnavailabilityDaysNotice defaults to 8.
        /// </summary>
        public static readonly string UnavailabilityDaysNotice = "UnavailabilityDaysNotice";

        /// <summary>
        /// The proxy keys default to empty strings, with the port set to 0.
        /// </summary>
        public static readonly string ProxyHost = "Proxy.Host";
        public static readonly string ProxyPort = "Proxy.Port";
        public static readonly string ProxyUsername = "Proxy.Username";
        public static readonly string ProxyPassword = "Proxy.Password";

        /// <summary>
        /// The fields start with both Warning and Warnings, but every key starts with "Warning.".
        /// Two keys differ from their fields: the not-available one is keyed
        /// "Warning.EmployeeAvailability" and the min/max one is keyed
        /// "Warning.EmployeeHoursOutsideMinMax". All seven default to false.
        /// </summary>
        public static readonly string WarningSiteTargets = "Warning.SiteTargets";
        public static readonly string WarningsEmployeeRosteredInPenalty = "Warning.EmployeeRosteredInPenalty";
        public static readonly string WarningsEmployeeScheduledNotAvailable = "Warning.EmployeeAvailability";
        public static readonly string WarningsIncompleteRoster = "Warning.IncompleteRoster";
        public static readonly string WarningsForecastRevenueNotSupplied = "Warning.ForecastRevenueNotSupplied";
        public static readonly string WarningsEmployeeRosteredOutsideMaxOrMinHours = "Warning.EmployeeHoursOutsideMinMax";
        public static readonly string WarningsActualRevenueNotSpecified = "Warning.ActualRevenueNotSpecified";


        /// <summary>
        /// RegistrationUrl is the only key in this group with a default.
        /// </summary>
        public static readonly string RegistrationUrl = "Registration.Url";
        public static readonly string RegistrationGroupName = "Registration.GroupName";
        public static readonly string RegistrationClientId = "Registration.ClientId";
        public static readonly string RegistrationMaxEmployeeCount = "Registration.MaxEmployeeCount";
        public static readonly string RegistrationMaxSiteCount = "Registration.MaxSiteCount";
        public static readonly string RegistrationMaxKioskCount = "Registration.MaxKioskCount";
        public static readonly string RegistrationMaxWorkstationCount = "Registration.MaxWorkstationCount";
        public static readonly string RegistrationSolvevioIntegration = "Registration.SolvevioIntegration";
        public static readonly string RegistrationExpiryDate = "Registration.ExpiryDate";
        public static readonly string RegistrationCode = "Registration.RegistrationCode";
        public static readonly string RegistrationPayrollInterface = "Registration.PayrollInterface";
        public static readonly string RegistrationAuctionsEnabled = "Registration.IsAuctionsEnabled";
        public static readonly string RegistrationNextCheck = "Registration.NextCheck";
        public static readonly string RegistrationWebFailure = "Registration.WebFailureCount";
        public static readonly string RegistrationGeneralFailure = "Registration.UnknownFailureCount";
        /// <summary>
        /// This key's prefix is spelled "Registraiton.", so a match on the "Registration." prefix
        /// does not include it.
        /// </summary>
        public static readonly string RegistrationValidationCycle = "Registraiton.ValidationCycle";

        /// <summary>
        /// None of the daily forecast keys gets a default. ForecasDailyAdjustRevenue is the field's
        /// name as it stands.
        /// </summary>
        public static readonly string ForecastDailyBasedOnMethod = "Forecast.Daily.BasedOnMethod";
        public static readonly string ForecastDailyBasedOnWeekendingDate = "Forecast.Daily.BasedOnWeekendingDate";
        public static readonly string ForecastDailyDerivedFromActuals = "Forecast.Daily.DerivedFromActuals";
        public static readonly string ForecasDailyAdjustRevenue = "Forecast.Daily.AdjustRevenue";
        public static readonly string ForecastDailyAdjustRevenueAmount = "Forecast.Daily.AdjustRevenueAmount";
        public static readonly string ForecastDailyAdjustRevenuePercentage = "Forecast.Daily.AdjustRevenuePercentage";
        public static readonly string ForecastDailyDaysToApply = "Forecast.Daily.DaysToApply";

        /// <summary>
        /// The hourly field names put Hourly before Forecast, while the keys use the
        /// "Forecast.Hourly." prefix. None gets a default.
        /// </summary>
        public static readonly string HourlyForecastBasedOnMethod = "Forecast.Hourly.BasedOnMethod";
        public static readonly string HourlyForecastBasedOnWeekendingDate = "Forecast.Hourly.BasedOnWeekendingDate";
        public static readonly string HourlyForecastDerivedFromActuals = "Forecast.Hourly.DerivedFromActuals";
        public static readonly string HourlyForecastRevenueIsAdjusted = "Forecast.Hourly.IsAdjusted";
        public static readonly string HourlyForecastRevenuePercentageAmount = "Forecast.Hourly.AdjustmentPercentage";

        /// <summary>
        /// This key sits under the "Leave." prefix and defaults to true.
        /// </summary>
        public static readonly string PromptForLeaveRequests = "Leave.PromptForLeaveRequests";

        /// <summary>
        /// None of the generic import keys gets a default. GenericImportTypeCode's key uses the
        /// prefix "GenericeImports.", unlike the others.
        /// </summary>
        public static readonly string GenericImportRecordType = "GenericImports.RecordType";
        public static readonly string GenericImportTypeCode = "GenericeImports.ImportTypeCode";
        public static readonly string GenericImportFilename = "GenericImports.Filename";
        public static readonly string GenericImportDatabaseSQL = "GenericImports.Database.SQL";
        public static readonly string GenericImportDataProvider = "GenericImports.Database.Provider";
        public static readonly string GenericImportPassword = "GenericImports.Database.Password";

        /// <summary>
        /// When the pay rates were last imported, stored as "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public static readonly string PayratesImportTime = "GenericImports.PayratesImportTime";
    
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly string HourlyRevenueImportBySalesFacts = "HourlyRevenueImport.SalesFacts";

    }
}
