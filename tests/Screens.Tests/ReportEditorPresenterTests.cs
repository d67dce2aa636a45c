using System;
using System.Linq;
using Microsoft.Practices.Unity;
using ReportModel;
using Workforce.Reports;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The reports browser lists the reports of Workforce.Reports.dll beside the program, opening on
    /// the Roster category.
    /// </summary>
    [Collection("Program")]
    public class ReportEditorPresenterTests
    {
        private readonly ProgramFixture m_program;

        public ReportEditorPresenterTests(ProgramFixture program)
        {
            m_program = program;
        }

        [Fact]
        public void BrowserListsTheRosterReportsOfTheReportsAssembly()
        {
            int listed = 0;
            int cleared = 0;
            var view = new Fake<IReportEditorView>()
                .On("AttachPresenter", a => null)
                .On("ClearReports", a => { cleared++; return null; })
                .On("AddSubCategory", a => new object())
                .On("AddReport", a => { listed++; return null; })
                .On("Dispose", a => null);
            m_program.Container.RegisterInstance<IReportEditorView>(view.Object);

            using (var presenter = m_program.Container.Resolve<ReportEditorPresenter>())
            {
                presenter.Display(new DateTime(2024, 5, 12));
                presenter.Search("Roster");
                Assert.Equal(new DateTime(2024, 5, 12), presenter.Weekending);
                Assert.Equal(m_program.GroupId, presenter.GroupId);
            }

            int rosterReports = typeof(ReportCategories).Assembly.GetExportedTypes()
                .SelectMany(t => t.GetCustomAttributes(typeof(ReportAttribute), false).Cast<ReportAttribute>())
                .Count(r => r.CategoryGuid == ReportCategories.RosterCategory.Id);
            Assert.True(cleared > 0);
            Assert.Equal(rosterReports, listed);
        }
    }
}
