using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The pay summaries of the pay periods, in table ifIPaySummary: per area and pay item category
    /// (the category of the product's item code), the hours and amounts calculated and paid.
    /// </summary>
    public class PaySummaryDbManager : BaseDBManager, IPaySummaryManager
    {
        public PaySummaryDbManager()
        {
        }

        public PaySummaryDbManager(string connectionString) : base(connectionString)
        {
        }

        public static PayrollSummary ReadCurrentRow(DbDataReader reader)
        {
            int categoryId = reader.ValueAsInt("CategoryId");
            return new PayrollSummary
            {
                Id = reader.ValueAsUniqueIdentifier("Id"),
                AreaId = reader.ValueAsUniqueIdentifier("AreaId"),
                PeriodEndingId = reader.ValueAsUniqueIdentifier("PeriodEndingId"),
                Category = new PayItemCategory { Id = categoryId, Description = ((ItemCodeCategory)categoryId).ToString() },
                CalculatedHours = reader.ValueAsDecimal("CalculatedHours"),
                CalculatedAmount = reader.ValueAsDecimal("CalculatedAmount"),
                ActualHours = reader.ValueAsDecimal("ActualHours"),
                ActualAmount = reader.ValueAsDecimal("ActualAmount")
            };
        }

        public void Delete(DateTime weekending, Guid groupId)
        {
            this.Execute(@"DELETE FROM ifIPaySummary WHERE PeriodEndingId IN (SELECT Id FROM ifIPayPayPeriods WHERE PeriodEnding=@Weekending AND GroupId=@GroupId)", command =>
            {
                command.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                command.CreateParameter("@GroupId", DbType.Guid, groupId);
            });
        }

        public Collection<PayrollSummary> RetrieveList(Guid groupId, DateTime weekending)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The summaries of the area in the pay period ending on weekending; for a site, those of the
        /// site and of all its areas.
        /// </summary>
        public Collection<PayrollSummary> RetrieveList(Guid groupId, DateTime weekending, Area area)
        {
            return new Collection<PayrollSummary>(this.ReadList(
                            @"SELECT s.Id, s.AreaId, s.PeriodEndingId, s.CategoryId, s.CalculatedHours, s.CalculatedAmount, s.ActualHours, s.ActualAmount
                                            FROM ifIPaySummary s
                                            INNER JOIN ifIPayPayPeriods p ON p.Id = s.PeriodEndingId
                                            WHERE p.GroupId=@GroupId AND p.PeriodEnding=@Weekending
                                            AND (s.AreaId=@AreaId OR s.AreaId IN (SELECT Id FROM Area WHERE SiteId=@AreaId))
                                            ORDER BY s.CategoryId", command =>
            {
                command.CreateParameter("@GroupId", DbType.Guid, groupId);
                command.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                command.CreateParameter("@AreaId", DbType.Guid, area.Id);
            }, ReadCurrentRow));
        }

        public void Update(PayrollSummary summary)
        {
            Execute(@"UPDATE ifIPaySummary SET CalculatedHours=@CalculatedHours, CalculatedAmount=@CalculatedAmount,
                      ActualHours=@ActualHours, ActualAmount=@ActualAmount WHERE Id=@Id", summary);
        }

        public void Insert(PayrollSummary summary)
        {
            summary.Id = Guid.NewGuid().ToComb();
            Execute(@"INSERT INTO ifIPaySummary (Id, AreaId, PeriodEndingId, CategoryId, CalculatedHours, CalculatedAmount, ActualHours, ActualAmount)
                      VALUES (@Id, @AreaId, @PeriodEndingId, @CategoryId, @CalculatedHours, @CalculatedAmount, @ActualHours, @ActualAmount)", summary);
        }

        /// <summary>
        /// Makes the summaries of the group's pay periods whose summary is not up to date afresh from
        /// their pay import data: the hours and amounts paid per area (of the department code) and
        /// category (of the item code).
        /// </summary>
        public void GenerateSummaryData(Guid groupId)
        {
            var summaries = new Collection<PayrollSummary>();
            using (var connection = GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = @"DELETE FROM ifIPaySummary WHERE PeriodEndingId IN (SELECT Id FROM ifIPayPayPeriods WHERE GroupId=@GroupId AND SummaryUpdated=@SummaryUpdated)";
                        command.CreateParameter("@GroupId", DbType.Guid, groupId);
                        command.CreateParameter("@SummaryUpdated", DbType.Boolean, false);
                        command.ExecuteNonQuery();
                    }

                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText =
                            @"SELECT d.AreaId, i.PayPeriodId, ic.CategoryId, SUM(i.Hours) AS Hours, SUM(i.Amount) AS Amount
                                            FROM ifIPayImport i
                                            INNER JOIN ifIPayPayPeriods p ON p.Id = i.PayPeriodId
                                            INNER JOIN ifDepartment d ON d.Id = i.DepartmentId
                                            INNER JOIN ItemCode ic ON ic.Id = i.ItemId
                                            WHERE p.GroupId=@GroupId AND p.SummaryUpdated=@SummaryUpdated
                                            GROUP BY d.AreaId, i.PayPeriodId, ic.CategoryId";
                        command.CreateParameter("@GroupId", DbType.Guid, groupId);
                        command.CreateParameter("@SummaryUpdated", DbType.Boolean, false);
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                summaries.Add(new PayrollSummary
                                {
                                    AreaId = reader.ValueAsUniqueIdentifier("AreaId"),
                                    PeriodEndingId = reader.ValueAsUniqueIdentifier("PayPeriodId"),
                                    Category = new PayItemCategory { Id = reader.ValueAsInt("CategoryId") },
                                    ActualHours = reader.ValueAsDecimal("Hours"),
                                    ActualAmount = reader.ValueAsDecimal("Amount")
                                });
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            foreach (PayrollSummary summary in summaries)
            {
                Insert(summary);
            }
        }

        private void Execute(string sql, PayrollSummary summary)
        {
            this.Execute(sql, command =>
            {
                command.CreateParameter("@Id", DbType.Guid, summary.Id);
                command.CreateParameter("@AreaId", DbType.Guid, summary.AreaId);
                command.CreateParameter("@PeriodEndingId", DbType.Guid, summary.PeriodEndingId);
                command.CreateParameter("@CategoryId", DbType.Int32, summary.Category.Id);
                command.CreateParameter("@CalculatedHours", DbType.Decimal, summary.CalculatedHours);
                command.CreateParameter("@CalculatedAmount", DbType.Decimal, summary.CalculatedAmount);
                command.CreateParameter("@ActualHours", DbType.Decimal, summary.ActualHours);
                command.CreateParameter("@ActualAmount", DbType.Decimal, summary.ActualAmount);
            });
        }
    }
}
