using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.REST;
using Xunit;

namespace REST.Tests
{
    [Collection("WorkforceApi")]
    public class FingerprintTests
    {
        [Fact]
        public void FingerprintsAreEnrolledAndListed()
        {
            var manager = new FingerprintRESTManager();

            manager.Create(SampleData.Carol, new Fingerprint { FingerId = 1, FingerMask = 2, Features = new byte[] { 1, 2, 3 } });
            manager.Create(SampleData.Carol, new Fingerprint { FingerId = 6, FingerMask = 64, Features = new byte[] { 4, 5 } });

            var fingerprints = manager.RetrieveFingerprints(SampleData.Carol);
            Assert.Equal(new[] { 1, 6 }, fingerprints.Select(f => f.FingerId).OrderBy(f => f));
            Assert.Equal(new byte[] { 1, 2, 3 }, fingerprints.Single(f => f.FingerId == 1).Features);
            Assert.Equal(66, manager.RetrieveEnrolledFingerMask(SampleData.Carol));

            manager.Delete(SampleData.Carol, 6);
            Assert.Equal(2, manager.RetrieveEnrolledFingerMask(SampleData.Carol));
        }
    }
}
