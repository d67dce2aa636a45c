/*
 * Stores pay periods in the ifIPayPayPeriods table, each with a SummaryUpdated flag that marks
 * whether the period's summary is current. Create gives each period a fresh Guid, but Update,
 * Invalidate, Validate, Delete and one Retrieve overload find rows by group plus the date part of
 * the period-ending DateTime. Invalidate and Validate build a throwaway PayPeriod and route it
 * through Update to flip the flag, and RetrieveList can restrict results to periods whose flag is
 * still false. Each method opens and closes its own connection.
 */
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
    public class PayPeriodDbManager : BaseDBManager, IPayPeriodManager
    {
        public PayPeriodDbManager()
        {

        }

        public PayPeriodDbManager(string connectionString) : base(connectionString)
        {
        }

        public void Create(PayPeriod payPeriod)
        {
            using (var connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        // A new Id is generated on every call, overwriting any Id the caller set,
                        // and it stays on the object so the caller can use it afterwards. The
                        // ToComb extension is applied to the fresh Guid before it is stored.
                        payPeriod.Id = Guid.NewGuid().ToComb();
                        
                        command.CommandText =
                            @"INSERT INTO ifIPayPayPeriods (Id, PeriodEnding,SummaryUpdated,GroupId)
                                            VALUES (@Id, @PeriodEnding,@SummaryUpdated,@GroupId)";

                        command.CreateParameter("@Id", DbType.Guid, payPeriod.Id);
                        // Only the date part is stored, so a Weekending of 14:30 on a given day is
                        // saved as that day. The date-based lookups in Retrieve, Update and Delete
                        // compare against this stored date.
                        command.CreateParameter("@PeriodEnding", DbType.Date, payPeriod.Weekending.Date);
                        command.CreateParameter("@SummaryUpdated", DbType.Boolean, payPeriod.IsSummaryUpdated);
                        command.CreateParameter("@GroupId", DbType.Guid, payPeriod.GroupId);
                        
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
        /// Returns the periods of one group, newest PeriodEnding first. An unknown group gives an
        /// empty list.
        /// </summary>
        public IEnumerable<PayPeriod> RetrieveList(Guid groupId, bool isUnallocatedOnly)
        {
            var list = new List<PayPeriod>();
            using (var connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText =
                            @"SELECT  ID,PeriodEnding,SummaryUpdated,GroupId FROM ifIPayPayPeriods WHERE GroupId=@GroupId";

                        // With isUnallocatedOnly set, the SQL becomes "... WHERE GroupId=@GroupId
                        // AND SummaryUpdated=0 ORDER BY PeriodEnding DESC", which leaves out
                        // periods that Validate has marked. The filter is appended before ORDER
                        // BY, which must stay last for the statement to be valid.
                        if (isUnallocatedOnly)
                            command.CommandText += " AND SummaryUpdated=0";

                        command.CommandText += " ORDER BY PeriodEnding DESC";
                        command.CreateParameter("@GroupId", DbType.Guid, groupId);

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var payPeriod = new PayPeriod();
                                payPeriod.Id = reader.ValueAsUniqueIdentifier("ID");
                                payPeriod.Weekending = reader.ValueAsDateTime("PeriodEnding");
                                payPeriod.IsSummaryUpdated = reader.ValueAsBoolean("SummaryUpdated");
                                payPeriod.GroupId = reader.ValueAsUniqueIdentifier("GroupId");
                                list.Add(payPeriod);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return list;
        }
        
        /// <summary>
        /// Looks up a period by its generated Id and returns null when no row matches. The field
        /// mapping matches RetrieveList.
        /// </summary>
        public PayPeriod Retrieve(Guid id)
        {
            using (var connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText =
                            @"SELECT  ID,PeriodEnding,SummaryUpdated,GroupId FROM ifIPayPayPeriods WHERE Id=@Id";
                        command.CreateParameter("@Id", DbType.Guid, id);
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return
                                    new PayPeriod
                                    {
                                        Id = reader.ValueAsUniqueIdentifier("ID"),
                                        Weekending = reader.ValueAsDateTime("PeriodEnding"),
                                        IsSummaryUpdated = reader.ValueAsBoolean("SummaryUpdated"),
                                        GroupId = reader.ValueAsUniqueIdentifier("GroupId")
                                    };
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a period by the date part of weekending and by group. If several rows share that
        /// date and group, only the first row the reader returns is used.
        /// </summary>
        public PayPeriod Retrieve(DateTime weekending, Guid groupId)
        {
            using (var connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = @"SELECT  ID, PeriodEnding, SummaryUpdated, GroupId FROM ifIPayPayPeriods WHERE PeriodEnding=@Date AND GroupId=@GroupId";
                        command.CreateParameter("@Date", DbType.Date, weekending.Date);
                        command.CreateParameter("@GroupId", DbType.Guid, groupId);
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return
                                    new PayPeriod
                                    {
                                        Id = reader.ValueAsUniqueIdentifier("ID"),
                                        Weekending = reader.ValueAsDateTime("PeriodEnding"),
                                        IsSummaryUpdated = reader.ValueAsBoolean("SummaryUpdated"),
                                        GroupId = reader.ValueAsUniqueIdentifier("GroupId")
                                    };
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Marks the period for this date and group as not summary-updated, so it shows again in
        /// RetrieveList with isUnallocatedOnly. The PayPeriod here only carries values to Update:
        /// its Id stays empty, and Update does not match on Id.
        /// </summary>
        public void Invalidate(DateTime weekending, Guid groupId)
        {
            var payPeriod = new PayPeriod();
            payPeriod.Weekending = weekending;
            payPeriod.GroupId = groupId;
            payPeriod.IsSummaryUpdated = false;
            this.Update(payPeriod);
        }

        /// <summary>
        /// Does the opposite of Invalidate: it sets SummaryUpdated to true through the same Update
        /// path, which drops the period from the unallocated-only list.
        /// </summary>
        public void Validate(DateTime weekending, Guid groupId)
        {
            var payPeriod = new PayPeriod();
            payPeriod.Weekending = weekending;
            payPeriod.GroupId = groupId;
            payPeriod.IsSummaryUpdated = true;
            this.Update(payPeriod);
        }

        /// <summary>
        /// Writes only SummaryUpdated, for every row with this group and the date part of
        /// Weekending. The object's Id is neither used nor changed, and no row is created when none
        /// matches.
        /// </summary>
        public void Update(PayPeriod payPeriod)
        {
            using (var connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText =
                        @"UPDATE ifIPayPayPeriods SET SummaryUpdated = @SummaryUpdated
                                            WHERE PeriodEnding=@PeriodEnding AND GroupId=@GroupId";

                        command.CreateParameter("@PeriodEnding", DbType.Date, payPeriod.Weekending.Date);
                        command.CreateParameter("@SummaryUpdated", DbType.Boolean, payPeriod.IsSummaryUpdated);
                        command.CreateParameter("@GroupId", DbType.Guid, payPeriod.GroupId);
                        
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
        /// Deletes all rows for the group on that date, comparing only the date part of weekending.
        /// Nothing happens if no row matches.
        /// </summary>
        public void Delete(DateTime weekending, Guid groupId)
        {
            using (var connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (var command = connection.CreateDefaultCommand())
                    {
                        command.CommandText = "DELETE FROM ifIPayPayPeriods WHERE GroupId=@GroupId AND PeriodEnding=@Weekending";
                        command.CreateParameter("@GroupId", DbType.Guid, groupId);
                        command.CreateParameter("@Weekending", DbType.Date, weekending.Date);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }
    }
}
