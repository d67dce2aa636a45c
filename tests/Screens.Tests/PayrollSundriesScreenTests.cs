using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.Rosters;
using Workforce.Views.Interfaces;
using WorkforceManagement.Views.PayrollSundries;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The sundries of a roster's day, as the roster editor opens them with its costed week: a
    /// sundry allowance of a shift shown and removed.
    /// </summary>
    [Collection("Program")]
    public class PayrollSundriesScreenTests
    {
        private readonly ProgramFixture m_program;

        public PayrollSundriesScreenTests(ProgramFixture program)
        {
            m_program = program;
        }

        [Fact]
        public void ShiftsSundryIsShownOnItsDayAndRemoved()
        {
            var week = new PayrollWeekRows(m_program);
            Penalty tools = week.NewPenalty(PenaltyClassification.Sundry, "Tools " + week.Name, 0, o =>
            {
                var allowance = new GeneralAllowancePenalty(o);
                allowance.PenaltyAllowanceType = PenaltyAllowanceType.LoadingPerDay;
                allowance.PenaltyAllowanceRate = 8;
            });
            Sql.Execute("INSERT INTO RosterSundry (Id, RosterDetailId, PenaltyId) VALUES (@p0, @p1, @p2)", Guid.NewGuid(), week.GraceShiftId, tools.Id);
            PayrollContainer container = week.Session.Resolve<IRosterCalculator>().CalculateContainer(SecurityUser.SupportUser.Id, PayrollWeekRows.Weekending, week.GroupId, CostType.Actual);
            Roster roster = week.Session.Resolve<IRosterManager>().Retrieve(week.RosterId);

            var shown = new List<PayrollActivity>();
            var removed = new List<PayrollActivity>();
            string title = null;
            PayrollSundriesPresenter attached = null;
            var doing = new ViewUser();
            var view = TestViews.Quiet<IPayrollSundriesView>()
                .On("AttachPresenter", a => { attached = (PayrollSundriesPresenter)a[0]; return null; })
                .On("SetTitle", a => { title = (string)a[0]; return null; })
                .On("AddPayrollSundry", a => { shown.Add((PayrollActivity)a[0]); return null; })
                .On("Remove", a => { removed.Add((PayrollActivity)a[0]); return null; })
                .On("DisplayPrompt", a => true)
                .On("Display", a => doing.Does(() =>
                {
                    PayrollActivity sundry = shown.Single();
                    Assert.Equal(new object[] { tools.Id, week.GraceId, 1m, 8m }, new object[] { sundry.PenaltyId, sundry.Employee.Id, sundry.PayItemUnits, sundry.PayItemRate });
                    Assert.True(attached.IsVisible(sundry) && attached.CanDelete(sundry));
                    attached.Delete(sundry);
                    Assert.Same(sundry, removed.Single());
                    Assert.True(attached.HasChanged);
                }, true));
            week.Session.RegisterInstance<IPayrollSundriesView>(view.Object);

            using (var presenter = week.Session.Resolve<PayrollSundriesPresenter>())
            {
                presenter.Display(container, roster, DayOfWeek.Monday);
            }

            doing.ThrowFailure();
            Assert.Equal("Roster Sundries for 'Bar'", title);
            Assert.Empty(container.RetrieveRosterSundries(week.GraceShiftId));
            Assert.Equal(0, Convert.ToInt32(Sql.Scalar("SELECT COUNT(*) FROM RosterSundry WHERE RosterDetailId=@p0", week.GraceShiftId)));
        }
    }
}
