using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Report batches in table ReportBatch, their reports in ReportBatchReport.
    /// </summary>
    public class ReportBatchDbManager : BaseDBManager, IReportBatchManager
    {
        public static readonly string[] Columns = new string[] { "Id", "GroupId", "Description", "Recipients", "IncludePayroll" };

        public ReportBatchDbManager()
        {
        }

        public ReportBatchDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public static ReportBatch ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new ReportBatch
            {
                Id = reader.ValueAs<Guid>(mapping["Id"], Guid.Empty),
                GroupId = reader.ValueAs<Guid>(mapping["GroupId"], Guid.Empty),
                Description = reader.ValueAs<string>(mapping["Description"], string.Empty),
                Recipients = reader.ValueAs<string>(mapping["Recipients"], string.Empty),
                IncludePayroll = reader.ValueAs<bool>(mapping["IncludePayroll"], false)
            };
        }

        public void Create(ReportBatch batch)
        {
            batch.Id = Guid.NewGuid().ToComb();
            Insert(batch);
            SaveReports(batch);
        }

        public void Delete(ReportBatch batch)
        {
            this.Execute("DELETE FROM ReportBatchReport WHERE ReportBatchId=@Id; DELETE FROM ReportBatch WHERE Id=@Id", cmd => cmd.CreateParameter("@Id", DbType.Guid, batch.Id));
        }

        public ReportBatch Retrieve(Guid batchId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The group's batches with their reports.
        /// </summary>
        public IEnumerable<ReportBatch> RetrieveList(Guid groupId)
        {
            List<ReportBatch> list = this.ReadList("SELECT " + Columns.ColumnSelectList() + " FROM ReportBatch WHERE GroupId=@GroupId ORDER BY Description",
                cmd => cmd.CreateParameter("@GroupId", DbType.Guid, groupId), reader => new DatabaseOrdinalMapping(reader, Columns), ReadCurrentRow);

            foreach (ReportBatch batch in list)
            {
                foreach (Guid reportId in RetrieveReports(batch.Id))
                {
                    batch.AddReport(reportId);
                }
            }

            return list;
        }

        public IEnumerable<Guid> RetrieveReports(Guid batchId)
        {
            return this.ReadList("SELECT ReportId FROM ReportBatchReport WHERE ReportBatchId=@ReportBatchId",
                cmd => cmd.CreateParameter("@ReportBatchId", DbType.Guid, batchId), reader => reader.ValueAs<Guid>(0, Guid.Empty));
        }

        /// <summary>
        /// Writes the batch and its reports; a batch not yet in the database (a new batch comes with
        /// its Id) is inserted.
        /// </summary>
        public void Update(Guid batchId, ReportBatch batch)
        {
            int updated = this.Execute(@"UPDATE ReportBatch SET
                                                GroupId=@GroupId, Description=@Description, Recipients=@Recipients, IncludePayroll=@IncludePayroll
                                            WHERE Id=@Id", cmd =>
            {
                cmd.CreateParameter("@Id", DbType.Guid, batchId);
                cmd.CreateParameter("@GroupId", DbType.Guid, batch.GroupId);
                cmd.CreateParameter("@Description", DbType.String, batch.Description);
                cmd.CreateParameter("@Recipients", DbType.String, batch.Recipients);
                cmd.CreateParameter("@IncludePayroll", DbType.Boolean, batch.IncludePayroll);
            });

            batch.Id = batchId;
            if (updated == 0)
            {
                Insert(batch);
            }

            SaveReports(batch);
        }

        private void Insert(ReportBatch batch)
        {
            this.Execute(@"INSERT INTO ReportBatch (Id, GroupId, Description, Recipients, IncludePayroll)
                                            VALUES (@Id, @GroupId, @Description, @Recipients, @IncludePayroll)", cmd =>
            {
                cmd.CreateParameter("@Id", DbType.Guid, batch.Id);
                cmd.CreateParameter("@GroupId", DbType.Guid, batch.GroupId);
                cmd.CreateParameter("@Description", DbType.String, batch.Description);
                cmd.CreateParameter("@Recipients", DbType.String, batch.Recipients);
                cmd.CreateParameter("@IncludePayroll", DbType.Boolean, batch.IncludePayroll);
            });
        }

        /// <summary>
        /// Replaces the batch's reports in ReportBatchReport with those it holds.
        /// </summary>
        private void SaveReports(ReportBatch batch)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();
                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "DELETE FROM ReportBatchReport WHERE ReportBatchId=@ReportBatchId";
                        cmd.CreateParameter("@ReportBatchId", DbType.Guid, batch.Id);
                        cmd.ExecuteNonQuery();
                    }

                    foreach (Guid reportId in batch.Reports)
                    {
                        using (DbCommand cmd = conn.CreateDefaultCommand())
                        {
                            cmd.CommandText = "INSERT INTO ReportBatchReport (ReportBatchId, ReportId) VALUES (@ReportBatchId, @ReportId)";
                            cmd.CreateParameter("@ReportBatchId", DbType.Guid, batch.Id);
                            cmd.CreateParameter("@ReportId", DbType.Guid, reportId);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }
}
