using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Employee types in table EmployeeType (with their work type, wage rate and break setup), the
    /// penalties that apply to them in EmployeeTypePenalty, and the employees' default
    /// classifications per duty in EmployeeClassificationDefault.
    /// </summary>
    public class EmployeeTypeDbManager : BaseDBManager, IEmployeeTypeManager
    {
        public static readonly string[] Columns = new string[] { "Id", "Description", "IsActive", "UpdateNumber",
            "WorkTypeId", "WageRateId", "BreakTimeSetupId" };

        public static readonly string[] ClassificationDefaultColumns = new string[] { "EmployeeId", "ReferenceType", "ReferenceId",
            "EmployeeTypeId", "WageRateDetailId" };

        /// <summary>
        /// The employee type (et) with its work type, wage rate (wr) and break setup (bts), read back
        /// with ReadCurrentRow.
        /// </summary>
        private static readonly string SelectEmployeeType = "SELECT " + StringUtilities.ColumnSelectList("et", Columns) + ", "
            + WorkTypeDbManager.WorkTypeColumns + ", "
            + StringUtilities.ColumnSelectList("wr", WageRateDbManager.WageRateColumns) + ", "
            + "bts.Id AS btsId, bts.Description AS btsDescription"
            + @" FROM EmployeeType et
                LEFT JOIN WorkType ON WorkType.Id = et.WorkTypeId
                LEFT JOIN WageRate wr ON wr.Id = et.WageRateId
                LEFT JOIN BreakTimeSetup bts ON bts.Id = et.BreakTimeSetupId";

        public EmployeeTypeDbManager()
        {
        }

        public EmployeeTypeDbManager(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Reads an employee type selected with SelectEmployeeType.
        /// </summary>
        public static EmployeeType ReadCurrentRow(DbDataReader reader)
        {
            var employeeType = new EmployeeType
            {
                Id = DBUtilities.ValueAsUniqueIdentifier(reader, "etId"),
                Description = DBUtilities.ValueAsString(reader, "etDescription"),
                IsActive = DBUtilities.ValueAsBoolean(reader, "etIsActive"),
                UpdateNumber = DBUtilities.ValueAsInt(reader, "etUpdateNumber"),
                WorkType = WorkTypeDbManager.ReadCurrentDBWorkType(reader),
                WageRate = WageRateDbManager.ReadWageRate("wr", reader)
            };
            employeeType.WorkType.Id = DBUtilities.ValueAsInt(reader, "etWorkTypeId");
            employeeType.WageRate.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "etWageRateId");
            employeeType.BreakTimeSetup.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "etBreakTimeSetupId");
            employeeType.BreakTimeSetup.Description = DBUtilities.ValueAsString(reader, "btsDescription");
            return employeeType;
        }

        private Collection<EmployeeType> Select(string where, Guid id)
        {
            return new Collection<EmployeeType>(this.ReadList(SelectEmployeeType + where + " ORDER BY et.Description", cmd =>
            {
                if (id != Guid.Empty)
                {
                    DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                }
            }, ReadCurrentRow));
        }

        public Collection<EmployeeType> RetrieveActiveList()
        {
            return Select(" WHERE et.IsActive = 1", Guid.Empty);
        }

        public Collection<EmployeeType> RetrieveList()
        {
            return Select(string.Empty, Guid.Empty);
        }

        public EmployeeType Retrieve(Guid id)
        {
            Collection<EmployeeType> list = Select(" WHERE et.Id = @Id", id);
            return list.Count == 0 ? null : list[0];
        }

        public EmployeeType RetrieveDefault(int employeeId)
        {
            throw new NotSupportedException();
        }

        public Dictionary<Guid, int> RetrieveEmployeeCounts()
        {
            return this.ReadCounts("SELECT EmployeeTypeId, COUNT(EmployeeId) FROM EmployeeEmployeeType GROUP BY EmployeeTypeId", null);
        }

        public void Create(EmployeeType employeeType)
        {
            employeeType.Id = Guid.NewGuid().ToComb();
            this.Execute(@"INSERT INTO EmployeeType (
                                                Id, Description, IsActive, UpdateNumber, WorkTypeId, WageRateId, BreakTimeSetupId
                                            ) VALUES (
                                                @Id, @Description, @IsActive, @UpdateNumber, @WorkTypeId, @WageRateId, @BreakTimeSetupId
                                            )", cmd =>
            {
                DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, employeeType.Id);
                DBUtilities.CreateParameter(cmd, "@UpdateNumber", DbType.Int32, employeeType.UpdateNumber);
                AddParameters(cmd, employeeType);
            });
        }

        public void Update(Guid id, EmployeeType employeeType)
        {
            this.Execute(@"UPDATE EmployeeType SET
                                                Description=@Description, IsActive=@IsActive, UpdateNumber=UpdateNumber+1,
                                                WorkTypeId=@WorkTypeId, WageRateId=@WageRateId, BreakTimeSetupId=@BreakTimeSetupId
                                            WHERE Id=@Id", cmd =>
            {
                DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                AddParameters(cmd, employeeType);
            });
        }

        private static void AddParameters(DbCommand cmd, EmployeeType employeeType)
        {
            DBUtilities.CreateParameter(cmd, "@Description", DbType.String, employeeType.Description);
            DBUtilities.CreateParameter(cmd, "@IsActive", DbType.Boolean, employeeType.IsActive);
            DBUtilities.CreateParameter(cmd, "@WorkTypeId", DbType.Int32, employeeType.WorkType.Id);
            DBUtilities.CreateParameter(cmd, "@WageRateId", DbType.Guid, employeeType.WageRate.Id.NullIfDefault());
            DBUtilities.CreateParameter(cmd, "@BreakTimeSetupId", DbType.Guid, employeeType.BreakTimeSetup.Id.NullIfDefault());
        }

        public void Delete(Guid id)
        {
            this.Execute("DELETE FROM EmployeeType WHERE Id=@Id", cmd => DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id));
        }

        public bool IsDescriptionUsed(string description)
        {
            return this.Count("SELECT COUNT(*) FROM EmployeeType WHERE Description=@Description",
                cmd => DBUtilities.CreateParameter(cmd, "@Description", DbType.String, description)) != 0;
        }

        /// <summary>
        /// Whether any roster, schedule or template (completed or not) has a shift under the type.
        /// </summary>
        public bool IsUsedInRoster(EmployeeType employeeType)
        {
            return this.Count("SELECT COUNT(*) FROM RosterDetail WHERE SchedEmployeeTypeId=@Id OR ActualEmployeeTypeId=@Id",
                cmd => DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, employeeType.Id)) != 0;
        }

        /// <summary>
        /// Whether a roster, schedule or template that is not completed has a shift of the
        /// classification's employee under its employee type and wage classification.
        /// </summary>
        public bool IsUsedInRoster(EmployeeTypeClassification classification)
        {
            return this.Count(@"SELECT COUNT(*) FROM RosterDetail rd
                            INNER JOIN Roster ON Roster.Id = rd.RosterId
                            WHERE rd.EmployeeId=@EmployeeId AND Roster.RosterStatusCodeId <> @Completed
                            AND ((rd.SchedEmployeeTypeId=@EmployeeTypeId AND rd.SchedClassificationCodeId=@ClassificationId)
                              OR (rd.ActualEmployeeTypeId=@EmployeeTypeId AND rd.ActualClassificationCodeId=@ClassificationId))",
                cmd =>
                {
                    DBUtilities.CreateParameter(cmd, "@EmployeeId", DbType.Guid, classification.Employee.Id);
                    DBUtilities.CreateParameter(cmd, "@Completed", DbType.Int32, (int)RosterStatus.Completed);
                    DBUtilities.CreateParameter(cmd, "@EmployeeTypeId", DbType.Guid, classification.EmployeeType.Id);
                    DBUtilities.CreateParameter(cmd, "@ClassificationId", DbType.Guid, classification.WageClassification.Id);
                }) != 0;
        }

        public void AddPenalty(EmployeeType employeeType, Penalty penalty)
        {
            this.Execute("INSERT INTO EmployeeTypePenalty (EmployeeTypeId, PenaltyId) VALUES (@EmployeeTypeId, @PenaltyId)",
                cmd =>
                {
                    DBUtilities.CreateParameter(cmd, "@EmployeeTypeId", DbType.Guid, employeeType.Id);
                    DBUtilities.CreateParameter(cmd, "@PenaltyId", DbType.Guid, penalty.Id);
                });
        }

        public void RemovePenalty(EmployeeType employeeType, Penalty penalty)
        {
            this.Execute("DELETE FROM EmployeeTypePenalty WHERE EmployeeTypeId=@EmployeeTypeId AND PenaltyId=@PenaltyId",
                cmd =>
                {
                    DBUtilities.CreateParameter(cmd, "@EmployeeTypeId", DbType.Guid, employeeType.Id);
                    DBUtilities.CreateParameter(cmd, "@PenaltyId", DbType.Guid, penalty.Id);
                });
        }

        #region Classification defaults
        public IEnumerable<EmployeeClassificationDefault> RetrieveFullClassificationDefaults(Guid employeeId, EmployeeClassificationDefaultReferenceType referenceType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Whether the employee already has a default classification for the record's reference.
        /// </summary>
        public bool Exists(EmployeeClassificationDefault classification)
        {
            return this.Count(@"SELECT COUNT(*) FROM EmployeeClassificationDefault
                            WHERE EmployeeId=@EmployeeId AND ReferenceType=@ReferenceType AND ReferenceId=@ReferenceId",
                cmd => AddReferenceParameters(cmd, classification)) != 0;
        }

        public void AddClassificationDefault(EmployeeClassificationDefault classification)
        {
            this.Execute(@"INSERT INTO EmployeeClassificationDefault (
                            EmployeeId, ReferenceType, ReferenceId, EmployeeTypeId, WageRateDetailId
                        ) VALUES (
                            @EmployeeId, @ReferenceType, @ReferenceId, @EmployeeTypeId, @WageRateDetailId
                        )",
                cmd =>
                {
                    AddReferenceParameters(cmd, classification);
                    DBUtilities.CreateParameter(cmd, "@EmployeeTypeId", DbType.Guid, classification.Classification.EmployeeType.Id);
                    DBUtilities.CreateParameter(cmd, "@WageRateDetailId", DbType.Guid, classification.Classification.WageClassification.Id.NullIfDefault());
                });
        }

        /// <summary>
        /// Removes the employee's default classification for the record's reference.
        /// </summary>
        public void RemoveClassificationDefault(EmployeeClassificationDefault classification)
        {
            this.Execute("DELETE FROM EmployeeClassificationDefault WHERE EmployeeId=@EmployeeId AND ReferenceType=@ReferenceType AND ReferenceId=@ReferenceId",
                cmd => AddReferenceParameters(cmd, classification));
        }

        private static void AddReferenceParameters(DbCommand cmd, EmployeeClassificationDefault classification)
        {
            DBUtilities.CreateParameter(cmd, "@EmployeeId", DbType.Guid, classification.Classification.Employee.Id);
            DBUtilities.CreateParameter(cmd, "@ReferenceType", DbType.Int32, (int)classification.ReferenceType);
            DBUtilities.CreateParameter(cmd, "@ReferenceId", DbType.Guid, classification.Reference.Id);
        }

        /// <summary>
        /// The employee's default classifications for the reference type, with the descriptions of
        /// their employee type, wage classification and duty.
        /// </summary>
        public IEnumerable<EmployeeClassificationDefault> RetrieveClassificationDefaults(Guid employeeId, EmployeeClassificationDefaultReferenceType referenceType)
        {
            return this.ReadList("SELECT " + StringUtilities.ColumnSelectList("ecd", ClassificationDefaultColumns) + ", "
                            + StringUtilities.ColumnSelectList("wrd", WageRateDbManager.WageRateDetailColumns) + ", "
                            + @"et.Description AS etDescription, ref.Description AS refDescription, ref.IsStatic AS refIsStatic, ref.IsNoLongerUsed AS refIsNoLongerUsed
                                FROM EmployeeClassificationDefault ecd
                                LEFT JOIN EmployeeType et ON et.Id = ecd.EmployeeTypeId
                                LEFT JOIN WageRateDetail wrd ON wrd.Id = ecd.WageRateDetailId
                                LEFT JOIN Code ref ON ref.Id = ecd.ReferenceId
                                WHERE ecd.EmployeeId=@EmployeeId AND ecd.ReferenceType=@ReferenceType
                                ORDER BY ref.Description", cmd =>
            {
                DBUtilities.CreateParameter(cmd, "@EmployeeId", DbType.Guid, employeeId);
                DBUtilities.CreateParameter(cmd, "@ReferenceType", DbType.Int32, (int)referenceType);
            }, reader =>
            {
                var record = new EmployeeClassificationDefault();
                record.ReferenceType = (EmployeeClassificationDefaultReferenceType)DBUtilities.ValueAsInt(reader, "ecdReferenceType");
                record.Reference.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "ecdReferenceId");
                record.Reference.Description = DBUtilities.ValueAsString(reader, "refDescription");
                record.Reference.IsStatic = DBUtilities.ValueAsBoolean(reader, "refIsStatic");
                record.Reference.IsNoLongerUsed = DBUtilities.ValueAsBoolean(reader, "refIsNoLongerUsed");
                record.Classification.Employee.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "ecdEmployeeId");
                record.Classification.EmployeeType.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "ecdEmployeeTypeId");
                record.Classification.EmployeeType.Description = DBUtilities.ValueAsString(reader, "etDescription");
                record.Classification.WageClassification = WageRateDbManager.ReadWageClassification("wrd", reader);
                record.Classification.WageClassification.Id = DBUtilities.ValueAsUniqueIdentifier(reader, "ecdWageRateDetailId");
                return record;
            });
        }
        #endregion
    }
}
