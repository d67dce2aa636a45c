/*
 * Reads the finalised payroll activity of a pay period for the payroll exports, and keeps the pay
 * import data of the pay periods (ifIPayImport) that the pay summaries are built from. Products
 * whose export needs more (Meridian, Talent2, ...) derive from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    public class GenericPayrollImporter : BaseDBManager
    {
        protected IPayrollInterface m_payrollInterface;
        protected IConfiguration m_configuration;

        public GenericPayrollImporter(IPayrollInterface payrollInterface, IConfiguration configuration)
        {
            if (payrollInterface == null)
                throw new ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;

            if (configuration == null)
                throw new ArgumentNullException("configuration");
            m_configuration = configuration;
        }

        /// <summary>
        /// The payroll activity of the employees paid by the payroll product (PayrollReporting.Normal) in the
        /// pay period of the cycle that ends on weekending, one record per activity, or summed per employee,
        /// department and item code for the period when isGroupedWeekly.
        /// </summary>
        public virtual IEnumerable<PayrollExportRecord> ImportPayrollActivity(Guid groupId, DateTime weekending, bool isGroupedWeekly, PayrollCycle payCycle)
        {
            return ImportPayrollActivity(groupId, weekending, isGroupedWeekly, payCycle, false);
        }

        /// <summary>
        /// As above; with isLeaveUngrouped the leave records keep one record per leave taken (with its
        /// dates) when the rest is grouped for the period.
        /// </summary>
        public IEnumerable<PayrollExportRecord> ImportPayrollActivity(Guid groupId, DateTime weekending, bool isGroupedWeekly, PayrollCycle payCycle, bool isLeaveUngrouped)
        {
            List<PayrollExportRecord> records = RetrievePayrollActivity(groupId, weekending, payCycle);

            if (!isGroupedWeekly)
                return records;

            if (!isLeaveUngrouped)
                return GroupWeekly(records, weekending);

            return GroupWeekly(records.Where(o => !o.IsLeave), weekending).Concat(records.Where(o => o.IsLeave)).ToList();
        }

        /// <summary>
        /// Sums quantity and amount of the records per employee, department, item code and rate.
        /// </summary>
        protected virtual IEnumerable<PayrollExportRecord> GroupWeekly(IEnumerable<PayrollExportRecord> list, DateTime weekending)
        {
            var groups = list
                .GroupBy(o => new { o.AreaId, o.EmployeeCode, o.DepartmentCode, o.LastName, o.FirstName, o.ItemCode, o.Comment, o.Rate, o.ProRataTax, o.SiteCode, o.IsSuperGuarantee, o.IsDeduction, o.IsAllowance, o.IsSalary, o.IsLeave })
                .Select(group => new
                {
                    Key = group.Key,
                    Quantity = group.Sum(x => x.Quantity),
                    Amount = group.Sum(x => x.Amount)
                });

            var result = new List<PayrollExportRecord>();
            foreach (var row in groups)
            {
                PayrollExportRecord record = new PayrollExportRecord();
                record.Amount = row.Amount;
                record.Quantity = row.Quantity;
                record.Rate = row.Key.Rate;
                record.AreaId = row.Key.AreaId;
                record.Comment = row.Key.Comment;
                record.DepartmentCode = row.Key.DepartmentCode;
                record.EmployeeCode = row.Key.EmployeeCode;
                record.ItemCode = row.Key.ItemCode;
                record.LastName = row.Key.LastName;
                record.FirstName = row.Key.FirstName;
                record.ProRataTax = row.Key.ProRataTax;
                record.PeriodEnding = weekending;
                record.IsAllowance = row.Key.IsAllowance;
                record.IsDeduction = row.Key.IsDeduction;
                record.IsSuperGuarantee = row.Key.IsSuperGuarantee;
                record.IsSalary = row.Key.IsSalary;
                record.IsLeave = row.Key.IsLeave;
                record.SiteCode = row.Key.SiteCode;
                result.Add(record);
            }

            return result;
        }

        private List<PayrollExportRecord> RetrievePayrollActivity(Guid groupId, DateTime weekending, PayrollCycle payCycle)
        {
            PayrollCycle defaultCycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);
            bool isDefault = payCycle == defaultCycle;

            DateTime endDate = weekending;
            DateTime startDate = DateUtilities.PayrollCycleStartDate(weekending, m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate), payCycle);

            var records = new List<PayrollExportRecord>();
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        command.CommandText =
                            @"SELECT PayrollActivity.*, Employee.FirstName, Employee.LastName, Employee.WorkTypeId,
                                            dbo.RetrieveItemCode(PayrollActivity.EmployeeTypeWageRateId, PayrollActivity.ClassificationId, PayrollActivity.PenaltyId, PayrollActivity.PayItemTargetId, PayrollActivity.PayItemSubTargetId, @ApplicationId) AS ActItemCode,
                                            wrd.Description AS ClassificationDescription, Area.SiteId AS AreaSiteId, RosterDetail.RosterDetailDate,
                                            Penalty.IsDeduction, Penalty.IsSuperGuarantee, Penalty.IsProRataTax, Penalty.IsUnitsExportedAsDollarAmount,
                                            PenaltyType.Classification AS PenaltyClassification, PayItemType.PayItemCode AS PayItemTypeCode
                                            FROM PayrollActivity
                                            INNER JOIN Area ON Area.Id = PayrollActivity.AreaId
                                            INNER JOIN Employee ON Employee.Id = PayrollActivity.EmployeeId
                                            INNER JOIN WageRateDetail wrd ON wrd.Id = PayrollActivity.ClassificationId
                                            LEFT JOIN RosterDetail ON RosterDetail.Id = PayrollActivity.RosterDetailId
                                            LEFT JOIN Penalty ON Penalty.Id = PayrollActivity.PenaltyId
                                            LEFT JOIN PenaltyType ON PenaltyType.Id = Penalty.PenaltyTypeId
                                            LEFT JOIN PayItemType ON PayItemType.Id = PayrollActivity.PayItemTypeId AND PayItemType.PayItemSubTargetId = 0
                                            WHERE PayrollActivity.GroupId = @GroupId AND PayrollActivity.WeekendingDate BETWEEN @StartDate AND @EndDate
                                            AND ActualsInd = 1 AND COALESCE(ProcessRecord, 1) = 1 AND Employee.PayrollReportingID = @PayrollReportingId
                                            AND (Employee.PayrollCycleId = @CycleId OR (Employee.PayrollCycleId = 0 AND @IsDefault = 1))
                                            ORDER BY Employee.LastName, Employee.FirstName, PayrollActivity.ApplicableFrom";

                        command.CreateParameter("@GroupId", DbType.Guid, groupId);
                        command.CreateParameter("@StartDate", DbType.Date, startDate.Date);
                        command.CreateParameter("@EndDate", DbType.Date, endDate.Date);
                        command.CreateParameter("@PayrollReportingId", DbType.Int32, (int)PayrollReporting.Normal);
                        command.CreateParameter("@CycleId", DbType.Int32, (int)payCycle);
                        command.CreateParameter("@IsDefault", DbType.Int32, isDefault ? 1 : 0);
                        command.CreateParameter("@ApplicationId", DbType.Int32, m_payrollInterface.Identification.ApplicationId);

                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                PayrollExportRecord record = new PayrollExportRecord();
                                record.PeriodEnding = weekending;
                                record.Amount = Math.Abs(reader.ValueAsDecimal("PayItemAmount"));
                                record.Rate = Math.Abs(reader.ValueAsDecimal("PayItemRate"));
                                record.Quantity = reader.ValueAsDecimal("PayItemUnits");

                                if (reader.ValueAsBoolean("IsUnitsExportedAsDollarAmount", false))
                                    record.Quantity = record.Rate;

                                Guid areaId = reader.ValueAsUniqueIdentifier("AreaId");
                                record.AreaId = areaId;
                                record.EmployeeCode = m_payrollInterface.EmployeeCodeManager.EmployeeCode(reader.ValueAsUniqueIdentifier("EmployeeId"));
                                record.FirstName = reader.ValueAsString("FirstName", string.Empty);
                                record.LastName = reader.ValueAsString("LastName", string.Empty);
                                record.ItemCode = reader.ValueAsString("ActItemCode", string.Empty);
                                record.DepartmentCode = m_payrollInterface.DepartmentCodeManager.DepartmentCode(areaId).Code;
                                record.SiteCode = m_payrollInterface.LocationCodeManager.LocationCode(reader.ValueAsUniqueIdentifier("AreaSiteId"));
                                record.ClassificationDescription = reader.ValueAsString("ClassificationDescription", string.Empty);
                                record.ApplicableFrom = reader.ValueAsDateTime("ApplicableFrom");
                                record.ApplicableTo = reader.ValueAsDateTime("ApplicableTo");
                                record.RosterDetailDate = reader.ValueAsDateTime("RosterDetailDate", DateTime.MinValue);
                                if (record.RosterDetailDate == DateTime.MinValue)
                                    record.RosterDetailDate = weekending;

                                record.ProRataTax = reader.ValueAsBoolean("IsProRataTax", false);
                                record.IsSalary = reader.ValueAsInt("WorkTypeId") == (int)WorkTypeCode.Salary;
                                record.IsLeave = reader.ValueAsInt("PayItemTypeCode", (int)PayItemTypeCode.Standard) == (int)PayItemTypeCode.Leave;

                                // A general allowance penalty is paid as a deduction, a super guarantee or an allowance.
                                if (reader.ValueAsInt("PenaltyClassification", (int)PenaltyClassification.None) == (int)PenaltyClassification.GeneralAllowance)
                                {
                                    if (reader.ValueAsBoolean("IsDeduction", false))
                                        record.IsDeduction = true;
                                    else if (reader.ValueAsBoolean("IsSuperGuarantee", false))
                                        record.IsSuperGuarantee = true;
                                    else
                                        record.IsAllowance = true;
                                }

                                records.Add(record);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return records;
        }

        /// <summary>
        /// Removes the pay import data of the pay period ending on weekending.
        /// </summary>
        public void Delete(DateTime weekending, Guid groupId)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = @"DELETE FROM ifIPayImport WHERE PayPeriodId IN (SELECT Id FROM ifIPayPayPeriods WHERE PeriodEnding=@Weekending AND GroupId=@GroupId)";
                        command.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                        command.CreateParameter("@GroupId", DbType.Guid, groupId);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Removes the pay import data of the group's pay periods whose summary is not up to date, when
        /// that data is generated here (isGenerated) and so is generated again; data that came from the
        /// payroll product stays.
        /// </summary>
        public void ClearUnfinalised(Guid groupId, bool isGenerated)
        {
            if (!isGenerated)
                return;

            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = @"DELETE FROM ifIPayImport WHERE PayPeriodId IN (SELECT Id FROM ifIPayPayPeriods WHERE GroupId=@GroupId AND SummaryUpdated=@SummaryUpdated)";
                        command.CreateParameter("@GroupId", DbType.Guid, groupId);
                        command.CreateParameter("@SummaryUpdated", DbType.Boolean, false);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Generates the pay import data of the pay period ending on weekending from the finalised payroll
        /// activity of the roster cycle, for the employees with the given payroll reporting: one line per
        /// employee, area and pay item, with its units and amount.
        /// </summary>
        public void GeneratePayImport(Guid groupId, DateTime weekending, PayrollReporting payrollReporting)
        {
            PayPeriod payPeriod = m_payrollInterface.PayPeriodManager.Retrieve(weekending, groupId);
            if (payPeriod == null)
                return;

            RosterCycle rosterCycle = (RosterCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId, 0);
            DateTime rosterCycleDate = m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate, DateTime.MinValue);
            DateTime startDate = DateUtilities.RosterCycleStartDate(weekending, rosterCycleDate, rosterCycle);

            var payImports = new List<PayImport>();
            using (DbConnection connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand command = connection.CreateDefaultCommand())
                    {
                        command.CommandText =
                            @"SELECT PayrollActivity.EmployeeId, PayrollActivity.AreaId,
                                            dbo.RetrieveItemCode(PayrollActivity.EmployeeTypeWageRateId, PayrollActivity.ClassificationId, PayrollActivity.PenaltyId, PayrollActivity.PayItemTargetId, PayrollActivity.PayItemSubTargetId, @ApplicationId) AS ActItemCode,
                                            SUM(PayrollActivity.PayItemUnits) AS Hours, SUM(PayrollActivity.PayItemAmount) AS Amount
                                            FROM PayrollActivity
                                            INNER JOIN Employee ON Employee.Id = PayrollActivity.EmployeeId
                                            WHERE PayrollActivity.GroupId = @GroupId AND PayrollActivity.WeekendingDate BETWEEN @StartDate AND @EndDate
                                            AND ActualsInd = 1 AND COALESCE(ProcessRecord, 1) = 1 AND Employee.PayrollReportingID = @PayrollReportingId
                                            GROUP BY PayrollActivity.EmployeeId, PayrollActivity.AreaId, PayrollActivity.EmployeeTypeWageRateId, PayrollActivity.ClassificationId,
                                            PayrollActivity.PenaltyId, PayrollActivity.PayItemTargetId, PayrollActivity.PayItemSubTargetId";

                        command.CreateParameter("@GroupId", DbType.Guid, groupId);
                        command.CreateParameter("@StartDate", DbType.Date, startDate.Date);
                        command.CreateParameter("@EndDate", DbType.Date, weekending.Date);
                        command.CreateParameter("@PayrollReportingId", DbType.Int32, (int)payrollReporting);
                        command.CreateParameter("@ApplicationId", DbType.Int32, m_payrollInterface.Identification.ApplicationId);

                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                PayImport payImport = new PayImport();
                                payImport.PayPeriodId = payPeriod.Id;
                                payImport.PayDate = weekending;
                                payImport.EmployeeId = reader.ValueAsUniqueIdentifier("EmployeeId");
                                payImport.DepartmentId = reader.ValueAsUniqueIdentifier("AreaId");
                                payImport.ItemCode = reader.ValueAsString("ActItemCode", string.Empty);
                                payImport.Hours = reader.ValueAsDecimal("Hours");
                                payImport.Amount = reader.ValueAsDecimal("Amount");
                                payImports.Add(payImport);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            foreach (PayImport payImport in payImports)
            {
                // The area read above becomes its department code; the item code its id.
                payImport.DepartmentId = m_payrollInterface.DepartmentCodeManager.DepartmentCode(payImport.DepartmentId).Id;

                ItemCode itemCode = m_payrollInterface.ItemCodeManager.Retrieve(payImport.ItemCode);
                if (itemCode != null)
                    payImport.ItemId = itemCode.Id;

                m_payrollInterface.PayImportManager.Create(payImport);
            }
        }
    }
}
