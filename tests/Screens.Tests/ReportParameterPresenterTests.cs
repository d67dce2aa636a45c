using System;
using Microsoft.Practices.Unity;
using ReportModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Reports.Core;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The report criteria screen puts what the user chose (site, period, sort, filter values,
    /// options) into the report's parameters.
    /// </summary>
    [Collection("Program")]
    public class ReportParameterPresenterTests
    {
        private readonly ProgramFixture m_program;

        public ReportParameterPresenterTests(ProgramFixture program)
        {
            m_program = program;
        }

        [Fact]
        public void ChosenCriteriaReachTheReport()
        {
            var site = new Area { Description = "Harbour", AreaType = AreaType.Site, GroupId = m_program.GroupId, SuperAreaId = m_program.GroupId, IsActive = true };
            m_program.Container.Resolve<IAreaManager>().Create(site);
            Guid siteId = site.Id;
            var bob = new FilterResult(7, "Bob");
            var ann = new FilterResult(8, "Ann");
            IReportFilter employees = new Fake<IReportFilter>()
                .On("get_Name", a => "Employees")
                .On("get_ParameterName", a => "EmployeeIds")
                .On("get_IsMultiSelect", a => true)
                .On("Retrieve", a => new[] { bob, ann })
                .On("IsListening", a => false).Object;
            var costs = new CustomReportOption { Name = "ShowCosts", Caption = "Costs" };
            costs.Parameters.Add(new ReportParameter { Caption = "Show", OnValue = true });
            var report = new Report { ReportTitle = "Hours worked", ReportComments = "Hours by employee" };
            report.PeriodTypes.Add(DatePeriodType.Weekending);
            report.PeriodTypes.Add(DatePeriodType.DateRange);
            report.SortBy.SortFields.Add(new SortField { Name = "LastName", Caption = "Surname", IsSelected = true });
            report.Filters.Add(employees);
            report.Options.Add(costs);
            report.ReportParameters.SetParameter(DefaultParameters.GroupId, m_program.GroupId);
            report.ReportParameters.SetParameter(DefaultParameters.SiteId, siteId);
            report.ReportParameters.SetParameter(DefaultParameters.Weekending, new DateTime(2024, 5, 12));

            string infoLabel = null;
            bool filterSelectionEnabled = false;
            ReportParameterPresenter presenter = null;
            var view = new Fake<IReportParameterView>();
            foreach (string member in new[] { "BeginUpdate", "EndUpdate", "RemovePresenter", "AddSite", "AddDatePeriodType", "AddSortField",
                "AddFilter", "AddOption", "ClearFilterResults", "AddFilterResult", "set_Title", "set_Explanation", "set_IsWeekending",
                "set_RangeStart", "set_RangeEnd", "set_DatePeriodType", "set_IsRangeStartVisible", "set_IsRangeEndVisible",
                "set_IsTemplateVisible", "set_IsDateSelectionVisible", "set_IsSubFilterSelectionEnabled", "set_IsAllowMultiSelect" })
            {
                view.On(member, a => null);
            }

            view.On("AttachPresenter", a => { presenter = (ReportParameterPresenter)a[0]; return null; })
                .On("set_IsFilterSelectionEnabled", a => { filterSelectionEnabled = (bool)a[0]; return null; })
                .On("get_IsFilterSelectionEnabled", a => filterSelectionEnabled)
                .On("get_SelectedFilter", a => null)
                .On("get_SelectedSubFilter", a => null)
                .On("get_FilterResults", a => new[] { ann })
                .On("Display", a =>
                {
                    presenter.ChangePeriodType(DatePeriodType.DateRange);
                    presenter.SetRangeStart(new DateTime(2024, 5, 6));
                    presenter.SetRangeEnd(new DateTime(2024, 5, 19));
                    presenter.ExecuteFilter(employees);
                    presenter.SetIsFilteredByAll(false);
                    costs.Parameters[0].IsSelected = true;
                    presenter.DisplayInfoView();
                    return true;
                });
            var info = new Fake<IReportInfoView>()
                .On("SetLabel", a => { infoLabel = (string)a[0]; return null; })
                .On("SetDescription", a => null)
                .On("Display", a => null);

            m_program.Container.RegisterInstance<IReportParameterView>(view.Object);
            m_program.Container.RegisterInstance<IReportInfoView>(info.Object);
            Assert.True(m_program.Container.Resolve<ReportParameterPresenter>().Display(report));

            ReportParameters chosen = report.ReportParameters;
            Assert.Equal(siteId, chosen.GetValue<Guid>(DefaultParameters.SiteId));
            Assert.Equal(m_program.GroupId, chosen.GetValue<Guid>(DefaultParameters.GroupId));
            Assert.Equal(m_program.User.Id, chosen.GetValue<Guid>(DefaultParameters.UserId));
            Assert.Equal("LastName", chosen.GetValue<string>(DefaultParameters.SortByField));
            Assert.Equal("EmployeeIds", chosen.GetValue<string>(DefaultParameters.ExecutedFilter));
            Assert.Equal("8", chosen.GetValue<string>("EmployeeIds"));
            Assert.Equal(new DateTime(2024, 5, 6), chosen.GetValue<DateTime>(DefaultParameters.RangeBegin));
            Assert.Equal(new DateTime(2024, 5, 19), chosen.GetValue<DateTime>(DefaultParameters.RangeEnd));
            Assert.False(chosen.IsDefined(DefaultParameters.Weekending));
            Assert.Equal(true, chosen.GetValue<bool>("ShowCosts"));
            Assert.Contains("For Employees: Ann", chosen.GetValue<string>(DefaultParameters.Explanation));
            Assert.Equal("Hours worked", infoLabel);
        }
    }
}
