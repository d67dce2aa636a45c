-- Solvevio POS database stand-in: the tables of the Solvevio point of sale product's own database (SQL
-- Server) that Workforce reads and writes, 009's Services/Solvevio (SolvevioDataImporter,
-- HourlyRevenueImporter, SolvevioUserSynchroniser) and the messages of SolvevioMessageDbManager, with only
-- the columns that code uses, taken from its SQL; its routines are in Solvevio.pg.sql. The real database
-- belongs to the other product and holds much more. Load it as a second database on the SQL Server stand-in:
--     WFM_DB_NAME=solvevio stubs/SqlServerStandIn/start-db.sh stubs/SolvevioPos/Solvevio.sql stubs/SolvevioPos/Solvevio.pg.sql
-- and hand the printed connection string to the Solvevio classes (run.sh names it in the Solvevio data
-- link file; tests/Services.Tests does the same itself on the server named by WFM_DB_CONNECTION).

-- This installation of the POS: its own site.
CREATE TABLE Company (
    CompanyId int NOT NULL PRIMARY KEY,
    ThisSiteId int NOT NULL,
    DatabaseVersion nvarchar(20) NULL
)
GO

-- Sites (SiteId 0 is the head office), with their Zen Global numbers.
CREATE TABLE Site (
    SiteId int NOT NULL PRIMARY KEY,
    SiteName nvarchar(50) NULL,
    GlobalSiteId int NULL,
    GlobalSerialNo nvarchar(20) NULL
)
GO

-- Trading locations (bars, restaurants) of a site.
CREATE TABLE Location (
    LocationNo int NOT NULL PRIMARY KEY,
    SiteId int NOT NULL,
    LocationName nvarchar(50) NULL
)
GO

CREATE TABLE RevenueGroup (
    RevenueGrpNo smallint NOT NULL PRIMARY KEY,
    GrpName nvarchar(50) NULL
)
GO

-- Point of sale users (UserId -1 is the system user); Workforce adds and updates employees here.
CREATE TABLE Users (
    UserId int NOT NULL PRIMARY KEY,
    ShortName nvarchar(20) NULL,
    Surname nvarchar(50) NULL,
    FirstName nvarchar(50) NULL,
    WorkPhone nvarchar(20) NULL,
    MobilePhone nvarchar(20) NULL,
    HomePhone nvarchar(20) NULL,
    SiteId int NULL,
    Active bit NOT NULL DEFAULT 1
)
GO

-- Sales by hour, location and revenue group, tax included.
CREATE TABLE TimeSales (
    LocationNo int NOT NULL,
    RevGroup smallint NOT NULL,
    DateHour datetime NOT NULL,
    SalesValue money NOT NULL,
    TotalGST money NOT NULL
)
GO

-- The sales data warehouse: one row per item sold, with its date and hour dimensions.
CREATE TABLE [date] (
    date_id int NOT NULL PRIMARY KEY,
    the_date date NOT NULL
)
GO

CREATE TABLE [time] (
    time_id int NOT NULL PRIMARY KEY,
    hour tinyint NOT NULL
)
GO

CREATE TABLE sales_facts (
    date_id int NOT NULL,
    time_id int NOT NULL,
    device_time datetime NOT NULL,
    site_id int NOT NULL,
    location_id int NOT NULL,
    revenue_group_id smallint NOT NULL,
    unit_sales_qty decimal(12,3) NOT NULL,
    unit_price money NOT NULL,
    unit_tax_value money NOT NULL,
    unit_tax1_value money NOT NULL,
    unit_tax2_value money NOT NULL,
    unit_tax3_value money NOT NULL,
    internal_sale bit NOT NULL DEFAULT 0
)
GO

-- Messages to the point of sale's users (sent from Workforce to employees and kiosks), per site, and
-- their recipients with what each made of it (Status as EmployeeMessageReadStatus).
CREATE TABLE UserMessages (
    MessageId uniqueidentifier NOT NULL,
    SiteId int NOT NULL,
    SentStatus int NOT NULL DEFAULT 0,
    MessageDate datetime NULL,
    MessageType int NOT NULL DEFAULT 0,
    Subject nvarchar(100) NULL,
    Message nvarchar(max) NULL,
    Importance int NOT NULL DEFAULT 0,
    FromUserId int NULL,
    MessageExpiry datetime NULL,
    RetractedUserId int NULL,
    RetractedDate datetime NULL,
    PRIMARY KEY (MessageId, SiteId)
)
GO

CREATE TABLE UserMessagesRecipients (
    MessageId uniqueidentifier NOT NULL,
    SiteId int NOT NULL,
    UserId int NOT NULL,
    Status int NOT NULL DEFAULT 0,
    LastActionDate datetime NULL,
    LastActionSiteId int NULL,
    IgnoredCount smallint NOT NULL DEFAULT 0,
    PRIMARY KEY (MessageId, SiteId, UserId)
)
GO
