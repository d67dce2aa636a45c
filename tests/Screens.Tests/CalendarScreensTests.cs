using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;
using Calendar = Workforce.LorlaTor.Core.Calendar;

namespace Screens.Tests
{
    /// <summary>
    /// The calendar screens through their presenters, each with a test view: the calendars, the
    /// public holidays of a calendar and one public holiday.
    /// </summary>
    [Collection("Program")]
    public class CalendarScreensTests
    {
        private readonly ProgramFixture m_program;

        public CalendarScreensTests(ProgramFixture program)
        {
            m_program = program;
        }

        private ICalendarManager Calendars
        {
            get { return m_program.Container.Resolve<ICalendarManager>(); }
        }

        private Calendar NewCalendar()
        {
            var calendar = new Calendar(Guid.Empty, LeaveScreensTests.Unique("National"), Guid.Empty);
            Calendars.CreateCalendar(calendar);
            return calendar;
        }

        [Fact]
        public void CalendarsAreAddedRenamedAndRemovedUnlessEmployeesHaveThem()
        {
            string state = LeaveScreensTests.Unique("State");
            Action<CalendarEditorPresenter> edit = null;
            CalendarEditorPresenter editor = null;
            string warning = null;
            var view = TestViews.Quiet<ICalendarEditorView>()
                .Keeping("RequiresSave", "IsAddEnabled", "IsEditEnabled", "IsDeleteEnabled")
                .On("AttachPresenter", a => { editor = (CalendarEditorPresenter)a[0]; return null; })
                .On("DisplayPrompt", a => true)
                .On("DisplayWarning", a => { warning = (string)a[0]; return null; })
                .On("Display", a => { edit(editor); return true; });
            m_program.Container.RegisterInstance(view.Object);

            Calendar parent = null, child = null;
            edit = presenter =>
            {
                parent = presenter.NewCalendar(state, Guid.Empty);
                child = presenter.NewCalendar("City", parent.Id);
                presenter.SetDescription(child, "Capital");
                Assert.True(view.Object.RequiresSave);
                presenter.Save();
            };
            using (var presenter = m_program.Container.Resolve<CalendarEditorPresenter>())
            {
                presenter.Display();
            }

            Assert.Equal("Capital", Calendars.RetrieveCalendarHierarchy(parent.Id).Children.Single().Description);
            Assert.False(view.Object.RequiresSave);

            Employee employee = LeaveScreensTests.NewEmployee(m_program);
            employee.CalendarId = parent.Id;
            m_program.Container.Resolve<IEmployeeManager>().Update(employee.Id, employee);
            edit = presenter =>
            {
                Assert.False(presenter.Remove(parent));
                Assert.True(presenter.Remove(child));
                presenter.Save();
            };
            using (var presenter = m_program.Container.Resolve<CalendarEditorPresenter>())
            {
                presenter.Display();
            }

            Assert.Equal("Employees are linked to this calendar " + state, warning);
            Assert.Empty(Calendars.RetrieveCalendarHierarchy(parent.Id).Children);
            Assert.Null(Calendars.RetrieveCalendar(child.Id));
        }

        [Fact]
        public void PublicHolidaysAreAddedAndRemovedOnTheSelectedDay()
        {
            Calendar calendar = NewCalendar();
            DateTime anzacDay = new DateTime(2031, 4, 25), easterMonday = new DateTime(2031, 4, 14);
            string description = null;
            Fake<IPublicCalendarAddView> add = null;
            add = TestViews.Quiet<IPublicCalendarAddView>()
                .Keeping("CalendarDate", "IsPartDayEnabled", "StartTime", "DayType", "Description")
                .On("Display", a =>
                {
                    add.Object.DayType = PublicDayType.GeneralPublicHoliday;
                    add.Object.Description = description;
                    return true;
                });
            m_program.Container.RegisterInstance(add.Object);

            PublicCalendarPresenter presenter = null;
            var shown = new Dictionary<DateTime, string>();
            var view = TestViews.Quiet<IPublicCalendarView>()
                .Keeping("IsAddEnabled", "IsEditEnabled", "IsDeleteEnabled", "StartDayOfWeek", "IsPreviousEnabled", "IsNextEnabled", "SelectedDate")
                .On("AttachPresenter", a => { presenter = (PublicCalendarPresenter)a[0]; return null; })
                .On("AddPublicDetail", a => { shown[(DateTime)a[0]] = (string)a[1]; return null; })
                .On("Display", a =>
                {
                    description = "Anzac Day";
                    presenter.EditDetails();
                    description = "Easter Monday";
                    presenter.ChangeSelectedDate(easterMonday);
                    presenter.EditDetails();
                    Assert.Equal("Easter Monday", shown[easterMonday]);
                    Assert.False(presenter.IsWeekFinalisedOrSentToPayroll());
                    presenter.ClearDetails();
                    return null;
                });
            m_program.Container.RegisterInstance(view.Object);

            using (var holidays = m_program.Container.Resolve<PublicCalendarPresenter>())
            {
                holidays.Display(calendar, anzacDay);
            }

            CalendarPublic kept = Calendars.RetrievePublicCalendar(calendar, new DateTime(2031, 4, 1), new DateTime(2031, 4, 30)).Single();
            Assert.Equal(new object[] { anzacDay, "Anzac Day", PublicDayType.GeneralPublicHoliday }, new object[] { kept.CalendarDate, kept.Description, kept.DayTypeCode });
            Assert.Equal(new[] { "Anzac Day", string.Empty }, new[] { shown[anzacDay], shown[easterMonday] });
        }

        [Fact]
        public void PublicHolidayKeepsAPartDaysStartButAFullDayStartsAtNoTime()
        {
            Calendar calendar = NewCalendar();
            DateTime showDay = new DateTime(2031, 10, 9);
            Action<IPublicCalendarAddView> enter = null;
            Fake<IPublicCalendarAddView> view = null;
            view = TestViews.Quiet<IPublicCalendarAddView>()
                .Keeping("CalendarDate", "IsPartDayEnabled", "StartTime", "DayType", "Description")
                .On("Display", a => { enter(view.Object); return true; });
            m_program.Container.RegisterInstance(view.Object);

            enter = day =>
            {
                day.DayType = PublicDayType.LimitedPublicHoliday;
                day.Description = "Show day";
                day.IsPartDayEnabled = true;
                day.StartTime = 1300;
            };
            using (var presenter = m_program.Container.Resolve<PublicCalendarAddPresenter>())
            {
                presenter.Display(calendar, showDay);
            }

            Assert.Equal(1300, Calendars.RetrievePublicCalendar(calendar, showDay).StartTime);

            enter = day =>
            {
                Assert.Equal(new object[] { showDay, "Show day", true, 1300 }, new object[] { day.CalendarDate, day.Description, day.IsPartDayEnabled, day.StartTime });
                day.DayType = PublicDayType.FullDay;
            };
            using (var presenter = m_program.Container.Resolve<PublicCalendarAddPresenter>())
            {
                presenter.Display(calendar, showDay);
            }

            CalendarPublic kept = Calendars.RetrievePublicCalendar(calendar, showDay);
            Assert.Equal(new object[] { PublicDayType.GeneralPublicHoliday, 0 }, new object[] { kept.DayTypeCode, kept.StartTime });
        }
    }
}
