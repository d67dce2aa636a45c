using System;
using Workforce.LorlaTor.Core;
using Xunit;

namespace Core.Tests
{
    public class EmployeeTests
    {
        [Fact]
        public void ClassificationsPayTheirRateLoadedByADerivedWageRate()
        {
            var permanent = new EmployeeTypeClassification(Guid.NewGuid(), Guid.NewGuid(), true);
            permanent.WageClassification.Rate = 24m;

            Assert.Equal(24m, permanent.BaseWageRate());
            Assert.Equal(24m, permanent.AppliedWageRate());
            Assert.Equal(24m, permanent.LeaveWageRate());

            // Casual: the permanent rates with a 25% loading; leave is paid at the base rate.
            var casual = new EmployeeTypeClassification(Guid.NewGuid(), permanent.WageClassification.Id);
            casual.WageClassification = permanent.WageClassification;
            casual.EmployeeType.WageRate.BaseWageRate = permanent.EmployeeType.WageRate;
            casual.EmployeeType.WageRate.DerivedBaseLevelLoading = 25m;

            Assert.Equal(24m, casual.BaseWageRate());
            Assert.Equal(30m, casual.AppliedWageRate());
            Assert.Equal(24m, casual.LeaveWageRate());
            Assert.Same(permanent.EmployeeType.WageRate, casual.EmployeeType.WageRate.ActualWageRate);

            var employee = new Employee(Guid.NewGuid());
            Assert.Null(employee.DefaultClassification);
            employee.EmployeeTypeClassification.Add(casual);
            employee.EmployeeTypeClassification.Add(permanent);
            Assert.Same(permanent, employee.DefaultClassification);
        }

        [Fact]
        public void AVisaEndsEmploymentItsMonthsAfterTheStartUnlessTerminatedEarlier()
        {
            var employee = new Employee(Guid.NewGuid()) { StartDate = new DateTime(2024, 1, 15) };
            Assert.Equal(DateTime.MaxValue, employee.ExpiryDate);

            employee.Visa = new EmployeeVisa(Guid.Empty, Guid.NewGuid(), "Working holiday") { ExpiryMonths = 6 };
            Assert.Equal(new DateTime(2024, 7, 15), employee.ExpiryDate);

            employee.TerminationDate = new DateTime(2024, 12, 31);
            Assert.Equal(new DateTime(2024, 7, 15), employee.ExpiryDate);

            employee.TerminationDate = new DateTime(2024, 3, 1);
            Assert.Equal(new DateTime(2024, 3, 1), employee.ExpiryDate);

            employee.Visa = new EmployeeVisa();
            employee.TerminationDate = DateTime.MinValue;
            Assert.Equal(DateTime.MaxValue, employee.ExpiryDate);
        }
    }
}
