using System;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// The tax scales that the employee screens and import list, through the ITaxScalesManager of the
    /// program's container.
    /// </summary>
    [Collection("Database")]
    public class TaxScalesDbManagerTests
    {
        [Fact]
        public void TaxScalesAreListedWithTheirTaxCodes()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            ITaxScalesManager manager = c.Resolve<ITaxScalesManager>();
            Guid defaultId = Guid.NewGuid();
            Guid noThresholdId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO TaxScale (Id, Description, TaxCode) VALUES (@p0, 'Tax free threshold', NULL)", defaultId);
            DatabaseFixture.Execute("INSERT INTO TaxScale (Id, Description, TaxCode) VALUES (@p0, 'No tax free threshold', 'NT')", noThresholdId);

            TaxScale[] scales = manager.RetrieveList().Where(o => o.Id == defaultId || o.Id == noThresholdId).ToArray();
            Assert.Equal(new[] { "No tax free threshold", "Tax free threshold" }, scales.Select(o => o.Description).ToArray());
            Assert.Equal(new[] { "NT", string.Empty }, scales.Select(o => o.TaxCode).ToArray());
        }
    }
}
