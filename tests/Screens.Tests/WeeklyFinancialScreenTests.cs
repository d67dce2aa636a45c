using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The weekly financials screen: a week's rosters and approved timesheets processed through
    /// the payroll engine, finalised and unfinalised, driven through its presenter as its form does.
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
        /// A test view that keeps the rows and state the presenter shows, answers prompts with yes,
        /// and whose Display does what the user does.
        /// </summary>
        private sealed class Shown
        {
            public readonly List<PayrollActivity> Payroll = new List<PayrollActivity>();
            public readonly List<string> Errors = new List<string>();
            public readonly Dictionary<string, object> State = new Dictionary<string, object>();
            public WeeklyFinancialPresenter Presenter;

            public bool Is(string name)
            {
                return State.ContainsKey(name) && (bool)State[name];
            }

            public IEnumerable<string> Pay(Guid employeeId)
            {
                return Payroll.Where(o => o.Employee.Id == employeeId).OrderBy(o => o.ApplicableFrom)
                    .Select(o => string.Format("{0} {1:0.##} x {2:0.00}", Presenter.SundryHeader(o), o.PayItemUnits, o.PayItemRate));
            }
        }

        private void Display(PayrollWeekRows week, Action<WeeklyFinancialPresenter, Shown> user)
        {
            var shown = new Shown();
            ExceptionDispatchInfo failure = null;
            var view = TestViews.Quiet<IWeeklyFinancialView>()
                .On("AttachPresenter", a => { shown.Presenter = (WeeklyFinancialPresenter)a[0]; return null; })
                .On("ClearPayroll", a => { shown.Payroll.Clear(); return null; })
                .On("AddPayroll", a => { shown.Payroll.Add((PayrollActivity)a[0]); return null; })
                .On("DisplayError", a => { shown.Errors.Add((string)a[0]); return null; })
                .On("DisplayQuestionPrompt", a => true)
                .On("Display", a =>
                {
                    try { user(shown.Presenter, shown); }
                    catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
                    return true;
                });
            foreach (string state in new[] { "IsProcessEnabled", "IsFinaliseEnabled", "IsUnfinaliseEnabled", "IsWageAdjustmentsVisible" })
            {
                string name = state;
                view.On("set_" + name, a => { shown.State[name] = a[0]; return null; });
            }
            view.On("set_SetWeeklyStatusHeader", a => { shown.State["Header"] = a[0]; return null; });
            week.Session.RegisterInstance<IWeeklyFinancialView>(view.Object);

            using (var presenter = week.Session.Resolve<WeeklyFinancialPresenter>())
            {
                presenter.Display(week.Site, PayrollWeekRows.Weekending);
            }

            if (failure != null)
            {
                failure.Throw();
            }
        }

        [Fact]
        public void WeekIsProcessedIntoEachEmployeesPayThenFinalisedAndUnfinalised()
        {
            var week = new PayrollWeekRows(m_program);
            Display(week, (presenter, shown) =>
            {
                Assert.Equal("All rosters are complete", shown.State["Header"]);
                Assert.True(shown.Is("IsProcessEnabled"));
                Assert.Empty(presenter.Process());

                Assert.Equal(new[] { "Normal Wages 7.5 x 25.50" }, shown.Pay(week.GraceId));
                Assert.Equal(new[] { "Normal Wages 8 x 25.50", week.Overtime + " 2 x 38.25", week.Overtime + " 0.5 x 51.00" }, shown.Pay(week.AlanId));
                Assert.True(shown.Is("IsFinaliseEnabled"));
                Assert.True(shown.Is("IsWageAdjustmentsVisible"));

                presenter.Finalise();
                Assert.Empty(shown.Errors);
                Assert.Equal("Weeks Financials have been finalised", shown.State["Header"]);
                Assert.True(shown.Is("IsUnfinaliseEnabled"));

                presenter.Unfinalise();
                Assert.Equal("All rosters are complete", shown.State["Header"]);
                Assert.Empty(shown.Payroll);
            });
        }
    }
}
