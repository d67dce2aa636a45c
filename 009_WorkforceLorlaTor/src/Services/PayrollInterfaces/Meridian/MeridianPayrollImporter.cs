/*
 * Reads actual payroll activity for one group and pay cycle from the database and turns each row
 * into a PayrollExportRecord for the Meridian exporter, optionally summing rows into weekly
 * totals. ImportPayrollActivity streams the main query and resolves employee, department and site
 * codes through the payroll interface's code managers. For every row it also calls
 * RetrieveCategoryId, which opens a separate connection to look up the item category. That
 * category and the penalty link decide whether a row carries an overtime factor or an allowance,
 * deduction or super guarantee flag. The configuration supplies the default pay cycle and the
 * roster cycle start date that bound the date range.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using System.Linq;
using RENDALOR.Common;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Meridian
{
    /// <summary>
    /// Records built here feed MeridianPayrollExporter.Export, which picks a transaction layout
    /// from ItemCategoryId and places hour-by-rate hours in a column chosen by OvertimeFactor.
    /// </summary>
    public class MeridianPayrollImporter : GenericPayrollImporter
    {
        public MeridianPayrollImporter(IPayrollInterface payrollInterface, IConfiguration configuration)
            : base(payrollInterface, configuration) { }

        /// <summary>
        /// Looks up the category of an item code for this interface's application. When no ItemCode
        /// row matches, or ValueAsInt falls back to its default, the result is ItemCategory_Base,
        /// so an unknown code is treated as a base item.
        /// </summary>
        private int RetrieveCategoryId(string itemCode)
        {
            // Each lookup opens and closes its own connection, so there is one extra database
            // round trip per activity row read by ImportPayrollActivity.
            using (DbConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"SELECT CategoryId FROM ItemCode WHERE ItemCode = @ItemCode AND ApplicationId = @ApplicationId";

                        DBUtilities.CreateParameter(command, "@ItemCode", DbType.String, itemCode);
                        DBUtilities.CreateParameter(command, "@ApplicationId", DbType.Int32, m_payrollInterface.Identification.ApplicationId);

                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            // Only the first matching row is read; if a code is mapped more than
                            // once for the application, which category wins depends on the order
                            // the database returns.
                            if (reader.Read())
                            {
                                return DBUtilities.ValueAsInt(reader, "CategoryId", ItemCode.ItemCategory_Base);
                            }
                        }
                    }
                }
                finally
                {
                    // The finally block closes the connection even when the early return inside
                    // the reader block is taken.
                    connection.Close();
                }
                return ItemCode.ItemCategory_Base;
            }
        }

        public override IEnumerable<PayrollExportRecord> ImportPayrollActivity(Guid groupId, DateTime weekending, bool isGroupedWeekly, PayrollCycle payCycle)
        {
            // The default cycle matters because rows stored with PayrollCycleId 0 belong to no
            // explicit cycle and are included only when the requested cycle equals the configured
            // default, through @IsDefault in the query.
            PayrollCycle defaultCycle = (PayrollCycle)m_configuration.GetInt(SiteSettingConfigSwitches.PayrollCycle);
            bool isDefault = payCycle == defaultCycle;

            DateTime endDate = weekending;
            // The range runs from the start of the pay cycle containing weekending up to
            // weekending itself; BETWEEN makes both ends inclusive, and .Date below drops any time
            // part.
            DateTime startDate = DateUtilities.PayrollCycleStartDate(weekending, m_configuration.GetValue<DateTime>(SiteSettingConfigSwitches.RosterCycleStartDate), payCycle);

            var payActivity = new List<PayrollExportRecord>();
            using (DbConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // Only actual rows (ActualsInd=1) not excluded from processing
                        // (ProcessRecord null or 1) are selected. The LEFT JOINs keep activity
                        // that has no roster detail or penalty, and the ActItemCode column becomes
                        // the item code that RetrieveCategoryId later resolves.
                        command.CommandText =
                            @"SELECT *,
                                            dbo.RetrieveItemCode(WageRate.Id, wrd.Id, PenaltyId,PayItemTargetId,PayItemSubTargetId,@ApplicationId) as ActItemCode, 
                                            PayrollActivity.ApplicableFrom, PayrollActivity.ApplicableTo,wrd.Description as ClassificationDescription,
                                            Area.SiteId as AreaSiteId, PenaltyType.Description AS PenaltyTypeDescription
                                            FROM PayrollActivity 
                                            INNER JOIN Area ON Area.Id = PayrollActivity.AreaId
                                            INNER JOIN Employee ON Employee.Id=PayrollActivity.EmployeeId
                                            INNER JOIN WageRate ON WageRate.Id=PayrollActivity.EmployeeTypeWageRateId
                                            INNER JOIN WageRateDetail wrd ON wrd.Id = PayrollActivity.ClassificationId
                                            LEFT JOIN RosterDetail ON RosterDetail.Id = PayrollActivity.RosterDetailId
                                            LEFT JOIN Penalty ON Penalty.Id = PayrollActivity.PenaltyId
                                            LEFT JOIN PenaltyType ON Penalty.PenaltyTypeId = PenaltyType.Id
                                            WHERE PayrollActivity.GroupId=@GroupId AND PayrollActivity.WeekendingDate BETWEEN @StartDate AND @EndDate
                                            AND ActualsInd=1 AND COALESCE(ProcessRecord,1) = 1 AND Employee.PayrollReportingID = 47
                                            AND (PayrollCycleId=@CycleId OR (PayrollCycleId=0 AND @IsDefault=1))";

                        DBUtilities.CreateParameter(command, "@GroupId", DbType.Guid, groupId);                            
                        DBUtilities.CreateParameter(command, "@StartDate", DbType.Date, startDate.Date);
                        DBUtilities.CreateParameter(command, "@EndDate", DbType.Date, endDate.Date);
                        DBUtilities.CreateParameter(command, "@CycleId", DbType.Int32, payCycle);
                        DBUtilities.CreateParameter(command, "@DefaultCycleId", DbType.Int32, defaultCycle);
                        DBUtilities.CreateParameter(command, "@IsDefault", DbType.Boolean, isDefault);
                        DBUtilities.CreateParameter(command, "@ApplicationId", DbType.Int32, m_payrollInterface.Identification.ApplicationId);

                        using(DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                PayrollExportRecord payrollActivity = new PayrollExportRecord();
                                payrollActivity.PeriodEnding = weekending;
                                payrollActivity.ProRataTax = false;

                                // Amount and Rate are stored as absolute values while Quantity
                                // keeps its sign, so a negative adjustment carries its direction
                                // in the units only.
                                payrollActivity.Amount = Math.Abs(DBUtilities.ValueAsDecimal(reader, "PayItemAmount"));
                                payrollActivity.Rate = Math.Abs(DBUtilities.ValueAsDecimal(reader, "PayItemRate"));
                                payrollActivity.Quantity = DBUtilities.ValueAsDecimal(reader, "PayItemUnits");

                                // For items exported as a dollar amount the units are replaced by
                                // the rate; for example, PayItemRate -40 with PayItemUnits 1 gives
                                // Rate 40 and Quantity 40.
                                if (DBUtilities.ValueAsBoolean(reader, "IsUnitsExportedAsDollarAmount"))
                                {
                                    payrollActivity.Quantity = payrollActivity.Rate;
                                }

                                // An empty employee code makes the exporter skip the record and
                                // add a message, so the code manager's result decides whether the
                                // row is exported at all.
                                payrollActivity.EmployeeCode = m_payrollInterface.EmployeeCodeManager.EmployeeCode(DBUtilities.ValueAsUniqueIdentifier(reader, "EmployeeId"));
                                payrollActivity.ItemCode = DBUtilities.ValueAsString(reader, "ActItemCode");
                                payrollActivity.Comment = string.Empty;
                                payrollActivity.FirstName = DBUtilities.ValueAsString(reader, "FirstName");
                                payrollActivity.LastName = DBUtilities.ValueAsString(reader, "LastName");
                                
                                // Department and site codes come from the code managers, keyed by
                                // the area and the area's site. The exporter drops records with an
                                // empty DepartmentCode and writes a new employee header whenever
                                // EmployeeCode or SiteCode changes between consecutive records.
                                payrollActivity.DepartmentCode = m_payrollInterface.DepartmentCodeManager.DepartmentCode(DBUtilities.ValueAsUniqueIdentifier(reader, "AreaId")).Code;
                                payrollActivity.SiteCode = m_payrollInterface.LocationCodeManager.LocationCode(DBUtilities.ValueAsUniqueIdentifier(reader, "AreaSiteId"));
                                payrollActivity.ApplicableFrom = DBUtilities.ValueAsDateTime(reader, "ApplicableFrom");
                                payrollActivity.ApplicableTo = DBUtilities.ValueAsDateTime(reader, "ApplicableTo");
                                payrollActivity.RosterDetailDate = DBUtilities.ValueAsDateTime(reader, "RosterDetailDate");

                                payrollActivity.ClassificationDescription = DBUtilities.ValueAsString(reader, "ClassificationDescription", string.Empty);
                                // For Penalty rates with no link to Roster DetailDate, auto-generate the date
                                if (payrollActivity.RosterDetailDate == DateTime.MinValue)
                                {
                                    // Penalty items take the calendar day they apply from, and any
                                    // other item falls back to the week ending date. The exporter
                                    // prints this date as the work date of hour-by-rate lines.
                                    if (DBUtilities.ValueAsInt(reader, "PayItemTypeId")== (int)PayItemTypeId.Penalty)
                                    {
                                        payrollActivity.RosterDetailDate = payrollActivity.ApplicableFrom.Date; 
                                    }
                                    else
                                    {
                                        payrollActivity.RosterDetailDate = weekending;
                                    }
                                }

                                Guid penaltyId = DBUtilities.ValueAsUniqueIdentifier(reader, "PenaltyId", Guid.Empty);
                                
                                // Flags and factor are reset for each record so only the branches
                                // below set them; a factor of 0 makes the exporter put the hours
                                // in its ordinary-time column.
                                payrollActivity.IsDeduction = false;
                                payrollActivity.IsAllowance = false;
                                payrollActivity.IsSuperGuarantee = false;
                                payrollActivity.OvertimeFactor = 0.0m;

								// The category both chooses the branch below and, through
								// ItemCategoryId, the transaction type the exporter writes for
								// this record.
								payrollActivity.ItemCategoryId = RetrieveCategoryId(payrollActivity.ItemCode);
                                // If the payitem is linked to an penalty id then it could be an allowance, deduction, or overtime.
                                if (penaltyId != Guid.Empty)
                                {
                                    // Overtime
                                    if (payrollActivity.ItemCategoryId == 3)
                                    {
                                        int payItemTypeId = DBUtilities.ValueAsInt(reader, "PayItemTypeId", (int)PayItemTypeId.Time);

                                        int overtimeSubTargetId = DBUtilities.ValueAsInt(reader, "PayItemSubTargetId", (int)PayItemSubTargetId.Actual);
                                        decimal f4 = DBUtilities.ValueAsDecimal(reader, "F4", 0.0m);
                                        decimal f7 = DBUtilities.ValueAsDecimal(reader, "F7", 0.0m);
                                        decimal f10 = DBUtilities.ValueAsDecimal(reader, "F10", 0.0m);


                                        // The F4, F7 and F10 values are divided by 100, so a
                                        // Time15 sub-target with F4 of 150 gives a factor of 1.5.
                                        // A sub-target other than these three keeps the factor at
                                        // 1.0.
                                        decimal overtimeFactor = 1.0m;
                                        if (overtimeSubTargetId == (int)RENDALOR.Common.PayItemSubTargetId.Time15) overtimeFactor = f4 / 100.0m;
                                        else if (overtimeSubTargetId == (int)RENDALOR.Common.PayItemSubTargetId.Time2) overtimeFactor = f7 / 100.0m;
                                        else if (overtimeSubTargetId == (int)RENDALOR.Common.PayItemSubTargetId.Time25) overtimeFactor = f10 / 100.0m;
                                        /* If the penaltyId is for an overtime then the payActivity.IsOverTime = true;*/

                                        decimal originalRate = payrollActivity.Rate;
                                        // Overtime is reported against BaseHourlyRate instead of
                                        // the pay item rate; when that column is absent or not
                                        // positive, the original rate is kept.
                                        payrollActivity.Rate = DBUtilities.ValueAsDecimal(reader, "BaseHourlyRate", originalRate);
                                        if (payrollActivity.Rate <= 0.0M)
                                            payrollActivity.Rate = originalRate;

                                        payrollActivity.OvertimeFactor = overtimeFactor;
                                    }
                                    // if the penalty isn't an overtime fields then determine the remainder of the type of payitem category to update the 
                                    else
                                    {
                                        // Deduction takes precedence over super guarantee, and any
                                        // other penalty-linked, non-overtime item becomes an
                                        // allowance, so exactly one of the three flags is set.
                                        if (DBUtilities.ValueAsBoolean(reader, "IsDeduction", false))
                                            payrollActivity.IsDeduction = true;
                                        else if (DBUtilities.ValueAsBoolean(reader, "IsSuperGuarantee", false))
                                            payrollActivity.IsSuperGuarantee = true;
                                        else
                                            payrollActivity.IsAllowance = true;
                                    }
                                }

                                payActivity.Add(payrollActivity);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }                    
            }
            

            // Group the Payroll Activity to summaries the information based on what is required by the payroll extract.
            if (isGroupedWeekly)
            {
                // Rows that share every key field, Rate included, are merged and their Quantity
                // and Amount summed; for example, two rows of 7.6 and 8 units at the same rate
                // become one row of 15.6. GroupBy keeps the order in which each key first appears.
                var payActivityOut = payActivity
                    .GroupBy(o => new { o.AreaId, o.EmployeeCode, o.DepartmentCode, o.LastName, o.FirstName, o.ItemCode, o.Comment, o.Rate, o.ProRataTax, o.SiteCode, o.IsSuperGuarantee, o.IsDeduction, o.IsAllowance })
                    .Select(group => new
                    {
                        Key = group.Key,
                        Quantity = group.Sum(x => x.Quantity),
                        Amount = group.Sum(x => x.Amount)
                    }
                    ).ToList();

                // The rebuilt records copy only the key fields and totals. Values outside the key,
                // such as ItemCategoryId, OvertimeFactor and the dates, stay at
                // PayrollExportRecord's defaults.
                payActivity = new List<PayrollExportRecord>();
                foreach (var row in payActivityOut)
                {
                    PayrollExportRecord payrollActivity = new PayrollExportRecord();
                    payrollActivity.Amount = row.Amount;
                    payrollActivity.Quantity = row.Quantity;
                    payrollActivity.Rate = row.Key.Rate;
                    payrollActivity.AreaId = row.Key.AreaId;
                    payrollActivity.Comment = row.Key.Comment;
                    payrollActivity.DepartmentCode = row.Key.DepartmentCode;
                    payrollActivity.EmployeeCode = row.Key.EmployeeCode;
                    payrollActivity.ItemCode = row.Key.ItemCode;
                    payrollActivity.LastName = row.Key.LastName;
                    payrollActivity.FirstName = row.Key.FirstName;
                    payrollActivity.ProRataTax = row.Key.ProRataTax;
                    payrollActivity.PeriodEnding = weekending;
                    payrollActivity.IsAllowance = row.Key.IsAllowance;
                    payrollActivity.IsDeduction = row.Key.IsDeduction;
                    payrollActivity.IsSuperGuarantee = row.Key.IsSuperGuarantee;
                    payrollActivity.SiteCode = row.Key.SiteCode;
                    payActivity.Add(payrollActivity);
                }
            }

            // Without grouping, one record is returned for each selected activity row, in the
            // order the reader produced them.
            return payActivity;
        }
    }
}
