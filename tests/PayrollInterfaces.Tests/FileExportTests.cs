using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.Adp;
using Workforce.LorlaTor.Services.PayrollInterfaces.Attache;
using Workforce.LorlaTor.Services.PayrollInterfaces.Greentree;
using Workforce.LorlaTor.Services.PayrollInterfaces.InfoTel;
using Workforce.LorlaTor.Services.PayrollInterfaces.Meridian;
using Workforce.LorlaTor.Services.PayrollInterfaces.Tabs;
using Workforce.LorlaTor.Services.PayrollInterfaces.Validator;
using Xunit;
using Workforce.Tests;

namespace PayrollInterfaces.Tests
{
    /// <summary>
    /// The products that take the week's payroll as a file of lines (character-separated, or
    /// XML elements for TABS), and Preceda's codes.
    /// </summary>
    public class FileExportTests : PayrollTest
    {
        [Fact]
        public void AdpWritesItemEmployeeQuantityAndDepartmentPerLine()
        {
            var lines = Lines(o => AdpPayrollCSVExporter.Export(o, new[] { Record("E001", "ORD", 7.5m), Record("E002", "SAT", 4m, "KIT") }));

            Assert.Equal(new[] { "ORD,E001,7.5,,BAR,x", "SAT,E002,4,,KIT,x" }, lines);
        }

        [Fact]
        public void AttacheWritesT5LinesAndMakesAndChecksEightCharacterCodes()
        {
            var meal = Record("OBRIEJ00", "MEAL", 2.5m);
            meal.IsAllowance = true;
            var messages = new Collection<PayrollMessage>();

            var lines = Lines(o => AttachePayrollCsvExporter.Export(o, new[] { Record("OBRIEJ00", "ORD", 38m), meal, Record("OBRIEJ00", "ORD", 1m, "") }, ref messages));

            string empty = new string(',', 11);
            Assert.Equal(new[] { "T5,01,OBRIEJ00,,N,ORD,38,,,,12/05/2024,BAR" + empty, "T5,01,OBRIEJ00,,A,MEAL,2.5,,,,12/05/2024,BAR" + empty }, lines);
            Assert.Equal(23, lines[0].Split(',').Length);
            Assert.Equal("Failed to export due to missing Department Code", messages.Single().Message);
            Assert.Equal("Smith, John", messages.Single().Employee);

            var generator = new AttacheCodeGenerator();
            var obrien = new Employee { FirstName = "John", LastName = "O'Brien-Smith" };
            var li = new Employee { FirstName = "Wei", LastName = "Li" };
            Assert.Equal("OBRIEJ00", generator.GenerateEmployeeCode("01", obrien, 0));
            Assert.Equal("OBRIEJ03", generator.GenerateEmployeeCode("01", obrien, 3));
            Assert.Equal("LIWEI", generator.GenerateEmployeeCode("01", li, 0));
            Assert.Equal("LIWEIC", generator.GenerateEmployeeCode("01", li, 12));
            Assert.Equal(string.Empty, generator.GenerateEmployeeCode("01", li, 36));

            var validator = new AttacheCodeValidator();
            Assert.True(validator.IsValidEmployeeCode("OBRIEJ00"));
            Assert.False(validator.IsValidEmployeeCode("OBRIEJ001"));
            Assert.Contains("no longer than 8", validator.LastError);
            Assert.True(validator.IsValidDepartmentCode(new string('D', 20)));
            Assert.False(validator.IsValidDepartmentCode(new string('D', 21)));
            Assert.False(validator.IsValidEntitlementCode(string.Empty));
        }

        [Fact]
        public void GreentreeWritesGlLinesWithNarrationAndSiteJoinedToDepartment()
        {
            var lines = Lines(o => new GreentreePayrollCSVExporter().Export(o, new[] { Record("E001", "ORD", 7.6m), Record("E002", "SUN", 5m, "KIT") }, "Week 19"));

            Assert.Equal(new[] { "GL,E001,ORD,06-May-24,7.6,Week 19,,01BAR,,,,,", "GL,E002,SUN,06-May-24,5,Week 19,,01KIT,,,,," }, lines);
        }

        [Fact]
        public void InfoTelWritesHeaderAndQuotedFieldsAndMakesTenCharacterCodes()
        {
            var lines = Lines(new InfoTelPayrollExporter().ExportPayroll(new[] { Record("SMITHJOHN", "ORD", 7.6m), Record("SMITHJOHN", "OT15", 2m, "BAR, FLOOR") }));

            Assert.Equal(new[] { "EMPCODE,TIMEKEY,HOURS,DEPT,T.B.A,T.B.A", "SMITHJOHN,ORD,7.6,BAR,,", "SMITHJOHN,OT15,2,\"BAR, FLOOR\",," }, lines);

            var generator = new InfoTelCodeGenerator();
            Assert.Equal("SMITHJOHN", generator.GenerateEmployeeCode("01", new Employee { FirstName = "John", LastName = "Smith" }, 0));
            Assert.Equal("SMITHJOHN2", generator.GenerateEmployeeCode("01", new Employee { FirstName = "John", LastName = "Smith" }, 2));
            Assert.Equal("FEATHERSJB", generator.GenerateEmployeeCode("01", new Employee { FirstName = "Jo", LastName = "Featherstonehaugh" }, 11));

            var validator = new InfoTelCodeValidator();
            Assert.True(validator.IsValidDepartmentCode("BAR01"));
            Assert.False(validator.IsValidDepartmentCode("BAR012"));
            Assert.True(validator.IsValidEmployeeCode("FEATHERSJB"));
            Assert.False(validator.IsValidEmployeeCode("FEATHERSJB1"));
        }

        [Fact]
        public void MeridianWritesBackslashSeparatedHeadersAndTransactionsPerCategory()
        {
            var ordinary = Record("E001", "ORD", 7.5m);
            ordinary.ItemCategoryId = 1;
            ordinary.Rate = 25.5m;
            var overtime = Record("E001", "OT15", 2.0m);
            overtime.ItemCategoryId = 5;
            overtime.Rate = 25.5m;
            overtime.OvertimeFactor = 1.5m;
            overtime.RosterDetailDate = Monday.AddDays(1);
            var rdo = Record("E001", "RDO", 7.6m);
            rdo.ItemCategoryId = 14;
            var sick = Record("E002", "SICK", 7.6m);
            sick.ItemCategoryId = 6;
            sick.Rate = 25.5m;
            var meal = Record("E002", "MEAL", 1m);
            meal.ItemCategoryId = 2;
            meal.Rate = 12.50m;
            var messages = new Collection<PayrollMessage>();

            var lines = Lines(o => MeridianPayrollExporter.Export(o, Weekending, new[] { ordinary, overtime, rdo, Record("", "ORD", 1m), sick, meal }, ref messages));

            var header = lines[0].Split('\\');
            Assert.Equal(7, header.Length);
            Assert.Equal(new[] { "MIFV02.00", "Northwind WFM Import", DateTime.Today.ToString("ddMMyyyy"), "12052024", "" }, header.Take(5));
            Assert.Equal("M", header[6]);
            Assert.Equal(new[]
            {
                @"E001\01\\\\\",
                @"\TH\25.5\BAR\450.0\0\0\0\0\0\06052024\",
                @"\TH\25.5\BAR\0\120.0\0\0\0\0\07052024\",
                @"E002\01\\\\\",
                @"\TS\25.5\BAR\456.0\\\\",
                @"\TN\\MEAL\\12.50\\1\12.50\\12.50\BAR\06052024\",
            }, lines.Skip(1));
            Assert.Equal("Failed to export due to missing Employee Code", messages.Single().Message);

            var validator = new MeridianCodeValidator();
            Assert.True(validator.IsValidEmployeeCode("E0000001"));
            Assert.False(validator.IsValidEmployeeCode("E00000001"));
        }

        [Fact]
        public void ClublineWritesClockEntriesInTimeOrderAndReportsIncompleteOnes()
        {
            Guid groupId = Guid.NewGuid();
            var employees = new Fake<IEmployeeManager>().On("Retrieve", a => (string)a[0] == "4821" && (Guid)a[1] == groupId ? new Employee { FirstName = "John", LastName = "Smith" } : null);
            var exporter = new ClublineExporter(groupId, employees.Object);
            var records = new[]
            {
                new ClublineExportRecord { EntryTime = Monday.AddHours(16), TransactionSerialNumber = 13, RecordType = ClublineExportRecordType.Out, UserPin = "4821" },
                new ClublineExportRecord { EntryTime = Monday.AddHours(7.5), TransactionSerialNumber = 12, RecordType = ClublineExportRecordType.In, UserPin = "4821" },
                new ClublineExportRecord { EntryTime = Monday.AddHours(12), TransactionSerialNumber = 14, RecordType = ClublineExportRecordType.None, UserPin = "4821" },
                new ClublineExportRecord { EntryTime = Monday.AddHours(12), TransactionSerialNumber = 15, RecordType = ClublineExportRecordType.Break, UserPin = string.Empty },
            };

            var lines = Lines(o => Assert.True(exporter.ExportToPayroll(o, records)));

            Assert.Equal(new[] { "06/05/2024,07:30,12,105,In Entry,4821,1,0", "06/05/2024,16:00,13,105,Out Entry,4821,1,0" }, lines);
            Assert.Equal("Record Type not set", exporter.Messages.Single().Message);
            Assert.Equal("Smith, John", exporter.Messages.Single().Employee);

            var validator = new ClublineCodeValidator();
            Assert.True(validator.IsValidDepartmentCode("BAR001"));
            Assert.False(validator.IsValidDepartmentCode("BAR0012"));
        }

        [Fact]
        public void TabsWritesPayDetailsBetweenHeaderAndFooterAndRefusesRecordsWithoutCodes()
        {
            var ordinary = Record("E001", "ORD", 7.6m);
            ordinary.Rate = 25.5m;
            ordinary.Amount = 193.8m;
            var exporter = new TabsPayrollExporter();

            var lines = Lines(o => Assert.True(exporter.ExportPayroll(o, new[] { ordinary })));

            Assert.Equal(new[]
            {
                "<mXML><Identity><SystemId>CE</SystemId><SiteCode>0</SiteCode></Identity><PayDate>2024-05-12</PayDate>",
                "<PayDetails><EmployeeCode>E001</EmployeeCode><LocationId>BAR</LocationId><PayItemCode>ORD</PayItemCode><Hours>7.60</Hours><HourlyRate>25.5000</HourlyRate><TotalAmount>193.8000</TotalAmount></PayDetails>",
                "</mXML>",
            }, lines);
            Assert.Equal("ORD", System.Xml.Linq.XElement.Parse(string.Join("", lines)).Element("PayDetails").Element("PayItemCode").Value);

            var noDepartment = Record("E001", "ORD", 7.6m, DepartmentCode.EmptyCode.Code);
            Assert.False(exporter.ExportPayroll(new System.IO.MemoryStream(), new[] { noDepartment, Record("", "ORD", 1m), Record("E001", "ERR", 1m) }));
            Assert.Equal(new[] { "Department code not found for area " + Guid.Empty, "Payroll Employee code not found", "Payroll Code not found for penalty" }, exporter.Messages.Select(o => o.Message));
        }

        [Fact]
        public void PrecedaTakesCodesWithinItsLengthsAndRequiresEntitlementCodes()
        {
            var validator = new PrecedaCodeValidator();

            Assert.True(validator.IsValidDepartmentCode("BAR00001"));
            Assert.False(validator.IsValidDepartmentCode("BAR000001"));
            Assert.True(validator.IsValidItemCode("OT"));
            Assert.False(validator.IsValidItemCode("ORD"));
            Assert.Contains("no longer than 2", validator.LastError);
            Assert.True(validator.IsValidWageRate("A1"));
            Assert.False(validator.IsValidWageRate("A12"));
            Assert.True(validator.IsValidEmployeeCode("000000012345"));
            Assert.False(validator.IsValidEmployeeCode("0000000123456"));
            Assert.True(validator.IsValidEntitlementCode("AL"));
            Assert.False(validator.IsValidEntitlementCode(string.Empty));
            Assert.False(validator.IsValidEntitlementCode("ANNUALL"));
            Assert.Equal(12, validator.MaximumEmployeeCodeLength);
        }
    }
}
