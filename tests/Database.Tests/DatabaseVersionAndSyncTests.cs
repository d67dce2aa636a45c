using System;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// What the database upgrade reads and records: the database's current version, and each
    /// group's synchronisation version and time.
    /// </summary>
    [Collection("Database")]
    public class DatabaseVersionAndSyncTests
    {
        private static IUnityContainer Container()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            return c;
        }

        [Fact]
        public void TheVersionRecordedLastIsTheCurrentOne()
        {
            IApplicationVersionManager manager = Container().Resolve<IApplicationVersionManager>();
            DatabaseFixture.Execute("INSERT INTO ApplicationVersion (DatabaseVersion) VALUES ('4.9.2.0')");
            DatabaseFixture.Execute("INSERT INTO ApplicationVersion (DatabaseVersion) VALUES ('4.10.0.0')");
            Assert.Equal(new Version(4, 10, 0, 0), manager.RetrieveCurrentVersion().DatabaseVersion);
        }

        [Fact]
        public void AGroupsSyncVersionAndTimeAreKeptInOneRow()
        {
            ISyncInfoManager manager = Container().Resolve<ISyncInfoManager>();
            Guid groupId = Guid.NewGuid();
            manager.SetSyncVersion(groupId, 7);
            var synced = new DateTime(2024, 7, 1, 10, 15, 0);
            manager.SetLastSyncTime(groupId, synced);
            manager.SetSyncVersion(groupId, 8);

            Assert.Equal(1L, Convert.ToInt64(DatabaseFixture.Scalar("SELECT COUNT(*) FROM SyncInfo WHERE AreaId=@p0", groupId)));
            Assert.Equal(8, Convert.ToInt32(DatabaseFixture.Scalar("SELECT SyncVersion FROM SyncInfo WHERE AreaId=@p0", groupId)));
            Assert.Equal(synced, Convert.ToDateTime(DatabaseFixture.Scalar("SELECT LastSyncTime FROM SyncInfo WHERE AreaId=@p0", groupId)));

            Guid other = Guid.NewGuid();
            manager.SetLastSyncTime(other, synced);
            Assert.Equal(0, Convert.ToInt32(DatabaseFixture.Scalar("SELECT SyncVersion FROM SyncInfo WHERE AreaId=@p0", other)));
        }
    }
}
