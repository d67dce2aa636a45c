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
            revenueGroup.Id = Guid.NewGuid().ToComb();
            this.Execute("INSERT INTO ifRevenueGroup (Id,RevenueGroupId,Description,IsRemoved) VALUES (@Id,@RevenueGroupId,@Description,@IsRemoved)", com =>
            {
                DBUtilities.CreateParameter(com, "@Id", DbType.Guid, revenueGroup.Id);
                DBUtilities.CreateParameter(com, "@RevenueGroupId", DbType.Int32, revenueGroup.RevenueGroupId);
                DBUtilities.CreateParameter(com, "@Description", DbType.String, revenueGroup.Description);
                DBUtilities.CreateParameter(com, "@IsRemoved", DbType.Boolean, revenueGroup.IsRemoved);
            });
        }

        public void Update(Guid id, RevenueGroup revenueGroup)
        {
            this.Execute("UPDATE ifRevenueGroup SET RevenueGroupId=@RevenueGroupId,Description=@Description,IsRemoved=@IsRemoved WHERE Id=@Id", com =>
            {
                DBUtilities.CreateParameter(com, "@Id", DbType.Guid, id);
                DBUtilities.CreateParameter(com, "@RevenueGroupId", DbType.Int32, revenueGroup.RevenueGroupId);
                DBUtilities.CreateParameter(com, "@Description", DbType.String, revenueGroup.Description);
                DBUtilities.CreateParameter(com, "@IsRemoved", DbType.Boolean, revenueGroup.IsRemoved);
            });
            revenueGroup.Id = id;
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
            return this.ReadList(String.Format(CultureInfo.InvariantCulture,
                                          "SELECT {0} FROM ifRevenueGroup rg",
                                          StringUtilities.ColumnSelectList("rg", Columns)), null, reader => ReadRevenueGroup("rg", reader));
        }

        /// <summary>
        /// The revenue groups that no child stream of the revenue stream has taken yet.
        /// </summary>
        public IEnumerable<RevenueGroup> RetrieveAvailablForRevenueStream(Guid revenueStreamId)
        {
            return this.ReadList(String.Format(CultureInfo.InvariantCulture,
                                        "SELECT {0} FROM ifRevenueGroup rg",
                                        StringUtilities.ColumnSelectList("rg", Columns)) +
                                 " WHERE rg.Id NOT IN (SELECT DISTINCT RevenueGroupId FROM RevenueStream " +
                                 " WHERE RevGroupId=@RevenueStreamId AND RevenueGroupId IS NOT NULL)",
                com => DBUtilities.CreateParameter(com, "@RevenueStreamId", DbType.Guid, revenueStreamId), reader => ReadRevenueGroup("rg", reader));
        }

        #endregion
    }
}
