using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The working hours screens: the patterns' list, a pattern with its days, its weekly limits,
    /// and the day categories, each driven through its presenter as its form does.
    /// </summary>
    [Collection("Program")]
    public class WorkingHoursScreensTests
    {
        private readonly ProgramFixture m_program;

        public WorkingHoursScreensTests(ProgramFixture program)
        {
            m_program = program;
        }

        private IWorkingHoursManager Manager
        {
            get { return m_program.Container.Resolve<IWorkingHoursManager>(); }
        }

        private WorkingHours SavedPattern()
        {
            var hours = new WorkingHours { Description = "Pattern " + Guid.NewGuid().ToString("N").Substring(0, 8), WorkType = new WorkType(WorkTypeCode.FullTime), WeekCycleCount = 2 };
            Manager.Create(hours);
            return hours;
        }

        [Fact]
        public void PatternsAreListedAndOneIsDeleted()
        {
            WorkingHours saved = SavedPattern();
            var listed = new List<WorkingHours>();
            WorkingHoursPresenter attached = null;
            var view = TestViews.Quiet<IWorkingHoursView>()
                .On("AttachPresenter", a => { attached = (WorkingHoursPresenter)a[0]; return null; })
                .On("AddWorkingHour", a => { listed.Add((WorkingHours)a[0]); return null; })
                .On("Display", a => { attached.Delete(listed.Single(o => o.Id == saved.Id)); return true; });
            m_program.Container.RegisterInstance<IWorkingHoursView>(view.Object);

            using (var presenter = m_program.Container.Resolve<WorkingHoursPresenter>())
            {
                presenter.Display();
            }

            Assert.Equal("Full Time", listed.Single(o => o.Id == saved.Id).WorkType.Description);
            Assert.Null(Manager.Retrieve(saved.Id));
        }

        [Fact]
        public void PatternIsCreatedWithItsDaysKeptWithinADay()
        {
            string description = "Standard week " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var workTypes = new List<WorkType>();
            var shown = new List<WorkingHoursDetail>();
            WorkingHoursDetailPresenter attached = null;
            var view = TestViews.Quiet<IWorkingHoursDetailView>()
                .On("AttachPresenter", a => { attached = (WorkingHoursDetailPresenter)a[0]; return null; })
                .On("AddWorkType", a => { workTypes.Add((WorkType)a[0]); return null; })
                .On("UpdateWorkingHour", a => { shown.Add((WorkingHoursDetail)a[0]); return null; })
                .On("Display", a =>
                {
                    attached.UpdateDescription(description);
                    attached.UpdateWorkType(workTypes.Single(o => o.Id == (int)WorkTypeCode.FullTime));
                    attached.SetWeekCycleCount(2);
                    attached.SetWeeklyHours(38);
                    attached.SetLeaveHoursPerDay(7.6m);
                    attached.UpdateNormalWorkingHours(DayOfWeek.Monday, WorkingHoursCategory.Normal, 7.6m);
                    attached.UpdateLeaveHours(DayOfWeek.Monday, WorkingHoursCategory.Normal, 7.6m);
                    attached.UpdateNormalWorkingHours(DayOfWeek.Tuesday, WorkingHoursCategory.Normal, 30m);
                    attached.ChangeRosterCycle(2);
                    attached.UpdatePublicLeaveHours(DayOfWeek.Monday, WorkingHoursCategory.RDO, 7.6m);
                    attached.Save();
                    return true;
                });
            m_program.Container.RegisterInstance<IWorkingHoursDetailView>(view.Object);

            WorkingHours created;
            using (var presenter = m_program.Container.Resolve<WorkingHoursDetailPresenter>())
            {
                created = presenter.Create();
            }

            Assert.Equal(24m, shown.Single(o => o.DayOfWeek == DayOfWeek.Tuesday).NormalHours);
            WorkingHours read = Manager.Retrieve(created.Id);
            Assert.Equal(new object[] { description, (int)WorkTypeCode.FullTime, (short)2, 38d, 7.6m },
                new object[] { read.Description, read.WorkType.Id, read.WeekCycleCount, read.DefaultHoursPerWeek, read.LeaveHoursPerDay });
            Assert.Equal(new[] { "1 Monday Normal 7.6 7.6 0", "1 Tuesday Normal 24 0 0", "2 Monday RDO 0 0 7.6" },
                read.Details.OrderBy(o => o.RosterCycleId).ThenBy(o => o.DayOfWeek)
                    .Select(o => string.Format("{0} {1} {2} {3:0.##} {4:0.##} {5:0.##}", o.RosterCycleId, o.DayOfWeek, o.Category.Description, o.NormalHours, o.LeaveHours, o.PublicHolidayLeaveHours)));
        }

        [Fact]
        public void WeeklyLimitsAreSavedAndADayCountOverSevenIsRefused()
        {
            WorkingHours saved = SavedPattern();
            var weeks = new List<int>();
            var putBack = new List<WorkingHoursLimit>();
            int warnings = 0;
            WorkingHoursLimitPresenter attached = null;
            var view = TestViews.Quiet<IWorkingHoursLimitsView>()
                .On("AttachPresenter", a => { attached = (WorkingHoursLimitPresenter)a[0]; return null; })
                .On("SetupCategories", a => { weeks.Add((int)a[0]); return null; })
                .On("DisplayInvalidFormatWarning", a => { warnings++; return null; })
                .On("UpdateLimit", a => { putBack.Add((WorkingHoursLimit)a[0]); return null; })
                .On("Display", a =>
                {
                    attached.UpdateMinimumInWeek(WorkingHoursCategory.RDO.Id, 2, 1);
                    attached.UpdateMaximumInWeek(WorkingHoursCategory.RDO.Id, 2, 2);
                    attached.UpdateMaximumInWeek(WorkingHoursCategory.Normal.Id, 1, 8);
                    attached.Save();
                    return true;
                });
            m_program.Container.RegisterInstance<IWorkingHoursLimitsView>(view.Object);

            using (var presenter = m_program.Container.Resolve<WorkingHoursLimitPresenter>())
            {
                presenter.Display(saved);
            }

            Assert.Equal(new[] { 1, 2 }, weeks);
            Assert.Equal(1, warnings);
            Assert.Equal(WorkingHoursCategory.Normal.Id, putBack.Single().Category.Id);
            WorkingHoursLimit limit = Manager.Retrieve(saved.Id).Limits.Single();
            Assert.Equal(new object[] { WorkingHoursCategory.RDO.Id, 2, 1, 2 },
                new object[] { limit.Category.Id, limit.RosterCycleId, limit.MinimumAmountInWeek, limit.MaximumAmountInWeek });
        }

        /// <summary>
        /// The categories screen with a test view whose Display does what the user does.
        /// </summary>
        private void DisplayCategories(List<WorkingHoursCategory> listed, List<string> errors, Action<WorkingHoursCategoriesPresenter> user)
        {
            WorkingHoursCategoriesPresenter attached = null;
            var view = TestViews.Quiet<IWorkingHoursCategoriesView>()
                .On("AttachPresenter", a => { attached = (WorkingHoursCategoriesPresenter)a[0]; return null; })
                .On("AddCategory", a => { listed.Add((WorkingHoursCategory)a[0]); return null; })
                .On("ValidationError", a => { errors.Add((string)a[0]); return null; })
                .On("Display", a => { user(attached); return true; });
            m_program.Container.RegisterInstance<IWorkingHoursCategoriesView>(view.Object);

            using (var presenter = m_program.Container.Resolve<WorkingHoursCategoriesPresenter>())
            {
                presenter.Display();
            }
        }

        [Fact]
        public void CategoriesAddedBeforeOneSaveAreKeptWithTheirColourAndImage()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            Guid imageId = m_program.Container.Resolve<IImagesManager>().Insert(new Bitmap(4, 4));
            var listed = new List<WorkingHoursCategory>();
            var errors = new List<string>();
            WorkingHoursCategory added = null, second = null;
            DisplayCategories(listed, errors, presenter =>
            {
                presenter.NewCategory();
                added = listed.Last();
                presenter.UpdateDescription(added, "study day " + id);
                presenter.UpdateColour(added, Color.Teal.ToArgb());
                presenter.UpdateImage(added, new DBImage(imageId, new Bitmap(4, 4)));
                presenter.NewCategory();
                second = listed.Last();
                presenter.UpdateDescription(second, "training day " + id);
                presenter.Save();
            });

            Assert.Empty(errors);
            Assert.Contains(listed, o => o.Id == WorkingHoursCategory.RDO.Id);
            WorkingHoursCategory read = Manager.RetrieveCategory(added.Id);
            Assert.Equal(new object[] { "Study Day " + id, Color.Teal.ToArgb(), imageId }, new object[] { read.Description, read.Colour, read.ImageId });
            Assert.Equal("Training Day " + id, Manager.RetrieveCategory(second.Id).Description);
        }

        [Fact]
        public void SystemCategoryIsNotRemovedNorADescriptionUsedTwice()
        {
            var listed = new List<WorkingHoursCategory>();
            var errors = new List<string>();
            DisplayCategories(listed, errors, presenter =>
            {
                Assert.False(presenter.RemoveCategory(listed.Single(o => o.Id == WorkingHoursCategory.RDO.Id)));
                WorkingHoursCategory partDay = listed.Single(o => o.Id == WorkingHoursCategory.PartDay.Id);
                presenter.UpdateDescription(partDay, "RDO");
                Assert.Equal("Part Day", partDay.Description);
                presenter.NewCategory();
                presenter.UpdateDescription(listed.Last(), "part day");
            });

            Assert.Equal(new[] { "Cannot remove this category as it has associated working hours", "A Category with the description RDO already exists",
                "A Category with the description Part Day already exists" }, errors);
            Assert.Equal("Part Day", Manager.RetrieveCategory(WorkingHoursCategory.PartDay.Id).Description);
        }
    }
}
