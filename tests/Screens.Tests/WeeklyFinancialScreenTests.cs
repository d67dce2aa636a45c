using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The weekly financials screen: a week's rosters and approved timesheets processed through
    /// the payroll engine into each employee's pay, a wage adjustment added, the week finalised and
    /// unfinalised, driven through its presenter as its form does.
    /// </summary>
    [Collection("Program")]
    public class WeeklyFinancialScreenTests
    {
        private readonly ProgramFixture m_program;

        public WeeklyFinancialScreenTests(ProgramFixture program)
        {
            m_program = program;
        }

        /// <summary>
        /// What the test view was shown: the payroll rows, errors, prompts, the buttons' state and
        /// the status header.
        /// </summary>
        private sealed class Shown
        {
            public readonly List<PayrollActivity> Payroll = new List<PayrollActivity>();
            public readonly List<string> Errors = new List<string>();
            public readonly List<string> Prompts = new List<string>();
            public readonly Dictionary<string, object> State = new Dictionary<string, object>();
            public WeeklyFinancialPresenter Presenter;
            public bool Answer = true;

            public bool Is(string name)
            {
                return (bool)State[name];
            }

            public string Header
            {
                get { return (string)State["SetWeeklyStatusHeader"]; }
            }

            public IEnumerable<string> Pay(Guid employeeId)
            {
                return Payroll.Where(o => o.Employee.Id == employeeId).OrderBy(o => o.ApplicableFrom).ThenBy(o => o.PayItemType.Id)
                    .Select(o => string.Format("{0} {1:0.##} x {2:0.00}", Presenter.SundryHeader(o), o.PayItemUnits, o.PayItemRate));
            }
        }

        private void Display(PayrollWeekRows week, Action<WeeklyFinancialPresenter, Shown> user)
        {
            var shown = new Shown();
            var doing = new ViewUser();
            var view = TestViews.Quiet<IWeeklyFinancialView>()
                .On("AttachPresenter", a => { shown.Presenter = (WeeklyFinancialPresenter)a[0]; return null; })
                .On("ClearPayroll", a => { shown.Payroll.Clear(); return null; })
                .On("AddPayroll", a => { shown.Payroll.Add((PayrollActivity)a[0]); return null; })
                .On("DisplayError", a => { shown.Errors.Add((string)a[0]); return null; })
                .On("DisplayQuestionPrompt", a => { shown.Prompts.Add((string)a[0]); return shown.Answer; })
                .On("Display", a => doing.Does(() => user(shown.Presenter, shown), true));
            foreach (string state in new[] { "IsProcessEnabled", "IsFinaliseEnabled", "IsUnfinaliseEnabled", "IsWageAdjustmentsVisible", "SetWeeklyStatusHeader" })
            {
                string name = state;
                view.On("set_" + name, a => { shown.State[name] = a[0]; return null; });
            }

            week.Session.RegisterInstance<IWeeklyFinancialView>(view.Object);

            // The screens that the presenter opens come from the program's container: the session's.
            IUnityContainer program = IoC.Container;
            IoC.Container = week.Session;
            try
            {
                using (var presenter = week.Session.Resolve<WeeklyFinancialPresenter>())
                {
                    presenter.Display(week.Site, PayrollWeekRows.Weekending);
                }
            }
            finally
            {
                IoC.Container = program;
            }

            doing.ThrowFailure();
        }

        private WeeklyStatusCode Status(PayrollWeekRows week)
        {
            return week.Session.Resolve<IWeeklyStatusManager>().Retrieve(PayrollWeekRows.Weekending, week.GroupId).WeeklyStatusCode;
        }

        [Fact]
        public void WeekIsProcessedIntoEachEmployeesPayThenFinalisedAndUnfinalised()
        {
            var week = new PayrollWeekRows(m_program);
            Display(week, (presenter, shown) =>
            {
                Assert.Equal("All rosters are complete", shown.Header);
                Assert.True(shown.Is("IsProcessEnabled"));
                Assert.False(shown.Is("IsFinaliseEnabled"));

                Assert.Empty(presenter.Process());

                // Grace: 8 hours less the break. Alan: 10.5 hours, 8 at the ordinary rate, the
                // next 2 at 150% and the last half hour at 200%.
                Assert.Equal(new[] { "Normal Wages 7.5 x 25.50" }, shown.Pay(week.GraceId));
                Assert.Equal(new[] { "Normal Wages 8 x 25.50", week.Overtime + " 2 x 38.25", week.Overtime + " 0.5 x 51.00" }, shown.Pay(week.AlanId));
                Assert.Equal(191.25m + 204m + 76.5m + 25.5m, shown.Payroll.Sum(o => o.PayItemAmount));
                Assert.Equal("Weekly Financials are being processed", shown.Header);
                Assert.True(shown.Is("IsFinaliseEnabled") && shown.Is("IsWageAdjustmentsVisible"));

                presenter.Finalise();
                Assert.Empty(shown.Errors);
                Assert.Empty(shown.Prompts);
                Assert.Equal("Weeks Financials have been finalised", shown.Header);
                Assert.Equal(WeeklyStatusCode.Finalised, Status(week));
                Assert.True(shown.Is("IsUnfinaliseEnabled"));

                presenter.Unfinalise();
                Assert.Equal("All rosters are complete", shown.Header);
                Assert.Empty(shown.Payroll);
            });

            Assert.Equal(WeeklyStatusCode.Rostering, Status(week));
        }

        /// <summary>
        /// The wage adjustments wizard as the weekly financials open it: a weekly allowance chosen,
        /// then the employee, then its amount.
        /// </summary>
        [Fact]
        public void WageAdjustmentIsAddedToTheEmployeesPay()
        {
            var week = new PayrollWeekRows(m_program);
            Penalty laundry = week.NewPenalty(PenaltyClassification.AttendanceAllowances, "Laundry " + week.Name, 0, o => { o.Field1 = 3; o.Field2 = 12.5; });
            var offered = new List<Penalty>();
            var employees = new List<Employee>();
            WageAdjustmentsPresenter wizard = null;
            var doing = new ViewUser();
            week.Session.RegisterInstance(TestViews.Quiet<IWeeklyAllowancesView>()
                .On("AttachPresenter", a => { wizard = (WageAdjustmentsPresenter)a[0]; return null; })
                .On("AddPenalty", a => { offered.Add((Penalty)a[0]); return null; })
                .On("Display", a => doing.Does(() => wizard.ChangeSelectedWeeklyAllowance(offered.Single(o => o.Id == laundry.Id)), true)).Object);
            week.Session.RegisterInstance(TestViews.Quiet<IAllowanceEmployeeView>()
                .On("AddEmployee", a => { employees.Add((Employee)a[0]); return null; })
                .On("Display", a => doing.Does(() => wizard.ChangeSelectedEmployee(employees.Single(o => o.Id == week.GraceId)), true)).Object);
            decimal shownAmount = 0;
            week.Session.RegisterInstance(TestViews.Quiet<IAllowanceDeductionView>()
                .On("set_Amount", a => { shownAmount = (decimal)a[0]; return null; })
                .On("Display", a => doing.Does(() => wizard.ChangeAllowanceDeductionAmount(20m), true)).Object);
            week.Session.RegisterInstance(TestViews.Quiet<IManualSalaryAdjustmentView>().Object);

            Display(week, (presenter, shown) =>
            {
                presenter.Process();
                presenter.AddWageAdjustments();
                Assert.Equal(new[] { "Normal Wages 7.5 x 25.50", laundry.Description + " 1 x 20.00" }, shown.Pay(week.GraceId));
            });
            doing.ThrowFailure();

            Assert.Equal(12.5m, shownAmount);
            PayrollActivity saved = week.Session.Resolve<IPayrollActivityManager>().RetrieveList(new WeeklyStatus(week.GroupId, PayrollWeekRows.Weekending), CostType.Actual)
                .Single(o => o.PenaltyId == laundry.Id);
            Assert.Equal(new object[] { week.GraceId, week.AreaId, week.RosterId, 4, 20m, 1 },
                new object[] { saved.Employee.Id, saved.Area.Id, saved.RosterId, saved.PayItemType.Id, saved.PayItemAmount, saved.ProcessRecord });
        }

        /// <summary>
        /// A week whose rosters are still being worked can be forecast but neither processed nor
        /// finalised; a processed week with activity not approved asks before it is finalised, stays
        /// as it was when the answer is no, and leaves that activity out of the payroll when yes.
        /// </summary>
        [Fact]
        public void WeekIsFinalisedOnlyOnceProcessedAndWithoutUnapprovedActivityUnlessAgreed()
        {
            var working = new PayrollWeekRows(m_program, RosterStatus.BeingWorked);
            Display(working, (presenter, shown) =>
            {
                Assert.Equal("One or more rosters are in 'being worked' status", shown.Header);
                Assert.False(shown.Is("IsProcessEnabled"));
                Assert.False(shown.Is("IsFinaliseEnabled"));
            });

            var week = new PayrollWeekRows(m_program);
            Display(week, (presenter, shown) =>
            {
                presenter.Process();
                PayrollActivity alansOvertime = shown.Payroll.Single(o => o.PayItemUnits == 0.5m);
                presenter.SetPayrollApproval(alansOvertime, 0);

                shown.Answer = false;
                presenter.Finalise();
                Assert.Equal("Some Financial Activity has NOT been approved and WILL NOT BE included in the weeks Financial Activity.\nDo you wish to continue?", shown.Prompts.Single());
                Assert.Equal(WeeklyStatusCode.BeingProcessed, Status(week));

                shown.Answer = true;
                presenter.Finalise();
                Assert.Equal(WeeklyStatusCode.Finalised, Status(week));
            });

            // The pay import made for the payroll: all hours but the half hour left unapproved.
            Assert.Equal(7.5m + 8m + 2m, Convert.ToDecimal(Sql.Scalar(
                "SELECT SUM(i.Hours) FROM ifIPayImport i INNER JOIN ifIPayPayPeriods p ON p.Id = i.PayPeriodId WHERE p.GroupId=@p0", week.GroupId)));
        }
    }
}
