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
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The recurring allowances and deductions of employees, driven through the presenter as its
    /// form does: one added for an employee, changed, paid in the week, and removed.
    /// </summary>
    [Collection("Program")]
    public class RecurringAllowancesDeductionsScreenTests
    {
        private readonly ProgramFixture m_program;

        public RecurringAllowancesDeductionsScreenTests(ProgramFixture program)
        {
            m_program = program;
        }

        /// <summary>
        /// The screen for the employee with a test view that keeps the employees, allowances offered
        /// and recurring ones listed, and whose Display does what the user does.
        /// </summary>
        private void Display(PayrollWeekRows week, Guid employeeId, Action<RecurringAllowancesDeductionsPresenter, List<Employee>, List<Penalty>, List<RecurringPenalty>> user)
        {
            var employees = new List<Employee>();
            var offered = new List<Penalty>();
            var listed = new List<RecurringPenalty>();
            RecurringAllowancesDeductionsPresenter attached = null;
            var doing = new ViewUser();
            var view = TestViews.Quiet<IRecurringAllowancesDeductionsView>()
                .On("AttachPresenter", a => { attached = (RecurringAllowancesDeductionsPresenter)a[0]; return null; })
                .On("AddEmployee", a => { employees.Add((Employee)a[0]); return null; })
                .On("AddPenalty", a => { offered.Add((Penalty)a[0]); return null; })
                .On("Clear", a => { listed.Clear(); return null; })
                .On("AddRecurringPenalty", a => { listed.Add((RecurringPenalty)a[0]); return null; })
                .On("Display", a => doing.Does(() => user(attached, employees, offered, listed), null));
            week.Session.RegisterInstance<IRecurringAllowancesDeductionsView>(view.Object);

            using (var presenter = week.Session.Resolve<RecurringAllowancesDeductionsPresenter>())
            {
                presenter.Display(employeeId);
            }

            doing.ThrowFailure();
        }

        [Fact]
        public void EmployeesWeeklyAllowanceIsAddedChangedPaidAndRemoved()
        {
            var week = new PayrollWeekRows(m_program);
            Penalty uniform = week.NewPenalty(PenaltyClassification.Repeatable, "Uniform " + week.Name, 0, o => { o.Field1 = (double)RepeatPeriod.Weekly; o.Field2 = 15; });
            Penalty daily = week.NewPenalty(PenaltyClassification.Repeatable, "Daily " + week.Name, 0, o => o.Field1 = 1);
            Display(week, week.GraceId, (presenter, employees, offered, listed) =>
            {
                Assert.Equal(new[] { "Hopper, Grace", "Turing, Alan" }, employees.Select(o => o.ToString()));
                Assert.Contains(offered, o => o.Id == uniform.Id);
                Assert.DoesNotContain(offered, o => o.Id == daily.Id);
                Assert.Empty(listed);

                var added = new RecurringPenalty { Employee = employees[0], Penalty = offered.Single(o => o.Id == uniform.Id), Amount = 15 };
                presenter.RecurringPenalty = added;
                added.Amount = 17.5;
                Assert.True(presenter.Save());

                // One without an allowance is not saved.
                presenter.RecurringPenalty = new RecurringPenalty { Employee = employees[1] };
                Assert.False(presenter.Save());
            });

            IPenaltyManager penalties = week.Session.Resolve<IPenaltyManager>();
            RecurringPenalty saved = penalties.RetrieveRecurringPenalties(week.GroupId).Single();
            Assert.Equal(new object[] { week.GraceId, uniform.Id, 17.5 }, new object[] { saved.Employee.Id, saved.Penalty.Id, saved.Amount });

            // The week's pay: once, on Grace's last shift.
            PayrollContainer container = week.Session.Resolve<IRosterCalculator>().CalculateContainer(SecurityUser.SupportUser.Id, PayrollWeekRows.Weekending, week.GroupId, CostType.Actual);
            PayrollActivity paid = container.Employees.SelectMany(o => o.PayrollDates).SelectMany(o => o.Summary).SelectMany(o => o.Payroll).Single(o => o.PenaltyId == uniform.Id);
            Assert.Equal(new object[] { week.GraceId, 1m, 17.5m }, new object[] { paid.Employee.Id, paid.PayItemUnits, paid.PayItemRate });

            Display(week, week.GraceId, (presenter, employees, offered, listed) =>
            {
                RecurringPenalty shown = listed.Single();
                presenter.Delete(shown.Id);
            });
            Assert.Empty(penalties.RetrieveRecurringPenalties(week.GroupId));
        }
    }
}
