using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.CodeGenerator;
using Workforce.LorlaTor.Services.PayrollInterfaces.MyobAccountRight;
using Workforce.LorlaTor.Services.PayrollInterfaces.MyobPowerPayImporter;
using Workforce.LorlaTor.Services.PayrollInterfaces.Validator;
using Xunit;
using Workforce.Tests;

namespace PayrollInterfaces.Tests
{
    /// <summary>
    /// MYOB AccountRight and MYOB PowerPay: tab-separated files with a header line.
    /// </summary>
    public class MyobTests : PayrollTest
    {
        [Fact]
        public void AccountRightWritesTimesheetLinesAndMakesLocationSeededCodes()
        {
            var exporter = new MyobAccountRightPayrollExporter();

            var lines = Lines(o => Assert.True(exporter.ExportPayroll(o, true, new[] { Record("SMI00042", "Base Hourly", 7.6m), Record("SMI00042", "Overtime (1.5x)", 2m) })));

            Assert.Equal(new[]
            {
                "Emp. Co./Last Name\tEmp. First Name\tPayroll Category\tJob\tNotes\tDate\tUnits\tEmp. Card ID",
                "Smith\tJohn\tBase Hourly\tBAR\t\t06/05/2024\t7.60\tSMI00042",
                "Smith\tJohn\tOvertime (1.5x)\tBAR\t\t06/05/2024\t2.00\tSMI00042",
            }, lines);
            Assert.False(exporter.ExportPayroll(new MemoryStream(), false, new[] { Record("SMI00042", "", 1m) }));
            Assert.Equal("Payroll Code not found", exporter.Messages.Single().Message);

            var generator = new MyobAccountRightCodeGenerator { Seed = 41 };
            Assert.Equal("SMI00042", generator.GenerateEmployeeCode("smithfield", new Employee(), 0));
            Assert.Equal("SMI00043", generator.GenerateEmployeeCode("smithfield", new Employee(), 0));
            Assert.Equal(43, generator.Seed);

            var validator = new MyobPremiereCodeValidator();
            Assert.True(validator.IsValidEmployeeCode("SMI00042"));
            Assert.False(validator.IsValidEmployeeCode(new string('E', 16)));
            Assert.True(validator.IsValidItemCode(new string('I', 31)));
            Assert.False(validator.IsValidItemCode(new string('I', 32)));
        }

        [Fact]
        public void PowerPayWritesDepartmentsPerSiteAndReadsPayFiles()
        {
            Guid groupId = Guid.NewGuid();
            var site = new Area(Guid.NewGuid(), "Smithfield");
            var bar = new Area(Guid.NewGuid(), "Bar");
            var kitchen = new Area(Guid.NewGuid(), "Kitchen");
            var codes = new[] { new DepartmentCode { AreaId = bar.Id, Code = "BAR", Label = "Bar" }, new DepartmentCode { AreaId = kitchen.Id, Code = "KIT", Label = "Kitchen and scullery, ground floor" } };
            var payrollInterface = PayrollInterface(departmentCode: id => codes.Single(o => o.AreaId == id), locationCode: id => id == site.Id ? "SMF" : null);
            var areas = new Fake<IAreaManager>()
                .On("RetrieveSiteList", a => (Guid)a[0] == groupId ? new Collection<Area> { site } : new Collection<Area>())
                .On("RetrieveActiveAreaList", a => (Guid)a[0] == site.Id ? new Collection<Area> { bar, kitchen } : new Collection<Area>());
            var exporter = new MyobPowerPayDepartmentExporter(payrollInterface, areas.Object);

            var lines = Lines(o => exporter.ExportDepartments(o, groupId));

            Assert.Equal(new[] { "Department Code\tDescription\tLocation Code", "BAR\tBar\tSMF", "KIT\tKitchen and scullery, ground f\tSMF" }, lines);
            Assert.Equal(2, exporter.Messages.Count());

            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(file, new[]
                {
                    "Employee\tPay Date\tLocation\tDepartment\tJob\tItem\tUnit\tQuantity\tAmount",
                    "E001\t12/05/2024\tSMF\tBAR\t\tORD\tHOURS\t38.00\t969.00",
                    "",
                    "E002\t12/05/2024\tSMF\tKIT\tJ7\tMEAL\tEACH\t2\t25.00",
                });
                var records = new PowerPayFileImporter().Import(file).ToList();

                Assert.Equal(new[] { "E001", "E002" }, records.Select(o => o.EmployeeCode));
                Assert.Equal(Weekending, records[0].PayDate);
                Assert.Equal(new[] { "SMF|BAR||ORD|HOURS|38.00|969.00", "SMF|KIT|J7|MEAL|EACH|2|25.00" },
                    records.Select(o => string.Join("|", o.LocationCode, o.DepartmentCode, o.JobNumber, o.ItemCode, o.Unit, o.Quantity, o.Amount)));

                File.AppendAllText(file, "E003\t31/02/2024\tSMF\tBAR\t\tORD\tHOURS\t1\t1\n");
                Assert.Contains("Line 5", Assert.Throws<PowerPayRecordException>(() => new PowerPayFileImporter().Import(file).ToList()).Message);
            }
            finally
            {
                File.Delete(file);
            }

            var validator = new MyobPowerPayCodeValidator();
            Assert.True(validator.IsValidDepartmentCode("BAR"));
            Assert.False(validator.IsValidDepartmentCode("BARBACK"));
        }
    }
}
