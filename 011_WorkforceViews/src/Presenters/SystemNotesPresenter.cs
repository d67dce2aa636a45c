/*
 * Shows system notes for a group in a notes view and lets the user dismiss them. Each Display
 * overload attaches the presenter to the view, fills it between BeginUpdate and EndUpdate, shows
 * it, then detaches in a finally block. The view calls back into IsVisible and ShowAll to filter,
 * and into Dismiss to record who actioned a note and save it through the note manager.
 */
using System;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	public class SystemNotesPresenter : IDisposable
	{
		private ISystemNotesView m_view = null;
		private ISystemNoteManager m_manager = null;
		private SecurityUser m_user = null;
		private Guid m_rosterId = Guid.Empty;
		private Guid m_groupId = Guid.Empty;
        /// <summary>
        /// Starts true, so IsVisible accepts every non-null note until ShowAll is set to false.
        /// </summary>
        private bool m_showAll = true;

		public SystemNotesPresenter(
			SecurityUser user,
			ISystemNotesView view, 
			ISystemNoteManager noteManager)
		{
			m_view = view;
			m_manager = noteManager;
			m_user = user;
		}

		public bool IsVisible(Note note)
		{
			if (null == note)
				return false;

            // With ShowAll off, a note stays visible only if it is a RosterDetailNote for the
            // roster passed to Display(groupId, rosterId). Every other note type is hidden.
            if (m_showAll)
			    return true;

            if (note is RosterDetailNote)
            {
                RosterDetailNote rosterNote = note as RosterDetailNote;
                return rosterNote.RosterDetail.RosterId == m_rosterId;
            }

            return false;
		}

		public bool IsCurrentRoster(Guid rosterId)
		{
			return rosterId == m_rosterId;
		}

        public bool ShowAll
        {
            get { return m_showAll; }
            set
            {
                // The flag must be stored before Filter runs, because the view's filtering calls
                // back into IsVisible, which reads it.
                m_showAll = value;
                m_view.BeginUpdate();
                try
                {
                    m_view.Filter();
                }
                finally
                {
                    m_view.EndUpdate();
                }
            }
        }

		private void DoDisplay()
		{
			m_view.BeginUpdate();
			m_view.Clear();
            // Filter options appear only once a roster id has been set by the two-argument
            // Display; otherwise the id is still Guid.Empty.
            m_view.IsFilterOptionsShown = m_rosterId != Guid.Empty;
			try
			{
                foreach (var note in m_manager.RetrieveList(m_groupId))
                {
                    // Refresh goes through here, so it passes true for every note, unlike the
                    // roster-aware Display.
                    m_view.AddNote(note, true);
                }
			}
			finally
			{
				m_view.EndUpdate();
			}
		}

		public void Refresh()
		{
			DoDisplay();
		}

		public void Display(Guid groupId)
		{
			m_view.AttachPresenter(this);
			try
			{
				// The group id is stored so that a later Refresh reloads the same group.
				m_groupId = groupId;
				DoDisplay();
				m_view.Display();
			}
			finally
			{
				m_view.RemovePresenter();
			}
		}

		public void Display(Guid groupId, Guid rosterId)
		{
			m_rosterId = rosterId;
			m_groupId = groupId;
			m_view.AttachPresenter(this);
			try
			{
				m_view.IsFilterOptionsShown = true;
				m_view.BeginUpdate();
				try
				{
					foreach (Note note in m_manager.RetrieveList(groupId))
					{
                        RosterDetailNote rNote = note as RosterDetailNote;

                        if (rNote != null)
                        {
                            // The second argument is true only for notes on the given roster.
                            // Notes that are not roster notes get false.
                            m_view.AddNote(note, rNote.RosterDetail.RosterId == rosterId);
                        }
                        else
                        {
                            m_view.AddNote(note, false);
                        }
					}
				}
				finally
				{
					m_view.EndUpdate();
				}
				m_view.Display();
			}
			finally
			{
				m_view.RemovePresenter();
			}
		}

		public void Dismiss(Note note, string dismissalText)
		{
			if (null != note)
			{
				note.NoteText = dismissalText;
				// The user is cloned, so each note gets its own SecurityUser instance rather than
				// sharing the presenter's.
				note.ActionedUser = (SecurityUser)m_user.Clone();
				note.ActionedDate = System.DateTime.Now;
				m_manager.Update(note.Id, note);
			}
		}

		#region IDisposable implementation

		public void Dispose()
		{
			m_view.Dispose();
		}

		#endregion

	}
}
