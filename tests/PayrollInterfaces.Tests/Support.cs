using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Tests;

namespace PayrollInterfaces.Tests
{
    /// <summary>
    /// What the payroll interface tests share: the records they build, the lines a product's
    /// exporter wrote, and the product's own culture (en-AU) for the exporters that format with
    /// the current culture.
    /// </summary>
    public abstract class PayrollTest : IDisposable
    {
        protected static readonly DateTime Weekending = new DateTime(2024, 5, 12);
        protected static readonly DateTime Monday = new DateTime(2024, 5, 6);

        private readonly CultureInfo m_culture = Thread.CurrentThread.CurrentCulture;

        protected PayrollTest()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-AU");
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = m_culture;
        }

        protected static PayrollExportRecord Record(string employeeCode, string itemCode, decimal quantity, string departmentCode = "BAR")
        {
            return new PayrollExportRecord
            {
                EmployeeCode = employeeCode,
                FirstName = "John",
                LastName = "Smith",
                ItemCode = itemCode,
                Quantity = quantity,
                DepartmentCode = departmentCode,
                SiteCode = "01",
                PeriodEnding = Weekending,
                RosterDetailDate = Monday,
                ApplicableFrom = Monday.AddHours(9),
            };
        }

        /// <summary>
        /// The lines an exporter wrote to its stream (the exporters close it).
        /// </summary>
        protected static string[] Lines(Action<Stream> export)
        {
            var output = new MemoryStream();
            export(output);
            return Lines(new MemoryStream(output.ToArray()));
        }

        protected static string[] Lines(Stream written)
        {
            using (var reader = new StreamReader(written, Encoding.UTF8))
            {
                return reader.ReadToEnd().TrimEnd('\r', '\n').Replace("\r\n", "\n").Split('\n');
            }
        }

        protected static IConfiguration WeeklyConfiguration()
        {
            var configuration = new BaseConfiguration();
            configuration.AddProperty(SiteSettingConfigSwitches.PayrollCycle, (int)PayrollCycle.Weekly);
            configuration.AddProperty(SiteSettingConfigSwitches.RosterCycleStartDate, new DateTime(2024, 1, 1));
            configuration.AddProperty(SiteSettingConfigSwitches.StartDayOfWeek, DayOfWeek.Monday);
            configuration.AddProperty(SiteSettingConfigSwitches.StandardWorkingWeekCount, 1);
            return configuration;
        }

        /// <summary>
        /// A payroll interface whose code managers answer from the given codes.
        /// </summary>
        protected static IPayrollInterface PayrollInterface(Func<Guid, string> employeeCode = null, Func<Guid, DepartmentCode> departmentCode = null,
            Func<Guid, string> locationCode = null, Func<object[], object> itemCode = null)
        {
            var employeeCodes = new Fake<IEmployeeCodeManager>().On("EmployeeCode", a => employeeCode((Guid)a[0]));
            var departmentCodes = new Fake<IDepartmentCodeManager>().On("DepartmentCode", a => departmentCode((Guid)a[0]));
            var locationCodes = new Fake<ILocationCodeManager>().On("LocationCode", a => locationCode((Guid)a[0]));
            var itemCodes = new Fake<IItemCodeManager>().On("RetrieveCode", itemCode);
            return new Fake<IPayrollInterface>()
                .On("get_EmployeeCodeManager", a => employeeCodes.Object)
                .On("get_DepartmentCodeManager", a => departmentCodes.Object)
                .On("get_LocationCodeManager", a => locationCodes.Object)
                .On("get_ItemCodeManager", a => itemCodes.Object)
                .Object;
        }
    }
}
