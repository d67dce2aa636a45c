/*
 * Builds the grouped site settings that the settings screen edits, together with the checks that
 * tie some settings to others. The constructor creates each group in turn and adds its properties
 * in display order. Each property is bound to a SiteSettingConfigSwitches key and an editor type,
 * and Lookup properties carry a value-to-label table built from an enumeration. Every Require or
 * RequireNumber call goes through AddRule, which does two things: it stores a closure in m_rules
 * for Validate, and it hooks the property's Validating event so a failing value is cancelled as it
 * is edited. Both paths report through PropertyValidationFailed. Rules read each property's
 * current Value when they run, so they always see later edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Core {
    /// <summary>
    /// The handler receives the failure messages. A Validating hook passes exactly one message;
    /// Validate passes every failing rule's message at once.
    /// </summary>
    public delegate void PropertyValidationFailed(object sender, string[] messages);

    /// <summary>
    /// The settings screen uses this to get the grouped properties, to hear about failures and to
    /// check the whole model.
    /// </summary>
    public interface IConfigurationModel {
        ReadOnlyCollection<PropertyGroup> Groups { get; }
        event PropertyValidationFailed PropertyValidationFailed;
        bool Validate();
    }

    /// <summary>
    /// ConfigurationModel uses only some of these editor types. A Lookup property is given a
    /// LookupTable, and the one Custom property is given a CustomEditor.
    /// </summary>
    public enum PropertyEditorType {
        None,
        Boolean,
        String,
        Colour,
        DateTime,
        Date,
        Lookup,
        Integer,
        Currency,
        FileLookup,
        Custom,
        DatabaseLookup
    }

    /// <summary>
    /// The program's site settings (SiteSettingConfigSwitches) as the settings screen shows them, in
    /// groups, each with its editor. The settings that other screens keep (registration, forecasts,
    /// imports), those the program keeps for itself, and switches with no default (which the
    /// presenter cannot read) are not among them. A setting that another needs is checked when it
    /// is set (Property.Validating cancels an empty value while it is needed) and again by
    /// Validate, and so is a money setting that is not a number; each failure is reported
    /// through PropertyValidationFailed.
    /// </summary>
    public class ConfigurationModel : IConfigurationModel {
        /// <summary>
        /// Holds the groups in the order the constructor adds them, which is the order Groups hands
        /// out.
        /// </summary>
        private readonly Collection<PropertyGroup> m_groups = new Collection<PropertyGroup>();
        /// <summary>
        /// Holds one closure per Require or RequireNumber call. Each closure returns null when its
        /// rule holds, or its message when it does not. Validate runs them in registration order,
        /// so messages come out in that order.
        /// </summary>
        private readonly List<Func<string>> m_rules = new List<Func<string>>();

        /// <summary>
        /// Raised with a single message when an edit is cancelled, and with the full list when
        /// Validate fails.
        /// </summary>
        public event PropertyValidationFailed PropertyValidationFailed;

        /// <summary>
        /// reportBatches becomes the editor of the Report batches entry. AddProperty returns the
        /// property it was given, and that return value is kept in a local only where a rule below
        /// needs it. The rules come last because each rule captures Property objects that must
        /// already exist.
        /// </summary>
        public ConfigurationModel(ReportBatchPresenter reportBatches) {
            PropertyGroup general = AddGroup("General");
            // Stored by member name. XeroPayrollImportPresenter reads it back with
            // GetValue<DayOfWeek>.
            general.AddProperty(Lookup("First day of the week", SiteSettingConfigSwitches.StartDayOfWeek, EnumNames(typeof(DayOfWeek))));
            general.AddProperty(new Property("Security enabled (users log in with a password)", SiteSettingConfigSwitches.IsSecurityEnabled, PropertyEditorType.Boolean));
            general.AddProperty(new Property("Check for new versions", SiteSettingConfigSwitches.AutomaticVersionChecking, PropertyEditorType.Boolean));
            general.AddProperty(new Property("Employees work only in their areas", SiteSettingConfigSwitches.EnforceEmployeeAreas, PropertyEditorType.Boolean));
            general.AddProperty(new Property("Home venues", SiteSettingConfigSwitches.HomeVenues, PropertyEditorType.Boolean));
            general.AddProperty(new Property("Minimum age for wage classifications", SiteSettingConfigSwitches.WageClassificationMinimumAge, PropertyEditorType.Integer));

            PropertyGroup rosters = AddGroup("Rosters");
            // Stored by number. XeroPayrollImportPresenter reads it with GetInt and casts the
            // result to RosterCycle.
            rosters.AddProperty(Lookup("Roster cycle", SiteSettingConfigSwitches.RosterCycleId, EnumValues(typeof(RosterCycle))));
            rosters.AddProperty(new Property("Roster cycle start date", SiteSettingConfigSwitches.RosterCycleStartDate, PropertyEditorType.Date));
            rosters.AddProperty(new Property("Weeks in the roster summary", SiteSettingConfigSwitches.RosterSummaryWeeks, PropertyEditorType.Integer));
            rosters.AddProperty(new Property("Weeks in the standard working week", SiteSettingConfigSwitches.StandardWorkingWeekCount, PropertyEditorType.Integer));
            rosters.AddProperty(new Property("Enforce the standard working week's limits", SiteSettingConfigSwitches.StandardWorkingWeekEnforceLimits, PropertyEditorType.Boolean));
            rosters.AddProperty(new Property("Roster pay increment (minutes)", SiteSettingConfigSwitches.RosterPayIncrement, PropertyEditorType.Integer));
            // Both money properties are kept so that RequireNumber can check them at the end of
            // the constructor.
            Property maxTargetPay = rosters.AddProperty(new Property("Maximum target pay amount", SiteSettingConfigSwitches.MaxTargetPayAmount, PropertyEditorType.Currency));
            Property onCost = rosters.AddProperty(new Property("On-cost percentage", SiteSettingConfigSwitches.OnCostPercentage, PropertyEditorType.Currency));
            rosters.AddProperty(new Property("Days' notice of unavailability", SiteSettingConfigSwitches.UnavailabilityDaysNotice, PropertyEditorType.Integer));
            rosters.AddProperty(new Property("Roster export folder", SiteSettingConfigSwitches.RosterExportDirectory, PropertyEditorType.String));
            rosters.AddProperty(new Property("Roster upload address", SiteSettingConfigSwitches.RosterUploadUrl, PropertyEditorType.String));
            rosters.AddProperty(new Property("Roster web site domain", SiteSettingConfigSwitches.RosterUrlDomain, PropertyEditorType.String));

            PropertyGroup breaks = AddGroup("Breaks");
            breaks.AddProperty(new Property("Force breaks", SiteSettingConfigSwitches.ForceBreaks, PropertyEditorType.Boolean));
            breaks.AddProperty(new Property("Minutes of a shift before a break", SiteSettingConfigSwitches.ShiftMinutesBeforeBreak, PropertyEditorType.Integer));
            breaks.AddProperty(new Property("Minimum break (minutes)", SiteSettingConfigSwitches.MinimumBreakMinutes, PropertyEditorType.Integer));
            breaks.AddProperty(new Property("Longest break before the shift is split (minutes)", SiteSettingConfigSwitches.MaximumBreakMinutes, PropertyEditorType.Integer));

            PropertyGroup colours = AddGroup("Colours");
            colours.AddProperty(new Property("Available", SiteSettingConfigSwitches.AvailableColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Available until required", SiteSettingConfigSwitches.UntilRequiredColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Not available", SiteSettingConfigSwitches.NotAvailableColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Holiday", SiteSettingConfigSwitches.HolidayColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Working", SiteSettingConfigSwitches.WorkingColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Not working", SiteSettingConfigSwitches.NotWorkingColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Break", SiteSettingConfigSwitches.BreakColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Paid break", SiteSettingConfigSwitches.PaidBreakColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Unapproved", SiteSettingConfigSwitches.UnapprovedColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Auctioned", SiteSettingConfigSwitches.AuctionedColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Casual employee", SiteSettingConfigSwitches.EmployeeCasualColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Part-time employee", SiteSettingConfigSwitches.EmployeePartTimeColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Full-time employee", SiteSettingConfigSwitches.EmployeeFulltimeColour, PropertyEditorType.Colour));
            colours.AddProperty(new Property("Salaried employee", SiteSettingConfigSwitches.EmployeeSalaryColour, PropertyEditorType.Colour));

            PropertyGroup payroll = AddGroup("Payroll");
            // The table starts at the number of PayrollCycle.Weekly, so any member numbered below
            // Weekly is not offered. XeroPayrollImportPresenter reads this switch with GetInt.
            payroll.AddProperty(Lookup("Payroll cycle", SiteSettingConfigSwitches.PayrollCycle, EnumValues(typeof(PayrollCycle), (int)PayrollCycle.Weekly)));
            payroll.AddProperty(new Property("Process the payroll automatically", SiteSettingConfigSwitches.AutoPayroll, PropertyEditorType.Boolean));
            // This switch and the recipients below are kept for the Require rule that links them.
            Property emailPayroll = payroll.AddProperty(new Property("E-mail the payroll", SiteSettingConfigSwitches.EmailPayroll, PropertyEditorType.Boolean));
            Property recipients = payroll.AddProperty(new Property("Payroll e-mail recipients", SiteSettingConfigSwitches.PayrollRecipients, PropertyEditorType.String));
            payroll.AddProperty(new Property("Shift loadings paid with special time", SiteSettingConfigSwitches.AppliedShiftLoadingPaidWithSpecialTime, PropertyEditorType.Boolean));
            payroll.AddProperty(new Property("Audit changes to actuals", SiteSettingConfigSwitches.ActualAuditEnabled, PropertyEditorType.Boolean));
            payroll.AddProperty(new Property("Ask for a reason when actuals are reset", SiteSettingConfigSwitches.ActualAuditResetReason, PropertyEditorType.Boolean));

            PropertyGroup revenue = AddGroup("Revenue");
            revenue.AddProperty(new Property("Process hourly revenue", SiteSettingConfigSwitches.ProcessHourlyRevenue, PropertyEditorType.Boolean));
            revenue.AddProperty(new Property("Import hourly revenue from sales facts", SiteSettingConfigSwitches.HourlyRevenueImportBySalesFacts, PropertyEditorType.Boolean));
            revenue.AddProperty(new Property("Load revenue by hand", SiteSettingConfigSwitches.GarlaZaManualRevenueLoad, PropertyEditorType.Boolean));

            PropertyGroup leave = AddGroup("Leave");
            leave.AddProperty(new Property("Prompt for leave requests", SiteSettingConfigSwitches.PromptForLeaveRequests, PropertyEditorType.Boolean));
            // This switch makes the From address required; see the rules at the end.
            Property leaveEmails = leave.AddProperty(new Property("E-mail leave changes to employees", SiteSettingConfigSwitches.LeaveEmailsEnabled, PropertyEditorType.Boolean));

            PropertyGroup email = AddGroup("E-mail");
            email.AddProperty(new Property("SMTP server", SiteSettingConfigSwitches.SmtpServer, PropertyEditorType.String));
            email.AddProperty(new Property("SMTP port", SiteSettingConfigSwitches.SmtpPort, PropertyEditorType.Integer));
            email.AddProperty(new Property("SMTP user name", SiteSettingConfigSwitches.SmtpUserName, PropertyEditorType.String));
            email.AddProperty(new Property("SMTP password", SiteSettingConfigSwitches.SmtpPassword, PropertyEditorType.String) { IsSecured = true, PasswordChar = '*' });
            Property fromAddress = email.AddProperty(new Property("From address", SiteSettingConfigSwitches.EmailFromAddress, PropertyEditorType.String));
            email.AddProperty(new Property("Reply-to address", SiteSettingConfigSwitches.EmailReplyToAddress, PropertyEditorType.String));
            email.AddProperty(new Property("Use SSL", SiteSettingConfigSwitches.EmailUseSSL, PropertyEditorType.Boolean));

            PropertyGroup sms = AddGroup("SMS");
            sms.AddProperty(Lookup("SMS provider", SiteSettingConfigSwitches.SmsProvider, EnumValues(typeof(SmsProvider))));
            sms.AddProperty(new Property("Offer auctioned shifts by SMS", SiteSettingConfigSwitches.SmsShiftAuctions, PropertyEditorType.Boolean));
            sms.AddProperty(new Property("Zen Global SMS address", SiteSettingConfigSwitches.ZenSmsUrl, PropertyEditorType.String));
            sms.AddProperty(new Property("Zen Global upload address", SiteSettingConfigSwitches.ZenUploadUrl, PropertyEditorType.String));
            sms.AddProperty(new Property("Zen Global upload password", SiteSettingConfigSwitches.ZenUploadPassword, PropertyEditorType.String) { IsSecured = true, PasswordChar = '*' });
            sms.AddProperty(new Property("Zen Global upload read password", SiteSettingConfigSwitches.ZenUploadReadPassword, PropertyEditorType.String) { IsSecured = true, PasswordChar = '*' });
            sms.AddProperty(new Property("Zen Global serial number", SiteSettingConfigSwitches.ZenGlobalSerialNumber, PropertyEditorType.String));
            sms.AddProperty(new Property("Zen Global site number", SiteSettingConfigSwitches.ZenGlobalSiteNumber, PropertyEditorType.Integer));
            sms.AddProperty(new Property("E-mail gateway domain", SiteSettingConfigSwitches.SmsDomain, PropertyEditorType.String));
            sms.AddProperty(new Property("E-mail gateway address", SiteSettingConfigSwitches.SmsEmailAddress, PropertyEditorType.String));
            sms.AddProperty(new Property("E-mail gateway password", SiteSettingConfigSwitches.SmsPassword, PropertyEditorType.String) { PasswordChar = '*' });

            PropertyGroup google = AddGroup("Google Calendar");
            // While this switch is on, the calendar id, the service account e-mail and the key
            // file are required. The sender e-mail is not.
            Property googleEnabled = google.AddProperty(new Property("Send leave to Google Calendar", SiteSettingConfigSwitches.GoogleCalendarApiEnabled, PropertyEditorType.Boolean));
            Property calendarId = google.AddProperty(new Property("Calendar id", SiteSettingConfigSwitches.GoogleCalendarId, PropertyEditorType.String));
            Property serviceEmail = google.AddProperty(new Property("Service account e-mail", SiteSettingConfigSwitches.GoogleCalendarApiServiceEmail, PropertyEditorType.String));
            google.AddProperty(new Property("Sender e-mail", SiteSettingConfigSwitches.GoogleCalendarApiSenderEmail, PropertyEditorType.String));
            Property keyFile = google.AddProperty(new Property("Service account key file", SiteSettingConfigSwitches.GoogleCalendarApiServiceKey, PropertyEditorType.FileLookup));

            PropertyGroup proxy = AddGroup("Proxy");
            proxy.AddProperty(new Property("Proxy server", SiteSettingConfigSwitches.ProxyHost, PropertyEditorType.String));
            proxy.AddProperty(new Property("Proxy port", SiteSettingConfigSwitches.ProxyPort, PropertyEditorType.Integer));
            proxy.AddProperty(new Property("Proxy user name", SiteSettingConfigSwitches.ProxyUsername, PropertyEditorType.String));
            proxy.AddProperty(new Property("Proxy password", SiteSettingConfigSwitches.ProxyPassword, PropertyEditorType.String) { PasswordChar = '*' });

            PropertyGroup warnings = AddGroup("Warnings");
            warnings.AddProperty(new Property("Site targets", SiteSettingConfigSwitches.WarningSiteTargets, PropertyEditorType.Boolean));
            warnings.AddProperty(new Property("Employee rostered in a penalty", SiteSettingConfigSwitches.WarningsEmployeeRosteredInPenalty, PropertyEditorType.Boolean));
            warnings.AddProperty(new Property("Employee rostered when not available", SiteSettingConfigSwitches.WarningsEmployeeScheduledNotAvailable, PropertyEditorType.Boolean));
            warnings.AddProperty(new Property("Incomplete roster", SiteSettingConfigSwitches.WarningsIncompleteRoster, PropertyEditorType.Boolean));
            warnings.AddProperty(new Property("Forecast revenue not supplied", SiteSettingConfigSwitches.WarningsForecastRevenueNotSupplied, PropertyEditorType.Boolean));
            warnings.AddProperty(new Property("Employee's hours outside the minimum or maximum", SiteSettingConfigSwitches.WarningsEmployeeRosteredOutsideMaxOrMinHours, PropertyEditorType.Boolean));
            warnings.AddProperty(new Property("Actual revenue not specified", SiteSettingConfigSwitches.WarningsActualRevenueNotSpecified, PropertyEditorType.Boolean));

            PropertyGroup reports = AddGroup("Reports");
            reports.AddProperty(new Property("Report folder", SiteSettingConfigSwitches.ReportPath, PropertyEditorType.String));
            // This entry has an empty key rather than a switch, and its editing is handed to the
            // ReportBatchPresenter passed to the constructor.
            reports.AddProperty(new Property("Report batches", string.Empty, PropertyEditorType.Custom) { CustomEditor = reportBatches });

            // This is the only group created with isSupportOnly set to true; every other group
            // uses the one-argument overload, which passes false.
            PropertyGroup synchronisation = AddGroup("Synchronisation", true);
            synchronisation.AddProperty(Lookup("Synchronisation mode", SiteSettingConfigSwitches.SyncMode, EnumNames(typeof(SyncMode))));
            synchronisation.AddProperty(new Property("Synchronisation server", SiteSettingConfigSwitches.SyncHost, PropertyEditorType.String));
            synchronisation.AddProperty(new Property("Synchronisation port", SiteSettingConfigSwitches.SyncPort, PropertyEditorType.Integer));

            // CalendarEmailHelper refuses to send leave e-mails without a from address; the
            // payroll is e-mailed to its recipients; CalendarHelper reads the calendar, the service
            // account and its key whenever Google Calendar is on.
            Require(fromAddress, leaveEmails, "Email from address must be configured to e-mail leave changes");
            Require(recipients, emailPayroll, "The payroll e-mail recipients must be given to e-mail the payroll");
            // The three Google rules share one switch. With the switch on and all three values
            // empty, Validate reports three messages in one event.
            Require(calendarId, googleEnabled, "The Google calendar id must be given to send leave to Google Calendar");
            Require(serviceEmail, googleEnabled, "The Google service account e-mail must be given to send leave to Google Calendar");
            Require(keyFile, googleEnabled, "The Google service account key file must be given to send leave to Google Calendar");
            // The money settings are read with GetDecimal (the settings screen, the payroll exports).
            RequireNumber(maxTargetPay, "The maximum target pay amount must be a number");
            RequireNumber(onCost, "The on-cost percentage must be a number");
        }

        /// <summary>
        /// Each call wraps the live m_groups list in a new read-only view. Callers cannot add
        /// groups but see the same group objects.
        /// </summary>
        public ReadOnlyCollection<PropertyGroup> Groups {
            get { return new ReadOnlyCollection<PropertyGroup>(m_groups); }
        }

        /// <summary>
        /// Checks every setting against what it needs, reports all failures at once and gives
        /// false when there was any.
        /// </summary>
        public bool Validate() {
            var messages = new List<string>();
            // Every rule is run even after one fails, so the user sees all problems together.
            foreach (Func<string> rule in m_rules) {
                string message = rule();
                if (message != null) {
                    messages.Add(message);
                }
            }

            // The event is raised once, with all the messages. With no failures, including when
            // there are no rules, it returns true and raises nothing.
            if (messages.Count != 0) {
                OnPropertyValidationFailed(messages.ToArray());
                return false;
            }

            return true;
        }

        /// <summary>
        /// A group added through this overload is not support-only.
        /// </summary>
        private PropertyGroup AddGroup(string name) {
            return AddGroup(name, false);
        }

        /// <summary>
        /// Appends the new group, which fixes its display position, and returns it so the caller
        /// can add properties to it.
        /// </summary>
        private PropertyGroup AddGroup(string name, bool isSupportOnly) {
            var group = new PropertyGroup(name, isSupportOnly);
            m_groups.Add(group);
            return group;
        }

        /// <summary>
        /// Builds a Lookup-editor property whose choices come from lookupTable.
        /// </summary>
        private static Property Lookup(string description, string configKey, Dictionary<string, string> lookupTable) {
            return new Property(description, configKey, PropertyEditorType.Lookup) { LookupTable = lookupTable };
        }

        /// <summary>
        /// An enumeration stored by name (read back with GetValue of the enumeration).
        /// </summary>
        private static Dictionary<string, string> EnumNames(Type enumType) {
            // Both the key and the label are the member name. The indexer is used instead of Add,
            // so a value that GetValues lists twice (two names sharing one number) overwrites the
            // same entry instead of throwing.
            var table = new Dictionary<string, string>();
            foreach (object value in Enum.GetValues(enumType)) {
                table[value.ToString()] = value.ToString();
            }
            return table;
        }

        /// <summary>
        /// An enumeration stored by number (read back with GetInt), from the given first value on;
        /// a number with several names shows the first one declared.
        /// </summary>
        private static Dictionary<string, string> EnumValues(Type enumType, int firstValue = 0) {
            var table = new Dictionary<string, string>();
            // Reads the enumeration's public static fields, which are its members, in declared
            // order. The key is the member's number as text and the label is its name. Example:
            // for members A=0, B=1 and C=1, the table is {"0":"A","1":"B"}, and with firstValue 1
            // it is {"1":"B"}.
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static)) {
                int number = Convert.ToInt32(field.GetValue(null));
                string key = number.ToString();
                // Members numbered below firstValue are skipped. The ContainsKey check keeps the
                // first declared name for a number that several names share.
                if (number >= firstValue && !table.ContainsKey(key)) {
                    table.Add(key, field.Name);
                }
            }
            return table;
        }

        /// <summary>
        /// The property may not be empty while the switch is on: an empty value is refused when it
        /// is set, and Validate reports it when the switch is turned on without it.
        /// </summary>
        private void Require(Property property, Property whileOn, string message) {
            // The rule reads the switch when it runs. Example: with the switch at "True" and the
            // property at "" or null, it returns the message. With the switch at "False" or
            // unparsable text, it returns null whatever the property holds. Editing only the
            // switch does not trigger this property's Validating event.
            AddRule(property, value => IsOn(whileOn) && string.IsNullOrEmpty(value) ? message : null);
        }

        /// <summary>
        /// The property must be a number as GetDecimal reads it: other text is refused when it is
        /// set, and Validate reports it.
        /// </summary>
        private void RequireNumber(Property property, string message) {
            // number receives the parsed value, which is then discarded; only whether the parse
            // succeeded matters. Float with the invariant culture accepts "12.5", "-3" and "1e3"
            // and surrounding spaces. It refuses "12,5", "1,000", empty text and null, so an empty
            // money setting fails as well.
            decimal number;
            AddRule(property, value => decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? null : message);
        }

        private void AddRule(Property property, Func<string, string> check) {
            // The closure captures the property rather than its value, so Validate checks whatever
            // Value holds when it runs.
            m_rules.Add(() => check(property.Value));
            // Applies the same check to property.Value as it stands when Validating is raised. On
            // failure it cancels the edit and reports that single message.
            property.Validating += delegate(object sender, CancelEventArgs e) {
                string failure = check(property.Value);
                if (failure != null) {
                    e.Cancel = true;
                    OnPropertyValidationFailed(new[] { failure });
                }
            };
        }

        /// <summary>
        /// A value counts as on only when bool.TryParse reads it as true; that parse ignores case
        /// and surrounding white space. Null, empty or other text counts as off, so a Require rule
        /// is then satisfied.
        /// </summary>
        private static bool IsOn(Property property) {
            bool value;
            return bool.TryParse(property.Value, out value) && value;
        }

        /// <summary>
        /// With no subscribers nothing is reported, but Validate still returns false and a failed
        /// edit is still cancelled.
        /// </summary>
        private void OnPropertyValidationFailed(string[] messages) {
            if (PropertyValidationFailed != null) {
                PropertyValidationFailed(this, messages);
            }
        }
    }
}
