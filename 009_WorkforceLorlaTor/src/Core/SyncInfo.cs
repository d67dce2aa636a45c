using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// The synchronisation state of one area with the sync server: where it connects, when it last
    /// synchronised and the version it is at.
    /// </summary>
    public class SyncInfo
    {
        public Guid Id { get; set; }
        public Guid AreaId { get; set; }
        public string ConnectionString { get; set; }
        public DateTime LastSyncTime { get; set; }
        public int SyncVersion { get; set; }
    }
}
