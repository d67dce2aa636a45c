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
    /// The synchronisation state of each area (group) in table SyncInfo, one row per area.
    /// </summary>
    public class SyncInfoDbManager : BaseDBManager, ISyncInfoManager
    {
        public SyncInfoDbManager()
        {
        }

        public SyncInfoDbManager(string connectionString)
            : base(connectionString)
        {
        }

        public void Remove(Guid id)
        {
            throw new NotSupportedException();
        }

        public void Create(SyncInfo info)
        {
            info.Id = Guid.NewGuid().ToComb();
            this.Execute(@"INSERT INTO SyncInfo (Id, AreaId, ConnectionString, LastSyncTime, SyncVersion)
                                            VALUES (@Id, @AreaId, @ConnectionString, @LastSyncTime, @SyncVersion)", cmd =>
            {
                cmd.CreateParameter("@Id", DbType.Guid, info.Id);
                cmd.CreateParameter("@AreaId", DbType.Guid, info.AreaId);
                cmd.CreateParameter("@ConnectionString", DbType.String, info.ConnectionString);
                cmd.CreateParameter("@LastSyncTime", DbType.DateTime, info.LastSyncTime.NullIfDefault(DateTime.MinValue));
                cmd.CreateParameter("@SyncVersion", DbType.Int32, info.SyncVersion);
            });
        }

        public bool Exists(Guid areaId)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<SyncInfo> RetrieveList()
        {
            throw new NotSupportedException();
        }

        public void SetConnectionString(Guid areaId, string connectionString)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Records when the area last synchronised (its row is made on its first sync).
        /// </summary>
        public void SetLastSyncTime(Guid areaId, DateTime syncTime)
        {
            if (Set(areaId, "LastSyncTime=@Value", cmd => cmd.CreateParameter("@Value", DbType.DateTime, syncTime)) == 0)
            {
                Create(new SyncInfo { AreaId = areaId, LastSyncTime = syncTime });
            }
        }

        /// <summary>
        /// Records the template version the area synchronises with (its row is made on its first sync).
        /// </summary>
        public void SetSyncVersion(Guid areaId, int version)
        {
            if (Set(areaId, "SyncVersion=@Value", cmd => cmd.CreateParameter("@Value", DbType.Int32, version)) == 0)
            {
                Create(new SyncInfo { AreaId = areaId, SyncVersion = version });
            }
        }

        /// <summary>
        /// Sets a column of the area's row; returns the number of rows changed.
        /// </summary>
        private int Set(Guid areaId, string assignment, Action<DbCommand> addValue)
        {
            return this.Execute("UPDATE SyncInfo SET " + assignment + " WHERE AreaId=@AreaId", cmd =>
            {
                cmd.CreateParameter("@AreaId", DbType.Guid, areaId);
                addValue(cmd);
            });
        }
    }
}
