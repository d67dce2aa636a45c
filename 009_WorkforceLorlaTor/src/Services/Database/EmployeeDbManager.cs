using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Employees in table Employee, with the record reader that other managers use when they join
    /// Employee. An employee's classifications (employee type and wage classification) are in
    /// EmployeeEmployeeType, the areas a limited employee may work in in EmployeeArea, the cards in
    /// EmployeeCard; the grace period is kept by the grace period manager.
    /// </summary>
    public class EmployeeDbManager : BaseDBManager, IEmployeeManager
    {
        public static readonly string[] Columns = new string[] { "Id", "GroupId", "PayrollCode",
            "FirstName", "LastName", "GivenName", "DefaultAreaId", "CalendarId" };

        /// <summary>
        /// The other Employee columns, read by ReadEmployee. Codes (salutation, state, superfund) are
        /// Code ids.
        /// </summary>
        private static readonly string[] DetailColumns = new string[] { "SalutationCodeId", "Sex", "DateOfBirth", "Address1", "Address2",
            "Suburb", "StateCodeId", "Postcode", "CountryCode", "HomePhone", "MobilePhone", "Email", "ContactName", "ContactPhone",
            "CanReceiveEmail", "CanReceiveSms", "StartDate", "TerminationDate", "EmployStatusCodeId", "WorkTypeId", "WageAwardId",
            "WorkingHoursId", "PreferredHours", "SalaryWeeklyAmount", "PayrollReportingId", "PayrollCycleId", "PayrollExtras",
            "TaxFileNumber", "TaxScaleId", "SuperfundCodeId", "MemberNumber", "PayMethod", "BankStateBranch", "AccountName", "AccountNo",
            "OverrideEntitlementCode", "EmployeeVisaId", "Comments", "OverrideFingerprint", "IntegratedPointOfSale", "IsAlwaysAvailable",
            "PointOfSaleUserId", "SecUserId", "LimitByArea" };

        private static readonly string[] AllColumns = Columns.Concat(DetailColumns).ToArray();

        /// <summary>
        /// Employees e with their default area (da), work type, visa (v), working hours (wh) and codes, read with ReadEmployee.
        /// </summary>
        private static readonly string EmployeeSelect = "SELECT " + "e".ColumnSelectList(AllColumns) + ", " + "da".ColumnSelectList(AreaDbManager.Columns) + ", " +
            WorkTypeDbManager.WorkTypeColumns + ", " + "v".ColumnSelectList(EmployeeVisaDbManager.Columns) + ", " + "wh".ColumnSelectList(WorkingHoursDbManager.Columns) +
            @", sal.Description AS SalutationDescription, st.Description AS StateDescription, sf.Description AS SuperfundDescription
            FROM Employee e LEFT JOIN Area da ON da.Id = e.DefaultAreaId LEFT JOIN WorkType ON WorkType.Id = e.WorkTypeId
            LEFT JOIN WorkingHours wh ON wh.Id = e.WorkingHoursId
            LEFT JOIN EmployeeVisa v ON v.Id = e.EmployeeVisaId LEFT JOIN Code sal ON sal.Id = e.SalutationCodeId
            LEFT JOIN Code st ON st.Id = e.StateCodeId LEFT JOIN Code sf ON sf.Id = e.SuperfundCodeId";

        /// <summary>
        /// The SELECT of a classification (EmployeeEmployeeType eet) with its employee type (et) and
        /// wage classification (wrd), read with RetrieveClassifications.
        /// </summary>
        private static readonly string ClassificationColumns = "SELECT eet.EmployeeId, eet.IsFirst, et.Id AS EmployeeTypeId, et.Description AS EmployeeTypeDescription, et.WageRateId, et.BreakTimeSetupId, " +
            "wrd".ColumnSelectList(WageRateDbManager.WageRateDetailColumns);

        private static readonly string ClassificationSelect = ClassificationColumns + @" FROM EmployeeEmployeeType eet
            INNER JOIN EmployeeType et ON et.Id = eet.EmployeeTypeId LEFT JOIN WageRateDetail wrd ON wrd.Id = eet.WageRateDetailId";

        public EmployeeDbManager()
        {
        }

        public EmployeeDbManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Reads the Employee columns selected with ColumnSelectList(prefix, Columns).
        /// </summary>
        public static Employee ReadCurrentDBEmployee(string prefix, DbDataReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            return new Employee
            {
                Id = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "Id"),
                GroupId = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "GroupId"),
                PayrollCode = DBUtilities.ValueAsString(reader, prefix + "PayrollCode"),
                FirstName = DBUtilities.ValueAsString(reader, prefix + "FirstName"),
                LastName = DBUtilities.ValueAsString(reader, prefix + "LastName"),
                GivenName = DBUtilities.ValueAsString(reader, prefix + "GivenName"),
                DefaultArea = new Area(DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "DefaultAreaId")),
                CalendarId = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "CalendarId")
            };
        }

        private static ICode ReadCode(DbDataReader reader, string column, string descriptionColumn)
        {
            return new BaseCode { Id = DBUtilities.ValueAsUniqueIdentifier(reader, column), Description = DBUtilities.ValueAsString(reader, descriptionColumn) };
        }

        /// <summary>
        /// Reads a row of EmployeeSelect; the visa mapping is made once for the reader.
        /// </summary>
        private static Employee ReadEmployee(DbDataReader reader, DatabaseOrdinalMapping visaMapping)
        {
            Employee employee = ReadCurrentDBEmployee("e", reader);
            employee.Salutation = ReadCode(reader, "eSalutationCodeId", "SalutationDescription");
            employee.Sex = DBUtilities.ValueAsInt(reader, "eSex");
            employee.DateOfBirth = DBUtilities.ValueAsDateTime(reader, "eDateOfBirth");
            employee.Address1 = DBUtilities.ValueAsString(reader, "eAddress1");
            employee.Address2 = DBUtilities.ValueAsString(reader, "eAddress2");
            employee.Suburb = DBUtilities.ValueAsString(reader, "eSuburb");
            employee.State = ReadCode(reader, "eStateCodeId", "StateDescription");
            employee.Postcode = DBUtilities.ValueAsString(reader, "ePostcode");
            employee.CountryCode = DBUtilities.ValueAsString(reader, "eCountryCode");
            employee.HomePhone = DBUtilities.ValueAsString(reader, "eHomePhone");
            employee.MobilePhone = DBUtilities.ValueAsString(reader, "eMobilePhone");
            employee.Email = DBUtilities.ValueAsString(reader, "eEmail");
            employee.ContactName = DBUtilities.ValueAsString(reader, "eContactName");
            employee.ContactPhone = DBUtilities.ValueAsString(reader, "eContactPhone");
            employee.CanReceiveEmail = DBUtilities.ValueAsBoolean(reader, "eCanReceiveEmail");
            employee.CanReceiveSms = DBUtilities.ValueAsBoolean(reader, "eCanReceiveSms");
            employee.StartDate = DBUtilities.ValueAsDateTime(reader, "eStartDate");
            employee.TerminationDate = DBUtilities.ValueAsDateTime(reader, "eTerminationDate");
            employee.EmployeeStatusCode = (EmploymentStatus)DBUtilities.ValueAsInt(reader, "eEmployStatusCodeId");
            employee.WorkType = WorkTypeDbManager.ReadCurrentDBWorkType(reader);
            employee.WageAward.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "eWageAwardId");
            employee.WorkingHours.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "eWorkingHoursId");
            employee.WorkingHours.Description = DBUtilities.ValueAsString(reader, "whDescription");
            employee.WorkingHours.WorkType.Id = DBUtilities.ValueAsInt(reader, "whWorkTypeId");
            employee.WorkingHours.WeekCycleCount = DBUtilities.ValueAs(reader, reader.GetOrdinal("whWeekCycleCount"), (short)1);
            employee.WorkingHours.DefaultHoursPerWeek = DBUtilities.ValueAs(reader, reader.GetOrdinal("whDefaultHoursPerWeek"), 0d);
            employee.WorkingHours.LeaveHoursPerDay = DBUtilities.ValueAsDecimal(reader, "whLeaveHoursPerDay");
            employee.PreferredHours = reader.ValueAs(reader.GetOrdinal("ePreferredHours"), 0.0);
            employee.SalaryWeeklyAmount = DBUtilities.ValueAsDecimal(reader, "eSalaryWeeklyAmount");
            employee.PayrollReporting = (PayrollReporting)DBUtilities.ValueAsInt(reader, "ePayrollReportingId");
            employee.PayrollCycle = (PayrollCycle)DBUtilities.ValueAsInt(reader, "ePayrollCycleId");
            employee.PayrollExtras = DBUtilities.ValueAsBoolean(reader, "ePayrollExtras");
            employee.TaxFileNumber = DBUtilities.ValueAsString(reader, "eTaxFileNumber");
            employee.TaxScale.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "eTaxScaleId");
            employee.Superfund = ReadCode(reader, "eSuperfundCodeId", "SuperfundDescription");
            employee.MemberNumber = DBUtilities.ValueAsString(reader, "eMemberNumber");
            employee.PayMethod = DBUtilities.ValueAsString(reader, "ePayMethod");
            employee.BankStateBranch = DBUtilities.ValueAsString(reader, "eBankStateBranch");
            employee.AccountName = DBUtilities.ValueAsString(reader, "eAccountName");
            employee.AccountNo = DBUtilities.ValueAsString(reader, "eAccountNo");
            employee.OverrideEntitlementCode = DBUtilities.ValueAsUniqueIdentifier(reader, "eOverrideEntitlementCode");
            employee.Visa = EmployeeVisaDbManager.ReadCurrentRow(visaMapping, reader);
            employee.Comments = DBUtilities.ValueAsString(reader, "eComments");
            employee.OverrideFingerprint = DBUtilities.ValueAsBoolean(reader, "eOverrideFingerprint");
            employee.IntegratedPointOfSale = DBUtilities.ValueAsBoolean(reader, "eIntegratedPointOfSale");
            employee.IsAlwaysAvailable = DBUtilities.ValueAsBoolean(reader, "eIsAlwaysAvailable");
            employee.PointOfSaleUser.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "ePointOfSaleUserId");
            employee.SecurityUser.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "eSecUserId");
            employee.LimitByArea = DBUtilities.ValueAsBoolean(reader, "eLimitByArea");
            if (employee.DefaultArea.Id != Guid.Empty)
            {
                employee.DefaultArea = AreaDbManager.ReadCurrentAreaRecord("da", reader);
            }

            return employee;
        }

        private List<Employee> RetrieveEmployees(string condition, Action<DbCommand> addParameters)
        {
            DatabaseOrdinalMapping visaMapping = null;
            return this.ReadList(EmployeeSelect + " WHERE " + condition + " ORDER BY e.LastName, e.FirstName", addParameters,
                reader => ReadEmployee(reader, visaMapping ?? (visaMapping = new DatabaseOrdinalMapping(reader, "v", EmployeeVisaDbManager.Columns))));
        }

        private const string NotTerminated = " AND e.EmployStatusCodeId<>3";

        private const string ListedAreas = "SELECT ea.EmployeeId, ea.AreaId FROM EmployeeArea ea INNER JOIN Employee e ON e.Id = ea.EmployeeId WHERE e.GroupId=@GroupId";

        private const string NotTerminatedBefore = " AND (e.EmployStatusCodeId<>3 OR e.TerminationDate>=@TerminatedAfter)";

        private const string SeenByUser = " AND e.DefaultAreaId IN (SELECT AreaId FROM dbo.UserDepartments(@UserId))";

        private static Action<DbCommand> GroupParameters(Guid groupId, Guid userId, DateTime terminatedAfter)
        {
            return command =>
            {
                command.CreateParameter("@GroupId", DbType.Guid, groupId);
                command.CreateParameter("@UserId", DbType.Guid, userId);
                command.CreateParameter("@TerminatedAfter", DbType.DateTime, terminatedAfter);
            };
        }

        /// <summary>
        /// Reads an employee's cards with the employee (on unless a caller turns it off).
        /// </summary>
        public bool AutoReadEmployeeCards { get; set; } = true;

        /// <summary>
        /// The group's employees that have no employee code of the payroll application.
        /// </summary>
        public IEnumerable<Employee> RetrieveWithoutEmployeeCode(Guid groupId, int applicationId)
        {
            return RetrieveEmployees("e.GroupId=@GroupId AND NOT EXISTS (SELECT 1 FROM ifEmployee WHERE ifEmployee.EmployeeId=e.Id AND ifEmployee.ApplicationId=@ApplicationId)", command =>
            {
                command.CreateParameter("@GroupId", DbType.Guid, groupId);
                command.CreateParameter("@ApplicationId", DbType.Int32, applicationId);
            });
        }

        /// <summary>
        /// The group's employees (not terminated) that have a classification of the employee type.
        /// </summary>
        public IEnumerable<Guid> RetrieveListByEmployeeType(Guid groupId, Guid employeeTypeId)
        {
            return this.ReadList(@"SELECT DISTINCT e.Id FROM Employee e INNER JOIN EmployeeEmployeeType eet ON eet.EmployeeId = e.Id
                                   WHERE e.GroupId=@GroupId AND eet.EmployeeTypeId=@EmployeeTypeId" + NotTerminated, command =>
            {
                command.CreateParameter("@GroupId", DbType.Guid, groupId);
                command.CreateParameter("@EmployeeTypeId", DbType.Guid, employeeTypeId);
            }, reader => DBUtilities.ValueAsUniqueIdentifier(reader, "Id"));
        }

        /// <summary>
        /// The hours of leave of the day type in the employee's calendar before upToDate that no pay
        /// week has processed yet.
        /// </summary>
        public decimal RetrieveLeavePlannedHours(Employee employee, DayType dayType, DateTime upToDate)
        {
            return Convert.ToDecimal(this.Scalar(@"SELECT COALESCE(SUM(LeaveHours), 0) FROM CalendarEmployee
                                                   WHERE EmployeeId=@EmployeeId AND DayTypeId=@DayTypeId AND CalendarDate<@UpToDate AND ProcessedInWeekending IS NULL", command =>
            {
                command.CreateParameter("@EmployeeId", DbType.Guid, employee.Id);
                command.CreateParameter("@DayTypeId", DbType.Int32, dayType.Id);
                command.CreateParameter("@UpToDate", DbType.DateTime, upToDate);
            }), CultureInfo.InvariantCulture);
        }

        public decimal RetrieveLeavePlannedHours(Employee employee, DayType dayType)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<EmployeeLeaveBalanceAuditLog> RetrieveLeaveBalanceHistory(EmployeeLeaveBalance balance, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        public void AdjustEmployeeLeaveBalance(EmployeeLeaveBalance balance, SecurityUser user, decimal adjustmentAmount, string reason)
        {
            throw new NotSupportedException();
        }

        private List<EmployeeLeaveBalance> RetrieveLeaveBalances(string condition, Action<DbCommand> addParameters)
        {
            DatabaseOrdinalMapping mapping = null;
            return this.ReadList("SELECT elb.EmployeeId, " + "DT".ColumnSelectList(DayTypeDbManager.Columns) + @" FROM EmployeeLeaveBalance elb
                                  INNER JOIN DayType DT ON DT.Id = elb.DayTypeId WHERE " + condition + " ORDER BY DT.Description", addParameters,
                reader => new EmployeeLeaveBalance
                {
                    EmployeeId = DBUtilities.ValueAsUniqueIdentifier(reader, "EmployeeId"),
                    DayType = DayTypeDbManager.ReadCurrentRow(reader, mapping ?? (mapping = new DatabaseOrdinalMapping(reader, "DT", DayTypeDbManager.Columns)))
                });
        }

        public EmployeeLeaveBalance RetrieveLeaveBalance(Employee employee, DayType dayType)
        {
            return RetrieveLeaveBalances("elb.EmployeeId=@EmployeeId AND elb.DayTypeId=@DayTypeId", command =>
            {
                command.CreateParameter("@EmployeeId", DbType.Guid, employee.Id);
                command.CreateParameter("@DayTypeId", DbType.Int32, dayType.Id);
            }).FirstOrDefault();
        }

        public void AddEntitlement(Guid employeeId, EmployeeLeaveEntitlement entitlement)
        {
            entitlement.Id = Guid.NewGuid().ToComb();
            entitlement.EmployeeId = employeeId;
            this.Execute(@"INSERT INTO EmployeeLeaveEntitlement (Id, EmployeeId, LeaveEntitlementId, StartDate)
                           VALUES (@Id, @EmployeeId, @LeaveEntitlementId, @StartDate)", command =>
            {
                command.CreateParameter("@Id", DbType.Guid, entitlement.Id);
                command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                command.CreateParameter("@LeaveEntitlementId", DbType.Guid, entitlement.Entitlement.Id);
                command.CreateParameter("@StartDate", DbType.DateTime, entitlement.StartDate.NullIfDefault());
            });
        }

        public void RemoveEntitlement(Guid id)
        {
            this.Execute("DELETE FROM EmployeeLeaveEntitlement WHERE Id=@Id", command => command.CreateParameter("@Id", DbType.Guid, id));
        }

        public EmployeeLeaveBalance RetrieveLeaveBalance(Guid employeeId, int dayTypeId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Starts the employee's (empty) balance of the balance's day type.
        /// </summary>
        public void InitialiseLeaveBalance(Employee employee, EmployeeLeaveBalance balance)
        {
            this.Execute("INSERT INTO EmployeeLeaveBalance (Id, EmployeeId, DayTypeId) VALUES (@Id, @EmployeeId, @DayTypeId)", command =>
            {
                command.CreateParameter("@Id", DbType.Guid, Guid.NewGuid().ToComb());
                command.CreateParameter("@EmployeeId", DbType.Guid, employee.Id);
                command.CreateParameter("@DayTypeId", DbType.Int32, balance.DayType.Id);
            });
        }

        public IEnumerable<EmployeeLeaveBalance> RetrieveLeaveBalances(Guid employeeId)
        {
            return RetrieveLeaveBalances("elb.EmployeeId=@EmployeeId", command => command.CreateParameter("@EmployeeId", DbType.Guid, employeeId));
        }

        public IEnumerable<ICode> RetrieveDuties(Guid employeeId, EmployeeClassificationDefaultReferenceType referenceType)
        {
            throw new NotSupportedException();
        }

        public EmployeeCard RetrieveEmployeeCard(Guid groupId, string cardNumber)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<string> RetrieveAvailableCardRange(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<EmployeeCard> RetrieveCards(Guid groupId, Guid userId)
        {
            throw new NotSupportedException();
        }

        public Employee RetrieveBySecurityUser(Guid userId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The card number after the highest one in the group ("1" when it has none).
        /// </summary>
        public string NextAvailableEmployeeCard(Guid groupId)
        {
            object highest = this.Scalar("SELECT MAX(CAST(CardNumber AS bigint)) FROM EmployeeCard WHERE GroupId=@GroupId", command => command.CreateParameter("@GroupId", DbType.Guid, groupId));
            return (highest == DBNull.Value ? 1 : Convert.ToInt64(highest, CultureInfo.InvariantCulture) + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Links the employee to the point of sale user, or unlinks it.
        /// </summary>
        public void IntegrateWithPointOfSale(Guid employeeId, Guid userId, bool isIntegrated)
        {
            this.Execute("UPDATE Employee SET IntegratedPointOfSale=@IsIntegrated, PointOfSaleUserId=@PointOfSaleUserId WHERE Id=@Id", command =>
            {
                command.CreateParameter("@Id", DbType.Guid, employeeId);
                command.CreateParameter("@IsIntegrated", DbType.Boolean, isIntegrated);
                command.CreateParameter("@PointOfSaleUserId", DbType.Guid, isIntegrated ? (object)userId : null);
            });
        }

        public int RetrieveActiveEmployeeCount(Guid groupId)
        {
            return Convert.ToInt32(this.Scalar("SELECT COUNT(*) FROM Employee WHERE GroupId=@GroupId AND EmployStatusCodeId=@Current", command =>
            {
                command.CreateParameter("@GroupId", DbType.Guid, groupId);
                command.CreateParameter("@Current", DbType.Int32, EmploymentStatus.Current);
            }), CultureInfo.InvariantCulture);
        }

        private static Action<DbCommand> ClassificationParameters(Guid employeeId, EmployeeTypeClassification classification)
        {
            return command =>
            {
                command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                command.CreateParameter("@EmployeeTypeId", DbType.Guid, classification.EmployeeType.Id);
                command.CreateParameter("@WageRateDetailId", DbType.Guid, classification.WageClassification.Id.NullIfDefault());
                command.CreateParameter("@IsFirst", DbType.Boolean, classification.IsFirst);
            };
        }

        /// <summary>
        /// Changes the employee's classification to the new one, in the non-completed rosters too.
        /// </summary>
        public void ChangeEmployeeTypeClassification(Guid employeeId, EmployeeTypeClassification originalClassification, EmployeeTypeClassification newClassification)
        {
            this.Execute(@"UPDATE EmployeeEmployeeType SET EmployeeTypeId=@NewEmployeeTypeId, WageRateDetailId=@NewWageRateDetailId
                           WHERE EmployeeId=@EmployeeId AND EmployeeTypeId=@EmployeeTypeId AND WageRateDetailId=@WageRateDetailId", command =>
            {
                ClassificationParameters(employeeId, originalClassification)(command);
                command.CreateParameter("@NewEmployeeTypeId", DbType.Guid, newClassification.EmployeeType.Id);
                command.CreateParameter("@NewWageRateDetailId", DbType.Guid, newClassification.WageClassification.Id.NullIfDefault());
            });
            UpdateNonCompletedRostersToNewClassification(employeeId, originalClassification, newClassification);
        }

        /// <summary>
        /// Moves the employee's shifts in rosters that are not completed from the original
        /// classification to the new one.
        /// </summary>
        public void UpdateNonCompletedRostersToNewClassification(Guid employeeId, EmployeeTypeClassification originalClassification, EmployeeTypeClassification newClassification)
        {
            foreach (string shift in new[] { "Sched", "Actual" })
            {
                this.Execute("UPDATE RosterDetail SET " + shift + "EmployeeTypeId=@NewEmployeeTypeId, " + shift + @"ClassificationCodeId=@NewWageRateDetailId
                               WHERE EmployeeId=@EmployeeId AND " + shift + "EmployeeTypeId=@EmployeeTypeId AND " + shift + @"ClassificationCodeId=@WageRateDetailId
                               AND RosterId IN (SELECT Id FROM Roster WHERE RosterStatusCodeId<>@Completed)", command =>
                {
                    ClassificationParameters(employeeId, originalClassification)(command);
                    command.CreateParameter("@NewEmployeeTypeId", DbType.Guid, newClassification.EmployeeType.Id);
                    command.CreateParameter("@NewWageRateDetailId", DbType.Guid, newClassification.WageClassification.Id.NullIfDefault());
                    command.CreateParameter("@Completed", DbType.Int32, RosterStatus.Completed);
                });
            }
        }

        /// <summary>
        /// Makes the classification the employee's only first (default) one.
        /// </summary>
        public void SetDefaultClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            this.Execute(@"UPDATE EmployeeEmployeeType SET IsFirst=CASE WHEN EmployeeTypeId=@EmployeeTypeId AND WageRateDetailId=@WageRateDetailId THEN 1 ELSE 0 END
                           WHERE EmployeeId=@EmployeeId", ClassificationParameters(employeeId, classification));
        }

        public bool HasClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            return this.Exists("SELECT 1 FROM EmployeeEmployeeType WHERE EmployeeId=@EmployeeId AND EmployeeTypeId=@EmployeeTypeId AND WageRateDetailId=@WageRateDetailId",
                ClassificationParameters(employeeId, classification));
        }

        public EmployeeTypeClassification RetrieveDefaultClassification(Guid employeeId)
        {
            return RetrieveClassifications("eet.EmployeeId=@EmployeeId AND eet.IsFirst=1", command => command.CreateParameter("@EmployeeId", DbType.Guid, employeeId), null)
                .FirstOrDefault();
        }

        /// <summary>
        /// The employee type and wage classification for the employee, whether or not the employee
        /// still holds it (IsFirst tells whether it is the default one); an empty classification
        /// where no employee type matches, whose ids the caller sets.
        /// </summary>
        public EmployeeTypeClassification RetrieveClassification(Guid employeeId, Guid employeeTypeId, Guid classificationId)
        {
            return RetrieveClassifications(ClassificationColumns + @" FROM EmployeeType et
                    LEFT JOIN EmployeeEmployeeType eet ON eet.EmployeeTypeId = et.Id AND eet.EmployeeId=@EmployeeId AND eet.WageRateDetailId=@ClassificationId
                    LEFT JOIN WageRateDetail wrd ON wrd.Id=@ClassificationId WHERE et.Id=@EmployeeTypeId",
                command =>
                {
                    command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                    command.CreateParameter("@EmployeeTypeId", DbType.Guid, employeeTypeId);
                    command.CreateParameter("@ClassificationId", DbType.Guid, classificationId);
                }, null, employeeId).FirstOrDefault() ?? new EmployeeTypeClassification();
        }

        public EmployeeTypeClassification RetrieveClassification(Guid rosterDetailId, CostType costType)
        {
            throw new NotSupportedException();
        }

        public Collection<EmployeeTypeClassification> RetrieveEmployeeClassifications()
        {
            return RetrieveClassifications("1=1", null, null);
        }

        public Collection<EmployeeTypeClassification> RetrieveEmployeeClassifications(Guid employeeId)
        {
            return RetrieveClassifications("eet.EmployeeId=@EmployeeId", command => command.CreateParameter("@EmployeeId", DbType.Guid, employeeId), null);
        }

        /// <summary>
        /// The employee's classifications at the age: under a wage rate by age, the classification of
        /// that age (of the open age once the employee is that old).
        /// </summary>
        public Collection<EmployeeTypeClassification> RetrieveEmployeeClassifications(Guid employeeId, int atAge)
        {
            return RetrieveClassifications("eet.EmployeeId=@EmployeeId", command => command.CreateParameter("@EmployeeId", DbType.Guid, employeeId), atAge);
        }

        private Collection<EmployeeTypeClassification> RetrieveClassifications(string condition, Action<DbCommand> addParameters, int? atAge)
        {
            return RetrieveClassifications(ClassificationSelect + " WHERE " + condition, addParameters, atAge, Guid.Empty);
        }

        /// <summary>
        /// Reads the classifications of the query (made from ClassificationSelect), each employee type
        /// with its wage rate and its break time setup (whose breaks the payroll engine checks);
        /// employeeId stands in for the rows that have none.
        /// </summary>
        private Collection<EmployeeTypeClassification> RetrieveClassifications(string sql, Action<DbCommand> addParameters, int? atAge, Guid employeeId)
        {
            var wageRates = new WageRateDbManager(ConnectionString);
            var rates = new Dictionary<Guid, WageRate>();
            var breakTimes = new BreakTimeSetupDbManager(ConnectionString);
            var setups = new Dictionary<Guid, BreakTimeSetup>();
            var result = new Collection<EmployeeTypeClassification>();
            foreach (EmployeeTypeClassification classification in this.ReadList(sql, addParameters, reader =>
            {
                var read = new EmployeeTypeClassification
                {
                    IsFirst = DBUtilities.ValueAsBoolean(reader, "IsFirst"),
                    EmployeeType = new EmployeeType(DBUtilities.ValueAsUniqueIdentifier(reader, "EmployeeTypeId")) { Description = DBUtilities.ValueAsString(reader, "EmployeeTypeDescription") },
                    WageClassification = WageRateDbManager.ReadWageClassification("wrd", reader)
                };
                read.Employee.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "EmployeeId", employeeId);
                read.EmployeeType.WageRate.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "WageRateId");
                read.EmployeeType.BreakTimeSetup.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "BreakTimeSetupId");
                return read;
            }))
            {
                Guid setupId = classification.EmployeeType.BreakTimeSetup.Id;
                if (setupId != Guid.Empty)
                {
                    BreakTimeSetup setup;
                    if (!setups.TryGetValue(setupId, out setup))
                    {
                        setup = breakTimes.Retrieve(setupId) ?? classification.EmployeeType.BreakTimeSetup;
                        setups.Add(setupId, setup);
                    }

                    classification.EmployeeType.BreakTimeSetup = setup;
                }

                Guid wageRateId = classification.EmployeeType.WageRate.Id;
                WageRate rate;
                if (!rates.TryGetValue(wageRateId, out rate))
                {
                    rate = wageRates.Retrieve(wageRateId) ?? classification.EmployeeType.WageRate;
                    rates.Add(wageRateId, rate);
                }

                classification.EmployeeType.WageRate = rate;
                classification.EmployeeType.WorkType = rate.WorkType;
                if (atAge.HasValue && rate.ActualWageRate.DerivationMethodCode == WageRateDerivationMethod.Age)
                {
                    int category = rate.ActualWageRate.OpenAge > 0 ? Math.Min(atAge.Value, rate.ActualWageRate.OpenAge) : atAge.Value;
                    classification.WageClassification = wageRates.RetrieveWageClassification(rate.ActualWageRate.Id, category) ?? classification.WageClassification;
                }

                result.Add(classification);
            }

            return result;
        }

        public void AddEmployeeArea(Guid employeeId, Guid areaId)
        {
            this.Execute("INSERT INTO EmployeeArea (EmployeeId, AreaId) VALUES (@EmployeeId, @AreaId)", command =>
            {
                command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                command.CreateParameter("@AreaId", DbType.Guid, areaId);
            });
        }

        public void AddEmployeeCard(Guid employeeId, Guid groupId, string cardNumber)
        {
            throw new NotSupportedException();
        }

        public void DeleteEmployeeArea(Guid employeeId, Guid areaId)
        {
            throw new NotSupportedException();
        }

        public void DeleteEmployeeAreas(Guid employeeId)
        {
            this.Execute("DELETE FROM EmployeeArea WHERE EmployeeId=@EmployeeId", command => command.CreateParameter("@EmployeeId", DbType.Guid, employeeId));
        }

        public void DeleteEmployeeCard(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public void DeleteEmployeeCard(Guid employeeId, string cardNumber)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Deletes the employee with its areas, cards, classifications and grace period.
        /// </summary>
        public void Delete(Guid employeeId)
        {
            Action<DbCommand> addParameters = command => command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
            DeleteEmployeeAreas(employeeId);
            this.Execute("DELETE FROM EmployeeCard WHERE EmployeeId=@EmployeeId", addParameters);
            this.Execute("DELETE FROM EmployeeEmployeeType WHERE EmployeeId=@EmployeeId", addParameters);
            new GracePeriodDbManager(ConnectionString).Delete(employeeId, GracePeriodReferenceCode.Employee);
            this.Execute("DELETE FROM Employee WHERE Id=@EmployeeId", addParameters);
        }

        /// <summary>
        /// True when the employee holds the card.
        /// </summary>
        public bool EmployeeCardExists(Guid employeeId, string cardNumber)
        {
            return this.Exists("SELECT 1 FROM EmployeeCard WHERE EmployeeId=@EmployeeId AND CardNumber=@CardNumber", command =>
            {
                command.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                command.CreateParameter("@CardNumber", DbType.String, cardNumber);
            });
        }

        /// <summary>
        /// True when an employee of the group holds the card.
        /// </summary>
        public bool EmployeeCardExists(string cardNumber, Guid groupId)
        {
            return this.Exists("SELECT 1 FROM EmployeeCard WHERE GroupId=@GroupId AND CardNumber=@CardNumber", command =>
            {
                command.CreateParameter("@GroupId", DbType.Guid, groupId);
                command.CreateParameter("@CardNumber", DbType.String, cardNumber);
            });
        }

        public Collection<string> RetrieveEmployeeCards(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The areas the employee may work in, when the employee is limited by area.
        /// </summary>
        public IEnumerable<Area> RetrieveEmployeeAreas(Guid employeeId)
        {
            return RetrieveEmployeeAreas(employeeId, " AND e.LimitByArea=1");
        }

        /// <summary>
        /// The areas listed for the employee, whether or not the employee is limited by area.
        /// </summary>
        public IEnumerable<Area> RetrieveEmployeeAreasIgnoreLimitFlag(Guid employeeId)
        {
            return RetrieveEmployeeAreas(employeeId, string.Empty);
        }

        private IEnumerable<Area> RetrieveEmployeeAreas(Guid employeeId, string condition)
        {
            return this.ReadList("SELECT " + "a".ColumnSelectList(AreaDbManager.Columns) + @" FROM EmployeeArea ea INNER JOIN Area a ON a.Id = ea.AreaId
                                  INNER JOIN Employee e ON e.Id = ea.EmployeeId WHERE ea.EmployeeId=@EmployeeId" + condition + " ORDER BY a.Description",
                command => command.CreateParameter("@EmployeeId", DbType.Guid, employeeId), reader => AreaDbManager.ReadCurrentAreaRecord("a", reader));
        }

        /// <summary>
        /// The areas listed for each of the group's employees.
        /// </summary>
        public EmployeeAreaLookupDictionary RetrieveEmployeeAreaLookup(Guid groupId, bool includeTerminated)
        {
            return RetrieveEmployeeAreaLookup(groupId, ListedAreas + (includeTerminated ? string.Empty : NotTerminated));
        }

        private EmployeeAreaLookupDictionary RetrieveEmployeeAreaLookup(Guid groupId, string sql)
        {
            var lookup = new EmployeeAreaLookupDictionary();
            foreach (KeyValuePair<Guid, Guid> item in this.ReadList(sql, command => command.CreateParameter("@GroupId", DbType.Guid, groupId),
                reader => new KeyValuePair<Guid, Guid>(DBUtilities.ValueAsUniqueIdentifier(reader, "EmployeeId"), DBUtilities.ValueAsUniqueIdentifier(reader, "AreaId"))))
            {
                lookup.AddEmployeeArea(item.Key, item.Value);
            }

            return lookup;
        }

        /// <summary>
        /// The areas each of the group's current employees may work in: those listed for an employee
        /// limited by area, every area of the group for the others.
        /// </summary>
        public EmployeeAreaLookupDictionary RetrieveCurrentEmployeesAreaLookup(Guid groupId)
        {
            return RetrieveEmployeeAreaLookup(groupId, ListedAreas + " AND e.LimitByArea=1" + NotTerminated +
                " UNION SELECT e.Id AS EmployeeId, a.Id AS AreaId FROM Employee e INNER JOIN Area a ON a.GroupId = e.GroupId WHERE e.GroupId=@GroupId AND e.LimitByArea=0" + NotTerminated);
        }

        /// <summary>
        /// The employee with its grace period and (when AutoReadEmployeeCards) its cards, or null.
        /// </summary>
        public Employee Retrieve(Guid employeeId)
        {
            Employee employee = RetrieveEmployees("e.Id=@Id", command => command.CreateParameter("@Id", DbType.Guid, employeeId)).FirstOrDefault();
            if (employee != null)
            {
                employee.GracePeriod = new GracePeriodDbManager(ConnectionString).RetrieveByReference(employeeId) ?? new GracePeriod();
                if (AutoReadEmployeeCards)
                {
                    employee.Cards.AddRange(this.ReadList("SELECT CardNumber FROM EmployeeCard WHERE EmployeeId=@Id ORDER BY CardNumber",
                        command => command.CreateParameter("@Id", DbType.Guid, employeeId), reader => DBUtilities.ValueAsString(reader, "CardNumber")));
                }
            }

            return employee;
        }

        /// <summary>
        /// The employee of the group that holds the card, or null.
        /// </summary>
        public Employee Retrieve(string cardNumber, Guid groupId)
        {
            return RetrieveEmployees("e.Id IN (SELECT EmployeeId FROM EmployeeCard WHERE GroupId=@GroupId AND CardNumber=@CardNumber)", command =>
            {
                command.CreateParameter("@GroupId", DbType.Guid, groupId);
                command.CreateParameter("@CardNumber", DbType.String, cardNumber);
            }).FirstOrDefault();
        }

        public Employee Retrieve(string cardNumber)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The group's employees, less those terminated before the date.
        /// </summary>
        public IEnumerable<Employee> RetrieveList(Guid groupId, DateTime terminatedAfter)
        {
            return RetrieveEmployees("e.GroupId=@GroupId" + NotTerminatedBefore, GroupParameters(groupId, Guid.Empty, terminatedAfter));
        }

        public IEnumerable<Employee> RetrieveList(Guid groupId, Guid userId, DateTime terminatedAfter)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The employees of the group whose default area is in the site and seen by the user, less
        /// those terminated before the date.
        /// </summary>
        public IEnumerable<Employee> RetrieveListBySiteId(Guid siteId, Guid groupId, Guid userId, DateTime terminatedAfter)
        {
            return RetrieveEmployees("e.GroupId=@GroupId AND da.SiteId=@SiteId" + SeenByUser + NotTerminatedBefore, command =>
            {
                GroupParameters(groupId, userId, terminatedAfter)(command);
                command.CreateParameter("@SiteId", DbType.Guid, siteId);
            });
        }

        public IEnumerable<Employee> RetrieveList(Guid groupId)
        {
            return RetrieveList(groupId, true);
        }

        public IEnumerable<Employee> RetrieveList(Guid groupId, bool includeTerminated)
        {
            return RetrieveEmployees("e.GroupId=@GroupId" + (includeTerminated ? string.Empty : NotTerminated), GroupParameters(groupId, Guid.Empty, DateTime.MinValue));
        }

        /// <summary>
        /// The group's employees whose default area the user may see.
        /// </summary>
        public IEnumerable<Employee> RetrieveList(Guid groupId, Guid userId, bool includeTerminated)
        {
            return RetrieveEmployees("e.GroupId=@GroupId" + SeenByUser + (includeTerminated ? string.Empty : NotTerminated), GroupParameters(groupId, userId, DateTime.MinValue));
        }

        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId)
        {
            return RetrieveList(groupId);
        }

        /// <summary>
        /// The group's employees, each with its default (first) classification, whose employee type
        /// and wage classification the wage adjustments pay an employee chosen from the list under.
        /// </summary>
        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId, bool includeTerminated)
        {
            List<Employee> employees = RetrieveList(groupId, includeTerminated).ToList();
            Collection<EmployeeTypeClassification> defaults = RetrieveClassifications(
                "eet.IsFirst=1 AND eet.EmployeeId IN (SELECT Id FROM Employee WHERE GroupId=@GroupId)",
                command => command.CreateParameter("@GroupId", DbType.Guid, groupId), null);
            foreach (Employee employee in employees)
            {
                employee.EmployeeTypeClassification.AddRange(defaults.Where(o => o.Employee.Id == employee.Id));
            }

            return employees;
        }

        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId, Guid userId, bool includeTerminated)
        {
            return RetrieveList(groupId, userId, includeTerminated);
        }

        public IEnumerable<Employee> RetrieveSummaryList(Guid groupId, Guid siteId, Guid userId, bool includeTerminated)
        {
            throw new NotSupportedException();
        }

        public Collection<Employee> RetrieveActiveEmployeeList(Guid groupId)
        {
            return new Collection<Employee>(RetrieveEmployees("e.GroupId=@GroupId AND e.EmployStatusCodeId=2", GroupParameters(groupId, Guid.Empty, DateTime.MinValue)));
        }

        /// <summary>
        /// Saves the employee with its cards and grace period.
        /// </summary>
        public void Update(Guid id, Employee employee)
        {
            this.Execute("UPDATE Employee SET " + string.Join(", ", AllColumns.Skip(1).Select(o => o + "=@" + o).ToArray()) + " WHERE Id=@Id",
                command => AddParameters(command, id, employee));
            SaveCardsAndGracePeriod(id, employee);
        }

        /// <summary>
        /// Adds the employee under a new Id, with its cards and grace period.
        /// </summary>
        public void Create(Employee employee)
        {
            employee.Id = Guid.NewGuid().ToComb();
            this.Execute("INSERT INTO Employee (" + AllColumns.ColumnSelectList() + ") VALUES (" + string.Join(", ", AllColumns.Select(o => "@" + o).ToArray()) + ")",
                command => AddParameters(command, employee.Id, employee));
            SaveCardsAndGracePeriod(employee.Id, employee);
        }

        private void SaveCardsAndGracePeriod(Guid id, Employee employee)
        {
            this.Execute("DELETE FROM EmployeeCard WHERE EmployeeId=@EmployeeId", command => command.CreateParameter("@EmployeeId", DbType.Guid, id));
            foreach (string card in employee.Cards)
            {
                this.Execute("INSERT INTO EmployeeCard (EmployeeId, GroupId, CardNumber) VALUES (@EmployeeId, @GroupId, @CardNumber)", command =>
                {
                    command.CreateParameter("@EmployeeId", DbType.Guid, id);
                    command.CreateParameter("@GroupId", DbType.Guid, employee.GroupId);
                    command.CreateParameter("@CardNumber", DbType.String, card);
                });
            }

            new GracePeriodDbManager(ConnectionString).PersistForReference(id, GracePeriodReferenceCode.Employee, employee.GracePeriod);
        }

        private static void AddParameters(DbCommand command, Guid id, Employee employee)
        {
            command.CreateParameter("@Id", DbType.Guid, id);
            command.CreateParameter("@GroupId", DbType.Guid, employee.GroupId.NullIfDefault());
            command.CreateParameter("@PayrollCode", DbType.String, employee.PayrollCode);
            command.CreateParameter("@FirstName", DbType.String, employee.FirstName);
            command.CreateParameter("@LastName", DbType.String, employee.LastName);
            command.CreateParameter("@GivenName", DbType.String, employee.GivenName);
            command.CreateParameter("@DefaultAreaId", DbType.Guid, employee.DefaultArea.Id.NullIfDefault());
            command.CreateParameter("@CalendarId", DbType.Guid, employee.CalendarId.NullIfDefault());
            command.CreateParameter("@SalutationCodeId", DbType.Guid, employee.Salutation.Id.NullIfDefault());
            command.CreateParameter("@Sex", DbType.Int32, employee.Sex);
            command.CreateParameter("@DateOfBirth", DbType.DateTime, employee.DateOfBirth.NullIfDefault());
            command.CreateParameter("@Address1", DbType.String, employee.Address1);
            command.CreateParameter("@Address2", DbType.String, employee.Address2);
            command.CreateParameter("@Suburb", DbType.String, employee.Suburb);
            command.CreateParameter("@StateCodeId", DbType.Guid, employee.State.Id.NullIfDefault());
            command.CreateParameter("@Postcode", DbType.String, employee.Postcode);
            command.CreateParameter("@CountryCode", DbType.String, employee.CountryCode);
            command.CreateParameter("@HomePhone", DbType.String, employee.HomePhone);
            command.CreateParameter("@MobilePhone", DbType.String, employee.MobilePhone);
            command.CreateParameter("@Email", DbType.String, employee.Email);
            command.CreateParameter("@ContactName", DbType.String, employee.ContactName);
            command.CreateParameter("@ContactPhone", DbType.String, employee.ContactPhone);
            command.CreateParameter("@CanReceiveEmail", DbType.Boolean, employee.CanReceiveEmail);
            command.CreateParameter("@CanReceiveSms", DbType.Boolean, employee.CanReceiveSms);
            command.CreateParameter("@StartDate", DbType.DateTime, employee.StartDate.NullIfDefault());
            command.CreateParameter("@TerminationDate", DbType.DateTime, employee.TerminationDate.NullIfDefault());
            command.CreateParameter("@EmployStatusCodeId", DbType.Int32, employee.EmployeeStatusCode);
            command.CreateParameter("@WorkTypeId", DbType.Int32, employee.WorkType.Id);
            command.CreateParameter("@WageAwardId", DbType.Guid, employee.WageAward.Id.NullIfDefault());
            command.CreateParameter("@WorkingHoursId", DbType.Guid, employee.WorkingHours.Id.NullIfDefault());
            command.CreateParameter("@PreferredHours", DbType.Double, employee.PreferredHours);
            command.CreateParameter("@SalaryWeeklyAmount", DbType.Decimal, employee.SalaryWeeklyAmount);
            command.CreateParameter("@PayrollReportingId", DbType.Int32, employee.PayrollReporting);
            command.CreateParameter("@PayrollCycleId", DbType.Int32, employee.PayrollCycle);
            command.CreateParameter("@PayrollExtras", DbType.Boolean, employee.PayrollExtras);
            command.CreateParameter("@TaxFileNumber", DbType.String, employee.TaxFileNumber);
            command.CreateParameter("@TaxScaleId", DbType.Guid, employee.TaxScale.Id.NullIfDefault());
            command.CreateParameter("@SuperfundCodeId", DbType.Guid, employee.Superfund.Id.NullIfDefault());
            command.CreateParameter("@MemberNumber", DbType.String, employee.MemberNumber);
            command.CreateParameter("@PayMethod", DbType.String, employee.PayMethod);
            command.CreateParameter("@BankStateBranch", DbType.String, employee.BankStateBranch);
            command.CreateParameter("@AccountName", DbType.String, employee.AccountName);
            command.CreateParameter("@AccountNo", DbType.String, employee.AccountNo);
            command.CreateParameter("@OverrideEntitlementCode", DbType.Guid, employee.OverrideEntitlementCode.NullIfDefault());
            command.CreateParameter("@EmployeeVisaId", DbType.Guid, employee.Visa.Id.NullIfDefault());
            command.CreateParameter("@Comments", DbType.String, employee.Comments);
            command.CreateParameter("@OverrideFingerprint", DbType.Boolean, employee.OverrideFingerprint);
            command.CreateParameter("@IntegratedPointOfSale", DbType.Boolean, employee.IntegratedPointOfSale);
            command.CreateParameter("@IsAlwaysAvailable", DbType.Boolean, employee.IsAlwaysAvailable);
            command.CreateParameter("@PointOfSaleUserId", DbType.Guid, employee.PointOfSaleUser.Id.NullIfDefault());
            command.CreateParameter("@SecUserId", DbType.Guid, employee.SecurityUser.Id.NullIfDefault());
            command.CreateParameter("@LimitByArea", DbType.Boolean, employee.LimitByArea);
        }

        public void AddEmployeeClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            this.Execute("INSERT INTO EmployeeEmployeeType (EmployeeId, EmployeeTypeId, WageRateDetailId, IsFirst) VALUES (@EmployeeId, @EmployeeTypeId, @WageRateDetailId, @IsFirst)",
                ClassificationParameters(employeeId, classification));
        }

        public void RemoveEmployeeClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            this.Execute("DELETE FROM EmployeeEmployeeType WHERE EmployeeId=@EmployeeId AND EmployeeTypeId=@EmployeeTypeId AND WageRateDetailId=@WageRateDetailId",
                ClassificationParameters(employeeId, classification));
        }

        /// <summary>
        /// Saves the employee type and whether it is the default of the employee's classification of
        /// that wage classification.
        /// </summary>
        public void UpdateEmployeeClassification(Guid employeeId, EmployeeTypeClassification classification)
        {
            this.Execute("UPDATE EmployeeEmployeeType SET EmployeeTypeId=@EmployeeTypeId, IsFirst=@IsFirst WHERE EmployeeId=@EmployeeId AND WageRateDetailId=@WageRateDetailId",
                ClassificationParameters(employeeId, classification));
        }
    }
}
