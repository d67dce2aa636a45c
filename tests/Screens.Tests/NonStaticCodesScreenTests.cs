using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using WorkforceManagement.Views.NonStaticCodesEditor;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The lookup codes screen: the code lists users keep, and their codes added, renamed,
    /// reordered and deleted through its presenter, with what it refuses.
    /// </summary>
    [Collection("Program")]
    public class NonStaticCodesScreenTests
    {
        private readonly ProgramFixture m_program;

        public NonStaticCodesScreenTests(ProgramFixture program)
        {
            m_program = program;
        }

        /// <summary>
        /// The screen with a test view that lists the codes the presenter adds in order, and whose
        /// Display does what the user does; its messages are kept by name.
        /// </summary>
        private void Display(List<string> messages, Action<NonStaticCodesPresenter, Collection<ICode>, List<ICode>, Func<ICode, ICode>> user)
        {
            Collection<ICode> masters = null;
            var codes = new List<ICode>();
            ICode selected = null;
            NonStaticCodesPresenter attached = null;
            var view = TestViews.Quiet<INonStaticCodesView>()
                .On("AttachPresenter", a => { attached = (NonStaticCodesPresenter)a[0]; return null; })
                .On("set_MasterCodes", a => { masters = (Collection<ICode>)a[0]; return null; })
                .On("ClearGrid", a => { codes.Clear(); return null; })
                .On("AddCodes", a => { codes.Add((ICode)a[0]); return null; })
                .On("get_ChildCodes", a => codes.ToList())
                .On("get_SelectedMasterCode", a => masters.Single(o => o.Description == "Duties"))
                .On("RemoveSelectedRow", a => { codes.Remove(selected); return null; })
                .On("DisplayErrorDelete", a => { messages.Add("DisplayErrorDelete"); return null; })
                .On("DisplayIntegrityError", a => { messages.Add("DisplayIntegrityError"); return null; })
                .On("DisplayInvalidEntry", a => { messages.Add("DisplayInvalidEntry"); return null; })
                .On("Display", a => { user(attached, masters, codes, code => selected = code); return null; });
            m_program.Container.RegisterInstance<INonStaticCodesView>(view.Object);

            using (var presenter = m_program.Container.Resolve<NonStaticCodesPresenter>())
            {
                presenter.Display();
            }
        }

        [Fact]
        public void CodesAreAddedRenamedReorderedAndDeleted()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            var messages = new List<string>();
            Guid dutiesId = Guid.Empty;
            Display(messages, (presenter, masters, codes, select) =>
            {
                Assert.Contains(masters, o => o.Description == "Super Funds");
                ICode duties = masters.Single(o => o.Description == "Duties");
                dutiesId = duties.Id;
                presenter.RetrieveCodes(duties.Id);
                int before = codes.Count;
                var chef = new BaseCode();
                var waiter = new BaseCode();
                var cook = new BaseCode();
                Assert.True(presenter.Edit(duties, chef, before, "Chef " + id));
                Assert.True(presenter.Edit(duties, waiter, before + 1, "Waiter " + id));
                Assert.True(presenter.Edit(duties, cook, before + 2, "Cook " + id));
                codes.AddRange(new[] { waiter, chef, cook });
                Assert.True(presenter.Edit(duties, chef, before + 1, "Head chef " + id));
                presenter.UpdateSequence();

                presenter.Delete(select(cook));
            });

            Assert.Empty(messages);
            var read = m_program.Container.Resolve<ICodeManager>().RetrieveList(dutiesId).Where(o => o.Description.EndsWith(id)).ToList();
            Assert.Equal(new[] { "Waiter " + id, "Head chef " + id }, read.Select(o => o.Description));
            Assert.All(read, o => Assert.True(o.IsStatic));
        }

        [Fact]
        public void EmptyDescriptionAndDeletingACodeOfTheProgramAreRefused()
        {
            var messages = new List<string>();
            Display(messages, (presenter, masters, codes, select) =>
            {
                ICode duties = masters.Single(o => o.Description == "Duties");
                Assert.False(presenter.Edit(duties, new BaseCode(), 0, string.Empty));
                Assert.False(presenter.Edit(duties, new BaseCode(), 0, new string('x', 101)));
                presenter.Delete(select(new BaseCode { Id = Guid.NewGuid(), Description = "Given", IsStatic = false }));
            });

            Assert.Equal(new[] { "DisplayInvalidEntry", "DisplayInvalidEntry", "DisplayErrorDelete" }, messages);
        }
    }
}
