using System;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Kiosks of a site with the areas clocked into there, their readers, grace period and own
    /// settings, through the program's container.
    /// </summary>
    [Collection("Database")]
    public class KioskDbManagerTests
    {
        private readonly Guid m_groupId = Guid.NewGuid();
        private readonly Area m_site;
        private readonly Guid m_kitchenId = Guid.NewGuid();
        private readonly Guid m_barId = Guid.NewGuid();

        public KioskDbManagerTests()
        {
            m_site = new Area(Guid.NewGuid(), "Harbour Hotel") { GroupId = m_groupId };
            m_site.SiteId = m_site.Id;
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, 'Harbour Hotel')", m_site.Id, m_groupId);
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description) VALUES (@p0, @p1, @p1, @p2, 'Kitchen')", m_kitchenId, m_site.Id, m_groupId);
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description) VALUES (@p0, @p1, @p1, @p2, 'Bar')", m_barId, m_site.Id, m_groupId);
        }

        private static IKioskManager Manager()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            return c.Resolve<IKioskManager>();
        }

        private Kiosk NewKiosk(string name)
        {
            var kiosk = new Kiosk { Name = name, Description = name + " kiosk", Site = (Area)m_site.Clone(), Timeout = 30, AdminPin = "4321" };
            kiosk.DeviceType.Id = 5;
            kiosk.KioskAreas.Add(new Area(m_kitchenId));
            return kiosk;
        }

        [Fact]
        public void AKioskIsSavedWithItsAreasReadersGracePeriodAndSettingsChangedAndRemoved()
        {
            IKioskManager manager = Manager();
            Kiosk kiosk = NewKiosk("Front door");
            kiosk.PrintSchedules = true;
            kiosk.EnableAvailabilityFunctions = true;
            kiosk.FingerprintReader.Far = 2147;
            kiosk.FingerprintReader.MinutiaCount = 12;
            kiosk.ProxyReader.BaudRate = 9600;
            kiosk.ProxyReader.DataBit = 8;
            kiosk.GracePeriod.ReferenceCode = GracePeriodReferenceCode.Kiosk;
            kiosk.GracePeriod.ClockOn = 5;
            kiosk.GracePeriod.StartIncrement = 15;

            IConfiguration settings = manager.RetrieveKioskConfiguration(kiosk);
            settings.SetProperty(KioskConfigurationSwitches.IPAddress, "192.0.2.10");
            manager.Create(kiosk);
            manager.ConfigureKiosk(settings, kiosk.ConfigurationName, m_groupId);

            Kiosk read = manager.RetrieveList(m_site.Id).Single();
            Assert.Equal(new object[] { kiosk.Id, "Front door", "Front door kiosk", 5, 30, "4321", true, true, false },
                new object[] { read.Id, read.Name, read.Description, read.DeviceType.Id, read.Timeout, read.AdminPin, read.PrintSchedules, read.EnableAvailabilityFunctions, read.PrintActuals });
            Assert.Equal(new[] { "Kitchen" }, read.KioskAreas.Select(o => o.Description).ToArray());
            Assert.Equal(m_groupId, read.Site.GroupId);
            Assert.Equal(new[] { 2147, 12 }, new[] { read.FingerprintReader.Far, read.FingerprintReader.MinutiaCount });
            Assert.Equal(new[] { 9600, 8 }, new[] { read.ProxyReader.BaudRate, read.ProxyReader.DataBit });
            Assert.Equal(GracePeriodReferenceCode.Kiosk, read.GracePeriod.ReferenceCode);
            Assert.Equal(new[] { 5, 15 }, new[] { read.GracePeriod.ClockOn, read.GracePeriod.StartIncrement });
            Assert.Equal("192.0.2.10", manager.RetrieveKioskConfiguration(read).GetString(KioskConfigurationSwitches.IPAddress));

            read.KioskAreas.Clear();
            read.KioskAreas.Add(new Area(m_barId));
            read.LastPoll = new DateTime(2024, 6, 4, 7, 30, 0);
            read.FingerprintReader.Far = 1000;
            manager.Update(read.Id, read);
            Kiosk changed = manager.Retrieve(kiosk.Id);
            Assert.Equal(new[] { "Bar" }, changed.KioskAreas.Select(o => o.Description).ToArray());
            Assert.Equal(new DateTime(2024, 6, 4, 7, 30, 0), changed.LastPoll);
            Assert.Equal(read.FingerprintReader.Id, changed.FingerprintReader.Id);
            Assert.Equal(1000, changed.FingerprintReader.Far);

            manager.Delete(kiosk.Id);
            Assert.Null(manager.Retrieve(kiosk.Id));
            Assert.Equal(0L, Convert.ToInt64(DatabaseFixture.Scalar(
                "SELECT (SELECT COUNT(*) FROM KioskArea WHERE KioskId=@p0) + (SELECT COUNT(*) FROM UareU WHERE KioskId=@p0) + (SELECT COUNT(*) FROM Proxy WHERE KioskId=@p0) + (SELECT COUNT(*) FROM GracePeriod WHERE RefId=@p0)", kiosk.Id)));
        }

        [Fact]
        public void KiosksAreListedAndCountedByTheGroupOfTheirSite()
        {
            IKioskManager manager = Manager();
            manager.Create(NewKiosk("Front door"));
            manager.Create(NewKiosk("Loading dock"));

            Assert.Equal(2, manager.KioskCount(m_groupId));
            Assert.Equal(new[] { "Front door", "Loading dock" }, manager.RetrieveListByGroup(m_groupId).Select(o => o.Name).ToArray());
            Assert.Equal(0, manager.KioskCount(Guid.NewGuid()));
            Assert.Empty(manager.RetrieveListByGroup(Guid.NewGuid()));
        }

        [Fact]
        public void AKioskWithoutItsOwnGracePeriodLosesTheOneItHad()
        {
            IKioskManager manager = Manager();
            Kiosk kiosk = NewKiosk("Front door");
            kiosk.GracePeriod.ReferenceCode = GracePeriodReferenceCode.Kiosk;
            kiosk.GracePeriod.ClockOn = 5;
            manager.Create(kiosk);

            Kiosk read = manager.Retrieve(kiosk.Id);
            read.GracePeriod.ReferenceCode = GracePeriodReferenceCode.None;
            read.GracePeriod.ReferenceId = Guid.Empty;
            manager.Update(read.Id, read);

            Kiosk changed = manager.Retrieve(kiosk.Id);
            Assert.Equal(GracePeriodReferenceCode.None, changed.GracePeriod.ReferenceCode);
            Assert.Equal(Guid.Empty, changed.GracePeriod.Id);
        }

        [Fact]
        public void AKiosksSettingsKeepTheKeysGivenAndDropTheOthers()
        {
            IKioskManager manager = Manager();
            Kiosk kiosk = NewKiosk("Front door");
            manager.Create(kiosk);

            IConfiguration settings = manager.RetrieveKioskConfiguration(kiosk);
            settings.SetProperty(KioskConfigurationSwitches.IPAddress, "192.0.2.10");
            settings.SetProperty(KioskConfigurationSwitches.ConnectionType, 1);
            manager.ConfigureKiosk(settings, kiosk.ConfigurationName, m_groupId);

            settings = manager.RetrieveKioskConfiguration(kiosk);
            settings.ClearProperty(KioskConfigurationSwitches.IPAddress);
            settings.SetProperty(KioskConfigurationSwitches.ConnectionType, 2);
            manager.ConfigureKiosk(settings, kiosk.ConfigurationName, m_groupId);

            IConfiguration read = manager.RetrieveKioskConfiguration(kiosk);
            Assert.False(read.ContainsKey(KioskConfigurationSwitches.IPAddress));
            Assert.Equal(2, read.GetInt(KioskConfigurationSwitches.ConnectionType));
        }
    }
}
