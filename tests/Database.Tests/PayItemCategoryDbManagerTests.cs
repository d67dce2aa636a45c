using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// The item code categories that the item code editor offers, through the IPayItemCategoryManager
    /// of the program's container.
    /// </summary>
    [Collection("Database")]
    public class PayItemCategoryDbManagerTests
    {
        [Fact]
        public void CategoriesAreTheItemCodeCategories()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            PayItemCategory[] categories = c.Resolve<IPayItemCategoryManager>().RetrieveList().ToArray();

            Assert.Equal(new[] { 1, 2, 4, 5, 7, 16, 17 }, categories.Select(o => o.Id).ToArray());
            PayItemCategory overtime = categories.Single(o => o.Id == (int)ItemCodeCategory.Overtime);
            Assert.Equal("Overtime", overtime.Description);
            Assert.True(overtime.IsProductiveHours);
            Assert.False(categories.Single(o => o.Id == (int)ItemCodeCategory.Leave).IsProductiveHours);
        }
    }
}
