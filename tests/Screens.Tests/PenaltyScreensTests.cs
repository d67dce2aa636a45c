using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Unity;
using Payroll.Tests;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The penalty screens: the list of penalties and allowances, the choice of them for an
    /// employee type, and the penalty editor with its penalty type editors, each driven through
    /// its presenter as its form does; and the pay that a penalty made in the editor gives.
    /// </summary>
    [Collection("Program")]
    public class PenaltyScreensTests
    {
        private readonly ProgramFixture m_program;

        public PenaltyScreensTests(ProgramFixture program)
        {
            m_program = program;
        }

        private IPenaltyManager Penalties
        {
            get { return m_program.Container.Resolve<IPenaltyManager>(); }
        }

        private static string NewDescription(string prefix)
        {
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
        }

        /// <summary>
        /// The penalty editor, resolved in a session of a new group whose payroll product is
        /// chosen, as the Registration screen saves it: the editor takes the product's payroll
        /// interface.
        /// </summary>
        private PenaltyEditPresenter Editor()
        {
            return m_program.SessionWithProduct(PayrollInterfaceType.Preceda).Resolve<PenaltyEditPresenter>();
        }

        private PenaltyType Type(PenaltyClassification classification)
        {
            return m_program.Container.Resolve<IPenaltyTypeManager>().RetrieveList().First(o => o.Classification == classification);
        }

        private Penalty SavedPenalty(bool isActive)
        {
            var penalty = new Penalty(Guid.Empty, NewDescription("Allowance")) { PenaltyType = Type(PenaltyClassification.GeneralAllowance), IsActive = isActive };
            Penalties.Create(penalty);
            return penalty;
        }

        /// <summary>
        /// A test penalty editor whose Display does what the user does; its penalty type editors
        /// are quiet test views unless given, and the validation errors are kept.
        /// </summary>
        private Fake<IPenaltyEditView> EditView(Func<PenaltyEditPresenter, bool> display, List<string> errors, params object[] editors)
        {
            PenaltyEditPresenter attached = null;
            var view = TestViews.Quiet<IPenaltyEditView>()
                .On("AttachPresenter", a => { attached = (PenaltyEditPresenter)a[0]; return null; })
                .On("SendValidationError", a => { errors.Add((string)a[0]); return null; })
                .On("get_IsLimitedByWageAward", a => false)
                .On("Display", a => display(attached));
            foreach (var editor in typeof(IPenaltyEditView).GetProperties().Where(o => o.PropertyType != typeof(string) && o.PropertyType != typeof(bool)))
            {
                object given = editors.FirstOrDefault(editor.PropertyType.IsInstanceOfType);
                if (given == null)
                {
                    given = typeof(TestViews).GetMethod("Quiet").MakeGenericMethod(editor.PropertyType).Invoke(null, null);
                    given = given.GetType().GetProperty("Object").GetValue(given, null);
                }

                view.On(editor.GetGetMethod().Name, a => given);
            }

            m_program.Container.RegisterInstance<IPenaltyEditView>(view.Object);
            return view;
        }

        /// <summary>
        /// An overtime penalty as the editor makes it: normal days, every day, normal hours at
        /// 100%, the next 2 hours at 150%, then 200%; limited to the wage awards given.
        /// </summary>
        private Guid CreateOvertime(string description, Action<PenaltyEditPresenter> more, params WageAward[] awards)
        {
            EditView(p =>
            {
                p.ChangePenaltyType(Type(PenaltyClassification.Overtime));
                p.SetDescription(description);
                p.SetPenaltyDayType(PenaltyDayType.NormalDay);
                p.SetWorkingAll(true);
                p.SetWorkingInstruction(1, PenaltyRuleProcessingInstruction.WorkingNormalHours);
                p.SetWorkingLoading(1, 100);
                p.SetWorkingInstruction(2, PenaltyRuleProcessingInstruction.NextBlockOfTimeSpecified);
                p.SetWorkingDuration(2, 2);
                p.SetWorkingLoading(2, 150);
                p.SetWorkingInstruction(3, PenaltyRuleProcessingInstruction.ThenBlockOfTimeSpecified);
                p.SetWorkingLoading(3, 200);
                more(p);
                p.Save();
                return true;
            }, new List<string>())
                .On("get_IsLimitedByWageAward", a => awards.Length != 0)
                .On("SelectWageAwardList", a => awards);

            using (var presenter = Editor())
            {
                return presenter.Create();
            }
        }

        [Fact]
        public void OvertimePenaltyMadeInTheEditorIsShownAgainForEditing()
        {
            var award = new WageAward { Description = NewDescription("Award") };
            m_program.Container.Resolve<IWageAwardManager>().Save(award);
            string description = NewDescription("Overtime");
            Guid id = CreateOvertime(description, p => { p.SetIsLimitedByWageAward(true); p.SetSpread(12); }, award);

            var rules = new List<PenaltyRule>();
            var days = new Collection<DayOfWeek>();
            var overtime = TestViews.Quiet<IOvertimePenaltyEdit>()
                .On("set_Rule1", a => { rules.Add((PenaltyRule)a[0]); return null; })
                .On("set_Rule2", a => { rules.Add((PenaltyRule)a[0]); return null; })
                .On("set_Rule3", a => { rules.Add((PenaltyRule)a[0]); return null; })
                .On("set_DaysToApply", a => { days = (Collection<DayOfWeek>)a[0]; return null; });
            var shown = new Dictionary<string, object>();
            var view = EditView(p => true, new List<string>(), overtime.Object)
                .On("set_Description", a => { shown["Description"] = a[0]; return null; })
                .On("set_IsLimitedByWageAward", a => { shown["IsLimitedByWageAward"] = a[0]; return null; })
                .On("AddWageAward", a => { if ((bool)a[1]) shown["Award"] = ((WageAward)a[0]).Id; return null; });

            using (var presenter = Editor())
            {
                presenter.Edit(id);
            }

            Assert.Equal(new object[] { description, true, award.Id }, new[] { shown["Description"], shown["IsLimitedByWageAward"], shown["Award"] });
            Assert.Equal(new[] { "WorkingNormalHours 0 100", "NextBlockOfTimeSpecified 2 150", "ThenBlockOfTimeSpecified 0 200" },
                rules.Select(o => o.ProcessingInstruction + " " + o.Duration + " " + o.Loading));
            Assert.Equal(7, days.Count);
            OvertimePenalty saved = new OvertimePenalty(Penalties.Retrieve(id));
            Assert.Equal(new object[] { PenaltyDayType.NormalDay, 12.0 }, new object[] { saved.PenaltyDayType, saved.Spread });
        }

        [Fact]
        public void SpecialTimePenaltyMadeInTheEditorIsSaved()
        {
            string description = NewDescription("Night work");
            EditView(p =>
            {
                p.ChangePenaltyType(Type(PenaltyClassification.SpecialTimes));
                p.SetDescription(description);
                p.SetWorkingWeekday(true);
                p.SetSpecialStartTime(1900);
                p.SetSpecialEndTime(2400);
                p.SetSpecialTimeHourlyRate(2.5m);
                p.SetSpecialTimePaymentMethod(BreakTimeBasedOnMethod.PercentOfBaseHourlyRateOrPartTherof);
                p.SetIsRoundupEnabled(false);
                p.SetAddsToOrdinaryTimes(true);
                p.Save();
                return true;
            }, new List<string>());

            Guid id;
            using (var presenter = Editor())
            {
                id = presenter.Create();
            }

            Penalty read = Penalties.Retrieve(id);
            var special = new SpecialTimePenalty(read);
            Assert.Equal(new object[] { description, PenaltyClassification.SpecialTimes, 1900, 2400, 2.5m, BreakTimeBasedOnMethod.PercentOfBaseHourlyRateOrPartTherof, false, true },
                new object[] { read.Description, read.PenaltyType.Classification, special.StartTime, special.EndTime, special.HourAllowance, special.PaidMethod, special.IsRoundupEnabled, special.AddToOrdinaryTimes });
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday }, read.DaysToApply.OrderBy(o => o).ToArray());
        }

        [Fact]
        public void PenaltyWithoutNameTypeOrContiguousHoursIsRefused()
        {
            var errors = new List<string>();
            EditView(p =>
            {
                p.RequiresSave = true;
                p.Save();
                p.SetDescription(NewDescription("Weekly hours"));
                p.Save();
                p.ChangePenaltyType(Type(PenaltyClassification.HoursPerWeek));
                p.SetHoursPerWeekStart(1, 0);
                p.SetHoursPerWeekEnd(1, 38);
                p.SetHoursPerWeekLoading(1, 100);
                p.Save();
                p.SetHoursPerWeekEnd(2, 37.9);
                return false;
            }, errors);

            using (var presenter = Editor())
            {
                Assert.Equal(Guid.Empty, presenter.Create());
            }

            Assert.Equal(new[]
            {
                "Please enter a name for this penalty",
                "Please choose a penalty type",
                "Please review settings. Hours must be contiguous",
                "Must be an increment of 15 minutes"
            }, errors);
        }

        [Fact]
        public void ListHidesInactivePenaltiesUntilAskedAndRemovesOne()
        {
            Penalty active = SavedPenalty(true), inactive = SavedPenalty(false);
            var listed = new List<Guid>();
            var removed = new List<Guid>();
            PenaltyPresenter attached = null;
            var view = TestViews.Quiet<IPenaltyView>()
                .On("AttachPresenter", a => { attached = (PenaltyPresenter)a[0]; return null; })
                .On("AddPenalty", a => { listed.Add(((Penalty)a[0]).Id); return null; })
                .On("RemovePenalty", a => { removed.Add((Guid)a[0]); return null; })
                .On("Display", a =>
                {
                    Assert.False(attached.IsVisible(Penalties.Retrieve(inactive.Id)));
                    attached.ShowInactivePenalties();
                    Assert.True(attached.IsVisible(Penalties.Retrieve(inactive.Id)));
                    Assert.False(attached.IsPenaltyInUse(active.Id));
                    attached.RemovePenalty(active.Id);
                    return true;
                });
            m_program.Container.RegisterInstance<IPenaltyView>(view.Object);

            using (var presenter = m_program.Container.Resolve<PenaltyPresenter>())
            {
                presenter.Display();
            }

            Assert.Contains(active.Id, listed);
            Assert.Contains(inactive.Id, listed);
            Assert.Equal(new[] { active.Id }, removed);
            Assert.Null(Penalties.Retrieve(active.Id));
        }

        [Fact]
        public void EmployeeTypeChoosesFromTheActivePenaltiesItLacks()
        {
            Penalty had = SavedPenalty(true), offered = SavedPenalty(true), inactive = SavedPenalty(false);
            var employeeType = new EmployeeType { Description = NewDescription("Type") };
            var employeeTypes = m_program.Container.Resolve<IEmployeeTypeManager>();
            employeeTypes.Create(employeeType);
            employeeTypes.AddPenalty(employeeType, had);
            var listed = new List<Penalty>();
            var view = TestViews.Quiet<IPenaltyView>()
                .On("AddPenalty", a => { listed.Add((Penalty)a[0]); return null; })
                .On("get_SelectedPenalties", a => listed.Where(o => o.Id == offered.Id).ToList())
                .On("Display", a => true);
            m_program.Container.RegisterInstance<IPenaltyView>(view.Object);

            using (var presenter = m_program.Container.Resolve<PenaltyPresenter>())
            {
                Assert.Equal(new[] { offered.Id }, presenter.DisplayAvailableForEmployeeType(employeeType, new[] { had }).Select(o => o.Id));
            }

            Assert.Contains(listed, o => o.Id == offered.Id);
            Assert.DoesNotContain(listed, o => o.Id == had.Id || o.Id == inactive.Id);
            Assert.True(Penalties.IsPenaltyInUse(had.Id));
        }

        [Fact]
        public void OvertimePenaltyMadeInTheEditorPaysTheWeeksOvertime()
        {
            string description = NewDescription("Overtime");
            Guid id = CreateOvertime(description, p => { });
            var week = new PayrollWeek();
            week.EmployeeType.Penalties.Add(Penalties.Retrieve(id));
            DateTime wednesday = PayrollWeek.Monday.AddDays(2);
            week.Shift(wednesday, "08:00", "19:00", "12:00", "12:30");

            week.Calculate();

            // As in ShiftPayrollEngineTests: 10.5 hours, 8 normal, 2 at 150% and half an hour at 200%.
            Assert.Equal(new[] { "Normal Wages 0 8 x 20.00", description + " 1 2 x 30.00", description + " 1 0.5 x 40.00" }, week.Pay(wednesday));
        }
    }
}
