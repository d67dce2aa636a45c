using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.Rosters.Formatter;
using Workforce.LorlaTor.Services.Rosters.Transport;

namespace Workforce.LorlaTor.Services.Rosters
{
    /// <summary>
    /// Sends the rostered shifts of a site to employees: the formatter turns the shifts into
    /// text and the transport delivers it. In Bulk (Single) mode one document with every valid
    /// employee goes out through the transport; in PerEmployee (Composite) mode each valid
    /// employee the transport can reach gets their own. Only employees added as valid and with
    /// shifts in the site's rosters are exported. With splitOnWeekending a roster cycle of
    /// several weeks is sent week by week. Export returns a RosterExport per employee sent,
    /// with status Sent, or Error and the error's message.
    /// </summary>
    public class RosterExporter
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RosterExporter));

        private IFormatter m_formatter;
        private ITransport m_transport;
        private HashSet<Guid> m_validEmployees = new HashSet<Guid>();

        public RosterExporter(IFormatter formatter, ITransport transport)
        {
            if (formatter == null) throw new ArgumentNullException("formatter");
            if (transport == null) throw new ArgumentNullException("transport");

            m_formatter = formatter;
            m_transport = transport;
        }

        public void AddValidEmployees(IEnumerable<Guid> employeeIds)
        {
            foreach (Guid id in employeeIds)
            {
                m_validEmployees.Add(id);
            }
        }

        public IEnumerable<RosterExport> Export(PayrollContainer container, Guid siteId, string siteDescription, RosterExportMode mode, bool splitOnWeekending)
        {
            if (container == null) throw new ArgumentNullException("container");

            var results = new Dictionary<Guid, RosterExport>();
            DateTime start = container.StartDate == DateTime.MinValue ? container.WeekendingDate.Date.AddDays(-6) : container.StartDate.Date;

            var weeks = new List<DateTime>();
            if (splitOnWeekending)
            {
                for (DateTime weekending = start.AddDays(6); weekending <= container.WeekendingDate.Date; weekending = weekending.AddDays(7))
                    weeks.Add(weekending);
            }
            else
            {
                weeks.Add(container.WeekendingDate.Date);
            }

            List<PayrollEmployee> employees = container.Employees
                .Where(o => o.Employee != null && m_validEmployees.Contains(o.Employee.Id))
                .OrderBy(o => o.Employee.LastName).ThenBy(o => o.Employee.FirstName)
                .ToList();

            foreach (DateTime weekending in weeks)
            {
                DateTime from = splitOnWeekending ? weekending.AddDays(-6) : start;

                var shifts = new List<KeyValuePair<PayrollEmployee, List<PayrollDate>>>();
                foreach (PayrollEmployee employee in employees)
                {
                    List<PayrollDate> dates = employee.PayrollDates
                        .Where(o => o.CalendarDate.Date >= from && o.CalendarDate.Date <= weekending && Shifts(container, o, siteId).Any())
                        .OrderBy(o => o.CalendarDate)
                        .ToList();
                    if (dates.Any())
                        shifts.Add(new KeyValuePair<PayrollEmployee, List<PayrollDate>>(employee, dates));
                }

                if (!shifts.Any())
                    continue;

                if (mode == RosterExportMode.Bulk)
                {
                    RosterExportData data = Format(container, siteId, siteDescription, weekending, shifts);
                    string error = Send(() => m_transport.Send(weekending, container.RosterCycle, data));
                    foreach (var employee in shifts)
                        SetResult(results, container, siteId, employee.Key.Employee.Id, error);
                }
                else
                {
                    foreach (var employee in shifts)
                    {
                        if (!m_transport.CanSend(employee.Key.Employee))
                            continue;

                        RosterExportData data = Format(container, siteId, siteDescription, weekending, new[] { employee });
                        string error = Send(() => m_transport.Send(weekending, container.RosterCycle, employee.Key.Employee, data));
                        SetResult(results, container, siteId, employee.Key.Employee.Id, error);
                    }
                }
            }

            return results.Values.ToList();
        }

        private static IEnumerable<PayrollDetail> Shifts(PayrollContainer container, PayrollDate date, Guid siteId)
        {
            return date.RosteredRecords.Where(o => IsInSite(container, o, siteId)).OrderBy(o => o.StartTime);
        }

        private static bool IsInSite(PayrollContainer container, PayrollDetail detail, Guid siteId)
        {
            Roster roster = container.RetrieveRoster(detail.RosterId);
            Area area = roster != null ? roster.Area : new Area(detail.Area);
            return area != null && (area.Id == siteId || area.SiteId == siteId);
        }

        private RosterExportData Format(PayrollContainer container, Guid siteId, string siteDescription, DateTime weekending,
            IEnumerable<KeyValuePair<PayrollEmployee, List<PayrollDate>>> shifts)
        {
            m_formatter.Reset();
            m_formatter.StartDocument();
            m_formatter.StartHeader(weekending, siteDescription);
            m_formatter.StartTitle();
            m_formatter.EndTitle();
            m_formatter.EndHeader();
            m_formatter.StartBody();

            m_formatter.StartDayOfWeekHeader();
            for (int i = -6; i <= 0; i++)
            {
                m_formatter.StartDayOfWeek(weekending.AddDays(i).DayOfWeek);
                m_formatter.EndDayOfWeek();
            }
            m_formatter.EndDayOfWeekHeader();

            foreach (var employee in shifts)
            {
                m_formatter.StartEmployee(employee.Key.Employee);
                foreach (PayrollDate date in employee.Value)
                {
                    m_formatter.StartPayrollDate(date);
                    foreach (PayrollDetail detail in Shifts(container, date, siteId))
                    {
                        m_formatter.StartPayrollDetail(detail);
                        m_formatter.EndPayrollDetail();
                    }
                    m_formatter.EndPayrollDate();
                }
                m_formatter.EndEmployee();
            }

            m_formatter.EndBody();
            m_formatter.Footer();
            m_formatter.EndDocument();
            return m_formatter.Build();
        }

        private static string Send(Action send)
        {
            try
            {
                send();
                return null;
            }
            catch (Exception ex)
            {
                log.Error("Roster export failed: " + ex.Message, ex);
                return ex.Message;
            }
        }

        private static void SetResult(Dictionary<Guid, RosterExport> results, PayrollContainer container, Guid siteId, Guid employeeId, string error)
        {
            RosterExport export;
            if (!results.TryGetValue(employeeId, out export))
            {
                export = new RosterExport();
                export.EmployeeId = employeeId;
                export.WeekendingDate = container.WeekendingDate;
                export.GroupId = container.GroupId;
                export.SiteId = siteId;
                export.Status = RosterExportStatus.Sent;
                results.Add(employeeId, export);
            }

            // an error in any week of the export marks the employee's export as failed
            if (error != null)
            {
                export.Status = RosterExportStatus.Error;
                export.StatusMessage = error;
            }
        }
    }
}
