using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement.Views.EmployeeTypeEditor;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The employee type screens: the list and one employee type with its break time setup and
    /// penalties, each driven through its presenter as its form does.
    /// </summary>
    [Collection("Program")]
    public class EmployeeTypeScreensTests
    {
        private readonly ProgramFixture m_program;

        public EmployeeTypeScreensTests(ProgramFixture program)
        {
            m_program = program;
        }

        private IEmployeeTypeManager EmployeeTypes
        {
            get { return m_program.Container.Resolve<IEmployeeTypeManager>(); }
        }

        private static string NewDescription(string prefix)
        {
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
        }

        private Penalty SavedPenalty(PenaltyClassification classification)
        {
            var penalty = new Penalty(Guid.Empty, NewDescription("Penalty"))
            {
                PenaltyType = m_program.Container.Resolve<IPenaltyTypeManager>().RetrieveList().First(o => o.Classification == classification)
            };
            m_program.Container.Resolve<IPenaltyManager>().Create(penalty);
            return penalty;
        }

        [Fact]
        public void NewEmployeeTypeIsSavedWithItsBreakSetupAndPenalties()
        {
            var setup = new BreakTimeSetup { Description = NewDescription("Breaks") };
            m_program.Container.Resolve<IBreakTimeSetupManager>().Persist(setup);
            Penalty overtime = SavedPenalty(PenaltyClassification.Overtime), meal = SavedPenalty(PenaltyClassification.GeneralAllowance);
            string description = NewDescription("casual bar attendant");
            var setups = new List<BreakTimeSetup>();
            var listed = new List<Penalty>();
            EmployeeTypePresenter attached = null;
            Action display = () =>
            {
                Assert.Equal(string.Empty, attached.ValidateDescription(description));
                attached.ChangeBreakTimeSetup(setups.Single(o => o.Id == setup.Id));
                attached.AddPenalties(new[] { overtime, meal });
                attached.RemovePenalty(meal);
                attached.Save();
            };
            var view = TestViews.Quiet<IEmployeeTypeView>()
                .On("AttachPresenter", a => { attached = (EmployeeTypePresenter)a[0]; return null; })
                .On("AddBreakSetup", a => { setups.Add((BreakTimeSetup)a[0]); return null; })
                .On("AddPenalty", a => { listed.Add((Penalty)a[0]); return null; })
                .On("get_Description", a => description)
                .On("Display", a => { display(); return true; });
            m_program.Container.RegisterInstance<IEmployeeTypeView>(view.Object);

            EmployeeType created;
            using (var presenter = m_program.Container.Resolve<EmployeeTypePresenter>())
            {
                created = presenter.Create();
            }

            Assert.Equal("<None>", setups[0].Description);
            EmployeeType read = EmployeeTypes.Retrieve(created.Id);
            Assert.Equal(new object[] { "Casual Bar Attendant " + description.Substring(21), setup.Id, true },
                new object[] { read.Description, read.BreakTimeSetup.Id, read.IsActive });
            Assert.Equal(new[] { overtime.Id }, m_program.Container.Resolve<IPenaltyManager>().RetrieveEmployeeTypeAllowances(created.Id).Select(o => o.Id));

            // A saved penalty that is removed and then picked again stays.
            listed.Clear();
            display = () =>
            {
                attached.RemovePenalty(listed.Single());
                attached.AddPenalties(new[] { overtime });
                attached.Save();
            };
            using (var presenter = m_program.Container.Resolve<EmployeeTypePresenter>())
            {
                presenter.Edit(created, 0);
            }
            Assert.Equal(new[] { overtime.Id }, m_program.Container.Resolve<IPenaltyManager>().RetrieveEmployeeTypeAllowances(created.Id).Select(o => o.Id));
        }

        [Fact]
        public void DescriptionMustBeGivenShortAndUnused()
        {
            var used = new EmployeeType { Description = NewDescription("Used") };
            EmployeeTypes.Create(used);
            var errors = new List<string>();
            EmployeeTypePresenter attached = null;
            var view = TestViews.Quiet<IEmployeeTypeView>()
                .On("AttachPresenter", a => { attached = (EmployeeTypePresenter)a[0]; return null; })
                .On("Display", a =>
                {
                    errors.Add(attached.ValidateDescription("  "));
                    errors.Add(attached.ValidateDescription(new string('x', EmployeeType.MaximumDescriptionLength + 1)));
                    errors.Add(attached.ValidateDescription(used.Description));
                    return false;
                });
            m_program.Container.RegisterInstance<IEmployeeTypeView>(view.Object);

            using (var presenter = m_program.Container.Resolve<EmployeeTypePresenter>())
            {
                Assert.Null(presenter.Create());
            }

            string required = "Description is a required field.\nPlease provide some text, no longer than 50 characters.";
            Assert.Equal(new[] { required, required, "Description is already in use.\nPlease make the description unique" }, errors);
        }

        [Fact]
        public void ListShowsTypesInUseOrAllAndRemovesAnUnusedOne()
        {
            var unused = new EmployeeType { Description = NewDescription("Unused") };
            EmployeeTypes.Create(unused);
            var listed = new Dictionary<Guid, int>();
            int filtered = 0;
            EmployeeTypeListPresenter attached = null;
            var view = TestViews.Quiet<IEmployeeTypeListView>()
                .On("AttachPresenter", a => { attached = (EmployeeTypeListPresenter)a[0]; return null; })
                .On("AddEmployeeType", a => { listed[((EmployeeType)a[0]).Id] = (int)a[1]; return null; })
                .On("Filter", a => { filtered++; return null; })
                .On("Display", a =>
                {
                    Assert.False(attached.IsEmployeeTypeVisible(unused));
                    attached.DisplayAll = true;
                    Assert.True(attached.IsEmployeeTypeVisible(unused));
                    attached.Remove(unused);
                    return true;
                });
            m_program.Container.RegisterInstance<IEmployeeTypeListView>(view.Object);

            using (var presenter = m_program.Container.Resolve<EmployeeTypeListPresenter>())
            {
                presenter.Display();
            }

            Assert.Equal(0, listed[unused.Id]);
            Assert.Equal(1, filtered);
            Assert.Null(EmployeeTypes.Retrieve(unused.Id));
        }
    }
}
