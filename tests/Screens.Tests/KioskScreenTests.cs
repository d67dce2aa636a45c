using System;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The kiosk screens: a kiosk added from the list within the licence's kiosk count (the
    /// registration's limit, 0 until registered, refuses any), then edited to give its FaceID
    /// clock's address, which is sent to the device (stubs/FaceIdDevice, its state in a file of
    /// the test's own), and deleted; an address the device cannot take and a grace period out of
    /// range refused.
    /// </summary>
    [Collection("Program")]
    public class KioskScreenTests : IDisposable
    {
        private const string IpAddress = "10.1.2.3";

        private readonly ProgramFixture m_program;
        private readonly Area m_site;
        private readonly string m_stateFile = Path.Combine(Path.GetTempPath(), "hwdev-" + Guid.NewGuid().ToString("N") + ".txt");

        public KioskScreenTests(ProgramFixture program)
        {
            m_program = program;
            m_site = new Area(Guid.NewGuid(), "Harbour Hotel") { GroupId = program.GroupId };
            Sql.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, AreaType) VALUES (@p0, @p0, @p1, @p2, @p3)",
                m_site.Id, m_site.GroupId, m_site.Description, (int)AreaType.Site);
            Environment.SetEnvironmentVariable("HWDEV_STATE_FILE", m_stateFile);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HWDEV_STATE_FILE", null);
            File.Delete(m_stateFile);
        }

        [Fact]
        public void AKioskIsAddedWithinTheLicenceThenGivenItsFaceIdClocksAddressAndDeleted()
        {
            IConfiguration configuration = m_program.Container.Resolve<IConfiguration>();
            var allowed = new bool[2];
            KioskListPresenter list = null;
            KioskDetailPresenter detail = null;
            string error = null;
            m_program.Container.RegisterInstance<IKioskListView>(TestViews.Quiet<IKioskListView>()
                .On("AttachPresenter", a => { list = (KioskListPresenter)a[0]; return null; })
                .On("Display", a =>
                {
                    allowed[0] = list.CheckRegistration();
                    list.NewKiosk();
                    allowed[1] = list.CheckRegistration();
                    list.EditKiosk(list.KioskList.Single());
                    return null;
                }).Object);
            m_program.Container.RegisterInstance<IKioskDetailView>(TestViews.Quiet<IKioskDetailView>()
                .On("set_Presenter", a => { detail = (KioskDetailPresenter)a[0] ?? detail; return null; })
                .On("DisplayError", a => { error = (string)a[0]; return null; })
                .On("Display", a =>
                {
                    if (detail.Kiosk.Id == Guid.Empty)
                    {
                        detail.SetName("Front door");
                        detail.SetDeviceType(5);
                    }
                    else
                    {
                        detail.SetIPAddress(IpAddress);
                    }

                    return true;
                }).Object);

            using (var unregistered = m_program.Container.Resolve<KioskListPresenter>())
            {
                Assert.False(unregistered.CheckRegistration());
            }

            configuration.SetProperty(SiteSettingConfigSwitches.RegistrationMaxKioskCount, 1);
            try
            {
                using (var presenter = m_program.Container.Resolve<KioskListPresenter>())
                {
                    presenter.Display(m_site);
                    Assert.Null(error);
                    Assert.Equal(new[] { true, false }, allowed);

                    var kiosks = m_program.Container.Resolve<IKioskManager>();
                    Kiosk saved = kiosks.RetrieveList(m_site.Id).Single();
                    Assert.Equal(new object[] { "Front door", 5 }, new object[] { saved.Name, saved.DeviceType.Id });
                    Assert.Equal(IpAddress, kiosks.RetrieveKioskConfiguration(saved).GetString(KioskConfigurationSwitches.IPAddress));
                    Assert.Contains("workcode id=\"1\" name=\"Clock On\"", File.ReadAllText(m_stateFile));

                    presenter.Delete(presenter.KioskList.Single());
                    Assert.Empty(kiosks.RetrieveList(m_site.Id));
                }
            }
            finally
            {
                configuration.ClearProperty(SiteSettingConfigSwitches.RegistrationMaxKioskCount);
            }
        }

        [Fact]
        public void AnAddressTheClockCannotTakeAndAGracePeriodOutOfRangeAreRefused()
        {
            KioskDetailPresenter detail = null;
            string error = null;
            m_program.Container.RegisterInstance<IKioskDetailView>(TestViews.Quiet<IKioskDetailView>()
                .On("set_Presenter", a => { detail = (KioskDetailPresenter)a[0] ?? detail; return null; })
                .On("DisplayError", a => { error = (string)a[1]; return null; })
                .On("Display", a =>
                {
                    detail.SetDeviceType(5);
                    detail.SetIPAddress("front door");
                    Assert.Throws<ArgumentOutOfRangeException>(() => detail.SetGracePeriodClockOn(11));
                    return false;
                }).Object);

            var kiosk = new Kiosk { Name = "Back door", Site = m_site };
            using (var presenter = m_program.Container.Resolve<KioskDetailPresenter>())
            {
                Assert.False(presenter.Edit(kiosk));
            }

            Assert.Equal("Device Error", error);
            Assert.Equal(0, kiosk.GracePeriod.ClockOn);
            Assert.Empty(m_program.Container.Resolve<IKioskManager>().RetrieveList(m_site.Id));
        }
    }
}
