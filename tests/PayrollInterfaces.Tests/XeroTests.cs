using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DevDefined.OAuth.Framework;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.WFMXero;
using Workforce.LorlaTor.Services.PayrollInterfaces.Xero;
using XeroApi.OAuth;
using Xunit;

namespace PayrollInterfaces.Tests
{
    /// <summary>
    /// Xero: the week's timesheets sent to the Xero API (its stand-in) and the posted pay run's
    /// payslips read back, as the Xero export and import screens do it through XeroManager.
    /// </summary>
    public class XeroTests : PayrollTest, IClassFixture<XeroApiFixture>
    {
        private static readonly IToken AccessToken = new TokenBase { Token = "access-token", TokenSecret = "access-secret" };

        private readonly XeroApiPublicSession m_session = XeroManager.XeroSession();

        private string Send(string method, string endpoint, string xml = null)
        {
            string response;
            Assert.True(XeroManager.SendRequest(XeroManager.XeroRequest(m_session, AccessToken, method, endpoint, xml), out response), response);
            return response;
        }

        [Fact]
        public void TimesheetIsSentWithEachEarningsRatesUnitsPerDay()
        {
            Guid employeeId = Guid.NewGuid();
            var ordinary = new ItemCode(Guid.NewGuid(), "ORD");
            var overtime = new ItemCode(Guid.NewGuid(), "OT15");
            var records = new List<PayrollExportRecord> { Record(employeeId.ToString(), "ORD", 7.6m), Record(employeeId.ToString(), "ORD", 6m), Record(employeeId.ToString(), "OT15", 2m), Record(employeeId.ToString(), "UNLINKED", 1m), Record("", "ORD", 1m) };
            records[1].RosterDetailDate = Monday.AddDays(1);
            records[2].RosterDetailDate = Monday.AddDays(1);
            string xml;
            using (var reader = new StreamReader(new XeroTimesheetExporter().WriteXml(records, Monday, Weekending, new[] { ordinary, overtime })))
            {
                xml = reader.ReadToEnd();
            }

            Send("POST", XeroConstants.TimesheetsEndpoint, xml);

            string response;
            Assert.True(XeroManager.SendRequest(XeroManager.XeroFilteredRequest(m_session, AccessToken, XeroConstants.TimesheetsEndpoint, string.Format("EmployeeID==Guid(\"{0}\")", employeeId)), out response), response);
            XElement timesheet = Assert.Single(XElement.Parse(response).Element("Timesheets").Elements("Timesheet"));
            Assert.Equal(employeeId.ToString(), (string)timesheet.Element("EmployeeID"));
            Assert.StartsWith("2024-05-06T00:00:00", (string)timesheet.Element("StartDate"));
            Assert.StartsWith("2024-05-12T00:00:00", (string)timesheet.Element("EndDate"));
            Assert.Equal("DRAFT", (string)timesheet.Element("Status"));
            var units = timesheet.Element("TimesheetLines").Elements("TimesheetLine")
                .ToDictionary(o => (string)o.Element("EarningsRateID"), o => string.Join(" ", o.Element("NumberOfUnits").Elements("NumberOfUnit").Select(u => u.Value)));
            Assert.Equal(2, units.Count);
            Assert.Equal("7.6 6 0.0 0.0 0.0 0.0 0.0", units[ordinary.Id.ToString()]);
            Assert.Equal("0.0 2 0.0 0.0 0.0 0.0 0.0", units[overtime.Id.ToString()]);
        }

        [Fact]
        public void PostedPayRunsPayslipsAreReadBackAsPayImports()
        {
            Guid calendarId = Guid.NewGuid(), payRunId = Guid.NewGuid(), payslipId = Guid.NewGuid(), employeeId = Guid.NewGuid();
            Guid ordinary = Guid.NewGuid(), annualLeave = Guid.NewGuid(), uniform = Guid.NewGuid(), union = Guid.NewGuid();
            Send("POST", XeroConstants.PayrollCalendarsEndpoint, string.Format(
                "<PayrollCalendars><PayrollCalendar><PayrollCalendarID>{0}</PayrollCalendarID><Name>Fortnightly</Name><CalendarType>FORTNIGHTLY</CalendarType></PayrollCalendar>" +
                "<PayrollCalendar><PayrollCalendarID>{1}</PayrollCalendarID><Name>Weekly</Name><CalendarType>WEEKLY</CalendarType></PayrollCalendar></PayrollCalendars>", Guid.NewGuid(), calendarId));
            Send("POST", XeroConstants.PayRunsEndpoint, string.Format(
                "<PayRuns><PayRun><PayRunID>{0}</PayRunID><PayrollCalendarID>{1}</PayrollCalendarID><PayRunPeriodEndDate>2024-05-12T00:00:00</PayRunPeriodEndDate><PayRunStatus>DRAFT</PayRunStatus></PayRun>" +
                "<PayRun><PayRunID>{2}</PayRunID><PayrollCalendarID>{1}</PayrollCalendarID><PayRunPeriodEndDate>2024-05-12T00:00:00</PayRunPeriodEndDate><PayRunStatus>POSTED</PayRunStatus>" +
                "<Payslips><Payslip><PayslipID>{3}</PayslipID><EmployeeID>{4}</EmployeeID></Payslip></Payslips></PayRun></PayRuns>", Guid.NewGuid(), calendarId, payRunId, payslipId, employeeId));
            Send("POST", XeroConstants.PayslipEndpoint, string.Format(
                "<Payslip><PayslipID>{0}</PayslipID><EmployeeID>{1}</EmployeeID><FirstName>John</FirstName><LastName>Smith</LastName><NetPay>900.00</NetPay>" +
                "<EarningsLines><EarningsLine><EarningsRateID>{2}</EarningsRateID><RatePerUnit>25.50</RatePerUnit><NumberOfUnits>30.40</NumberOfUnits></EarningsLine></EarningsLines>" +
                "<LeaveEarningsLines><LeaveEarningsLine><EarningsRateID>{3}</EarningsRateID><RatePerUnit>25.50</RatePerUnit><NumberOfUnits>7.60</NumberOfUnits></LeaveEarningsLine></LeaveEarningsLines>" +
                "<DeductionLines><DeductionLine><DeductionTypeID>{4}</DeductionTypeID><Amount>5.00</Amount></DeductionLine></DeductionLines>" +
                "<ReimbursementLines><ReimbursementLine><ReimbursementTypeID>{5}</ReimbursementTypeID><Description>Uniform</Description><Amount>20.00</Amount></ReimbursementLine></ReimbursementLines></Payslip>",
                payslipId, employeeId, ordinary, annualLeave, union, uniform));

            Assert.Equal(calendarId, XeroManager.RetrievePayrollCalendarId(m_session, AccessToken, PayrollCycle.Weekly));
            Assert.Equal(payRunId, XeroManager.RetrievePostedPayRunId(m_session, AccessToken, Weekending, calendarId));
            var payslipIds = XeroManager.ParsePayRunDetailResponse(Send("GET", string.Format("{0}/{1}", XeroConstants.PayRunsEndpoint, payRunId)));
            Assert.Equal(new[] { payslipId }, payslipIds);

            Guid employeeCode;
            var imports = XeroPayslipImporter.ReadXml(Send("GET", string.Format("{0}/{1}", XeroConstants.PayslipEndpoint, payslipIds.Single())), out employeeCode).ToList();

            Assert.Equal(employeeId, employeeCode);
            Assert.Equal(new[] { ordinary, annualLeave, uniform }, imports.Select(o => o.ItemId));
            Assert.Equal(new[] { 30.40m, 7.60m, 0m }, imports.Select(o => o.Hours));
            Assert.Equal(new[] { 25.50m, 25.50m, 20.00m }, imports.Select(o => o.Amount));
        }
    }
}
