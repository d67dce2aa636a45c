using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// The point of sale's revenue groups as imported into table ifRevenueGroup; a revenue stream
    /// takes one by its RevenueGroupId.
    /// </summary>
    public class RevenueGroupDbManager : BaseDBManager, IRevenueGroupManager
    {
        public static string[] Columns = { "ID", "RevenueGroupId", "Description", "IsRemoved" };

        public RevenueGroupDbManager()
        { }

        public RevenueGroupDbManager(string connectionString)
            : base(connectionString)
        { }

        #region Create, Update, Delete

        public void Create(RevenueGroup revenueGroup)
        {
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        revenueGroup.Id = Guid.NewGuid().ToComb();
                        com.CommandText = "INSERT INTO ifRevenueGroup (Id,RevenueGroupId,Description,IsRemoved) VALUES (@Id,@RevenueGroupId,@Description,@IsRemoved)";
                        DBUtilities.CreateParameter(com, "@Id", DbType.Guid, revenueGroup.Id);
                        DBUtilities.CreateParameter(com, "@RevenueGroupId", DbType.Int32, revenueGroup.RevenueGroupId);
                        DBUtilities.CreateParameter(com, "@Description", DbType.String, revenueGroup.Description);
                        DBUtilities.CreateParameter(com, "@IsRemoved", DbType.Boolean, revenueGroup.IsRemoved);

                        com.ExecuteNonQuery();
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        public void Update(Guid id, RevenueGroup revenueGroup)
        {
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText = "UPDATE ifRevenueGroup SET RevenueGroupId=@RevenueGroupId,Description=@Description,IsRemoved=@IsRemoved WHERE Id=@Id";
                        DBUtilities.CreateParameter(com, "@Id", DbType.Guid, id);
                        DBUtilities.CreateParameter(com, "@RevenueGroupId", DbType.Int32, revenueGroup.RevenueGroupId);
                        DBUtilities.CreateParameter(com, "@Description", DbType.String, revenueGroup.Description);
                        DBUtilities.CreateParameter(com, "@IsRemoved", DbType.Boolean, revenueGroup.IsRemoved);

                        com.ExecuteNonQuery();
                        revenueGroup.Id = id;
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        public void Delete(Guid id)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Read

        public static RevenueGroup ReadRevenueGroup(string prefix, DbDataReader reader)
        {
            return new RevenueGroup
            {
                Id = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "ID"),
                RevenueGroupId = DBUtilities.ValueAsInt(reader, prefix + "RevenueGroupId"),
                Description = DBUtilities.ValueAsString(reader, prefix + "Description"),
                IsRemoved = DBUtilities.ValueAsBoolean(reader, prefix + "IsRemoved"),
            };
        }

        #endregion

        #region Retrieve

        public RevenueGroup Retrieve(Guid id)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<RevenueGroup> RetrieveList()
        {
            List<RevenueGroup> returnValue = new List<RevenueGroup>();
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText =
                            String.Format(CultureInfo.InvariantCulture,
                                          "SELECT {0} FROM ifRevenueGroup rg",
                                          StringUtilities.ColumnSelectList("rg", Columns));

                        using (DbDataReader reader = com.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                returnValue.Add(ReadRevenueGroup("rg", reader));
                            }
                        }
                    }
                }
                finally
                {
                    con.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// The revenue groups that no child stream of the revenue stream has taken yet.
        /// </summary>
        public IEnumerable<RevenueGroup> RetrieveAvailablForRevenueStream(Guid revenueStreamId)
        {
            List<RevenueGroup> returnValue = new List<RevenueGroup>();
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText =
                            String.Format(CultureInfo.InvariantCulture,
                                        "SELECT {0} FROM ifRevenueGroup rg",
                                        StringUtilities.ColumnSelectList("rg", Columns));
                        com.CommandText += " WHERE rg.Id NOT IN (SELECT DISTINCT RevenueGroupId FROM RevenueStream " +
                                          " WHERE RevGroupId=@RevenueStreamId AND RevenueGroupId IS NOT NULL)";

                        DBUtilities.CreateParameter(com, "@RevenueStreamId", DbType.Guid, revenueStreamId);

                        using (DbDataReader reader = com.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                returnValue.Add(ReadRevenueGroup("rg", reader));
                            }
                        }
                    }
                }
                finally
                {
                    con.Close();
                }
            }
            return returnValue;
        }

        #endregion
    }
}
