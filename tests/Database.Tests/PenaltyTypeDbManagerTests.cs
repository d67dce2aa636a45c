using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    [Collection("Database")]
    public class PenaltyTypeDbManagerTests
    {
        [Fact]
        public void PenaltyTypesAreListed()
        {
            Guid id = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO PenaltyType (Id, Description, Classification, SubTargetCount) VALUES (@p0, 'Overtime', @p1, 2)",
                id, (int)PenaltyClassification.Overtime);

            PenaltyType read = ProgramContainer.Resolve<IPenaltyTypeManager>().RetrieveList().Single(o => o.Id == id);
            Assert.Equal(PenaltyClassification.Overtime, read.Classification);
            Assert.Equal(2, read.SubTargetCount);
        }
    }
}
