using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;
using RENDALOR.Common.Extensions;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The periods of each week day in which an employee is not available, in table
    /// EmployeeUnavailable, their times coded as HHmm.
    /// </summary>
    public class EmployeeAvailabilityDbManager : BaseDBManager, IEmployeeAvailabilityManager
    {
        public static readonly string[] Columns = new string[] { "EmployeeId", "DayOfWeek", "StartTime", "EndTime" };

        public EmployeeAvailabilityDbManager()
        {
        }

        public EmployeeAvailabilityDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public static EmployeeUnavailableRecord ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new EmployeeUnavailableRecord
            {
                EmployeeId = reader.ValueAs(mapping["EmployeeId"], Guid.Empty),
                DayOfWeek = reader.ValueAs(mapping["DayOfWeek"], DayOfWeek.Sunday),
                StartTime = reader.ValueAs(mapping["StartTime"], 0),
                EndTime = reader.ValueAs(mapping["EndTime"], 0)
            };
        }

        /// <summary>
        /// Replaces the employee's unavailable periods of every week day with those of the
        /// availability.
        /// </summary>
        public void Create(Guid employeeId, EmployeeAvailability availability)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                for (int d = 0; d < 7; d++)
                {
                    List<EmployeeUnavailableRecord> records = new List<EmployeeUnavailableRecord>();
                    foreach (RosterTimeSpan period in availability.Availability((DayOfWeek)d))
                    {
                        records.Add(new EmployeeUnavailableRecord
                        {
                            EmployeeId = employeeId,
                            DayOfWeek = (DayOfWeek)d,
                            StartTime = period.Start.DecodeTime(),
                            EndTime = period.End.DecodeTime()
                        });
                    }

                    SetDayAvailability(employeeId, (DayOfWeek)d, records);
                }

                scope.Complete();
            }
        }

        public void Delete(Guid employeeId, DayOfWeek dayOfWeek)
        {
            this.Execute("DELETE FROM EmployeeUnavailable WHERE EmployeeId=@EmployeeId AND DayOfWeek=@DayOfWeek", cmd =>
            {
                cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                cmd.CreateParameter("@DayOfWeek", DbType.Int32, (int)dayOfWeek);
            });
        }

        public void Delete(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public EmployeeAvailability RetrieveAvailability(Guid employeeId)
        {
            return new EmployeeAvailability(RetrieveList(employeeId));
        }

        public IEnumerable<EmployeeUnavailableRecord> RetrieveList(Guid employeeId)
        {
            DatabaseOrdinalMapping mapping = null;
            return this.ReadList("SELECT " + Columns.ColumnSelectList() + " FROM EmployeeUnavailable WHERE EmployeeId=@EmployeeId ORDER BY DayOfWeek, StartTime",
                cmd => cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeId),
                reader => ReadCurrentRow(reader, mapping ?? (mapping = new DatabaseOrdinalMapping(reader, Columns))));
        }

        /// <summary>
        /// Replaces the employee's unavailable periods of one week day with the list.
        /// </summary>
        public void SetDayAvailability(Guid employeeId, DayOfWeek dayOfWeek, IEnumerable<EmployeeUnavailableRecord> list)
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                Delete(employeeId, dayOfWeek);

                using (DbConnection conn = GetConnection())
                {
                    conn.Open();
                    try
                    {
                        foreach (EmployeeUnavailableRecord record in list)
                        {
                            using (DbCommand cmd = conn.CreateDefaultCommand())
                            {
                                cmd.CommandText = "INSERT INTO EmployeeUnavailable (EmployeeId, DayOfWeek, StartTime, EndTime) VALUES (@EmployeeId, @DayOfWeek, @StartTime, @EndTime)";
                                cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeId);
                                cmd.CreateParameter("@DayOfWeek", DbType.Int32, (int)dayOfWeek);
                                cmd.CreateParameter("@StartTime", DbType.Int32, record.StartTime);
                                cmd.CreateParameter("@EndTime", DbType.Int32, record.EndTime);
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    finally
                    {
                        conn.Close();
                    }
                }

                scope.Complete();
            }
        }
    }
}
