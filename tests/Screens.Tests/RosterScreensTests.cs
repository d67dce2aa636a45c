using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.BreakWarnings;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.Tests;
using Workforce.Views.RosterCreateWizard;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The roster screens: the roster list, the new roster wizard, the roster editor with its
    /// roster and break warnings, cost recalculation, shift change and available employees, and the
    /// shift editor, each driven through its presenter as its form does. A test view does what the
    /// user does when the presenter shows it; what it saw is checked afterwards.
    /// </summary>
    [Collection("Program")]
    public class RosterScreensTests
    {
        private static readonly Random Weeks = new Random();
        private readonly ProgramFixture m_program;

        public RosterScreensTests(ProgramFixture program)
        {
            m_program = program;

            // The roster editor's sub-screens, quiet until a test gives its own.
            Register(TestViews.Quiet<IRosterWarningsView>().On("Display", a => true));
            Register(TestViews.Quiet<IBreakWarningsView>());
            Register(TestViews.Quiet<IRecalculateCostsView>());
            Register(TestViews.Quiet<IEmployeeShiftChangeWizardView>().On("Display", a => false));
            Register(TestViews.Quiet<IEmployeeAvailabilityListView>().On("Display", a => false));
        }

        private T Resolve<T>()
        {
            return m_program.Container.Resolve<T>();
        }

        private void Register<T>(Fake<T> view)
        {
            m_program.Container.RegisterInstance<T>(view.Object);
        }

        /// <summary>
        /// A week of its own for each test (the group's rosters of a week are costed together): a
        /// Saturday, the week's end when weeks start on Sunday.
        /// </summary>
        private static DateTime NewWeekending()
        {
            lock (Weeks)
            {
                return new DateTime(2031, 1, 4).AddDays(7 * Weeks.Next(0, 5000));
            }
        }

        /// <summary>
        /// A site of the logged-in group with a bar (under a department) trading from 6:00 for 18
        /// hours, and three casual bar attendants at $25.50 an hour whose type needs a 30 minute
        /// break after 5 hours worked; Bob is not available on Tuesdays before noon.
        /// </summary>
        private sealed class Site
        {
            public readonly Area Venue, Bar;
            public readonly Employee Ann, Bob, Cara;
            public readonly EmployeeTypeClassification Casual;

            public Site(RosterScreensTests test, bool withTarget = true)
            {
                var areas = test.Resolve<IAreaManager>();
                string name = Guid.NewGuid().ToString("N").Substring(0, 6);
                Venue = new Area { Description = "Venue " + name, AreaType = AreaType.Site, GroupId = test.m_program.GroupId, IsActive = true };
                areas.Create(Venue);
                var department = new Area { Description = "Drinks " + name, AreaType = AreaType.Department, SiteId = Venue.Id, SuperAreaId = Venue.Id, GroupId = Venue.GroupId, IsActive = true };
                areas.Create(department);
                Bar = new Area { Description = "Bar " + name, AreaType = AreaType.CostCenter, SiteId = Venue.Id, SuperAreaId = department.Id, GroupId = Venue.GroupId, IsActive = true };
                areas.Create(Bar);
                if (withTarget)
                {
                    test.Resolve<ISiteTargetReader>().Create(new SiteTarget { AreaId = Venue.Id, OperationalMinutes = 18 * 60, AreaStartOfDay = new DateTime(1950, 1, 1, 6, 0, 0), DaysOfOperation = 127 });
                }

                var rate = new WageRate { Description = "Casual " + name, DerivationMethodCode = WageRateDerivationMethod.Classification, WorkType = new WorkType(WorkTypeCode.Casual), IsActive = true };
                var rates = test.Resolve<IWageRateManager>();
                rates.Create(rate);
                WageClassification level = rates.RetrieveWageClassificationList(rate.Id).Single();
                level.Rate = 25.5m;
                rates.UpdateClassification(level.Id, level);
                var breaks = new BreakTimeSetup { Description = "Bar breaks " + name };
                breaks.SetBreakSetup(1, new BreakTimeSetupDetail { IsEnabled = true, MinutesWorked = 300, IsFromStartOfDay = true, Entitlement = 30 });
                test.Resolve<IBreakTimeSetupManager>().Persist(breaks);
                var type = new EmployeeType { Description = "Bar attendant " + name, IsActive = true, WorkType = new WorkType(WorkTypeCode.Casual), WageRate = rate, BreakTimeSetup = breaks };
                test.Resolve<IEmployeeTypeManager>().Create(type);
                Casual = new EmployeeTypeClassification(type.Id, level.Id, true);

                Ann = NewEmployee(test, "Ann");
                Bob = NewEmployee(test, "Bob");
                Cara = NewEmployee(test, "Cara");
                var tuesdayMornings = new EmployeeAvailability();
                tuesdayMornings.Availability(DayOfWeek.Tuesday).Add(new RosterTimeSpan(new DateTime(1950, 1, 3), new DateTime(1950, 1, 3, 12, 0, 0)));
                test.Resolve<IEmployeeAvailabilityManager>().Create(Bob.Id, tuesdayMornings);
            }

            private Employee NewEmployee(RosterScreensTests test, string firstName)
            {
                var employees = test.Resolve<IEmployeeManager>();
                var employee = new Employee
                {
                    GroupId = Venue.GroupId, FirstName = firstName, LastName = "Lee " + Guid.NewGuid().ToString("N").Substring(0, 6),
                    EmployeeStatusCode = EmploymentStatus.Current, DateOfBirth = new DateTime(1990, 1, 1), StartDate = new DateTime(2020, 1, 1)
                };
                employee.DefaultArea.Id = Bar.Id;
                employees.Create(employee);
                employees.AddEmployeeClassification(employee.Id, Casual);
                return employee;
            }

            public Roster NewRoster(RosterScreensTests test, DateTime weekending)
            {
                return test.Resolve<IRosterManager>().Create(Bar, weekending, RosterStatus.Schedule, test.Resolve<ISiteTargetReader>().RetrieveSiteTargetForArea(Venue.Id));
            }
        }

        /// <summary>
        /// What the roster editor's test view was shown.
        /// </summary>
        private sealed class EditorView
        {
            public readonly List<PayrollDetail> Rows = new List<PayrollDetail>();
            public readonly List<string> Warnings = new List<string>();
            public decimal WeekCost;
            public bool RequiresSave;
        }

        /// <summary>
        /// The roster in the roster editor, where the test view does the work given when it is shown.
        /// </summary>
        private EditorView Edit(Guid rosterId, Action<RosterEditorPresenter> work)
        {
            var seen = new EditorView();
            RosterEditorPresenter editor = null;
            Register(TestViews.Quiet<IRosterEditorView>()
                .On("AttachPresenter", a => { editor = (RosterEditorPresenter)a[0]; return null; })
                .On("Clear", a => { seen.Rows.Clear(); return null; })
                .On("AddDetail", a => { seen.Rows.Add((PayrollDetail)a[0]); return null; })
                .On("RemoveDetail", a => { seen.Rows.Remove((PayrollDetail)a[0]); return null; })
                .On("SetWageCostWeek", a => { seen.WeekCost = (decimal)a[0]; return null; })
                .On("DisplayWarning", a => { seen.Warnings.Add((string)a[0]); return null; })
                .On("DisplayPrompt", a => true)
                .On("Prompt", a => System.Windows.Forms.DialogResult.No)
                .On("get_RequiresSave", a => seen.RequiresSave)
                .On("set_RequiresSave", a => { seen.RequiresSave = (bool)a[0]; return null; })
                .On("Show", a => { work(editor); return true; }));
            using (var presenter = Resolve<RosterEditorPresenter>())
            {
                presenter.Display(rosterId);
            }

            return seen;
        }

        private static PayrollDetail Shift(RosterEditorPresenter editor, Employee employee, EmployeeTypeClassification classification, DateTime day, double from, double to)
        {
            editor.ChangeDate(day);
            PayrollDetail shift = editor.AddPayroll(employee.Id, classification);
            editor.ScheduledAsWorked(shift, day.AddHours(from), day.AddHours(to));
            return shift;
        }

        private static string Times(RosterDetail detail)
        {
            return string.Format("{0:ddd HH:mm}-{1:HH:mm}", detail.Scheduled.Clock.Start, detail.Scheduled.Clock.End);
        }

        private Guid NewRosterThroughWizard(Area site, Area area, DateTime weekending, RosterSource source, List<string> prompts, List<string> warnings)
        {
            RosterCreatePresenter wizard = null;
            var sites = new List<Area>();
            Register(TestViews.Quiet<IRosterCreateView>()
                .On("AttachPresenter", a => { wizard = (RosterCreatePresenter)a[0]; return null; })
                .On("AddSite", a => { sites.Add((Area)a[0]); return null; })
                .On("get_RosterSource", a => source)
                .On("get_IsCreateButtonEnabled", a => true)
                .On("DisplayPrompt", a => { prompts.Add((string)a[0]); return true; })
                .On("DisplayWarning", a => { warnings.Add((string)a[0]); return null; })
                .On("Display", a =>
                {
                    wizard.ChangeSite(sites.Single(o => o.Id == site.Id));
                    wizard.ChangeArea(area);
                    wizard.ChangeRosterType(RosterType.Roster);
                    wizard.NextPage();
                    wizard.ChangeWeekending(weekending);
                    wizard.ChangeRosterSource(source);
                    wizard.NextPage();
                    wizard.Create();
                    return true;
                }));
            using (var presenter = Resolve<RosterCreatePresenter>())
            {
                return presenter.Display(weekending);
            }
        }

        [Fact]
        public void WizardMakesTheRosterOfTheAreaForTheWeekAndOffersTheOneThereIs()
        {
            var site = new Site(this);
            DateTime weekending = NewWeekending();
            var prompts = new List<string>();
            var warnings = new List<string>();

            Guid created = NewRosterThroughWizard(site.Venue, site.Bar, weekending, RosterSource.New, prompts, warnings);

            Roster roster = Resolve<IRosterManager>().Retrieve(created);
            Assert.Equal(new object[] { site.Bar.Id, weekending, RosterStatus.Schedule, 18 * 60 }, new object[] { roster.Area.Id, roster.Weekending, roster.RosterStatus, roster.OperationalMinutes });
            Assert.Equal(site.Bar.Description + " " + weekending.ToShortDateString(), roster.Description);
            Assert.Empty(prompts);

            Assert.Equal(created, NewRosterThroughWizard(site.Venue, site.Bar, weekending, RosterSource.New, prompts, warnings));
            Assert.StartsWith("A roster for '" + site.Bar.Description + "' has already been created", prompts.Single());
            Assert.Single(Resolve<IRosterManager>().RetrieveAreaList(site.Bar.Id, weekending));
        }

        [Fact]
        public void WizardNeedsASiteTarget()
        {
            var site = new Site(this, false);
            Assert.Throws<InvalidOperationException>(() => NewRosterThroughWizard(site.Venue, site.Bar, NewWeekending(), RosterSource.New, new List<string>(), new List<string>()));
        }

        [Fact]
        public void RosterListShowsTheSitesSchedulesAndGivesThePickedOne()
        {
            var site = new Site(this);
            Roster roster = site.NewRoster(this, NewWeekending());
            RosterListPresenter list = null;
            var rosters = new List<Roster>();
            bool? canOpen = null, canOpenLocked = null;
            Register(TestViews.Quiet<IRosterListView>()
                .On("AttachPresenter", a => { list = (RosterListPresenter)a[0]; return null; })
                .On("AddRoster", a => { rosters.Add((Roster)a[0]); return null; })
                .On("set_IsSelectButtonEnabled", a => { canOpen = (bool)a[0]; return null; })
                .On("get_SelectedRoster", a => rosters.Single(o => o.Id == roster.Id))
                .On("Display", a =>
                {
                    Roster listed = rosters.Single(o => o.Id == roster.Id);
                    list.LockRoster(listed);
                    list.ChangeSelectedRoster(listed);
                    canOpenLocked = canOpen;
                    list.UnlockRoster(listed);
                    list.ChangeSelectedRoster(listed);
                    return true;
                }));

            Guid picked;
            using (var presenter = Resolve<RosterListPresenter>())
            {
                picked = presenter.DisplaySchedules(site.Venue);
            }

            Assert.Equal(roster.Id, picked);
            Assert.Equal(new[] { roster.Id }, rosters.Select(o => o.Id));
            Assert.Equal(new bool?[] { false, true }, new[] { canOpenLocked, canOpen });
            Assert.False(Resolve<IRosterManager>().Retrieve(roster.Id).IsUserLocked);
        }

        /// <summary>
        /// The roster list's commands: a roster whose week has not ended is not completed, one is
        /// activated, and one is deleted after asking.
        /// </summary>
        [Fact]
        public void RosterListActivatesDeletesAndWillNotCompleteAnUnendedWeek()
        {
            var site = new Site(this);
            DateTime weekending = NewWeekending();
            Roster toActivate = site.NewRoster(this, weekending), toDelete = site.NewRoster(this, weekending.AddDays(7));
            RosterListPresenter list = null;
            var rosters = new List<Roster>();
            var removed = new List<Roster>();
            var prompts = new List<string>();
            IEnumerable<PayrollWarning> completion = null, activation = null;
            Register(TestViews.Quiet<IRosterListView>()
                .On("AttachPresenter", a => { list = (RosterListPresenter)a[0]; return null; })
                .On("AddRoster", a => { rosters.Add((Roster)a[0]); return null; })
                .On("Remove", a => { removed.Add((Roster)a[0]); return null; })
                .On("DisplayPrompt", a => { prompts.Add((string)a[0]); return true; })
                .On("Display", a =>
                {
                    Roster activate = rosters.Single(o => o.Id == toActivate.Id);
                    completion = list.CompleteRoster(new[] { activate }).ToList();
                    activation = list.ActivateRoster(new[] { activate }).ToList();
                    list.DeleteRoster(rosters.Single(o => o.Id == toDelete.Id));
                    return false;
                }));
            using (var presenter = Resolve<RosterListPresenter>())
            {
                presenter.DisplaySchedules(site.Venue);
            }

            Assert.Equal(string.Format("Roster {0} cannot be completed before its week ending {1:dd/MM/yyyy} has passed", toActivate.Description, weekending), completion.Single().Message);
            Assert.Empty(activation);
            Assert.True(Resolve<IRosterManager>().Retrieve(toActivate.Id).IsActivated);
            Assert.Null(Resolve<IRosterManager>().Retrieve(toDelete.Id));
            Assert.Equal(new[] { toActivate.Id, toDelete.Id }, removed.Select(o => o.Id));
            Assert.Equal("Are you sure you want to delete this roster: " + toDelete.Description, prompts.Single());
        }

        /// <summary>
        /// Four shifts of two employees, one moved a quarter hour later and one removed: the three
        /// left are saved with their times and the week's wages are those of their hours.
        /// </summary>
        [Fact]
        public void EditorSchedulesMovesAndRemovesShiftsAndShowsTheirCost()
        {
            var site = new Site(this);
            DateTime weekending = NewWeekending();
            Roster roster = site.NewRoster(this, weekending);
            DateTime monday = weekending.AddDays(-5), tuesday = weekending.AddDays(-4);
            decimal costAfterEdits = 0;

            EditorView seen = Edit(roster.Id, editor =>
            {
                Shift(editor, site.Ann, site.Casual, monday, 9, 13);
                PayrollDetail moved = Shift(editor, site.Bob, site.Casual, monday, 10, 14);
                Shift(editor, site.Ann, site.Casual, tuesday, 12, 16);
                PayrollDetail removed = Shift(editor, site.Bob, site.Casual, tuesday, 13, 17);
                editor.ChangeDate(monday);
                editor.MoveWorkedTimeOut(moved, editor.RosterPayIncrement);
                editor.ChangeDate(tuesday);
                editor.RemovePayroll(removed);
                costAfterEdits = editor.Container.RosterPayrollAmount(roster.Id);
                editor.Save();
            });

            Assert.Equal(3 * 4 * 25.5m, costAfterEdits);
            Assert.Equal(costAfterEdits, seen.WeekCost);
            Assert.Empty(seen.Warnings);
            Assert.False(seen.RequiresSave);
            var saved = Resolve<IRosterDetailManager>().Retrieve(roster.Id).ToDictionary(Times, o => o.Employee.Id);
            Assert.Equal(new Dictionary<string, Guid>
            {
                { monday.ToString("ddd") + " 09:00-13:00", site.Ann.Id },
                { monday.ToString("ddd") + " 10:15-14:15", site.Bob.Id },
                { tuesday.ToString("ddd") + " 12:00-16:00", site.Ann.Id }
            }, saved);
        }

        /// <summary>
        /// A shift past the hours its employee type may work without a break: saving shows the break
        /// warnings, and is stopped when the user goes back, and goes ahead with the break put in.
        /// </summary>
        [Fact]
        public void EditorWarnsOfMissingBreaksAndPutsThemInOnRequest()
        {
            var site = new Site(this);
            DateTime weekending = NewWeekending();
            Roster roster = site.NewRoster(this, weekending);
            DateTime wednesday = weekending.AddDays(-3);
            BreakWarningPresenter breakWarnings = null;
            var shown = new List<string>();
            var answers = new Queue<BreakWarningResult>(new[] { BreakWarningResult.None, BreakWarningResult.Force });
            Register(TestViews.Quiet<IBreakWarningsView>()
                .On("AttachPresenter", a => { breakWarnings = (BreakWarningPresenter)a[0]; return null; })
                .On("AddBreakWarning", a => { shown.Add(((PayrollWarning)a[1]).Message); return null; })
                .On("Display", a => { breakWarnings.SetBreakWarningResult(answers.Dequeue()); return null; }));
            bool savedWithoutBreak = true, savedWithBreak = false;

            Edit(roster.Id, editor =>
            {
                Shift(editor, site.Ann, site.Casual, wednesday, 9, 17);
                savedWithoutBreak = editor.Save();
                savedWithBreak = editor.Save();
            });

            Assert.False(savedWithoutBreak);
            Assert.True(savedWithBreak);
            Assert.Equal(new[] { "Break 1: a break of 30 minutes is due after 300 minutes worked" }, shown.Distinct());
            RosterDetail saved = Resolve<IRosterDetailManager>().Retrieve(roster.Id).Single();
            Assert.Equal(new[] { wednesday.AddHours(14), wednesday.AddHours(14.5) }, new[] { saved.Scheduled.Break1.Start, saved.Scheduled.Break1.End });
        }

        /// <summary>
        /// A shift in a time its employee is not available is warned of; the available employees of
        /// the day show the employee as partly available, with the times.
        /// </summary>
        [Fact]
        public void EditorWarnsOfAShiftWhenTheEmployeeIsUnavailable()
        {
            var site = new Site(this);
            DateTime weekending = NewWeekending();
            Roster roster = site.NewRoster(this, weekending);
            DateTime tuesday = weekending.AddDays(-4);
            List<string> shiftWarnings = null;
            var records = new List<EmployeeAvailabilityRecord>();
            EmployeeAvailabilityListPresenter available = null;
            var visible = new Dictionary<Guid, bool>();
            Register(TestViews.Quiet<IEmployeeAvailabilityListView>()
                .On("AttachPresenter", a => { available = (EmployeeAvailabilityListPresenter)a[0]; return null; })
                .On("AddRecord", a => { records.Add((EmployeeAvailabilityRecord)a[0]); return null; })
                .On("Display", a =>
                {
                    foreach (var record in records.Where(o => o.Employee.Id == site.Bob.Id || o.Employee.Id == site.Cara.Id)) visible[record.Employee.Id] = available.IsVisible(record);
                    return false;
                }));

            Edit(roster.Id, editor =>
            {
                editor.ChangeDate(tuesday);
                using (var list = Resolve<EmployeeAvailabilityListPresenter>())
                {
                    list.Display(editor.GroupId, tuesday, editor.Roster, editor.Container, true, null);
                }

                Shift(editor, site.Bob, site.Casual, tuesday, 8, 12);
                editor.Save();
                editor.Reload();
                shiftWarnings = editor.Container.Employees.Single(o => o.Employee != null && o.Employee.Id == site.Bob.Id)
                    .PayrollDates.SelectMany(o => o.Summary).SelectMany(o => o.Warnings).Select(o => o.Message).ToList();
            });

            Assert.Equal(new[] { site.Bob + " is unavailable from 08:00 to 12:00" }, shiftWarnings);
            EmployeeAvailabilityRecord bob = records.Single(o => o.Employee.Id == site.Bob.Id);
            Assert.Equal(new object[] { EmployeeSuitability.PartiallyAvailable, "Unavailable 00:00-12:00" }, new object[] { bob.Suitability, bob.AvailabilityString });
            Assert.Equal(EmployeeSuitability.Available, records.Single(o => o.Employee.Id == site.Cara.Id).Suitability);
            Assert.Equal(new[] { true, true }, new[] { visible[site.Bob.Id], visible[site.Cara.Id] });
        }

        /// <summary>
        /// An employee's shift given through the shift change wizard to one of the employees that
        /// the available employees list offers for it.
        /// </summary>
        [Fact]
        public void ShiftChangeGivesTheShiftToAnAvailableEmployee()
        {
            var site = new Site(this);
            DateTime weekending = NewWeekending();
            Roster roster = site.NewRoster(this, weekending);
            DateTime tuesday = weekending.AddDays(-4);
            EmployeeShiftChangeWizardPresenter wizard = null;
            var shifts = new List<PayrollDetail>();
            var changes = new List<string>();
            Register(TestViews.Quiet<IEmployeeShiftChangeWizardView>()
                .On("AttachPresenter", a => { wizard = (EmployeeShiftChangeWizardPresenter)a[0]; return null; })
                .On("AddRosterDetail", a => { shifts.Add((PayrollDetail)a[0]); return null; })
                .On("AddChangedRosterDetail", a => { changes.Add(((PayrollDetail)a[1]).PayrollDate.PayrollEmployee.Employee.FirstName); return null; })
                .On("Display", a => { wizard.ChangeShift(shifts.Single()); return true; }));
            EmployeeAvailabilityListPresenter available = null;
            var offered = new List<EmployeeAvailabilityRecord>();
            bool singleChoice = false;
            Register(TestViews.Quiet<IEmployeeAvailabilityListView>()
                .On("AttachPresenter", a => { available = (EmployeeAvailabilityListPresenter)a[0]; return null; })
                .On("set_SingleSelectMode", a => { singleChoice = (bool)a[0]; return null; })
                .On("AddRecord", a => { offered.Add((EmployeeAvailabilityRecord)a[0]); return null; })
                .On("Display", a =>
                {
                    available.SelectRecord(offered.Single(o => o.Employee.Id == site.Cara.Id && available.IsVisible(o)));
                    return true;
                }));

            Edit(roster.Id, editor =>
            {
                Shift(editor, site.Ann, site.Casual, tuesday, 12, 16);
                editor.Save();
                editor.ChangeEmployeeShift(site.Ann.Id);
                editor.Save();
            });

            Assert.True(singleChoice);
            Assert.Equal(new[] { "Cara" }, changes);
            RosterDetail saved = Resolve<IRosterDetailManager>().Retrieve(roster.Id).Single();
            Assert.Equal(new object[] { site.Cara.Id, tuesday.ToString("ddd") + " 12:00-16:00" }, new object[] { saved.Employee.Id, Times(saved) });
        }

        /// <summary>
        /// Closing the editor after saving asks for the saved week's costs to be recalculated.
        /// </summary>
        [Fact]
        public void SavedWeeksHaveTheirCostsRecalculated()
        {
            var site = new Site(this);
            DateTime weekending = NewWeekending();
            Roster roster = site.NewRoster(this, weekending);
            var scheduled = new List<DateTime>();
            Guid groupId = Guid.Empty;
            Register(TestViews.Quiet<IRecalculateCostsView>()
                .On("Display", a => { groupId = (Guid)a[1]; scheduled.AddRange((IEnumerable<DateTime>)a[2]); return null; }));

            Edit(roster.Id, editor =>
            {
                Shift(editor, site.Ann, site.Casual, weekending, 9, 13);
                editor.Save();
                editor.CalculateCosts();
            });

            Assert.Equal(m_program.GroupId, groupId);
            Assert.Equal(new[] { weekending }, scheduled);
        }

        /// <summary>
        /// A roster with an employee rostered twice at once is not activated; the warning is shown.
        /// </summary>
        [Fact]
        public void OverlappingShiftsStopActivationWithAWarning()
        {
            var site = new Site(this);
            DateTime weekending = NewWeekending();
            Roster roster = site.NewRoster(this, weekending);
            DateTime thursday = weekending.AddDays(-2);
            var warnings = new List<PayrollWarning>();
            Register(TestViews.Quiet<IRosterWarningsView>()
                .On("AddWarning", a => { warnings.Add((PayrollWarning)a[0]); return null; })
                .On("Display", a => true));

            Edit(roster.Id, editor =>
            {
                Shift(editor, site.Ann, site.Casual, thursday, 9, 12);
                Shift(editor, site.Ann, site.Casual, thursday, 11, 14);
                editor.ActivateRoster();
            });

            Assert.Equal(PayrollWarningType.RosterOverlap, warnings.Select(o => o.WarningType).Distinct().Single());
            Assert.False(Resolve<IRosterManager>().Retrieve(roster.Id).IsActivated);
        }

        /// <summary>
        /// The shift editor: an employee's shift of the day in a department's areas, checked against
        /// the employee's availability, a new one made and saved with its times, and no changes to a
        /// roster being worked.
        /// </summary>
        [Fact]
        public void ShiftEditorMakesAShiftAndChecksTheEmployeesWeek()
        {
            var site = new Site(this);
            DateTime weekending = NewWeekending();
            Roster roster = site.NewRoster(this, weekending);
            DateTime tuesday = weekending.AddDays(-4);
            Edit(roster.Id, editor =>
            {
                Shift(editor, site.Bob, site.Casual, tuesday, 10, 14);
                editor.Save();
            });

            RosterDetailEditorPresenter shift = null;
            var listed = new List<RosterDetail>();
            var warnings = new List<string>();
            Dictionary<PayrollWarningType, string> check = null;
            Register(TestViews.Quiet<IRosterDetailEditorView>()
                .On("AttachPresenter", a => { shift = (RosterDetailEditorPresenter)a[0]; return null; })
                .On("SetRosterDetailList", a => { listed.AddRange((IEnumerable<RosterDetail>)a[0]); return null; })
                .On("DisplayWarning", a => { warnings.Add((string)a[0]); return null; })
                .On("Display", a =>
                {
                    check = shift.ValidateRoster();
                    shift.ChangeArea(site.Bar);
                    shift.New();
                    shift.SetStartTime(shift.RosterDetail, new DateTime(1950, 1, 1, 8, 0, 0));
                    shift.SetEndTime(shift.RosterDetail, new DateTime(1950, 1, 1, 11, 0, 0));
                    shift.Save();
                    return null;
                }));

            var areas = Resolve<IAreaManager>();
            bool modified;
            using (var presenter = Resolve<RosterDetailEditorPresenter>())
            {
                modified = presenter.Display(site.Bob, tuesday, weekending, null, site.Venue, areas.Retrieve(site.Bar.SuperAreaId), null);
            }

            Assert.True(modified);
            Assert.Equal(new[] { tuesday.ToString("ddd") + " 10:00-14:00" }, listed.Select(Times));
            Assert.Empty(warnings);
            RosterDetail made = Resolve<IRosterDetailManager>().Retrieve(roster.Id).Single(o => listed.All(l => l.Id != o.Id));
            Assert.Equal(new object[] { tuesday.AddHours(8), tuesday.AddHours(11), site.Bob.Id }, new object[] { made.Actual.Clock.Start, made.Actual.Clock.End, made.Employee.Id });
            Assert.StartsWith("Employee unavailable: ", check[PayrollWarningType.Availability]);

            Resolve<IRosterManager>().Activate(roster);
            Register(TestViews.Quiet<IRosterDetailEditorView>()
                .On("AttachPresenter", a => { shift = (RosterDetailEditorPresenter)a[0]; return null; })
                .On("DisplayWarning", a => { warnings.Add((string)a[0]); return null; })
                .On("Display", a => { shift.SelectRosterDetail(made.Id); shift.Save(); return null; }));
            using (var presenter = Resolve<RosterDetailEditorPresenter>())
            {
                presenter.Display(site.Bob, tuesday, weekending, null, site.Venue, areas.Retrieve(site.Bar.SuperAreaId), null);
            }

            Assert.Equal(new[] { "Roster must be in Schedule status to Add/Edit times" }, warnings);
        }
    }
}
