using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Reports;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.Views.ReportEditor;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The report batches editor (the settings screen's custom editor) keeps the group's batches.
    /// </summary>
    [Collection("Program")]
    public class ReportBatchPresenterTests
    {
        private readonly ProgramFixture m_program;

        public ReportBatchPresenterTests(ProgramFixture program)
        {
            m_program = program;
        }

        [Fact]
        public void BatchesAreMadeEditedAndRemoved()
        {
            var listed = new List<ReportBatch>();
            bool requiresSave = false;
            ReportBatchPresenter presenter = null;
            Action user = null;
            var view = new Fake<IReportBatchEditorView>()
                .On("AttachPresenter", a => { presenter = (ReportBatchPresenter)a[0]; return null; })
                .On("RemovePresenter", a => null)
                .On("Clear", a => { listed.Clear(); return null; })
                .On("set_RequiresSave", a => { requiresSave = (bool)a[0]; return null; })
                .On("ResetSelection", a => null)
                .On("SelectReport", a => null)
                .On("AddReport", a => null)
                .On("AddReportBatch", a => { listed.Add((ReportBatch)a[0]); return null; })
                .On("RemoveReportBatch", a => { listed.Remove((ReportBatch)a[0]); return null; })
                .On("DisplayPrompt", a => true)
                .On("Display", a => { user(); return true; });
            m_program.Container.RegisterInstance<IReportBatchEditorView>(view.Object);
            var editor = m_program.Container.Resolve<ReportBatchPresenter>();
            var report = new ReportDetail(Guid.NewGuid().ToString(), ReportCategories.RosterCategory.Id, "Hours worked", null, string.Empty, null);

            user = () =>
            {
                presenter.NewBatch();
                presenter.SetDescription(listed[0], "Weekly");
                presenter.SetRecipients(listed[0], "boss@example.com");
                presenter.SelectReport(report, true);
                presenter.NewBatch();
                presenter.SetDescription(listed[1], "Monthly");
                presenter.SetIncludePayrollFiles(listed[1], true);
                Assert.True(requiresSave);
                presenter.Save();
                Assert.False(requiresSave);
            };
            Assert.True(editor.Display());

            user = () =>
            {
                Assert.Equal(new[] { "Monthly", "Weekly" }, listed.Select(b => b.Description));
                presenter.SetDescription(listed[1], "Weekly totals");
                presenter.RemoveBatch(listed[0]);
                presenter.Save();
            };
            editor.Display();

            ReportBatch saved = Assert.Single(m_program.Container.Resolve<IReportBatchManager>().RetrieveList(m_program.GroupId));
            Assert.Equal("Weekly totals", saved.Description);
            Assert.Equal("boss@example.com", saved.Recipients);
            Assert.False(saved.IncludePayroll);
            Assert.Equal(new Guid(report.Id), Assert.Single(saved.Reports));
        }
    }
}
