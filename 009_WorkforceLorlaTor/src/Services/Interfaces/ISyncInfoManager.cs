/*
 * Tracks SyncInfo records. Exists and the three setters address a record by area id, while Remove
 * takes a Guid named plainly id. This keeps connection string, last sync time and version
 * changeable one at a time.
 */
using System;
using System.Collections.Generic;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ISyncInfoManager
    {
        #region General
        void Remove(Guid id);
        void Create(SyncInfo info);
        bool Exists(Guid areaId);
        IEnumerable<SyncInfo> RetrieveList();
        void SetConnectionString(Guid areaId, string connectionString);
        void SetLastSyncTime(Guid areaId, DateTime syncTime);
        void SetSyncVersion(Guid areaId, int version);
        #endregion 
    }
}
