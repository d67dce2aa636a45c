using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.Rosters;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The payroll summary of a finalised week, per site and per area, against the revenue entered
    /// for an area, driven through its presenter as its form does.
    /// </summary>
    [Collection("Program")]
    public class PayrollSummaryScreenTests
    {
        private readonly ProgramFixture m_program;

        public PayrollSummaryScreenTests(ProgramFixture program)
        {
            m_program = program;
        }

        /// <summary>
        /// The week processed, its item codes linked (the wage category's ordinary hours to an
        /// ordinary code, the overtime penalty's two overtime parts to an overtime code) and its
        /// summary made, as finalising the week does.
        /// </summary>
        private static PayrollWeekRows FinalisedWeek(ProgramFixture program)
        {
            var week = new PayrollWeekRows(program);
            IPayrollInterface payroll = week.Session.Resolve<IPayrollInterface>();
            var ordinary = new ItemCode { Code = "O" + week.Name, CategoryId = (int)ItemCodeCategory.Ordinary };
            var overtime = new ItemCode { Code = "T" + week.Name, CategoryId = (int)ItemCodeCategory.Overtime };
            payroll.ItemCodeManager.Create(ordinary);
            payroll.ItemCodeManager.Create(overtime);
            var all = new WageClassification(Guid.Empty, 0, 0, "<All>");
            payroll.ItemCodeManager.LinkCode(ordinary, new WageRate(week.WageRateId, "Casual"), all, new Penalty(Guid.Empty, "<All>"), new DayType(0, "<All>"), 0);
            foreach (int part in new[] { 2, 3 })
            {
                payroll.ItemCodeManager.LinkCode(overtime, new WageRate(Guid.Empty, "<All>"), all, new Penalty(week.OvertimeId, week.Overtime), new DayType(0, "<All>"), part);
            }

            IRosterCalculator calculator = week.Session.Resolve<IRosterCalculator>();
            calculator.Process(calculator.CalculateContainer(SecurityUser.SupportUser.Id, PayrollWeekRows.Weekending, week.GroupId, CostType.Actual));
            IAreaManager areas = week.Session.Resolve<IAreaManager>();
            payroll.GenerateAreaCodes(week.Site, areas.RetrieveAreaList(week.SiteId));
            payroll.CreatePayrollSummary(PayrollWeekRows.Weekending, week.GroupId);
            return week;
        }

        [Fact]
        public void SiteSummaryIsShownPerCategoryAndAnAreasRevenueSaved()
        {
            PayrollWeekRows week = FinalisedWeek(m_program);
            var rows = new List<PayrollSummary>();
            var areas = new List<Area>();
            var revenue = new List<decimal>();
            bool editing = true;
            DateTime shownDate = DateTime.MinValue;
            PayrollSummaryPresenter attached = null;
            var doing = new ViewUser();
            var view = TestViews.Quiet<IPayrollSummaryView>()
                .On("AttachPresenter", a => { attached = (PayrollSummaryPresenter)a[0]; return null; })
                .On("set_CurrentDate", a => { shownDate = (DateTime)a[0]; return null; })
                .On("get_CurrentDate", a => shownDate)
                .On("ClearGrid", a => { rows.Clear(); return null; })
                .On("AddPayrollSummary", a => { rows.AddRange((Collection<PayrollSummary>)a[0]); return null; })
                .On("AddArea", a => { areas.Add((Area)a[0]); return null; })
                .On("set_RevenueTotal", a => { revenue.Add((decimal)a[0]); return null; })
                .On("set_IsEditingEnabled", a => { editing = (bool)a[0]; return null; })
                .On("Display", a => doing.Does(() =>
                {
                    // The site: all its areas, per category.
                    Assert.False(editing);
                    Assert.Equal(new[] { "Ordinary 15.5 395.25", "Overtime 2.5 102.00" },
                        rows.Select(o => string.Format("{0} {1:0.##} {2:0.00}", o.Category.Description, o.ActualHours, o.ActualAmount)));
                    Assert.Equal(0m, revenue.Last());

                    // The bar: its revenue entered and saved, which the site's takes too.
                    attached.ChangeArea(areas.Single(o => o.Id == week.AreaId));
                    Assert.True(editing);
                    attached.SetPayRevenue(2000m);
                    attached.Save();
                    attached.ChangeArea(areas.First());
                    Assert.Equal(2000m, revenue.Last());
                }, null));
            week.Session.RegisterInstance<IPayrollSummaryView>(view.Object);

            using (var presenter = week.Session.Resolve<PayrollSummaryPresenter>())
            {
                presenter.Display(week.Site, PayrollWeekRows.Weekending);
            }

            doing.ThrowFailure();
            Assert.Equal(PayrollWeekRows.Weekending, shownDate);
            IPayRevenueManager revenues = week.Session.Resolve<IPayrollInterface>().RevenueManager;
            Assert.Equal(2000m, revenues.RetrieveRevenueForArea(week.GroupId, PayrollWeekRows.Weekending, new Area(week.AreaId)).Revenue);
        }
    }
}
