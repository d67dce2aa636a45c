using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The system notes screen: the group's notes that nobody has dismissed, and a note dismissed
    /// with a text by the logged-in user.
    /// </summary>
    [Collection("Program")]
    public class SystemNotesTests
    {
        private readonly ProgramFixture m_program;
        private readonly List<KeyValuePair<Note, bool>> m_shown = new List<KeyValuePair<Note, bool>>();
        private bool m_filterShown;
        private Func<SystemNotesPresenter, bool> m_display = p => true;

        public SystemNotesTests(ProgramFixture program)
        {
            m_program = program;
            SystemNotesPresenter attached = null;
            var view = new Fake<ISystemNotesView>()
                .On("AttachPresenter", a => { attached = (SystemNotesPresenter)a[0]; return null; })
                .On("RemovePresenter", a => null).On("Dispose", a => null).On("BeginUpdate", a => null).On("EndUpdate", a => null).On("Filter", a => null)
                .On("Clear", a => { m_shown.Clear(); return null; })
                .On("AddNote", a => { m_shown.Add(new KeyValuePair<Note, bool>((Note)a[0], (bool)a[1])); return null; })
                .On("set_IsFilterOptionsShown", a => { m_filterShown = (bool)a[0]; return null; })
                .On("Display", a => m_display(attached));
            m_program.Container.RegisterInstance<ISystemNotesView>(view.Object);
        }

        private static AreaNote Warning(Guid groupId, NoteType type)
        {
            return new AreaNote
            {
                GroupId = groupId, NoteType = type, IsWarning = true, Weekending = new DateTime(2024, 5, 12),
                NoteDate = new DateTime(2024, 5, 13, 9, 0, 0), Area = { Id = Guid.NewGuid(), Description = "Kitchen" }
            };
        }

        [Fact]
        public void NotesOfTheGroupAreShownAndOneIsDismissed()
        {
            var notes = m_program.Container.Resolve<ISystemNoteManager>();
            Guid groupId = Guid.NewGuid();
            AreaNote dismissed = Warning(groupId, NoteType.ActualRevenueNotSpecified);
            AreaNote other = Warning(groupId, NoteType.PenaltyPaid);
            notes.Create(dismissed);
            notes.Create(other);
            notes.Create(Warning(Guid.NewGuid(), NoteType.PenaltyPaid));

            var shownFirst = new List<KeyValuePair<Note, bool>>();
            m_display = p =>
            {
                shownFirst.AddRange(m_shown);
                p.Dismiss(m_shown.Single(o => o.Key.Id == dismissed.Id).Key, "Checked with the manager");
                p.Refresh();
                return true;
            };
            using (var presenter = m_program.Container.Resolve<SystemNotesPresenter>())
            {
                presenter.Display(groupId);
            }

            Assert.Equal(new[] { dismissed.Id, other.Id }.OrderBy(o => o), shownFirst.Select(o => o.Key.Id).OrderBy(o => o));
            Assert.True(shownFirst.All(o => o.Value));
            Assert.False(m_filterShown);
            Assert.Equal(new[] { other.Id }, m_shown.Select(o => o.Key.Id));
            Note actioned = notes.RetrieveList(groupId, dismissed.Weekending, ActionedType.Dismissed).Single();
            Assert.Equal(dismissed.Id, actioned.Id);
            Assert.Equal("Checked with the manager", actioned.NoteText);
            Assert.Equal(SecurityUser.SupportUser.UserName, actioned.ActionedUser.UserName);
            Assert.NotEqual(DateTime.MinValue, actioned.ActionedDate);
        }

        [Fact]
        public void OpenedForARosterOnlyItsNotesAreShownUntilAllAreAskedFor()
        {
            var notes = m_program.Container.Resolve<ISystemNoteManager>();
            Guid groupId = Guid.NewGuid();
            notes.Create(Warning(groupId, NoteType.PenaltyPaid));

            var visible = new List<bool>();
            m_display = p =>
            {
                Note note = m_shown.Single().Key;
                p.ShowAll = false;
                visible.Add(p.IsVisible(note));
                p.ShowAll = true;
                visible.Add(p.IsVisible(note));
                return true;
            };
            var filtered = false;
            using (var presenter = m_program.Container.Resolve<SystemNotesPresenter>())
            {
                presenter.Display(groupId, Guid.NewGuid());
                filtered = m_filterShown;
            }

            Assert.True(filtered);
            Assert.False(m_shown.Single().Value);
            Assert.Equal(new[] { false, true }, visible);
        }
    }
}
