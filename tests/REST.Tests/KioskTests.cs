using System;
using System.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.REST;
using Xunit;

namespace REST.Tests
{
    [Collection("WorkforceApi")]
    public class KioskTests
    {
        [Fact]
        public void KioskAndItsConfigurationAreRetrieved()
        {
            var manager = new KioskRESTManager();

            Kiosk kiosk = manager.Retrieve(SampleData.Kiosk);
            Assert.Equal("Front Door", kiosk.Name);
            Assert.Equal("Harbour Hotel", kiosk.Site.Description);
            Assert.Equal(new[] { "Kitchen", "Bar" }, kiosk.KioskAreas.Select(a => a.Description));
            Assert.Equal(500, kiosk.FingerprintReader.ImageDpi);
            Assert.Equal(kiosk.Id, manager.Retrieve("Front Door").Single().Id);

            IConfiguration configuration = manager.RetrieveKioskConfiguration(kiosk);
            Assert.Equal("Receipt", configuration.GetString("Kiosk.Printer"));
            Assert.True(configuration.GetBoolean("Kiosk.ShowClock"));
        }

        [Fact]
        public void ServerTimeAndVersionAreRead()
        {
            var manager = new KioskRESTManager();

            Assert.Equal("2.1", manager.RetrieveServerVersion());
            Assert.InRange(manager.RetrieveServerUTCTime(), DateTime.UtcNow.AddMinutes(-2), DateTime.UtcNow.AddMinutes(2));
        }
    }
}
