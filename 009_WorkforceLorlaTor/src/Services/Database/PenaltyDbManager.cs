using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Penalties and allowances in table Penalty. So far only the record reader that the payroll
    /// preprocessor uses when it joins Penalty; the manager methods come with the screens that use
    /// them.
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

        public void SynchroniseEmployeePenaltyType(Guid id)
        {
            throw new NotSupportedException();
        }

        public bool IsPenaltyInUse(Guid id)
        {
            throw new NotSupportedException();
        }

        public void Remove(Guid id)
        {
            throw new NotSupportedException();
        }

        public void RemoveWageAwardLink(Guid penaltyId)
        {
            throw new NotSupportedException();
        }

        public void CreateWageAwardLink(Guid penaltyId, Guid wageAwardId)
        {
            throw new NotSupportedException();
        }

        public void Create(Penalty penalty)
        {
            throw new NotSupportedException();
        }

        public void Update(Guid id, Penalty penalty)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Penalty> RetrieveEmployeeTypeGeneralAllowances(Guid employeeTypeId)
        {
            throw new NotSupportedException();
        }

        public Collection<Penalty> RetrieveEmployeeTypeAllowances(Guid employeeTypeId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<WageAward> RetrieveAllowableWageAward(Penalty penalty)
        {
            throw new NotSupportedException();
        }

        public Collection<Penalty> RetrievePenalties()
        {
            throw new NotSupportedException();
        }

        public Collection<Penalty> RetrieveAllowableEmployeeTypeAllowances(EmployeeType employeeType)
        {
            throw new NotSupportedException();
        }

        public Collection<Penalty> RetrieveAllowableEmployeeTypeAllowances(EmployeeType employeeType, IEnumerable<Penalty> currentPenalties)
        {
            throw new NotSupportedException();
        }

        public Penalty Retrieve(Guid penaltyId)
        {
            throw new NotSupportedException();
        }

        public void UpdateRecurringPenalty(Guid id, RecurringPenalty penalty)
        {
            throw new NotSupportedException();
        }

        public void CreateRecurringPenalty(RecurringPenalty penalty)
        {
            throw new NotSupportedException();
        }

        public void DeleteRecurringPenalty(Guid id)
        {
            throw new NotSupportedException();
        }

        public Collection<RecurringPenalty> RetrieveRecurringPenalties(Guid groupId)
        {
            throw new NotSupportedException();
        }

        public Collection<Penalty> RetrievePenalties(PenaltyClassification classification)
        {
            throw new NotSupportedException();
        }
    }
}
