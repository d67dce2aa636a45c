using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Core.Win32;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    ///  “RosterStatus” represents the state of a roster.
    /// </summary>
    [TypeConverter(typeof(RosterStatusStringConverter))]
    public enum RosterStatus
    {
        None = 0,

        /// <summary>
        /// Finalised
        /// </summary>
        Completed = 1,

        /// <summary>
        /// Incomplete
        /// </summary>
        BeingWorked = 2,

        Template = 3,
        Schedule = 4,
        Shift = 5,

        // Names other screens use for the same states.
        InProgress = BeingWorked,
        Actuals = BeingWorked,
        Approved = Completed,
        Scheduled = Schedule,
        Draft = Schedule,
        Locked = Schedule,
        Pending = Schedule,
        Inactive = Schedule,
        Roster = Schedule,
        ProposedRoster = Schedule
    }

    /// <summary>
    /// “SecurityFlag” defines the known security flags that can be applied to a group.
    /// </summary>
    public static class SecurityFlag
    {
        public const int None = 0;
        public const int ManageSecurity = 1;
        public const int ManageSystemStructure = 2;
        public const int ManageFinancials = 3;
        public const int ViewRosterFinancials = 4;
        public const int CreateNewRosters = 5;
        public const int CreateNewShifts = 6;
        public const int CreateNewTemplates = 7;
        public const int SourceNew = 8;
        public const int SourceShift = 9;
        public const int SourceTemplate = 10;
        public const int SourceExisting = 11;
        public const int ViewRosterEditor = 12;
        public const int EmployeeGroupAll = 14;
        public const int EmployeeDetailsEdit = 15;
        public const int EmployeeDetailsView = 16;
        public const int EmployeeDetailsAll = 17;
        public const int EmployeeLimitByAreaEdit = 18;
        public const int EmployeeLimitByAreaView = 19;
        public const int EmployeeLimitByAreaAll = 20;
        public const int EmployeeEntitlementsEdit = 21;
        public const int EmployeeEntitlementsView = 22;
        public const int EmployeeEntitlementsAll = 23;
        public const int EmployeeCalendarsEdit = 24;
        public const int EmployeeCalendarsView = 25;
        public const int EmployeeCalendarsAll = 26;
        public const int EmployeeAvailabilityEdit = 27;
        public const int EmployeeAvailabilityView = 28;
        public const int EmployeeAvailabilityAll = 29;
        public const int EmployeeTimeAttendanceEdit = 30;
        public const int EmployeeTimeAttendanceView = 31;
        public const int EmployeeTimeAttendanceAll = 32;
        public const int EmployeePreferredHoursEdit = 33;
        public const int EmployeePreferredHoursView = 34;
        public const int EmployeePreferredHoursAll = 35;
        public const int EmployeeCommentsEdit = 36;
        public const int EmployeeCommentsView = 37;
        public const int EmployeeCommentsAll = 38;
        public const int EmployeeStandardWorkingWeekEdit = 39;
        public const int EmployeeStandardWorkingWeekView = 40;
        public const int EmployeeStandardWorkingWeekAll = 41;
        public const int PayrollGroupAll = 42;
        public const int PayrollWeeklyFinancialsView = 43;
        public const int PayrollWeeklyFinancialsExecute = 44;
        public const int PayrollWeeklyFinancialsAll = 45;
        public const int PayrollImportOrExportExecute = 46;
        public const int RosterGroupAll = 47;
        public const int RosterUnlockExecute = 48;
        public const int RosterEditorSchedulesView = 49;
        public const int RosterEditorSchedulesEdit = 50;
        public const int RosterEditorSchedulesAll = 51;
        public const int TimeAttendanceRosterEditorView = 52;
        public const int TimeAttendanceRosterEditorEdit = 53;
        public const int TimeAttendanceRosterEditorAll = 54;
        public const int RosterExportView = 55;
        public const int RosterExportExecute = 56;
        public const int RosterExportAll = 57;
        public const int ReviewEmployeeHoursView = 58;
        public const int SetupGroupAll = 59;
        public const int SystemCodesAdd = 60;
        public const int SystemCodesEdit = 61;
        public const int SystemCodesView = 62;
        public const int SystemCodesDelete = 63;
        public const int SystemCodesAll = 64;
        public const int OverrideEntitlementsCodesAdd = 65;
        public const int OverrideEntitlementsCodesEdit = 66;
        public const int OverrideEntitlementsCodesView = 67;
        public const int OverrideEntitlementsCodesDelete = 68;
        public const int OverrideEntitlementsCodesAll = 69;
        public const int PenaltyAllowanceSetupAdd = 70;
        public const int PenaltyAllowanceSetupEdit = 71;
        public const int PenaltyAllowanceSetupView = 72;
        public const int PenaltyAllowanceSetupDelete = 73;
        public const int PenaltyAllowanceSetupAll = 74;
        public const int LeaveSettingsAdd = 75;
        public const int LeaveSettingsEdit = 76;
        public const int LeaveSettingsView = 77;
        public const int LeaveSettingsDelete = 78;
        public const int LeaveSettingsAll = 79;
        public const int KiosksAdd = 80;
        public const int KiosksEdit = 81;
        public const int KiosksView = 82;
        public const int KiosksDelete = 83;
        public const int KiosksAll = 84;
        public const int RecurringAllowancesAndDeductionsAdd = 85;
        public const int RecurringAllowancesAndDeductionsEdit = 86;
        public const int RecurringAllowancesAndDeductionsView = 87;
        public const int RecurringAllowancesAndDeductionsDelete = 88;
        public const int RecurringAllowancesAndDeductionsAll = 89;
        public const int SecurityAdd = 90;
        public const int SecurityEdit = 91;
        public const int SecurityView = 92;
        public const int SecurityDelete = 93;
        public const int SecurityAll = 94;
        public const int WorkingHoursAdd = 95;
        public const int WorkingHoursEdit = 96;
        public const int WorkingHoursView = 97;
        public const int WorkingHoursDelete = 98;
        public const int WorkingHoursAll = 99;
        public const int DatabaseUpgradeExecute = 100;
        public const int RegistrationEdit = 101;
        public const int RegistrationView = 102;
        public const int RegistrationAll = 103;
        public const int SiteSettingsEdit = 104;
        public const int SiteSettingsView = 105;
        public const int SiteSettingsAll = 106;
        public const int WeeklyScheduleGridView = 108;
        public const int WeeklyScheduleGridAbbrevView = 109;
        public const int WeeklyScheduleView = 110;
        public const int ScheduledHoursView = 111;
        public const int EmployeeWeeklyActivityView = 112;
        public const int RosterVarianceView = 113;
        public const int ActualToScheduledView = 114;
        public const int RosterTimesheetView = 115;
        public const int RosterTimesheetAltView = 116;
        public const int PlannerView = 117;
        public const int HoursPerDayView = 118;
        public const int WeeklyAvailabilityView = 119;
        public const int EmployeeLeaveView = 120;
        public const int WeeklyRevenueView = 121;
        public const int WageAnalysisView = 122;
        public const int UnionFeeSummaryView = 123;
        public const int RosterCostSummaryView = 124;
        public const int RosterCostStatusView = 125;
        public const int EmployeePayView = 126;
        public const int EmployeeGrossToNetView = 127;
        public const int EmployeeDetailsReportView = 128;
        public const int ActualAdjustmentView = 129;
        public const int TimeAttendanceVarianceView = 130;
        public const int RosterVarianceSummaryView = 131;
        public const int WageAnalysisSummaryView = 132;
        public const int ReportsGroupAll = 133;
        public const int AdminDepartmentsView = 134;
        public const int AdminDepartmentsEdit = 135;
        public const int AdminDepartmentsAdd = 136;
        public const int AdminDepartmentsDelete = 137;
        public const int AdminDepartmentsAll = 138;
        public const int RevenueEntryEdit = 139;
        public const int RevenueEntryView = 140;
        public const int RevenueEntryAll = 141;
        public const int PayrollSummaryEdit = 142;
        public const int PayrollSummaryView = 143;
        public const int PayrollSummaryAll = 144;
        public const int DatabaseBackupExecute = 145;
        public const int DatabaseRestoreExecute = 146;
        public const int WorkforceAuditHubView = 147;
        public const int PublicCalendarView = 148;
        public const int PublicCalendarEdit = 149;
        public const int PublicCalendarAdd = 150;
        public const int PublicCalendarDelete = 151;
        public const int PublicCalendarAll = 152;
        public const int EmployeeMessagesView = 153;
        public const int EmployeeMessagesEdit = 154;
        public const int EmployeeMessagesAdd = 155;
        public const int EmployeeMessagesDelete = 156;
        public const int EmployeeMessagesAll = 157;
        public const int LeaveApprovalsEdit = 158;
        public const int LeaveApprovalsView = 159;
        public const int LeaveApprovalsAll = 160;
        public const int WageCategoriesAdd = 161;
        public const int WageCategoriesEdit = 162;
        public const int WageCategoriesView = 163;
        public const int WageCategoriesDelete = 164;
        public const int WageCategoriesAll = 165;
        public const int EmployeeTypesAdd = 166;
        public const int EmployeeTypesEdit = 167;
        public const int EmployeeTypesView = 168;
        public const int EmployeeTypesDelete = 169;
        public const int EmployeeTypesAll = 170;
        public const int RevenueStreamsAdd = 171;
        public const int RevenueStreamsEdit = 172;
        public const int RevenueStreamsView = 173;
        public const int RevenueStreamsDelete = 174;
        public const int RevenueStreamsAll = 175;
        public const int EmployeeImportExecute = 176;
        public const int WageAwardAdd = 177;
        public const int WageAwardEdit = 178;
        public const int WageAwardView = 179;
        public const int WageAwardDelete = 180;
        public const int WageAwardAll = 181;
        public const int AdminGroupAll = 182;
        public const int WorkingHoursCategoriesAdd = 183;
        public const int WorkingHoursCategoriesEdit = 184;
        public const int WorkingHoursCategoriesView = 185;
        public const int WorkingHoursCategoriesDelete = 186;
        public const int WorkingHoursCategoriesAll = 187;
        public const int TimeAttendancePinNumberReportView = 188;
        public const int WarningDismissalLogReportView = 189;
        public const int PayrollItemsReportView = 190;
        public const int PayrollItemsMappingReportView = 191;
        public const int DeviceTimesAuditsReportView = 192;
        public const int ItemCodesAll = 193;
        public const int ItemCodesEdit = 194;
        public const int ItemCodesAdd = 195;
        public const int ItemCodesDelete = 196;
        public const int ItemCodesView = 197;
        public const int EmployeesAll = 198;
        public const int EmployeesAdd = 199;
        public const int EmployeesDelete = 200;
        public const int EmployeesView = 201;
        public const int EmployeesEdit = 202;
        public const int RosterEditorActualsView = 203;
        public const int RosterEditorActualsEdit = 204;
        public const int RosterEditorActualsAll = 205;
        public const int RosterEditorCompletedView = 206;
        public const int RosterEditorCompletedEdit = 207;
        public const int RosterEditorCompletedAll = 208;
        public const int RevenueForecastConfigAll = 209;
        public const int RevenueForecastConfigAdd = 210;
        public const int RevenueForecastConfigDelete = 211;
        public const int RevenueForecastConfigView = 212;
        public const int RevenueForecastConfigEdit = 213;
        public const int TimeAttendanceAutoApproveExecute = 214;
        public const int KioskGroupAll = 215;
        public const int IsDutyManager = 216;
        public const int BreakTimesAll = 217;
        public const int BreakTimesAdd = 218;
        public const int BreakTimesDelete = 219;
        public const int BreakTimesView = 220;
        public const int BreakTimesEdit = 221;
        public const int EmployeeAditionalDetailsAll = 222;
        public const int EmployeeAditionalDetailsView = 223;
        public const int EmployeeAditionalDetailsEdit = 224;
        public const int LeaveLiabilityReportView = 225;
        public const int LeaveBalanceReportView = 226;
        public const int LeaveSummaryReportView = 227;
        public const int LiveWagesHourlyRate = 228;
        public const int VisaEditorAll = 229;
        public const int VisaEditorAdd = 230;
        public const int VisaEditorDelete = 231;
        public const int VisaEditorView = 232;
        public const int VisaEditorEdit = 233;
    }

    public enum SmsProvider
    {
        None = 0,
        EmailGateway = 1,
        ZenGlobal = 2,

        // Name other screens use for the same provider.
        SmsEmailGateway = EmailGateway
    }

    public enum SyncMode
    {
        None = 0,
        ServerControlled = 1,
        ClientControlled = 2,
        Disabled = 3,

        // Written by the database upgrade for a new synchronised database.
        AutoSync = 4
    }

    public enum TargetType
    {
        Dollar = 0,
        Percentage = 1,

        // A cost centre without a target of its own.
        NotApplicableToShortfall = 2,

        // Names other screens use for the same types.
        WageCost = Dollar,
        Percent = Percentage
    }

    public enum TimeAttendanceAdjustmentSource
    {
        None = 0,
        RosterEditor = 1,
        TimeAttendanceRosterEditor = 2,
        EmployeeCalendar = 3,
        LeavePlanner = 4,
        SmartRosterTimes = RosterEditor,
        RosterEdit = TimeAttendanceRosterEditor
    }

    [TypeConverter(typeof(TimeAttendanceAdjustmentTypeConverter))]
    public enum TimeAttendanceAdjustmentType
    {
        ChangedActuals = 0,
        ApprovedRecord = 1,
        UnapprovedRecord = 2,
        DeletedRecord = 3,
        ChangedArea = 4,
        ModifyTime = ChangedActuals,
        Clock = ChangedActuals,
        Approved = ApprovedRecord,
        ApprovalYes = ApprovedRecord,
        Unapproved = UnapprovedRecord,
        ApprovalNo = UnapprovedRecord,
        Delete = DeletedRecord,
        Site = ChangedArea
    }

    [TypeConverter(typeof(TimeAttendanceRosterDetailStatusStringConverter))]
    public enum TimeAttendanceRosterDetailStatus
    {
        None = 0,
        GracePeriodError = 1,
        Locked = 2,
        NotUpdated = 3,
        MissingData = 4,
        NoActualData = 5,
        Changed = 6,
        CalendarConflict = 7,
        RosterDetailUpdateFailed = 8,
        CalendarEmployeeUpdateFailed = 9,
        Scheduled = 10,
        Approved = 11,
        Cancelled = 12,
        Modified = Changed
    }

    [TypeConverter(typeof(TimeAttendanceTypeStringConverter))]
    public enum TimeAttendanceType
    {
        None = 0,
        BreakStart = 1,
        BreakEnd = 2,
        SecondBreakStart = 3,
        SecondBreakEnd = 4,
        ClockOn = 5,
        ClockOff = 6,
        BreakBegin = BreakStart
    }

    public enum WageRateDerivationMethod
    {
        None = 0,
        Classification = 54,
        Age = 55,
        Derived = 56,

        // Names other screens use for the same methods: derived (junior or loaded) rates, and
        // rates by classification.
        Specialist = Derived,
        DerivedForMinors = Derived,
        DerivedForProfessionals = Derived,
        NonCasual = Classification
    }

    public enum WeeklyRosterStatus
    {
        Pending = 0,
        Activated = 1,
        Completed = 2,
        NotStarted = 3,
        TemplateDraft = 4,
        Scheduling = Pending,
        BeingScheduled = Pending,
        BeingWorked = Activated,
        Complete = Completed,
        NoRosters = NotStarted,
        RosterNotCreated = NotStarted
    }

    public enum WeeklyStatusCode
    {
        None = 0,
        Rostering = 9,
        BeingProcessed = 10,
        Finalised = 11,
        SentToPayroll = 12,

        // Names the payroll interfaces and screens use for the same states.
        NoRosterCosts = Rostering,
        Pending = Rostering,
        SalesLocked = Rostering,
        PreProcessingCompleted = Rostering,
        New = BeingProcessed,
        WagePaymentProcessed = BeingProcessed,
        ExportPrepared = BeingProcessed,
        PayrollFinalised = Finalised,
        Approved = Finalised,
        ApprovedWaitingPayroll = Finalised,
        PendingProcessing = Finalised,
        Processed = Finalised,
        ProcessedPayroll = Finalised,
        Verified = Finalised,
        Locked = Finalised,
        Closed = Finalised,
        Completed = Finalised,
        ArCompleted = Finalised,
        AdjustmentsLocked = Finalised,
        ConfirmationSent = Finalised,
        PayrollAllowancesAndDeductionsFinalised = Finalised,
        Sent = SentToPayroll,
        InPayroll = SentToPayroll,
        Exported = SentToPayroll,
        PayrollExported = SentToPayroll,
        PayrollCreated = SentToPayroll,
        PayrollInterfaceCompleted = SentToPayroll,
        Created = SentToPayroll,
        Transmitted = SentToPayroll,
        StoresPaid = SentToPayroll,
        ExportCompleted = SentToPayroll
    }

    public enum WorkTypeCode
    {
        [Description("Casual")]
        Casual = 0,
        [Description("Salary")]
        Salary = 1,
        [Description("Part Time")]
        PartTime = 2,
        [Description("Full Time")]
        Fulltime = 3,
        [Description("Full Time")]
        FullTime = Fulltime,
        [Description("Full Time")]
        Full = Fulltime,
        [Description("Fixed Term")]
        FixedTerm = 4,
        [Description("All")]
        All = 999
    }
}

namespace Workforce.LorlaTor.Core.Notes
{
    /// <summary>
    /// “ActionedType” enumerates the actioned states available when querying a set of notes.
    /// </summary>
    public enum ActionedType
    {
        /// <summary>
        /// Select all notes.
        /// </summary>
        All = 0,

        /// <summary>
        /// Select actioned notes only.
        /// </summary>
        Dismissed = 1,

        /// <summary>
        /// Select unactioned notes only.
        /// </summary>
        UnActioned = 2
    }

    /// <summary>
    /// “NoteType” enumerates the type of diagnostic “Note”, created when processing rosters or Time And Attendance.
    /// </summary>
    public enum NoteType
    {
        None = 0,

        /// <summary>
        /// The set of rosters contain roster overlap between them.
        /// </summary>
        RosterOverlap = 1,

        /// <summary>
        /// The set of rosters overlap leave.
        /// </summary>
        LeaveOverlap = 2,

        /// <summary>
        /// An employee has clocked on during a day where they are unavailable.
        /// </summary>
        Unavailable = 3,

        /// <summary>
        /// An employee has been paid for work under a different entitlement to that derived from their effective date.
        /// </summary>
        NotCurrent = 4,

        /// <summary>
        /// An employee has been paid for a type of penalty they are not eligible for.
        /// </summary>
        PenaltyPaid = 5,

        /// <summary>
        /// An employee has been allocated to fewer hours than their preferred hours for the week.
        /// </summary>
        UnderPreferredHours = 6,

        /// <summary>
        /// An employee has been allocated to more hours than their preferred hours for the week.
        /// </summary>
        OverPreferredHours = 7,

        /// <summary>
        /// An area has no actual revenue specified.
        /// </summary>
        ActualRevenueNotSpecified = 8,

        TargetWageCostPercent = 1
    }
}

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// “BreakTimeBasedOnMethod” defines the methods of payment for break time penalty records.  
    /// </summary>
    public enum BreakTimeBasedOnMethod
    {
        /// <summary>
        /// Admin have specified a Dollar amount per hour of the part thereof
        /// </summary>
        DollarPerHourOfPartTherof = 0,

        /// <summary>
        /// Admin have specified a Percentage of said employee base hourly rate per hour of part thereof.
        /// </summary>
        PercentOfBaseHourlyRateOrPartTherof = 1,

        /// <summary>
        /// Admin have specified a Fixed Amount.
        /// </summary>
        FixedAmount = 2
    }

    /// <summary>
    /// "BreakTimeForMethod" defines whether to apply a given break time penalty to a fixed number of minutes, or the remaining time left until the next break starts or end of shift.
    /// </summary>
    public enum BreakTimeForMethod
    {
        Minutes = 0,
        TimeUntilBreakStartsOrEndOfShift = 1
    }

    /// <summary>
    /// “BrokeWorkdayMethod” defines the ways that broken workday penalty rules can be specified.
    /// </summary>
    public enum BrokeWorkdayMethod
    {
        WithinRangeOfHours = 0,
        AboveStandardRange = 1,
        TimeBetweenPeriodOfWork = 2
    }

    /// <summary>
    /// “PenaltyAllowanceType” enumerates the ways in which a penalty rule or allowance can be repeated in a given calculation context.
    /// </summary>
    public enum PenaltyAllowanceType
    {
        /// <summary>
        /// The rule or allowance is applied once for every hour worked.
        /// </summary>
        LoadingPerHour = 0,

        /// <summary>
        /// The rule or allowance is applied once for every shift.
        /// </summary>
        LoadingPerShift = 1,

        /// <summary>
        /// The rule or allowance is applied once for every day.
        /// </summary>
        LoadingPerDay = 2,

        /// <summary>
        /// The rule or allowance is applied once a week.
        /// </summary>
        LoadingPerWeek = 3,

        /// <summary>
        /// The weekly allowance, which is entered by hand and never calculated automatically.
        /// </summary>
        SupervisorRemoval = LoadingPerWeek
    }

    /// <summary>
    /// “PenaltyClassification” structures rules on a fundemental category.
    /// </summary>
    public enum PenaltyClassification
    {
        None = 0,
        BreakTimes = 1,
        BrokenWorkday = 2,
        GeneralAllowance = 3,
        HoursPerWeek = 4,
        MinimumHoursPerDay = 5,
        MinimumHoursPerShift = 6,
        MixedFunction = 7,
        Overtime = 8,
        RateAdjustment = 9,
        SpecialTimes = 10,
        AppliedShiftLoading = 12,
        AnnualLeaveAllowance = 13,
        ManualSalaryAdjustment = 14,
        HeadcountRemoval = 15,
        All = 99999,

        // Names other screens use for the same classifications.
        Ordinary = None,
        BreakTime = BreakTimes,
        BrokenWorkDay = BrokenWorkday,
        Broken = BrokenWorkday,
        Sundry = GeneralAllowance,
        AttendanceAllowances = GeneralAllowance,
        Repeatable = GeneralAllowance,
        Range = HoursPerWeek,
        OvertimeRemoval = Overtime,
        SpecialTimeRemoval = SpecialTimes,
        ShiftRangeSpecial = SpecialTimes,
        HigherClassification = 11,
        HigherDuties = HigherClassification,
        Miscellaneous = ManualSalaryAdjustment,
    }

    /// <summary>
    /// “PenaltyDayType” enuemrates the kinds of days supported by the Penalty Wages engine.
    /// </summary>
    public enum PenaltyDayType
    {
        None = 0,

        /// <summary>
        /// A Normal Working Day (ie: not a public holiday etc)
        /// </summary>
        NormalDay = 1000,

          /// <summary>
        /// Public Holiday (Type1)
        /// </summary>
        PublicHolidayType1 = 1001,

        /// <summary>
        /// Public Holiday (Type2)
        /// </summary>
        PublicHolidayType2 = 1002,

        /// <summary>
        /// Allocated Day Off
        /// </summary>
        RosterDayOff = 1003,

        PublicHoliday = PublicHolidayType1
    }


    [TypeConverter(typeof(PenaltyRuleProcessingInstructionStringConverter))]
    public enum PenaltyRuleProcessingInstruction
    {
        None = -1,
        WorkingNormalHours = 0,
        NextBlockOfTimeSpecified = 1,
        ThenBlockOfTimeSpecified = 2
    }

    /// <summary>
    /// “PeriodForAllowance” enumerates the kind of periods that can be used to determine whether allowances are eligible for payment.
    /// </summary>
    public enum PeriodForAllowance
    {
        /// <summary>
        /// In a given day, the day’s worked hours are greater or equal to the higher rate 
        ///  hours specified in the penalty.
        /// </summary>
        HoursPerDayAtHigherRate = 0,

        /// <summary>
        /// In a given week, the weeks worked hours are greater or equal to the higher rate 
        ///  hours specified in the penalty.
        /// </summary>
        HoursPerWeekAtHigherRate = 1,

        Before = HoursPerDayAtHigherRate
    }
}

namespace Workforce.LorlaTor.Core.Registration
{
    // Enumerates the possible states of validity as purveyed by the online registration service.
    public enum OnlineRegistrationResult
    {
        Unknown = 0,

        /// <summary>
        /// As a result of a failure to communicate with the remote service
        /// </summary>
        ServiceOffline = 1,

        /// <summary>
        /// Message from the remote service was positive—registration is valid
        /// </summary>
        Validated = 2,

        /// <summary>
        /// Message from the remote service was negative—registration is NOT valid
        /// </summary>
        Invalid = 3
    }

    [TypeConverter(typeof(PayrollInterfaceTypeConverter))]
    public enum PayrollInterfaceType
    {
        None = 0,
        MyobPowerPay=1,
        Preceda=2,
        WageEasy=3,
        MyobAccountRightPremier = 4,
        Payline=5,
        MyobAccountRightPlus=6,
        Tabs=7,
        ADP=8,
        Greentree=9,
        PayGlobal=10,
        Xero=11,
        Attache=12,
        Meridian=13,
        Talent2=14,
        Clubline = 15,
        InfoTel = 16
    }

    public enum ValidationCycle
    {
        None = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        Quarterly = 4,
        Yearly = 5
    }
}

namespace Workforce.LorlaTor.Core.Win32
{
    [StructLayout( LayoutKind.Sequential )]
    internal struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public int showCmd;
        public System.Drawing.Point ptMinPosition;
        public System.Drawing.Point ptMaxPosition;
        public System.Drawing.Rectangle rcNormalPosition;
        
    }
}
