using System;
using System.Collections.Generic;
using System.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.Rosters;
using Workforce.LorlaTor.Services.Rosters.Formatter;
using Workforce.LorlaTor.Services.Rosters.Transport;

namespace Services.Tests
{
    /// <summary>
    /// A calculated roster for the week ending Sunday 15 June 2025 in the bar of the Harbour Hotel:
    /// Ann Lee works Monday 09:00-17:00 and Thursday 12:00-20:00. Export sends it as the roster
    /// export screen does, through RosterExporter with a formatter and a transport.
    /// </summary>
    internal sealed class RosterWeek
    {
        public const string Venue = "Harbour Hotel";
        public static readonly DateTime Weekending = new DateTime(2025, 6, 15);

        public readonly Guid SiteId = Guid.NewGuid();
        public readonly PayrollContainer Container = new PayrollContainer();
        public readonly Employee Employee;
        public readonly PayrollEmployee PayrollEmployee;
        public readonly Roster Roster;

        public RosterWeek()
        {
            var bar = new Area(Guid.NewGuid(), "Bar") { SiteId = SiteId };
            var roster = Roster = new Roster { Id = Guid.NewGuid(), Area = bar, Weekending = Weekending };
            Container.StartDate = Weekending.AddDays(-6);
            Container.WeekendingDate = Weekending;
            Container.GroupId = Guid.NewGuid();
            Container.CostType = CostType.Roster;
            Container.AddRoster(roster);

            Employee = new Employee(Guid.NewGuid())
            {
                FirstName = "Ann", LastName = "Lee",
                Email = "ann.lee@example.com", CanReceiveEmail = true,
                MobilePhone = "0400 111 222", CanReceiveSms = true,
            };
            PayrollEmployee employee = PayrollEmployee = Container.AddPayrollEmployee(new PayrollEmployee(Employee.Id) { Employee = Employee });
            Shift(employee, roster, Weekending.AddDays(-6), 9, 17);
            Shift(employee, roster, Weekending.AddDays(-3), 12, 20);
        }

        /// <summary>
        /// An approved rostered shift from the start hour to the end hour of the date.
        /// </summary>
        public static PayrollDetail Shift(PayrollEmployee employee, Roster roster, DateTime date, int start, int end)
        {
            var shift = new PayrollDetail
            {
                CostType = CostType.Roster,
                IsApproved = true,
                RosterId = roster.Id,
                RosterDetailId = Guid.NewGuid(),
                Area = new SimpleArea(roster.Area),
                IsRostered = true,
                StartTime = date.AddHours(start),
                EndTime = date.AddHours(end),
            };
            employee.AddPayrollDate(date).AddSummary(shift);
            return shift;
        }

        public List<RosterExport> Export(IFormatter formatter, ITransport transport, RosterExportMode mode, bool splitOnWeekending)
        {
            var exporter = new RosterExporter(formatter, transport);
            exporter.AddValidEmployees(new[] { Employee.Id });
            return exporter.Export(Container, SiteId, Venue, mode, splitOnWeekending).ToList();
        }

        /// <summary>
        /// The site settings for outgoing mail through the SMTP sink.
        /// </summary>
        public static BaseConfiguration MailSettings(StandIn smtp)
        {
            var config = new BaseConfiguration();
            config.SetProperty(SiteSettingConfigSwitches.SmtpServer, "127.0.0.1");
            config.SetProperty(SiteSettingConfigSwitches.SmtpPort, smtp.Port);
            config.SetProperty(SiteSettingConfigSwitches.EmailFromAddress, "rosters@harbourhotel.example.com");
            return config;
        }
    }
}
