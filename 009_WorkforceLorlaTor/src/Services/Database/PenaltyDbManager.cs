using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Penalties and allowances in table Penalty, with the wage awards they are limited to
    /// (PenaltyWageAward), the employee types they apply to (EmployeeTypePenalty) and the recurring
    /// allowances and deductions of employees (RecurringPenalty).
    /// </summary>
    public class PenaltyDbManager : BaseDBManager, IPenaltyManager
    {
        /// <summary>
        /// The Penalty columns. DaysToApply holds the days the penalty is valid on, one bit per
        /// day: bit (int)DayOfWeek, so Sunday is 1 and Saturday 64.
        /// </summary>
        public static readonly string[] PenaltyColumns = new string[] { "Id", "PenaltyTypeId", "Description", "ItemCode",
            "IsActive", "IsDeduction", "IsProRataTax", "IsSuperGuarantee", "IsPaidIfGrossExceeded", "IsPaidIfNotRostered",
            "IsUnitsExportedAsDollarAmount", "Field1", "Field2", "Field3", "Field4", "Field5", "Field6", "Field7",
            "Field8", "Field9", "Field10", "Field11", "Field12", "Field13", "Field14", "DaysToApply", "UpdateNumber" };

        public PenaltyDbManager()
        {
        }

        public PenaltyDbManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Reads the Penalty columns selected with ColumnSelectList(prefix, PenaltyColumns); the
        /// penalty type has only its Id.
        /// </summary>
        public static Penalty ReadCurrentPenalty(string prefix, DbDataReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Need a valid reader object");
            }

            var penalty = new Penalty(DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "Id"), DBUtilities.ValueAsString(reader, prefix + "Description"));
            penalty.PenaltyType.Id = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "PenaltyTypeId");
            penalty.ItemCode = DBUtilities.ValueAsString(reader, prefix + "ItemCode");
            penalty.IsActive = DBUtilities.ValueAsBoolean(reader, prefix + "IsActive");
            penalty.IsDeduction = DBUtilities.ValueAsBoolean(reader, prefix + "IsDeduction");
            penalty.IsProRataTax = DBUtilities.ValueAsBoolean(reader, prefix + "IsProRataTax");
            penalty.IsSuperGuarantee = DBUtilities.ValueAsBoolean(reader, prefix + "IsSuperGuarantee");
            penalty.IsPaidIfGrossExceeded = DBUtilities.ValueAsBoolean(reader, prefix + "IsPaidIfGrossExceeded");
            penalty.IsPaidIfNotRostered = DBUtilities.ValueAsBoolean(reader, prefix + "IsPaidIfNotRostered");
            penalty.IsUnitsExportedAsDollarAmount = DBUtilities.ValueAsBoolean(reader, prefix + "IsUnitsExportedAsDollarAmount");
            penalty.Field1 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field1"), 0);
            penalty.Field2 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field2"), 0);
            penalty.Field3 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field3"), 0);
            penalty.Field4 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field4"), 0);
            penalty.Field5 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field5"), 0);
            penalty.Field6 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field6"), 0);
            penalty.Field7 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field7"), 0);
            penalty.Field8 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field8"), 0);
            penalty.Field9 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field9"), 0);
            penalty.Field10 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field10"), 0);
            penalty.Field11 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field11"), 0);
            penalty.Field12 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field12"), 0);
            penalty.Field13 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field13"), 0);
            penalty.Field14 = reader.ValueAs<double>(reader.GetOrdinal(prefix + "Field14"), 0);

            int days = DBUtilities.ValueAsInt(reader, prefix + "DaysToApply");
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                if ((days & (1 << (int)day)) != 0)
                {
                    penalty.AddDay(day);
                }
            }

            penalty.UpdateNumber = DBUtilities.ValueAsInt(reader, prefix + "UpdateNumber");
            return penalty;
        }

        /// <summary>
        /// The columns of Penalty p and of its PenaltyType pt (joined with PenaltyTypeJoin), read back
        /// with ReadPenalty.
        /// </summary>
        private static readonly string PenaltySelectList = "p".ColumnSelectList(PenaltyColumns) + ", " + "pt".ColumnSelectList(PenaltyTypeDbManager.PenaltyTypeColumns);

        private const string PenaltyTypeJoin = " LEFT JOIN PenaltyType pt ON pt.Id = p.PenaltyTypeId";

        private static readonly string PenaltySelect = "SELECT " + PenaltySelectList + " FROM Penalty p" + PenaltyTypeJoin;

        private static Penalty ReadPenalty(DbDataReader reader)
        {
            Penalty penalty = ReadCurrentPenalty("p", reader);
            penalty.PenaltyType = PenaltyTypeDbManager.RetrievePenaltyType("pt", reader);
            return penalty;
        }

        private Collection<Penalty> RetrievePenalties(string condition, Action<DbCommand> addParameters)
        {
            return new Collection<Penalty>(this.ReadList(PenaltySelect + " WHERE " + condition + " ORDER BY p.Description", addParameters, ReadPenalty));
        }

        public void SynchroniseEmployeePenaltyType(Guid id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True when an employee type, a recurring allowance, a roster sundry or a payroll activity
        /// uses the penalty.
        /// </summary>
        public bool IsPenaltyInUse(Guid id)
        {
            return this.Exists(@"SELECT 1 FROM EmployeeTypePenalty WHERE PenaltyId=@Id
                                 UNION SELECT 1 FROM RecurringPenalty WHERE PenaltyId=@Id
                                 UNION SELECT 1 FROM RosterSundry WHERE PenaltyId=@Id
                                 UNION SELECT 1 FROM PayrollActivity WHERE PenaltyId=@Id",
                command => command.CreateParameter("@Id", DbType.Guid, id));
        }

        public void Remove(Guid id)
        {
            RemoveWageAwardLink(id);
            this.Execute("DELETE FROM Penalty WHERE Id=@Id", command => command.CreateParameter("@Id", DbType.Guid, id));
        }

        public void RemoveWageAwardLink(Guid penaltyId)
        {
            this.Execute("DELETE FROM PenaltyWageAward WHERE PenaltyId=@PenaltyId", command => command.CreateParameter("@PenaltyId", DbType.Guid, penaltyId));
        }

        public void CreateWageAwardLink(Guid penaltyId, Guid wageAwardId)
        {
            this.Execute("INSERT INTO PenaltyWageAward (PenaltyId, WageAwardId) VALUES (@PenaltyId, @WageAwardId)", command =>
            {
                command.CreateParameter("@PenaltyId", DbType.Guid, penaltyId);
                command.CreateParameter("@WageAwardId", DbType.Guid, wageAwardId);
            });
        }

        public void Create(Penalty penalty)
        {
            penalty.Id = Guid.NewGuid().ToComb();
            this.Execute("INSERT INTO Penalty (" + PenaltyColumns.ColumnSelectList() + ") VALUES (" +
                string.Join(", ", PenaltyColumns.Select(o => "@" + o).ToArray()) + ")", command => AddParameters(command, penalty.Id, penalty, 0));
        }

        /// <summary>
        /// Saves the penalty; its UpdateNumber counts the changes.
        /// </summary>
        public void Update(Guid id, Penalty penalty)
        {
            this.Execute("UPDATE Penalty SET " + string.Join(", ", PenaltyColumns.Skip(1).Select(o => o + "=@" + o).ToArray()) + " WHERE Id=@Id",
                command => AddParameters(command, id, penalty, penalty.UpdateNumber + 1));
        }

        private static void AddParameters(DbCommand command, Guid id, Penalty penalty, int updateNumber)
        {
            int days = 0;
            foreach (DayOfWeek day in penalty.DaysToApply)
            {
                days |= 1 << (int)day;
            }

            command.CreateParameter("@Id", DbType.Guid, id);
            command.CreateParameter("@PenaltyTypeId", DbType.Guid, penalty.PenaltyType.Id.NullIfDefault());
            command.CreateParameter("@Description", DbType.String, penalty.Description);
            command.CreateParameter("@ItemCode", DbType.String, penalty.ItemCode);
            command.CreateParameter("@IsActive", DbType.Boolean, penalty.IsActive);
            command.CreateParameter("@IsDeduction", DbType.Boolean, penalty.IsDeduction);
            command.CreateParameter("@IsProRataTax", DbType.Boolean, penalty.IsProRataTax);
            command.CreateParameter("@IsSuperGuarantee", DbType.Boolean, penalty.IsSuperGuarantee);
            command.CreateParameter("@IsPaidIfGrossExceeded", DbType.Boolean, penalty.IsPaidIfGrossExceeded);
            command.CreateParameter("@IsPaidIfNotRostered", DbType.Boolean, penalty.IsPaidIfNotRostered);
            command.CreateParameter("@IsUnitsExportedAsDollarAmount", DbType.Boolean, penalty.IsUnitsExportedAsDollarAmount);
            double[] fields = { penalty.Field1, penalty.Field2, penalty.Field3, penalty.Field4, penalty.Field5, penalty.Field6, penalty.Field7,
                                penalty.Field8, penalty.Field9, penalty.Field10, penalty.Field11, penalty.Field12, penalty.Field13, penalty.Field14 };
            for (int i = 0; i < fields.Length; i++)
            {
                command.CreateParameter("@Field" + (i + 1), DbType.Double, fields[i]);
            }

            command.CreateParameter("@DaysToApply", DbType.Int32, days);
            command.CreateParameter("@UpdateNumber", DbType.Int32, updateNumber);
        }

        public IEnumerable<Penalty> RetrieveEmployeeTypeGeneralAllowances(Guid employeeTypeId)
        {
            return RetrievePenalties("p.Id IN (SELECT PenaltyId FROM EmployeeTypePenalty WHERE EmployeeTypeId=@EmployeeTypeId) AND pt.Classification=@Classification", command =>
            {
                command.CreateParameter("@EmployeeTypeId", DbType.Guid, employeeTypeId);
                command.CreateParameter("@Classification", DbType.Int32, PenaltyClassification.GeneralAllowance);
            });
        }

        public Collection<Penalty> RetrieveEmployeeTypeAllowances(Guid employeeTypeId)
        {
            return RetrievePenalties("p.Id IN (SELECT PenaltyId FROM EmployeeTypePenalty WHERE EmployeeTypeId=@EmployeeTypeId)",
                command => command.CreateParameter("@EmployeeTypeId", DbType.Guid, employeeTypeId));
        }

        /// <summary>
        /// The wage awards the penalty is limited to; none when it applies under every award.
        /// </summary>
        public IEnumerable<WageAward> RetrieveAllowableWageAward(Penalty penalty)
        {
            return this.ReadList("SELECT " + WageAwardDbManager.WageAwardColumns + @" FROM PenaltyWageAward
                                  INNER JOIN WageAward ON WageAward.Id = PenaltyWageAward.WageAwardId
                                  WHERE PenaltyWageAward.PenaltyId=@PenaltyId ORDER BY WageAward.Description",
                command => command.CreateParameter("@PenaltyId", DbType.Guid, penalty.Id), WageAwardDbManager.ReadCurrentDBWageAward);
        }

        public Collection<Penalty> RetrievePenalties()
        {
            return RetrievePenalties("1=1", null);
        }

        public Collection<Penalty> RetrieveAllowableEmployeeTypeAllowances(EmployeeType employeeType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The active penalties that the employee type may be given: those not limited to wage awards
        /// and those limited to the award of its wage rate, less the ones it has (currentPenalties,
        /// which may be null).
        /// </summary>
        public Collection<Penalty> RetrieveAllowableEmployeeTypeAllowances(EmployeeType employeeType, IEnumerable<Penalty> currentPenalties)
        {
            Collection<Penalty> penalties = RetrievePenalties(@"p.IsActive=1 AND (NOT EXISTS (SELECT 1 FROM PenaltyWageAward WHERE PenaltyId=p.Id)
                                                                OR EXISTS (SELECT 1 FROM PenaltyWageAward WHERE PenaltyId=p.Id AND WageAwardId=@WageAwardId))",
                command => command.CreateParameter("@WageAwardId", DbType.Guid, employeeType.WageRate.WageAward.Id));
            return new Collection<Penalty>(penalties.Where(o => currentPenalties == null || !currentPenalties.Any(c => c.Id == o.Id)).ToList());
        }

        public Penalty Retrieve(Guid penaltyId)
        {
            return this.ReadFirst(PenaltySelect + " WHERE p.Id=@Id", command => command.CreateParameter("@Id", DbType.Guid, penaltyId), ReadPenalty);
        }

        public void UpdateRecurringPenalty(Guid id, RecurringPenalty penalty)
        {
            this.Execute(@"UPDATE RecurringPenalty SET EmployeeId=@EmployeeId, PenaltyId=@PenaltyId, Amount=@Amount,
                           PaidIfExceedsGross=@PaidIfExceedsGross, PaidIfNotRostered=@PaidIfNotRostered WHERE Id=@Id",
                command => AddParameters(command, id, penalty));
        }

        public void CreateRecurringPenalty(RecurringPenalty penalty)
        {
            penalty.Id = Guid.NewGuid().ToComb();
            this.Execute(@"INSERT INTO RecurringPenalty (Id, EmployeeId, PenaltyId, Amount, PaidIfExceedsGross, PaidIfNotRostered)
                           VALUES (@Id, @EmployeeId, @PenaltyId, @Amount, @PaidIfExceedsGross, @PaidIfNotRostered)",
                command => AddParameters(command, penalty.Id, penalty));
        }

        private static void AddParameters(DbCommand command, Guid id, RecurringPenalty penalty)
        {
            command.CreateParameter("@Id", DbType.Guid, id);
            command.CreateParameter("@EmployeeId", DbType.Guid, penalty.Employee.Id);
            command.CreateParameter("@PenaltyId", DbType.Guid, penalty.Penalty.Id);
            command.CreateParameter("@Amount", DbType.Double, penalty.Amount);
            command.CreateParameter("@PaidIfExceedsGross", DbType.Boolean, penalty.PaidIfExceedsGross);
            command.CreateParameter("@PaidIfNotRostered", DbType.Boolean, penalty.PaidIfNotRostered);
        }

        public void DeleteRecurringPenalty(Guid id)
        {
            this.Execute("DELETE FROM RecurringPenalty WHERE Id=@Id", command => command.CreateParameter("@Id", DbType.Guid, id));
        }

        /// <summary>
        /// The recurring allowances and deductions of the group's employees, each with its employee
        /// (name and employment status) and its penalty.
        /// </summary>
        public Collection<RecurringPenalty> RetrieveRecurringPenalties(Guid groupId)
        {
            return new Collection<RecurringPenalty>(this.ReadList("SELECT " + PenaltySelectList + @", rp.Id AS RecurringId, rp.Amount, rp.PaidIfExceedsGross, rp.PaidIfNotRostered,
                    e.Id AS EmployeeId, e.FirstName, e.LastName, e.EmployStatusCodeId FROM RecurringPenalty rp
                    INNER JOIN Employee e ON e.Id = rp.EmployeeId INNER JOIN Penalty p ON p.Id = rp.PenaltyId" + PenaltyTypeJoin + " WHERE e.GroupId=@GroupId",
                command => command.CreateParameter("@GroupId", DbType.Guid, groupId),
                reader => new RecurringPenalty
                {
                    Id = DBUtilities.ValueAsUniqueIdentifier(reader, "RecurringId"),
                    Amount = reader.ValueAs(reader.GetOrdinal("Amount"), 0.0),
                    PaidIfExceedsGross = DBUtilities.ValueAsBoolean(reader, "PaidIfExceedsGross"),
                    PaidIfNotRostered = DBUtilities.ValueAsBoolean(reader, "PaidIfNotRostered"),
                    Employee = new Employee(DBUtilities.ValueAsUniqueIdentifier(reader, "EmployeeId"))
                    {
                        FirstName = DBUtilities.ValueAsString(reader, "FirstName"),
                        LastName = DBUtilities.ValueAsString(reader, "LastName"),
                        EmployeeStatusCode = (EmploymentStatus)DBUtilities.ValueAsInt(reader, "EmployStatusCodeId")
                    },
                    Penalty = ReadPenalty(reader)
                }));
        }

        public Collection<Penalty> RetrievePenalties(PenaltyClassification classification)
        {
            if (classification == PenaltyClassification.All)
            {
                return RetrievePenalties();
            }

            return RetrievePenalties("pt.Classification=@Classification", command => command.CreateParameter("@Classification", DbType.Int32, classification));
        }
    }
}
