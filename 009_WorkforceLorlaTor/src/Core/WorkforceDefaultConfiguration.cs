/*
 * Builds a fresh set of default site settings: it creates a BaseConfiguration, registers a
 * starting value under many SiteSettingConfigSwitches keys, and returns the result as an
 * IConfiguration. Each default's type comes from the literal passed here, so colours are ints,
 * StartDayOfWeek is a DayOfWeek and RosterCycleStartDate is a DateTime. Keys that are not listed
 * get no default from this method. Every call builds a new instance, and one default depends on
 * the date of the call.
 */
using System;
using RENDALOR.Configuration;

namespace Workforce.LorlaTor.Core
{
    public static class WorkforceDefaultConfiguration
    {
        /// <summary>
        /// A new BaseConfiguration is built on each call, so changes made to one returned
        /// configuration do not reach configurations returned by other calls.
        /// </summary>
        public static IConfiguration DefaultConfiguration()
        {
            var c = new BaseConfiguration();
            
            c.AddProperty(SiteSettingConfigSwitches.LeaveEmailsEnabled, false);
            c.AddProperty(SiteSettingConfigSwitches.GoogleCalendarId, string.Empty);
            c.AddProperty(SiteSettingConfigSwitches.GoogleCalendarApiEnabled, false);
            c.AddProperty(SiteSettingConfigSwitches.GoogleCalendarApiServiceEmail, string.Empty);
            c.AddProperty(SiteSettingConfigSwitches.GoogleCalendarApiServiceKey, string.Empty);
            c.AddProperty(SiteSettingConfigSwitches.GoogleCalendarApiSenderEmail, string.Empty);

            // Sync starts disabled through the SyncMode.Disabled enum value, with an empty host
            // and port 9000.
            c.AddProperty(SiteSettingConfigSwitches.SyncMode, SyncMode.Disabled);
            c.AddProperty(SiteSettingConfigSwitches.SyncHost, string.Empty);
            c.AddProperty(SiteSettingConfigSwitches.SyncPort, 9000);
            c.AddProperty(SiteSettingConfigSwitches.AutomaticVersionChecking, true);

            c.AddProperty(SiteSettingConfigSwitches.InterfaceApplicationId, 0);
            c.AddProperty(SiteSettingConfigSwitches.AutoPayroll, false);
            c.AddProperty(SiteSettingConfigSwitches.EmailPayroll, false);
            c.AddProperty(SiteSettingConfigSwitches.ReportPath, string.Empty);
            c.AddProperty(SiteSettingConfigSwitches.PayrollRecipients, String.Empty);

            // The employee-type colours default to 0, unlike the schedule colours below, which get
            // nonzero values.
            c.AddProperty(SiteSettingConfigSwitches.EmployeeCasualColour, 0);
            c.AddProperty(SiteSettingConfigSwitches.EmployeePartTimeColour, 0);
            c.AddProperty(SiteSettingConfigSwitches.EmployeeFulltimeColour, 0);
            c.AddProperty(SiteSettingConfigSwitches.EmployeeSalaryColour, 0);

            // These are signed ints of the same kind that Color.ToArgb returns, as the
            // AuctionedColour line shows. Available and Working share one value, and NotAvailable
            // and NotWorking share another.
            c.AddProperty(SiteSettingConfigSwitches.AvailableColour, -2752555);
            c.AddProperty(SiteSettingConfigSwitches.WorkingColour, -2752555);
            c.AddProperty(SiteSettingConfigSwitches.NotAvailableColour, -4144960);
            c.AddProperty(SiteSettingConfigSwitches.NotWorkingColour, -4144960);
            c.AddProperty(SiteSettingConfigSwitches.BreakColour, -7223041);
            c.AddProperty(SiteSettingConfigSwitches.PaidBreakColour, -16744193);
            c.AddProperty(SiteSettingConfigSwitches.HolidayColour, -105246);
            c.AddProperty(SiteSettingConfigSwitches.UntilRequiredColour, -11352);
            c.AddProperty(SiteSettingConfigSwitches.UnapprovedColour, -128);
            // This colour is the only one computed from System.Drawing rather than written as a
            // literal.
            c.AddProperty(SiteSettingConfigSwitches.AuctionedColour, System.Drawing.Color.Blue.ToArgb());

            // The value depends on DateTime.Now.Date, so calls made on different days give
            // different defaults. It passes DayOfWeek.Sunday, the same day the next line sets for
            // StartDayOfWeek.
            c.AddProperty(SiteSettingConfigSwitches.RosterCycleStartDate, DateUtilities.DateInWeekending(DateTime.Now.Date, DayOfWeek.Sunday));
            c.AddProperty(SiteSettingConfigSwitches.StartDayOfWeek, DayOfWeek.Sunday);
            c.AddProperty(SiteSettingConfigSwitches.RosterCycleId, 0);
            c.AddProperty(SiteSettingConfigSwitches.EnforceEmployeeAreas, false);
            
            c.AddProperty(SiteSettingConfigSwitches.GarlaZaIntegration, false);
            c.AddProperty(SiteSettingConfigSwitches.GarlaZaMessageIntegration, false);
            c.AddProperty(SiteSettingConfigSwitches.GarlaZaManualRevenueLoad, true);
            
            c.AddProperty(SiteSettingConfigSwitches.WageClassificationMinimumAge, 14);
            // ProcessHourlyRevenue and StandardWorkingWeekEnforceLimits default to true, where
            // most switches in this method default to false.
            c.AddProperty(SiteSettingConfigSwitches.ProcessHourlyRevenue, true);
            c.AddProperty(SiteSettingConfigSwitches.PayrollIntegration, 0);
            // PayrollCycle defaults to the plain int 1, not an enum member, so its default value
            // is an int.
            c.AddProperty(SiteSettingConfigSwitches.PayrollCycle, 1);
            c.AddProperty(SiteSettingConfigSwitches.StandardWorkingWeekCount, 1);
            c.AddProperty(SiteSettingConfigSwitches.StandardWorkingWeekEnforceLimits, true);
            c.AddProperty(SiteSettingConfigSwitches.MaxTargetPayAmount, decimal.MaxValue);
            c.AddProperty(SiteSettingConfigSwitches.OnCostPercentage, 0);

            c.AddProperty(SiteSettingConfigSwitches.ActualAuditEnabled, false);
            c.AddProperty(SiteSettingConfigSwitches.ForceBreaks, false);
            // RosterPayIncrement starts at 15.
            c.AddProperty(SiteSettingConfigSwitches.RosterPayIncrement, 15);
            c.AddProperty(SiteSettingConfigSwitches.HomeVenues, false);
            // ActualAuditResetReason is given the bool false.
            c.AddProperty(SiteSettingConfigSwitches.ActualAuditResetReason, false);

            // MaximumBreakMinutes is registered under the key "ShiftSplitThresholdMinutes". It
            // starts at 90, as does ShiftMinutesBeforeBreak, while MinimumBreakMinutes starts at
            // 30.
            c.AddProperty(SiteSettingConfigSwitches.ShiftMinutesBeforeBreak, 90);
            c.AddProperty(SiteSettingConfigSwitches.MaximumBreakMinutes, 90);
            c.AddProperty(SiteSettingConfigSwitches.MinimumBreakMinutes, 30);

            c.AddProperty(SiteSettingConfigSwitches.UnavailabilityDaysNotice, 8);

            c.AddProperty(SiteSettingConfigSwitches.PromptForLeaveRequests, true);

            c.AddProperty(SiteSettingConfigSwitches.SmtpServer, string.Empty);
            // Port 25 is the standard SMTP port, and SSL starts off.
            c.AddProperty(SiteSettingConfigSwitches.SmtpPort, 25);
            c.AddProperty(SiteSettingConfigSwitches.SmtpUserName, string.Empty);
            c.AddProperty(SiteSettingConfigSwitches.SmtpPassword, string.Empty );
            c.AddProperty(SiteSettingConfigSwitches.EmailFromAddress, string.Empty );
            c.AddProperty(SiteSettingConfigSwitches.EmailReplyToAddress, string.Empty );
            c.AddProperty(SiteSettingConfigSwitches.EmailUseSSL, false);

            c.AddProperty(SiteSettingConfigSwitches.RosterUploadUrl, string.Empty);
            c.AddProperty(SiteSettingConfigSwitches.RosterUrlDomain, string.Empty);
            c.AddProperty(SiteSettingConfigSwitches.RosterExportDirectory, string.Empty);
            
            c.AddProperty(SiteSettingConfigSwitches.IsSecurityEnabled, true);

            // This is the only Registration key with a default. The warning toggles that follow
            // all start off.
            c.AddProperty(SiteSettingConfigSwitches.RegistrationUrl, "http://registration.example");
            c.AddProperty(SiteSettingConfigSwitches.WarningSiteTargets, false);
            c.AddProperty(SiteSettingConfigSwitches.WarningsEmployeeRosteredInPenalty, false);
            c.AddProperty(SiteSettingConfigSwitches.WarningsEmployeeScheduledNotAvailable, false);
            c.AddProperty(SiteSettingConfigSwitches.WarningsIncompleteRoster, false);
            c.AddProperty(SiteSettingConfigSwitches.WarningsForecastRevenueNotSupplied, false);
            c.AddProperty(SiteSettingConfigSwitches.WarningsEmployeeRosteredOutsideMaxOrMinHours, false);
            c.AddProperty(SiteSettingConfigSwitches.WarningsActualRevenueNotSpecified, false);

            c.AddProperty(SiteSettingConfigSwitches.AppliedShiftLoadingPaidWithSpecialTime, false);
            c.AddProperty(SiteSettingConfigSwitches.RosterSummaryWeeks, 1);

            c.AddProperty(SiteSettingConfigSwitches.ProxyHost, string.Empty);
            c.AddProperty(SiteSettingConfigSwitches.ProxyPort, 0);
            c.AddProperty(SiteSettingConfigSwitches.ProxyUsername, string.Empty);
            c.AddProperty(SiteSettingConfigSwitches.ProxyPassword, string.Empty);

            // SmsProvider is a plain int, and 0 is its default.
            c.AddProperty(SiteSettingConfigSwitches.SmsProvider, 0);
            c.AddProperty(SiteSettingConfigSwitches.SmsShiftAuctions, false);
            c.AddProperty(SiteSettingConfigSwitches.ZenUploadUrl, string.Empty);

            c.AddProperty(SiteSettingConfigSwitches.HourlyRevenueImportBySalesFacts, false);

            c.AddProperty(SiteSettingConfigSwitches.OnCostPercentage, 0);
            
            // The result is returned typed as IConfiguration, so callers see only that interface
            // and not BaseConfiguration.
            return c;
        }

        public static string EncryptionKey = "PLACEHOLDER_KEY_";

    }
}
