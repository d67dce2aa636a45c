using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Imports;
using Workforce.LorlaTor.Services.Imports.Employees;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Xunit;
using Calendar = Workforce.LorlaTor.Core.Calendar;
using Workforce.Tests;

namespace Services.Tests
{
    /// <summary>
    /// An employee file (CSV) read by the importer that the data import screen chooses, and its
    /// records converted into employees against the site's setup: a new employee, and an update
    /// of an existing one that gives only some fields.
    /// </summary>
    public class EmployeeImportTests
    {
        private const string File =
            "EmployeeCode,SiteCode,DefaultArea,Salutation,FirstName,LastName,Gender,DOB,Address1,Suburb,State,PostCode,PhoneMobile,Email,StartDate,EmployeeType,WageRates,WorkingHours,Calendar,SuperFund,MemberNumber,PayrollCycle\n" +
            "1001,HH01,Bar,Ms,Ann,Lee,F,14/02/1990,1 George St,Sydney,nsw,2000,0400 111 222,ann@example.com,03/03/2025,Casual bar attendant,\"22.50, 24.00\",Casual,NSW,Hostplus,M-77,W\n" +
            "1002,HH01,,,Bob,Stone,,,,,,,0400 333 444,,,,,,,,,\n";

        [Fact]
        public void EmployeeFileIsImportedAndConvertedIntoEmployees()
        {
            string path = Path.GetTempFileName();
            System.IO.File.WriteAllText(path, File);
            List<EmployeeImportRecord> records;
            try
            {
                var type = new GenericImportType(GenericImportRecordType.Employee) { Code = GenericImportTypeCode.CSV, Filename = path };
                records = GenericImportFactory.GetEmployeeImporter(type).Import().ToList();
            }
            finally
            {
                System.IO.File.Delete(path);
            }

            Assert.Equal(new[] { "1001", "1002" }, records.Select(o => o.EmployeeCode));
            Assert.Equal("ANN", records[0].FirstName);
            Assert.Equal(new DateTime(1990, 2, 14), records[0].DateOfBirth);
            Assert.Equal(new[] { 22.50m, 24.00m }, records[0].WageRates);
            Assert.False(records[1].LimitByAreaSpecified);

            // The site's setup, as its managers give it.
            Guid groupId = Guid.NewGuid(), siteId = Guid.NewGuid(), bobId = Guid.NewGuid();
            var casual = new WorkType(WorkTypeCode.Casual) { Description = "Casual" };
            var award = new WageAward { Id = Guid.NewGuid(), Description = "Hospitality award" };
            var barAttendant = new EmployeeType(Guid.NewGuid()) { Description = "Casual bar attendant", IsActive = true, WorkType = casual };
            barAttendant.WageRate.WageAward = award;
            var bar = new Area(Guid.NewGuid(), "Bar") { SiteId = siteId, AreaType = AreaType.CostCenter };
            var levels = new Dictionary<decimal, WageClassification>
            {
                { 22.50m, new WageClassification(Guid.NewGuid()) { Rate = 22.50m, Description = "Level 1" } },
                { 24.00m, new WageClassification(Guid.NewGuid()) { Rate = 24.00m, Description = "Level 2" } },
            };
            var codes = new Dictionary<string, ICode[]>
            {
                { "State", new ICode[] { new BaseCode { Id = Guid.NewGuid(), Description = "NSW" } } },
                { "Salutation", new ICode[] { new BaseCode { Id = Guid.NewGuid(), Description = "Ms" } } },
                { "Super Funds", new ICode[] { new BaseCode { Id = Guid.NewGuid(), Description = "Hostplus" } } },
            };
            var bob = new Employee(bobId) { FirstName = "Robert", GivenName = "Bob", LastName = "Stone", Address1 = "9 Pitt St", DefaultArea = bar, LimitByArea = false };
            bob.EmployeeTypeClassification.Add(new EmployeeTypeClassification { Employee = bob, EmployeeType = barAttendant, WageClassification = levels[24.00m], IsFirst = true });

            var config = new BaseConfiguration();
            config.SetProperty(SiteSettingConfigSwitches.StartDayOfWeek, "Monday");
            config.SetProperty(SiteSettingConfigSwitches.GroupId, groupId.ToString());
            var converter = new EmployeeConverter(config,
                new Fake<IPayrollIdentification>().On("get_ApplicationId", a => 1).Object,
                new Fake<IEmployeeManager>()
                    .On("Retrieve", a => (Guid)a[0] == bobId ? bob : null)
                    .On("RetrieveEmployeeAreasIgnoreLimitFlag", a => new[] { bar }).Object,
                new Fake<IEmployeeCodeManager>().On("set_ApplicationId", a => null)
                    .On("EmployeeId", a => (string)a[0] == "1002" ? bobId : Guid.Empty).Object,
                new Fake<IEmployeeTypeManager>().On("RetrieveList", a => new Collection<EmployeeType> { barAttendant }).Object,
                new Fake<ILocationCodeManager>().On("set_ApplicationId", a => null)
                    .On("AreaId", a => (string)a[0] == "HH01" ? siteId : Guid.Empty).Object,
                new Fake<IAreaManager>().On("Retrieve", a => (Guid)a[0] == siteId && (string)a[1] == "Bar" ? bar : null).Object,
                new Fake<ICodeManager>().On("RetrieveList", a => codes[(string)a[0]]).Object,
                new Fake<IWorkingHoursManager>().On("RetrieveList", a => new Collection<WorkingHours> { new WorkingHours { Id = Guid.NewGuid(), Description = "Casual", WorkType = casual } }).Object,
                new Fake<IWageRateManager>()
                    .On("RetrieveWageRateDetailId", a => levels[(decimal)a[1]].Id)
                    .On("RetrieveWageClassification", a => levels.Values.Single(o => o.Id == (Guid)a[0])).Object,
                new Fake<IWageAwardManager>().On("Retrieve", a => award).Object,
                new Fake<ICalendarManager>().On("RetrieveCalendar", a => new Calendar(Guid.NewGuid(), (string)a[0], Guid.Empty)).Object,
                new Fake<ITaxScalesManager>().On("RetrieveList", a => new Collection<TaxScale> { new TaxScale { Id = Guid.NewGuid(), Description = "Tax free threshold" } }).Object,
                new Fake<IWorkTypeManager>().On("Retrieve", a => casual).Object);

            Employee ann = converter.Convert(records[0]);
            Assert.Equal(Guid.Empty, ann.Id);
            Assert.Equal(groupId, ann.GroupId);
            Assert.Equal("1001", ann.PayrollCode);
            Assert.Equal("ANN", ann.FirstName);
            Assert.Equal(bar.Id, ann.DefaultArea.Id);
            Assert.Equal(new[] { bar.Id }, ann.EmployeeArea);
            Assert.Equal(new[] { 22.50m, 24.00m }, ann.EmployeeTypeClassification.Select(o => o.WageClassification.Rate));
            Assert.Equal("Ms", ann.Salutation.Description);
            Assert.Equal("NSW", ann.State.Description);
            Assert.True(ann.PayrollExtras);
            Assert.Equal(PayrollCycle.Weekly, ann.PayrollCycle);
            Assert.Equal(EmploymentStatus.Current, ann.EmployeeStatusCode);
            Assert.Equal(award.Id, ann.WageAward.Id);
            Assert.Equal("Tax free threshold", ann.TaxScale.Description);

            Employee bobUpdated = converter.Convert(records[1]);
            Assert.Equal(bobId, bobUpdated.Id);
            Assert.Equal("Robert", bobUpdated.FirstName);
            Assert.Equal("9 Pitt St", bobUpdated.Address1);
            Assert.Equal("0400 333 444", bobUpdated.MobilePhone);
            Assert.Equal(24.00m, bobUpdated.DefaultClassification.WageClassification.Rate);
            Assert.False(bobUpdated.LimitByArea);
        }
    }
}
