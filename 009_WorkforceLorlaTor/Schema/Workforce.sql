-- The Workforce database (SQL Server): the tables and columns that the program's SQL reads and writes,
-- in their plainest form, taken from that SQL, the Columns lists of the data managers and the DbTypes
-- of their parameters. The server-side routines that the SQL calls are in Routines.pg.sql (for the SQL
-- Server stand-in, stubs/SqlServerStandIn, which loads this script into PostgreSQL).

-- Groups, sites and departments
CREATE TABLE Area (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    SiteId uniqueidentifier NULL,
    SuperAreaId uniqueidentifier NULL,
    GroupId uniqueidentifier NULL,
    Description nvarchar(100) NULL,
    ADesc nvarchar(20) NULL,
    AreaType int NULL,
    IsActive bit NOT NULL DEFAULT 1,
    RevenueSiteId uniqueidentifier NULL,
    RevenueLocationId uniqueidentifier NULL,
    IsSpecificEmployeeType bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE AreaEmployeeType (
    AreaId uniqueidentifier NOT NULL,
    EmployeeTypeId uniqueidentifier NOT NULL,
    PRIMARY KEY (AreaId, EmployeeTypeId)
)
GO

CREATE TABLE Config (
    GroupId uniqueidentifier NOT NULL,
    ConfigName nvarchar(50) NOT NULL,
    ConfigKey nvarchar(100) NOT NULL,
    ConfigValue nvarchar(max) NULL,
    PRIMARY KEY (GroupId, ConfigName, ConfigKey)
)
GO

CREATE TABLE WFMCConfig (
    ConfigId int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ConfigName nvarchar(50) NOT NULL,
    ConfigKey nvarchar(100) NOT NULL,
    ConfigValue nvarchar(max) NULL
)
GO

-- The versions the database has been at, the last one the current
CREATE TABLE ApplicationVersion (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DatabaseVersion nvarchar(50) NOT NULL
)
GO

-- The synchronisation state of an area (group) with the sync server
CREATE TABLE SyncInfo (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    AreaId uniqueidentifier NOT NULL,
    ConnectionString nvarchar(max) NULL,
    LastSyncTime datetime NULL,
    SyncVersion int NOT NULL DEFAULT 0
)
GO

-- Codes (duties, time and attendance adjustment reasons, ...), grouped by CodesMasterID
CREATE TABLE Code (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    CodesMasterID uniqueidentifier NOT NULL,
    Description nvarchar(100) NULL,
    OriginalDescription nvarchar(100) NULL,
    Sequence int NOT NULL DEFAULT 0,
    IsStatic bit NOT NULL DEFAULT 0,
    IsNoLongerUsed bit NOT NULL DEFAULT 0,
    UpdateNumber int NOT NULL DEFAULT 0
)
GO

-- The code lists (categories) that the codes above belong to; IsStatic lists are not edited by users
CREATE TABLE CodesMaster (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(100) NULL,
    IsStatic bit NOT NULL DEFAULT 0
)
GO

-- Users and security groups
CREATE TABLE SecUserGroup (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    AccessKey binary(128) NULL,
    UpdateNumber int NOT NULL DEFAULT 0
)
GO

CREATE TABLE SecUser (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    UserName nvarchar(50) NULL,
    Password nvarchar(100) NULL,
    SecUserGroupId uniqueidentifier NULL,
    AreaSecurity bit NOT NULL DEFAULT 0,
    Email nvarchar(100) NULL,
    IsActive bit NOT NULL DEFAULT 1,
    UpdateNumber int NOT NULL DEFAULT 0,
    PointOfSaleUserId uniqueidentifier NULL
)
GO

CREATE TABLE SecUserDepartment (
    SecUserId uniqueidentifier NOT NULL,
    AreaId uniqueidentifier NOT NULL,
    PRIMARY KEY (SecUserId, AreaId)
)
GO

CREATE TABLE SecUserNotificationArea (
    SecUserId uniqueidentifier NOT NULL,
    AreaId uniqueidentifier NOT NULL,
    PRIMARY KEY (SecUserId, AreaId)
)
GO

CREATE TABLE ServiceAuthentication (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Username nvarchar(50) NULL,
    Password nvarchar(100) NULL
)
GO

-- Employees
CREATE TABLE Employee (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    GroupId uniqueidentifier NULL,
    PayrollCode nvarchar(20) NULL,
    FirstName nvarchar(50) NULL,
    LastName nvarchar(50) NULL,
    GivenName nvarchar(50) NULL,
    DefaultAreaId uniqueidentifier NULL,
    CalendarId uniqueidentifier NULL,
    WorkingHoursId uniqueidentifier NULL,
    EmployStatusCodeId int NOT NULL DEFAULT 0,
    PayrollReportingId int NOT NULL DEFAULT 0,
    WorkTypeId int NOT NULL DEFAULT 0,
    PayrollCycleId int NOT NULL DEFAULT 0,
    SalutationCodeId uniqueidentifier NULL,
    Sex int NOT NULL DEFAULT 0,
    DateOfBirth datetime NULL,
    Address1 nvarchar(100) NULL,
    Address2 nvarchar(100) NULL,
    Suburb nvarchar(50) NULL,
    StateCodeId uniqueidentifier NULL,
    Postcode nvarchar(10) NULL,
    CountryCode nvarchar(10) NULL,
    HomePhone nvarchar(30) NULL,
    MobilePhone nvarchar(30) NULL,
    Email nvarchar(100) NULL,
    ContactName nvarchar(100) NULL,
    ContactPhone nvarchar(30) NULL,
    CanReceiveEmail bit NOT NULL DEFAULT 0,
    CanReceiveSms bit NOT NULL DEFAULT 0,
    StartDate datetime NULL,
    TerminationDate datetime NULL,
    WageAwardId uniqueidentifier NULL,
    PreferredHours float NOT NULL DEFAULT 0,
    SalaryWeeklyAmount decimal(18,4) NOT NULL DEFAULT 0,
    PayrollExtras bit NOT NULL DEFAULT 0,
    TaxFileNumber nvarchar(20) NULL,
    TaxScaleId uniqueidentifier NULL,
    SuperfundCodeId uniqueidentifier NULL,
    MemberNumber nvarchar(30) NULL,
    PayMethod nvarchar(20) NULL,
    BankStateBranch nvarchar(10) NULL,
    AccountName nvarchar(50) NULL,
    AccountNo nvarchar(20) NULL,
    OverrideEntitlementCode uniqueidentifier NULL,
    EmployeeVisaId uniqueidentifier NULL,
    Comments nvarchar(max) NULL,
    OverrideFingerprint bit NOT NULL DEFAULT 0,
    IntegratedPointOfSale bit NOT NULL DEFAULT 0,
    IsAlwaysAvailable bit NOT NULL DEFAULT 0,
    PointOfSaleUserId uniqueidentifier NULL,
    SecUserId uniqueidentifier NULL,
    LimitByArea bit NOT NULL DEFAULT 0
)
GO

-- The areas an employee limited by area may work in, and the employees' cards
CREATE TABLE EmployeeArea (
    EmployeeId uniqueidentifier NOT NULL,
    AreaId uniqueidentifier NOT NULL,
    PRIMARY KEY (EmployeeId, AreaId)
)
GO

CREATE TABLE EmployeeCard (
    EmployeeId uniqueidentifier NOT NULL,
    GroupId uniqueidentifier NULL,
    CardNumber nvarchar(20) NOT NULL,
    PRIMARY KEY (EmployeeId, CardNumber)
)
GO

CREATE TABLE EmployeeType (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    IsActive bit NOT NULL DEFAULT 1,
    UpdateNumber int NOT NULL DEFAULT 0,
    WorkTypeId int NOT NULL DEFAULT 0,
    WageRateId uniqueidentifier NULL,
    BreakTimeSetupId uniqueidentifier NULL
)
GO

CREATE TABLE EmployeeEmployeeType (
    EmployeeId uniqueidentifier NOT NULL,
    EmployeeTypeId uniqueidentifier NOT NULL,
    WageRateDetailId uniqueidentifier NULL,
    IsFirst bit NOT NULL DEFAULT 0,
    PRIMARY KEY (EmployeeId, EmployeeTypeId)
)
GO

-- The penalties and allowances that apply to the employees of a type
CREATE TABLE EmployeeTypePenalty (
    EmployeeTypeId uniqueidentifier NOT NULL REFERENCES EmployeeType (Id) ON DELETE CASCADE,
    PenaltyId uniqueidentifier NOT NULL,
    PRIMARY KEY (EmployeeTypeId, PenaltyId)
)
GO

-- The employee type and classification an employee is rostered as by default for a duty (ReferenceId);
-- ReferenceType as EmployeeClassificationDefaultReferenceType (0 roster, 2 schedule)
CREATE TABLE EmployeeClassificationDefault (
    EmployeeId uniqueidentifier NOT NULL,
    ReferenceType int NOT NULL,
    ReferenceId uniqueidentifier NOT NULL,
    EmployeeTypeId uniqueidentifier NOT NULL,
    WageRateDetailId uniqueidentifier NULL,
    PRIMARY KEY (EmployeeId, ReferenceType, ReferenceId)
)
GO

CREATE TABLE TaxScale (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    TaxCode nvarchar(20) NULL
)
GO

CREATE TABLE EmployeeVisa (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    GroupId uniqueidentifier NULL,
    Description nvarchar(50) NULL,
    MaximumHoursPerWeek int NOT NULL DEFAULT 0,
    ExpiryMonths int NOT NULL DEFAULT 0
)
GO

CREATE TABLE EmployeeUnavailable (
    EmployeeId uniqueidentifier NOT NULL,
    DayOfWeek int NOT NULL,
    StartTime int NOT NULL,
    EndTime int NOT NULL,
    PRIMARY KEY (EmployeeId, DayOfWeek, StartTime)
)
GO

CREATE TABLE WorkType (
    Id int NOT NULL PRIMARY KEY,
    Code nvarchar(10) NULL,
    Description nvarchar(50) NULL,
    RequiresStandardWorkingWeek bit NOT NULL DEFAULT 0,
    IsElegibleForPublicHolidayLeave bit NOT NULL DEFAULT 0,
    IsElegibleForPublicHolidayDayOffOwing bit NOT NULL DEFAULT 0
)
GO

-- Working hours (standard weeks): the hours of each day of each week of the cycle per day category, and the
-- least and most days of a category in a week. DayOfWeek as System.DayOfWeek (0 Sunday).
CREATE TABLE WorkingHours (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    WorkTypeId int NOT NULL DEFAULT 0,
    WeekCycleCount smallint NOT NULL DEFAULT 1,
    DefaultHoursPerWeek float NOT NULL DEFAULT 0,
    LeaveHoursPerDay decimal(18,4) NOT NULL DEFAULT 0
)
GO

CREATE TABLE WorkingHoursCategory (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    Colour int NOT NULL DEFAULT 0,
    ImageId uniqueidentifier NULL
)
GO

CREATE TABLE WorkingHoursDetail (
    WorkingHoursId uniqueidentifier NOT NULL REFERENCES WorkingHours (Id) ON DELETE CASCADE,
    CategoryId uniqueidentifier NOT NULL,
    DayOfWeek int NOT NULL,
    RosterCycleId int NOT NULL,
    NormalHours decimal(18,4) NOT NULL DEFAULT 0,
    MinimumHours decimal(18,4) NOT NULL DEFAULT 0,
    LeaveHours decimal(18,4) NOT NULL DEFAULT 0,
    PublicHolidayLeaveHours decimal(18,4) NOT NULL DEFAULT 0,
    PRIMARY KEY (WorkingHoursId, CategoryId, DayOfWeek, RosterCycleId)
)
GO

CREATE TABLE WorkingHoursLimit (
    WorkingHoursId uniqueidentifier NOT NULL REFERENCES WorkingHours (Id) ON DELETE CASCADE,
    CategoryId uniqueidentifier NOT NULL,
    RosterCycleId int NOT NULL,
    MinimumAmountInWeek int NOT NULL DEFAULT 0,
    MaximumAmountInWeek int NOT NULL DEFAULT 0,
    PRIMARY KEY (WorkingHoursId, CategoryId, RosterCycleId)
)
GO

-- Kinds of leave and unavailability
CREATE TABLE DayType (
    Id int NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    IsActive bit NOT NULL DEFAULT 1,
    IsLeave bit NOT NULL DEFAULT 0,
    IsLeavePaid bit NOT NULL DEFAULT 0,
    IsKioskLeaveRequest bit NOT NULL DEFAULT 0,
    IsLiability bit NOT NULL DEFAULT 0,
    ShowLiabilityAfterYears int NOT NULL DEFAULT 0,
    UpdateNumber int NOT NULL DEFAULT 0,
    UNIQUE (Description)
)
GO

-- Time and attendance: fingerprints, readers, the Alvoto FaceID clock, images, grace periods, breaks
CREATE TABLE Fingerprints (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Features varbinary(max) NULL,
    FingerID int NOT NULL DEFAULT 0,
    FingerMask int NOT NULL DEFAULT 0
)
GO

CREATE TABLE EmployeeFP (
    EmployeeID uniqueidentifier NOT NULL,
    FPId uniqueidentifier NOT NULL,
    PRIMARY KEY (EmployeeID, FPId)
)
GO

CREATE TABLE KioskParam (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    SiteId uniqueidentifier NULL,
    Name nvarchar(50) NULL,
    Description nvarchar(100) NULL,
    DeviceTypeId int NOT NULL DEFAULT 0,
    TimeOut int NOT NULL DEFAULT 0,
    AdminPIN nvarchar(20) NULL,
    DisplaySummaryScreen bit NOT NULL DEFAULT 0,
    AdjustActivities bit NOT NULL DEFAULT 0,
    AutoViewUnreadMessages bit NOT NULL DEFAULT 0,
    EnableAvailabilityFunctions bit NOT NULL DEFAULT 0,
    AllowMinimise bit NOT NULL DEFAULT 0,
    PromptBreakTypes bit NOT NULL DEFAULT 0,
    PaperSize int NOT NULL DEFAULT 0,
    IsGenericTextPrinter bit NOT NULL DEFAULT 0,
    PrintSchedules bit NOT NULL DEFAULT 0,
    PrintActuals bit NOT NULL DEFAULT 0,
    LastPoll datetime NULL
)
GO

CREATE TABLE KioskArea (
    KioskId uniqueidentifier NOT NULL,
    AreaId uniqueidentifier NOT NULL,
    PRIMARY KEY (KioskId, AreaId)
)
GO

CREATE TABLE Proxy (
    KioskId uniqueidentifier NOT NULL PRIMARY KEY,
    Port int NOT NULL DEFAULT 0,
    BaudRate int NOT NULL DEFAULT 0,
    Parity int NOT NULL DEFAULT 0,
    DataBit int NOT NULL DEFAULT 0,
    StopBit int NOT NULL DEFAULT 0,
    Timeout int NOT NULL DEFAULT 0,
    RXBufferThreshold int NOT NULL DEFAULT 0
)
GO

CREATE TABLE TimeAttendanceLog (
    ActivityDateTime datetime NULL,
    ActivityType int NOT NULL DEFAULT 0,
    PayrollNumber nvarchar(20) NULL,
    TerminalName nvarchar(50) NULL,
    ApplicationCode nvarchar(20) NULL
)
GO

CREATE TABLE UareU (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    FAR int NOT NULL DEFAULT 0,
    Threshold int NOT NULL DEFAULT 0,
    ImageDPI int NOT NULL DEFAULT 0,
    MinutiaCount int NOT NULL DEFAULT 0,
    KioskId uniqueidentifier NULL
)
GO

CREATE TABLE AlvotoFaceId (
    FaceId int NOT NULL,
    EmployeeId uniqueidentifier NOT NULL,
    GroupId uniqueidentifier NOT NULL,
    Authority int NOT NULL DEFAULT 0,
    FaceData1 nvarchar(max) NULL,
    FaceData2 nvarchar(max) NULL,
    FaceData3 nvarchar(max) NULL,
    FaceData4 nvarchar(max) NULL,
    FaceData5 nvarchar(max) NULL,
    FaceData6 nvarchar(max) NULL,
    FaceData7 nvarchar(max) NULL,
    FaceData8 nvarchar(max) NULL,
    FaceData9 nvarchar(max) NULL,
    FaceData10 nvarchar(max) NULL,
    FaceData11 nvarchar(max) NULL,
    FaceData12 nvarchar(max) NULL,
    FaceData13 nvarchar(max) NULL,
    FaceData14 nvarchar(max) NULL,
    FaceData15 nvarchar(max) NULL,
    FaceData16 nvarchar(max) NULL,
    FaceData17 nvarchar(max) NULL,
    FaceData18 nvarchar(max) NULL,
    PRIMARY KEY (FaceId, EmployeeId, GroupId)
)
GO

CREATE TABLE Images (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    ImageData image NULL
)
GO

CREATE TABLE GracePeriod (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    RefCode int NOT NULL DEFAULT 0,
    RefId uniqueidentifier NULL,
    ClockOn int NOT NULL DEFAULT 0,
    ClockOff int NOT NULL DEFAULT 0,
    TotalLength int NOT NULL DEFAULT 0,
    StartIncrement smallint NOT NULL DEFAULT 0,
    EndIncrement smallint NOT NULL DEFAULT 0,
    BreakLengthIncrement smallint NOT NULL DEFAULT 0
)
GO

CREATE TABLE BreakTimeSetup (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL
)
GO

CREATE TABLE BreakTimeSetupDetails (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    BreakTimeSetupId uniqueidentifier NOT NULL REFERENCES BreakTimeSetup (Id) ON DELETE CASCADE,
    BreakNumber tinyint NOT NULL DEFAULT 0,
    IsEnabled bit NOT NULL DEFAULT 0,
    MinutesWorked smallint NOT NULL DEFAULT 0,
    IsFromStartOfDay bit NOT NULL DEFAULT 0,
    Entitlement smallint NOT NULL DEFAULT 0,
    DefaultMinutesAfterRestart smallint NOT NULL DEFAULT 0,
    IsPaid bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE AuditTAAdjustments (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    UserId uniqueidentifier NULL,
    SourceId int NOT NULL DEFAULT 0,
    AdjustReasonId uniqueidentifier NULL,
    AuditDateTime datetime NULL,
    InitialStartTime datetime NULL,
    InitialEndTime datetime NULL,
    InitialBreakStart1 datetime NULL,
    InitialBreakEnd1 datetime NULL,
    InitialBreakStart2 datetime NULL,
    InitialBreakEnd2 datetime NULL,
    AdjStartTime datetime NULL,
    AdjEndTime datetime NULL,
    AdjBreakStart1 datetime NULL,
    AdjBreakEnd1 datetime NULL,
    AdjBreakStart2 datetime NULL,
    AdjBreakEnd2 datetime NULL,
    AreaId uniqueidentifier NULL,
    EmployeeId uniqueidentifier NULL,
    RosterDetailId uniqueidentifier NULL,
    AdjustmentType tinyint NOT NULL DEFAULT 0
)
GO

-- Rosters
CREATE TABLE Roster (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    AreaId uniqueidentifier NULL,
    Description nvarchar(100) NULL,
    Notes nvarchar(max) NULL,
    WeekStartingDate date NULL,
    WeekendingDate date NULL,
    DaysOfOperation int NOT NULL DEFAULT 127,
    RosterStatusCodeId int NOT NULL DEFAULT 0,
    IsActive bit NOT NULL DEFAULT 1,
    IsActivated bit NOT NULL DEFAULT 0,
    IsUserLocked bit NOT NULL DEFAULT 0,
    StandardWorkingWeek int NOT NULL DEFAULT 0,
    BasedUponRosterId uniqueidentifier NULL,
    TargetWageCostPct decimal(18,4) NULL,
    TargetWageAmount money NULL,
    TargetApplyTypeId int NOT NULL DEFAULT 0,
    TargetAvgAge int NULL,
    OperationalMinutes int NULL,
    AreaStartOfDay datetime NULL,
    RevenueAmount money NULL
)
GO

CREATE TABLE RosterDetail (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    RosterId uniqueidentifier NOT NULL,
    EmployeeId uniqueidentifier NULL,
    RosterDetailDate date NULL,
    DayOfWeekCodeId int NOT NULL DEFAULT 1,
    Status int NOT NULL DEFAULT 0,
    TillRequired bit NOT NULL DEFAULT 0,
    IsApproved bit NOT NULL DEFAULT 0,
    ApproveDateTime datetime NULL,
    ApprovingUserId uniqueidentifier NULL,
    AuctionId int NULL,
    SchedStartTime datetime NULL,
    SchedEndTime datetime NULL,
    SchedBreakStart1 datetime NULL,
    SchedBreakEnd1 datetime NULL,
    SchedBreakStart2 datetime NULL,
    SchedBreakEnd2 datetime NULL,
    SchedBreakStart3 datetime NULL,
    SchedBreakEnd3 datetime NULL,
    SchedBreakIsPaid1 bit NOT NULL DEFAULT 0,
    SchedBreakIsPaid2 bit NOT NULL DEFAULT 0,
    SchedBreakIsPaid3 bit NOT NULL DEFAULT 0,
    SchedEmployeeTypeId uniqueidentifier NULL,
    SchedClassificationCodeId uniqueidentifier NULL,
    SchedDutyCodeId uniqueidentifier NULL,
    ClockStartTime datetime NULL,
    ClockEndTime datetime NULL,
    ClockBreakStart1 datetime NULL,
    ClockBreakEnd1 datetime NULL,
    ClockBreakStart2 datetime NULL,
    ClockBreakEnd2 datetime NULL,
    ActualStartTime datetime NULL,
    ActualEndTime datetime NULL,
    ActualBreakStart1 datetime NULL,
    ActualBreakEnd1 datetime NULL,
    ActualBreakStart2 datetime NULL,
    ActualBreakEnd2 datetime NULL,
    ActualBreakStart3 datetime NULL,
    ActualBreakEnd3 datetime NULL,
    ActualBreakIsPaid1 bit NOT NULL DEFAULT 0,
    ActualBreakIsPaid2 bit NOT NULL DEFAULT 0,
    ActualBreakIsPaid3 bit NOT NULL DEFAULT 0,
    ActualEmployeeTypeId uniqueidentifier NULL,
    ActualClassificationCodeId uniqueidentifier NULL,
    ActualDutyCodeId uniqueidentifier NULL
)
GO

CREATE TABLE RosterSundry (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    RosterDetailId uniqueidentifier NOT NULL,
    PenaltyId uniqueidentifier NOT NULL
)
GO

CREATE TABLE RosterExport (
    WeekendingDate date NOT NULL,
    GroupId uniqueidentifier NOT NULL,
    SiteId uniqueidentifier NOT NULL,
    EmployeeId uniqueidentifier NULL,
    ExportType tinyint NOT NULL DEFAULT 0,
    Status tinyint NOT NULL DEFAULT 0,
    StatusMessage nvarchar(max) NULL
)
GO

CREATE TABLE WeeklyStatus (
    WeekendingDate date NOT NULL,
    GroupId uniqueidentifier NOT NULL,
    WeeklyStatusId int NOT NULL DEFAULT 0,
    PRIMARY KEY (WeekendingDate, GroupId)
)
GO

CREATE TABLE Auction (
    Id int NOT NULL PRIMARY KEY,
    RosterDetailId uniqueidentifier NULL,
    GroupId uniqueidentifier NULL,
    AreaId uniqueidentifier NULL,
    SiteId uniqueidentifier NULL,
    StartTime datetime NULL,
    EndTime datetime NULL
)
GO

CREATE TABLE SiteTarget (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    AreaId uniqueidentifier NOT NULL,
    TargetWageCostPct decimal(18,4) NULL,
    TargetWageAmount money NULL,
    TargetApplyTypeId int NOT NULL DEFAULT 0,
    TargetAvgAge int NULL,
    DaysOfOperation int NULL,
    SpecificEmployeeTypesYN bit NOT NULL DEFAULT 0,
    UpdateNumber int NOT NULL DEFAULT 0,
    OperationalMinutes int NULL,
    AreaStartOfDay datetime NULL
)
GO

-- Wages: awards, rates and their classifications, pay item types, penalties and allowances
CREATE TABLE WageAward (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL
)
GO

CREATE TABLE WageRate (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    DerivationMethodCodeId int NOT NULL DEFAULT 0,
    IsActive bit NOT NULL DEFAULT 1,
    UpdateNumber int NOT NULL DEFAULT 0,
    OpenAge int NOT NULL DEFAULT 0,
    WorkTypeId int NOT NULL DEFAULT 0,
    BaseWageRateId uniqueidentifier NULL,
    JuniorWageRateDetailId uniqueidentifier NULL,
    DerivedBaseLevelLoading decimal(18,4) NOT NULL DEFAULT 0,
    WageAwardId uniqueidentifier NULL,
    Option1 bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE WageRateDetail (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    WageRateId uniqueidentifier NOT NULL,
    Category int NOT NULL DEFAULT 0,
    Rate decimal(18,4) NOT NULL DEFAULT 0,
    UpdateNumber int NOT NULL DEFAULT 0,
    Description nvarchar(50) NULL,
    PayrollCode nvarchar(20) NULL
)
GO

CREATE TABLE WageEasyAward (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    EmployeeTypeId uniqueidentifier NULL,
    WorkingHoursId uniqueidentifier NULL,
    WageEasyAwardKey nvarchar(20) NULL,
    Description nvarchar(100) NULL
)
GO

CREATE TABLE PayItemType (
    Id int NOT NULL,
    PayItemSubTargetId int NOT NULL,
    Description nvarchar(50) NULL,
    PayItemCode int NOT NULL DEFAULT 0,
    IsForweekending bit NOT NULL DEFAULT 0,
    IsExported bit NOT NULL DEFAULT 0,
    SundryType int NOT NULL DEFAULT 0,
    ApprovalMode int NOT NULL DEFAULT 0,
    CanBeUnfinalised bit NOT NULL DEFAULT 0,
    PRIMARY KEY (Id, PayItemSubTargetId)
)
GO

CREATE TABLE PenaltyType (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    Comments nvarchar(max) NULL,
    Classification int NOT NULL DEFAULT 0,
    SubTargetCount int NOT NULL DEFAULT 0
)
GO

CREATE TABLE Penalty (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    PenaltyTypeId uniqueidentifier NULL,
    Description nvarchar(50) NULL,
    ItemCode nvarchar(31) NULL,
    IsActive bit NOT NULL DEFAULT 1,
    IsDeduction bit NOT NULL DEFAULT 0,
    IsProRataTax bit NOT NULL DEFAULT 0,
    IsSuperGuarantee bit NOT NULL DEFAULT 0,
    IsPaidIfGrossExceeded bit NOT NULL DEFAULT 0,
    IsPaidIfNotRostered bit NOT NULL DEFAULT 0,
    IsUnitsExportedAsDollarAmount bit NOT NULL DEFAULT 0,
    Field1 float NULL,
    Field2 float NULL,
    Field3 float NULL,
    Field4 float NULL,
    Field5 float NULL,
    Field6 float NULL,
    Field7 float NULL,
    Field8 float NULL,
    Field9 float NULL,
    Field10 float NULL,
    Field11 float NULL,
    Field12 float NULL,
    Field13 float NULL,
    Field14 float NULL,
    DaysToApply int NOT NULL DEFAULT 0,
    UpdateNumber int NOT NULL DEFAULT 0
)
GO

-- The wage awards a penalty is limited to, and the recurring allowances and deductions of employees
CREATE TABLE PenaltyWageAward (
    PenaltyId uniqueidentifier NOT NULL,
    WageAwardId uniqueidentifier NOT NULL,
    PRIMARY KEY (PenaltyId, WageAwardId)
)
GO

CREATE TABLE RecurringPenalty (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    EmployeeId uniqueidentifier NOT NULL,
    PenaltyId uniqueidentifier NOT NULL,
    Amount float NOT NULL DEFAULT 0,
    PaidIfExceedsGross bit NOT NULL DEFAULT 0,
    PaidIfNotRostered bit NOT NULL DEFAULT 0
)
GO

-- Payroll: activity, pay periods, revenue per pay period, pay import and pay summary, weekly status above
CREATE TABLE PayrollActivity (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    AreaId uniqueidentifier NULL,
    RosterId uniqueidentifier NULL,
    RosterDetailId uniqueidentifier NULL,
    EmployeeId uniqueidentifier NOT NULL,
    PayItemTypeId int NOT NULL DEFAULT 0,
    PayItemTargetId int NOT NULL DEFAULT 0,
    PayItemSubTargetId int NOT NULL DEFAULT 0,
    ActualsInd bit NOT NULL DEFAULT 0,
    ApplicableFrom datetime NULL,
    ApplicableTo datetime NULL,
    PayItemUnits decimal(18,4) NOT NULL DEFAULT 0,
    PayItemRate decimal(18,4) NOT NULL DEFAULT 0,
    PayItemAmount decimal(18,4) NOT NULL DEFAULT 0,
    ProcessRecord int NULL,
    WeekendingDate date NOT NULL,
    ExtraInd bit NOT NULL DEFAULT 0,
    BaseHourlyRate decimal(18,4) NOT NULL DEFAULT 0,
    GroupId uniqueidentifier NOT NULL,
    ClassificationId uniqueidentifier NULL,
    PenaltyId uniqueidentifier NULL,
    EmployeeTypeWageRateId uniqueidentifier NULL
)
GO

-- Notes: the payroll notes of a week, and the warnings (system notes) that NoteEngine keeps; a
-- system note's subject is its roster detail, employee, site or area
CREATE TABLE PayrollNote (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    WeekendingDate date NOT NULL,
    GroupId uniqueidentifier NOT NULL,
    Note nvarchar(max) NULL
)
GO

CREATE TABLE SystemNote (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    GroupId uniqueidentifier NOT NULL,
    WeekendingDate date NOT NULL,
    CostType int NOT NULL DEFAULT 0,
    NoteType int NOT NULL DEFAULT 0,
    IsWarning bit NOT NULL DEFAULT 0,
    NoteDate datetime NULL,
    NoteText nvarchar(max) NULL,
    ActionedDate datetime NULL,
    ActionedSecUserId uniqueidentifier NULL,
    RosterDetailId uniqueidentifier NULL,
    ConflictRosterDetailId uniqueidentifier NULL,
    ConflictLeaveDate date NULL,
    PenaltyId uniqueidentifier NULL,
    EmployeeId uniqueidentifier NULL,
    SiteId uniqueidentifier NULL,
    AreaId uniqueidentifier NULL,
    TargetWageCostPct decimal(18,4) NULL
)
GO

CREATE TABLE ifIPayPayPeriods (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    PeriodEnding date NOT NULL,
    SummaryUpdated bit NOT NULL DEFAULT 0,
    GroupId uniqueidentifier NOT NULL
)
GO

CREATE TABLE ifIPayRevenue (
    AreaId uniqueidentifier NOT NULL,
    PeriodEndingId uniqueidentifier NOT NULL,
    Revenue decimal(18,4) NOT NULL DEFAULT 0,
    UpdateNumber int NOT NULL DEFAULT 0,
    PRIMARY KEY (AreaId, PeriodEndingId)
)
GO

CREATE TABLE ifIPayImport (
    PayPeriodId uniqueidentifier NOT NULL,
    EmployeeId uniqueidentifier NULL,
    DepartmentId uniqueidentifier NULL,
    ItemId uniqueidentifier NULL,
    ItemCode nvarchar(31) NULL,
    JobNumber nvarchar(20) NULL,
    PayDate datetime NULL,
    Hours decimal(18,4) NOT NULL DEFAULT 0,
    Amount decimal(18,4) NOT NULL DEFAULT 0
)
GO

CREATE TABLE ifIPaySummary (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    AreaId uniqueidentifier NOT NULL,
    PeriodEndingId uniqueidentifier NOT NULL,
    CategoryId int NOT NULL DEFAULT 0,
    CalculatedHours decimal(18,4) NOT NULL DEFAULT 0,
    CalculatedAmount decimal(18,4) NOT NULL DEFAULT 0,
    ActualHours decimal(18,4) NOT NULL DEFAULT 0,
    ActualAmount decimal(18,4) NOT NULL DEFAULT 0
)
GO

-- The codes that a payroll product (ApplicationId: its PayrollInterfaceType number) knows the sites
-- (locations), areas (departments) and employees by, and its override entitlement codes
CREATE TABLE ifLocation (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    AreaId uniqueidentifier NOT NULL,
    Code nvarchar(20) NULL,
    Label nvarchar(100) NULL,
    ApplicationId int NOT NULL
)
GO

CREATE TABLE ifDepartment (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    LocationId uniqueidentifier NOT NULL,
    AreaId uniqueidentifier NOT NULL,
    Code nvarchar(20) NULL,
    Label nvarchar(100) NULL,
    ApplicationId int NOT NULL
)
GO

CREATE TABLE ifEmployee (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    EmployeeId uniqueidentifier NOT NULL,
    Code nvarchar(50) NULL,
    ApplicationId int NOT NULL
)
GO

CREATE TABLE ifEntitlement (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    EntitlementCode nvarchar(20) NULL,
    ApplicationId int NOT NULL
)
GO

-- Item codes of the payroll products and what they are linked to, tracking categories
CREATE TABLE ItemCode (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    ItemCode nvarchar(31) NULL,
    CategoryId int NOT NULL DEFAULT 0,
    ApplicationId int NOT NULL,
    IsDeduction bit NOT NULL DEFAULT 0,
    IsAfterTax bit NOT NULL DEFAULT 0,
    IsSuperGuarantee bit NOT NULL DEFAULT 0,
    ItemId int NULL,
    ExportToXero bit NOT NULL DEFAULT 0
)
GO

-- Categories of item codes (ItemCode.CategoryId), numbered as ItemCodeCategory
CREATE TABLE PayItemCategory (
    Id int NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    IsProductiveHours bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE ItemCodeLink (
    ItemCodeId uniqueidentifier NOT NULL,
    WageRateId uniqueidentifier NOT NULL,
    WageRateDetailId uniqueidentifier NOT NULL,
    PenaltyId uniqueidentifier NOT NULL,
    DayTypeId int NOT NULL,
    SubTargetId int NOT NULL,
    ApplicationId int NOT NULL,
    PRIMARY KEY (WageRateId, WageRateDetailId, PenaltyId, DayTypeId, SubTargetId, ApplicationId)
)
GO

CREATE TABLE TrackingCategory (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Name nvarchar(100) NULL,
    Active bit NOT NULL DEFAULT 1,
    ApplicationId int NOT NULL
)
GO

CREATE TABLE TrackingCategoryOption (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Name nvarchar(100) NULL,
    Active bit NOT NULL DEFAULT 1,
    TrackingCategoryId uniqueidentifier NOT NULL
)
GO

-- Public holiday calendars (a tree through SuperCalendarId) and their days
CREATE TABLE Calendar (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    SuperCalendarId uniqueidentifier NULL
)
GO

CREATE TABLE CalendarPublic (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    CalendarId uniqueidentifier NOT NULL,
    CalendarDate date NOT NULL,
    DayTypeCode int NOT NULL DEFAULT 0,
    Description nvarchar(100) NULL,
    StartTime int NOT NULL DEFAULT 0,
    EndTime int NOT NULL DEFAULT 0,
    UpdateNumber int NOT NULL DEFAULT 0,
    UNIQUE (CalendarId, CalendarDate)
)
GO

-- Employee calendars: one day of an employee, its leave or unavailability (DayTypeId, 0 for none)
-- and its standard week category
CREATE TABLE CalendarEmployee (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    EmployeeId uniqueidentifier NOT NULL,
    CalendarDate date NOT NULL,
    DayTypeId int NOT NULL DEFAULT 0,
    IsFullDay bit NOT NULL DEFAULT 0,
    StartTime int NOT NULL DEFAULT 0,
    EndTime int NOT NULL DEFAULT 0,
    IsPaid bit NOT NULL DEFAULT 0,
    IsPaidInAdvance bit NOT NULL DEFAULT 0,
    IsPaidInWeekending date NULL,
    IsCertificateRequired bit NOT NULL DEFAULT 0,
    AreaId uniqueidentifier NULL,
    CategoryId uniqueidentifier NULL,
    UserComments nvarchar(max) NULL,
    Status int NOT NULL DEFAULT 0,
    ApprovedBy uniqueidentifier NULL,
    ApprovedDate datetime NULL,
    ProcessedInWeekending date NULL,
    LeaveHours decimal(18,4) NOT NULL DEFAULT 0,
    UNIQUE (EmployeeId, CalendarDate)
)
GO

CREATE TABLE EmployeeStandardWeek (
    EmployeeId uniqueidentifier NOT NULL,
    WeekNumber int NOT NULL,
    DayOfWeek int NOT NULL,
    CategoryId uniqueidentifier NULL,
    PRIMARY KEY (EmployeeId, WeekNumber, DayOfWeek)
)
GO

-- Leave
CREATE TABLE LeaveEntitlement (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    DayTypeId int NOT NULL,
    RuleType tinyint NOT NULL DEFAULT 0,
    RuleAmount decimal(18,4) NOT NULL DEFAULT 0,
    RuleMinLimit decimal(18,4) NULL,
    RuleMaxLimit decimal(18,4) NULL,
    PayrollCycle tinyint NULL,
    PaymentLoadingPercentage decimal(18,4) NOT NULL DEFAULT 0,
    IsOrdinaryHours bit NOT NULL DEFAULT 0,
    IsOvertimeHours bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE LeaveEntitlementApplicableHours (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    LeaveEntitlementId uniqueidentifier NOT NULL,
    DayTypeId int NOT NULL
)
GO

CREATE TABLE LeaveEntitlementLeaveTypes (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    LeaveEntitlementId uniqueidentifier NOT NULL,
    DayTypeId int NOT NULL
)
GO

CREATE TABLE EmployeeLeaveEntitlement (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    EmployeeId uniqueidentifier NOT NULL,
    LeaveEntitlementId uniqueidentifier NOT NULL,
    StartDate datetime NULL
)
GO

CREATE TABLE EmployeeLeaveBalance (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    EmployeeId uniqueidentifier NOT NULL,
    DayTypeId int NOT NULL,
    Accrued decimal(18,4) NOT NULL DEFAULT 0,
    Taken decimal(18,4) NOT NULL DEFAULT 0,
    Adjusted decimal(18,4) NOT NULL DEFAULT 0,
    UNIQUE (EmployeeId, DayTypeId)
)
GO

CREATE TABLE LeaveBalanceActivity (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    EmployeeId uniqueidentifier NOT NULL,
    DayTypeId int NOT NULL,
    Amount decimal(18,4) NOT NULL DEFAULT 0,
    SecUserId uniqueidentifier NULL,
    Reason nvarchar(max) NULL,
    IsManualAdjustment bit NOT NULL DEFAULT 0,
    WeekendingDate date NULL,
    GroupId uniqueidentifier NULL,
    ProcessedTime datetime NULL
)
GO

CREATE TABLE EmployeeLeaveRequest (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    GroupId uniqueidentifier NOT NULL,
    EmployeeId uniqueidentifier NOT NULL,
    DayTypeId int NOT NULL,
    ApprovalStatus int NOT NULL DEFAULT 0,
    RequestedDateTime datetime NULL,
    ApprovalDateTime datetime NULL,
    FromDateTime datetime NULL,
    ToDateTime datetime NULL,
    StartTime int NOT NULL DEFAULT 0,
    EndTime int NOT NULL DEFAULT 0,
    RequestReason nvarchar(max) NULL,
    DenialReason nvarchar(max) NULL,
    ApproverId uniqueidentifier NULL,
    IsCancellation bit NOT NULL DEFAULT 0
)
GO

-- Revenue: streams, daily and hourly revenue, forecasts, the point of sale's sites, locations, revenue groups and users
CREATE TABLE RevenueStream (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    SiteId uniqueidentifier NULL,
    Description nvarchar(100) NULL,
    RevGroupId uniqueidentifier NULL,
    RevenueLocationId uniqueidentifier NULL,
    RevenueGroupId uniqueidentifier NULL,
    IsSundryStream bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE AreaRevenueStreams (
    AreaId uniqueidentifier NOT NULL,
    RevenueStreamId uniqueidentifier NOT NULL,
    RevenuePercent decimal(18,4) NOT NULL DEFAULT 1,
    PRIMARY KEY (AreaId, RevenueStreamId)
)
GO

CREATE TABLE Revenue (
    RevStreamID uniqueidentifier NOT NULL,
    RevenueDate date NOT NULL,
    EstimatedRevenueAmount money NULL,
    ActualRevenueAmount money NULL,
    EstimatedInputTypeCodeID int NULL,
    ActualInputTypeCodeID int NULL,
    SystemComments nvarchar(max) NULL,
    LORLATORAdjustInd bit NOT NULL DEFAULT 0,
    UpdateNumber int NOT NULL DEFAULT 0,
    PRIMARY KEY (RevStreamID, RevenueDate)
)
GO

CREATE TABLE HourlyRevenue (
    RevStreamId uniqueidentifier NOT NULL,
    SiteId uniqueidentifier NOT NULL,
    [DateTime] datetime NOT NULL,
    ActualsInd bit NOT NULL DEFAULT 1,
    Amount money NOT NULL DEFAULT 0
)
GO

CREATE TABLE AreaHourlyWages (
    AreaId uniqueidentifier NOT NULL,
    DateHour datetime NOT NULL,
    ActualsIndicator bit NOT NULL,
    TotalWages decimal(18,4) NOT NULL DEFAULT 0,
    WeekendingDate date NOT NULL,
    GroupId uniqueidentifier NOT NULL,
    PRIMARY KEY (AreaId, DateHour, ActualsIndicator)
)
GO

CREATE TABLE RevenueForecastDailyConfig (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    BasedOnMethod int NOT NULL DEFAULT 0,
    BasedOnWeekendingDate datetime NULL,
    IsDerivedFromActuals bit NOT NULL DEFAULT 0,
    AdjustmentAmount decimal(18,4) NOT NULL DEFAULT 0,
    GroupId uniqueidentifier NULL,
    BasedOnThisChosenAmount decimal(18,4) NOT NULL DEFAULT 0,
    IsRevenueAdjustedByFixedAmount bit NOT NULL DEFAULT 0,
    IsRevenueAdjustedByPercentageAmount bit NOT NULL DEFAULT 0,
    DaysToApply int NOT NULL DEFAULT 0
)
GO

CREATE TABLE RevenueForecastHourlyConfig (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL,
    BasedOnMethod int NOT NULL DEFAULT 0,
    BasedOnWeekendingDate datetime NULL,
    IsDerivedFromActuals bit NOT NULL DEFAULT 0,
    IsRevenueAdjusted bit NOT NULL DEFAULT 0,
    AdjustmentAmount decimal(18,4) NOT NULL DEFAULT 0,
    GroupId uniqueidentifier NULL
)
GO

CREATE TABLE RevenueForecastSiteLink (
    SiteId uniqueidentifier NOT NULL PRIMARY KEY,
    RevenueForecastDailyConfigId uniqueidentifier NULL,
    RevenueForecastHourlyConfigId uniqueidentifier NULL
)
GO

CREATE TABLE ifRevenueSite (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    SiteId int NOT NULL,
    Description nvarchar(100) NULL,
    IsRemoved bit NOT NULL DEFAULT 0,
    GlobalSiteId int NULL,
    GlobalSerialNo nvarchar(50) NULL
)
GO

CREATE TABLE ifRevenueLocation (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    LocationId int NOT NULL,
    RevenueSiteId uniqueidentifier NOT NULL,
    Description nvarchar(100) NULL,
    IsRemoved bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE ifRevenueGroup (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    RevenueGroupId int NOT NULL,
    Description nvarchar(100) NULL,
    IsRemoved bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE ifPointOfSaleUser (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    UserId int NOT NULL,
    ShortName nvarchar(50) NULL,
    IsRemoved bit NOT NULL DEFAULT 0
)
GO

-- Interface runs and their audit log
CREATE TABLE InterfaceType (
    Id int NOT NULL PRIMARY KEY,
    Description nvarchar(50) NULL
)
GO

CREATE TABLE InterfaceRun (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    InterfaceTypeId int NOT NULL,
    RunDateTime datetime NOT NULL,
    RecordsProcessed int NOT NULL DEFAULT 0,
    RecordsSuccess int NOT NULL DEFAULT 0,
    RecordsFail int NOT NULL DEFAULT 0
)
GO

CREATE TABLE InterfaceAudit (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    IRId uniqueidentifier NOT NULL,
    Description nvarchar(max) NULL
)
GO

-- Report batches: reports run together for a group and mailed to its recipients
CREATE TABLE ReportBatch (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    GroupId uniqueidentifier NOT NULL,
    Description nvarchar(100) NULL,
    Recipients nvarchar(max) NULL,
    IncludePayroll bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE ReportBatchReport (
    ReportBatchId uniqueidentifier NOT NULL,
    ReportId uniqueidentifier NOT NULL,
    PRIMARY KEY (ReportBatchId, ReportId)
)
GO

-- Kibana: the changed rows of hourly wages and revenue waiting for upload, and the last one uploaded
CREATE TABLE KibanaSync (
    KibanaSyncIdent bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [__Action] char(1) NOT NULL,
    [__TableName] nvarchar(50) NOT NULL,
    [__DateTime] nvarchar(40) NOT NULL,
    RecordId nvarchar(50) NULL,
    AreaDescription nvarchar(100) NULL,
    LastName nvarchar(50) NULL,
    FirstName nvarchar(50) NULL,
    WeekendingDate date NULL,
    DateHour datetime NULL,
    ActualsIndicator bit NULL,
    TotalWages decimal(18,4) NULL,
    [Group] nvarchar(100) NULL,
    Site nvarchar(100) NULL,
    RegId int NULL,
    Worktype nvarchar(50) NULL,
    RecordType nvarchar(20) NULL,
    RevenueGroup nvarchar(100) NULL,
    RevenueGroupNo int NULL,
    RevenueTotal money NULL
)
GO

CREATE TABLE KibanaSyncStatus (
    LastSync bigint NOT NULL
)
GO

-- The first rows the program needs before it can be used: one group (the site group), the Admin
-- security group with every right, the support user in it, and security off for the group, so that
-- the support user logs in without a password until users are set up and security is turned on.
-- The group's first site, which the site screens open on (further sites are added there, as many as
-- the registration allows): open every day round the clock from midnight, with its own revenue
-- stream, as the site editor makes a new site.
INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, ADesc, AreaType, IsActive)
VALUES ('6F1C2B10-8E2A-4C1B-9A51-3D2E7A0B4C01', NULL, NULL, '6F1C2B10-8E2A-4C1B-9A51-3D2E7A0B4C01', 'Workforce', 'WFM', 0, 1)
GO

INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, ADesc, AreaType, IsActive)
VALUES ('6F1C2B10-8E2A-4C1B-9A51-3D2E7A0B4C02', '6F1C2B10-8E2A-4C1B-9A51-3D2E7A0B4C02', '6F1C2B10-8E2A-4C1B-9A51-3D2E7A0B4C01',
    '6F1C2B10-8E2A-4C1B-9A51-3D2E7A0B4C01', 'Main site', '', 1, 1)
GO

INSERT INTO SiteTarget (Id, AreaId, TargetApplyTypeId, DaysOfOperation, OperationalMinutes, AreaStartOfDay)
VALUES ('6F1C2B10-8E2A-4C1B-9A51-3D2E7A0B4C03', '6F1C2B10-8E2A-4C1B-9A51-3D2E7A0B4C02', 0, 127, 1440, '1900-01-01')
GO

INSERT INTO RevenueStream (Id, SiteId, Description)
VALUES ('6F1C2B10-8E2A-4C1B-9A51-3D2E7A0B4C04', '6F1C2B10-8E2A-4C1B-9A51-3D2E7A0B4C02', 'Main site')
GO

INSERT INTO SecUserGroup (Id, Description, AccessKey, UpdateNumber)
VALUES ('A3E0E31A-DFDF-40B3-9390-9E3600DDF15A', 'Admin', 0xFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF, 0)
GO

INSERT INTO SecUser (Id, UserName, Password, SecUserGroupId, AreaSecurity, Email, IsActive, UpdateNumber)
VALUES ('2CAE7F70-D452-4AED-B231-9E3600CDC2E0', 'VendorSupport', '', 'A3E0E31A-DFDF-40B3-9390-9E3600DDF15A', 0, '', 1, 0)
GO

INSERT INTO Config (GroupId, ConfigName, ConfigKey, ConfigValue)
VALUES ('6F1C2B10-8E2A-4C1B-9A51-3D2E7A0B4C01', 'SITE', 'IsSecurityEnabled', 'False')
GO

-- The lists the program names by Id and cannot make itself: the code lists of NonStaticCode (the
-- employee import finds the super funds by the description 'Super Funds'), the system working hours
-- categories of WorkingHoursCategory, and the item code categories of ItemCodeCategory.
INSERT INTO CodesMaster (Id, Description, IsStatic) VALUES ('80B8668F-61D5-46CE-B926-9E4C00BFAE2E', 'Salutation', 0)
GO

INSERT INTO CodesMaster (Id, Description, IsStatic) VALUES ('351F02CA-C175-4E39-B86D-9E4C00BFAE2E', 'State', 0)
GO

INSERT INTO CodesMaster (Id, Description, IsStatic) VALUES ('3B058DDF-45EE-4BCE-BEFB-9E4C00BFAE2E', 'Duties', 0)
GO

INSERT INTO CodesMaster (Id, Description, IsStatic) VALUES ('051FEBB0-1FDC-4311-AA6D-9E4C00BFAE2E', 'Adjustment Reasons', 0)
GO

INSERT INTO CodesMaster (Id, Description, IsStatic) VALUES ('2B67FAC2-24F6-4385-A577-9E4C00BFAE2E', 'Super Funds', 0)
GO

INSERT INTO WorkingHoursCategory (Id, Description, Colour, ImageId) VALUES ('6C0B6A62-3F0E-4C1B-9D3A-0E5A4F1D7C01', 'Normal', 0, NULL)
GO

INSERT INTO WorkingHoursCategory (Id, Description, Colour, ImageId) VALUES ('6C0B6A62-3F0E-4C1B-9D3A-0E5A4F1D7C02', 'Part Day', 0, NULL)
GO

INSERT INTO WorkingHoursCategory (Id, Description, Colour, ImageId) VALUES ('6C0B6A62-3F0E-4C1B-9D3A-0E5A4F1D7C03', 'RDO', 0, NULL)
GO

-- The penalty types of PenaltyClassification that the penalty editor offers and nothing makes; those
-- whose pay is split in parts (the overtime rules, the broken workday ranges) give their number of parts.
INSERT INTO PenaltyType (Id, Description, Classification, SubTargetCount) VALUES ('5E7D2A40-3C19-4B8E-A6F2-1D0C9B8A7001', 'Overtime', 8, 3)
GO

INSERT INTO PenaltyType (Id, Description, Classification, SubTargetCount) VALUES ('5E7D2A40-3C19-4B8E-A6F2-1D0C9B8A7002', 'Special Times', 10, 0)
GO

INSERT INTO PenaltyType (Id, Description, Classification, SubTargetCount) VALUES ('5E7D2A40-3C19-4B8E-A6F2-1D0C9B8A7003', 'General Allowance', 3, 0)
GO

INSERT INTO PenaltyType (Id, Description, Classification, SubTargetCount) VALUES ('5E7D2A40-3C19-4B8E-A6F2-1D0C9B8A7004', 'Break Times', 1, 0)
GO

INSERT INTO PenaltyType (Id, Description, Classification, SubTargetCount) VALUES ('5E7D2A40-3C19-4B8E-A6F2-1D0C9B8A7005', 'Broken Workday', 2, 3)
GO

INSERT INTO PenaltyType (Id, Description, Classification, SubTargetCount) VALUES ('5E7D2A40-3C19-4B8E-A6F2-1D0C9B8A7006', 'Hours Per Week', 4, 0)
GO

INSERT INTO PenaltyType (Id, Description, Classification, SubTargetCount) VALUES ('5E7D2A40-3C19-4B8E-A6F2-1D0C9B8A7007', 'Minimum Hours Per Shift', 6, 0)
GO

INSERT INTO PenaltyType (Id, Description, Classification, SubTargetCount) VALUES ('5E7D2A40-3C19-4B8E-A6F2-1D0C9B8A7008', 'Mixed Function', 7, 0)
GO

INSERT INTO PenaltyType (Id, Description, Classification, SubTargetCount) VALUES ('5E7D2A40-3C19-4B8E-A6F2-1D0C9B8A7009', 'Applied Shift Loading', 12, 0)
GO

INSERT INTO PenaltyType (Id, Description, Classification, SubTargetCount) VALUES ('5E7D2A40-3C19-4B8E-A6F2-1D0C9B8A7010', 'Headcount Removal', 15, 0)
GO

INSERT INTO PayItemCategory (Id, Description, IsProductiveHours) VALUES (1, 'Ordinary', 1)
GO

INSERT INTO PayItemCategory (Id, Description, IsProductiveHours) VALUES (2, 'Allowance', 0)
GO

INSERT INTO PayItemCategory (Id, Description, IsProductiveHours) VALUES (4, 'Other Deduction', 0)
GO

INSERT INTO PayItemCategory (Id, Description, IsProductiveHours) VALUES (5, 'Overtime', 1)
GO

INSERT INTO PayItemCategory (Id, Description, IsProductiveHours) VALUES (7, 'Leave', 0)
GO

INSERT INTO PayItemCategory (Id, Description, IsProductiveHours) VALUES (16, 'Earnings', 0)
GO

INSERT INTO PayItemCategory (Id, Description, IsProductiveHours) VALUES (17, 'Reimbursement', 0)
GO

-- The pay item types that the payroll engine and the wage adjustments write to PayrollActivity.PayItemTypeId
-- and nothing makes: worked time (0), penalties (1), broken workday (3), allowances and weekly
-- allowances or deductions (4), leave (5), the public holiday leave that the weekly financials do not show (7) and
-- manual salary adjustments (10); each is approved automatically and can be unfinalised.
INSERT INTO PayItemType (Id, PayItemSubTargetId, Description, PayItemCode, IsForweekending, IsExported, SundryType, ApprovalMode, CanBeUnfinalised) VALUES (0, 0, 'Normal Wages', 0, 0, 1, 0, 1, 1)
GO

INSERT INTO PayItemType (Id, PayItemSubTargetId, Description, PayItemCode, IsForweekending, IsExported, SundryType, ApprovalMode, CanBeUnfinalised) VALUES (1, 0, 'Penalty', 1, 0, 1, 0, 1, 1)
GO

INSERT INTO PayItemType (Id, PayItemSubTargetId, Description, PayItemCode, IsForweekending, IsExported, SundryType, ApprovalMode, CanBeUnfinalised) VALUES (3, 0, 'Broken Workday', 1, 0, 1, 0, 1, 1)
GO

INSERT INTO PayItemType (Id, PayItemSubTargetId, Description, PayItemCode, IsForweekending, IsExported, SundryType, ApprovalMode, CanBeUnfinalised) VALUES (4, 0, 'Allowance', 1, 0, 1, 1, 1, 1)
GO

INSERT INTO PayItemType (Id, PayItemSubTargetId, Description, PayItemCode, IsForweekending, IsExported, SundryType, ApprovalMode, CanBeUnfinalised) VALUES (5, 0, 'Leave', 2, 0, 1, 0, 1, 1)
GO

INSERT INTO PayItemType (Id, PayItemSubTargetId, Description, PayItemCode, IsForweekending, IsExported, SundryType, ApprovalMode, CanBeUnfinalised) VALUES (7, 0, 'Public Holiday Leave', 2, 0, 0, 0, 1, 1)
GO

INSERT INTO PayItemType (Id, PayItemSubTargetId, Description, PayItemCode, IsForweekending, IsExported, SundryType, ApprovalMode, CanBeUnfinalised) VALUES (10, 0, 'Manual Salary Adjustment', 0, 1, 1, 3, 1, 1)
GO

-- The work types of WorkTypeCode, which wage categories and working hours join to and nothing makes
-- (a Full Time employee has a standard working week, whose days its leave takes its hours from),
-- and the award of a wage category that has none (WageRateDbManager.Create saves a new category's
-- WageAwardId as the empty Guid, and Retrieve joins it to WageAward).
INSERT INTO WorkType (Id, Description) VALUES (0, 'Casual')
GO

INSERT INTO WorkType (Id, Description) VALUES (1, 'Salary')
GO

INSERT INTO WorkType (Id, Description) VALUES (2, 'Part Time')
GO

INSERT INTO WorkType (Id, Description, RequiresStandardWorkingWeek) VALUES (3, 'Full Time', 1)
GO

INSERT INTO WorkType (Id, Description) VALUES (4, 'Fixed Term')
GO

INSERT INTO WageAward (Id, Description) VALUES ('00000000-0000-0000-0000-000000000000', 'No Award')
GO
