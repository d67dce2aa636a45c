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

namespace Screens.Tests
{
    /// <summary>
    /// The adjustment reason screen: the cancel entry, then the reasons kept in the database; the
    /// picked reason when the user accepts, none when the user cancels.
    /// </summary>
    [Collection("Program")]
    public class AdjustmentReasonScreenTests
    {
        private readonly ProgramFixture m_program;

        public AdjustmentReasonScreenTests(ProgramFixture program)
        {
            m_program = program;
        }

        [Fact]
        public void TheReasonPickedAfterTheCancelEntryIsGivenAndNoneWhenCancelled()
        {
            var reasons = m_program.Container.Resolve<ITimeAttendanceAdjustmentManager>();
            string description = "Forgot to clock " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Guid reasonId = reasons.Create(description);
            try
            {
                var shown = new List<ICode>();
                AdjustmentReasonPresenter attached = null;
                bool accept = true;
                var view = new Fake<IAdjustmentReasonView>()
                    .On("AttachPresenter", a => { attached = (AdjustmentReasonPresenter)a[0]; return null; })
                    .On("DetachPresenter", a => { attached = null; return null; })
                    .On("AddAdjustmentCancel", a => { shown.Add((ICode)a[0]); return null; })
                    .On("AddAdjustmentReason", a => { shown.Add((ICode)a[0]); return null; })
                    .On("Display", a =>
                    {
                        attached.Reason = (BaseCode)shown.Last(o => o.Description == description);
                        return accept;
                    })
                    .On("Dispose", a => null);
                m_program.Container.RegisterInstance<IAdjustmentReasonView>(view.Object);

                using (var presenter = m_program.Container.Resolve<AdjustmentReasonPresenter>())
                {
                    Assert.Equal(reasonId, presenter.Display(100, 200).Id);
                    Assert.Equal(TimeAttendanceAdjustment.CancelAdjustmentReason.Id, shown[0].Id);
                    Assert.Contains(shown, o => o.Id == reasonId);

                    accept = false;
                    Assert.Null(presenter.Display(100, 200));
                }
            }
            finally
            {
                reasons.Delete(reasonId);
            }
        }
    }
}
