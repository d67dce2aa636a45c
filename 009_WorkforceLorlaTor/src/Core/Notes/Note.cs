/*
 * Abstract base for warning notes raised against a week-ending period. It holds the shared id,
 * date, text, actioning and cost-type data, and leaves the warning type and message to subclasses
 * through two abstract methods that the WarningType and WarningMessage properties call. Equality
 * depends on the note's classification rather than its Id, and subclasses add their own subject to
 * it.
 */
using System;

namespace Workforce.LorlaTor.Core.Notes
{
    public abstract class Note
    {
        #region Private Variables
        /// <summary>
        /// Fields start at empty or minimum values so an unsaved, unactioned note holds no nulls.
        /// CostType starts as Scheduled.
        /// </summary>
        private Guid id = Guid.Empty;
        private DateTime noteDate = DateTime.MinValue;
        private string noteText = string.Empty;
        private DateTime actionedDate = DateTime.MinValue;
        private bool isWarning;
        private SecurityUser secUser = new SecurityUser();
        private CostType costType = CostType.Scheduled;
        private DateTime weekending;
        private Guid groupId;
        #endregion
        protected Note()
        {
            Weekending = DateTime.MinValue;
            GroupId = Guid.Empty;
        }
        /// <summary>
        /// The unique identifier for the note.
        /// </summary>
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        public CostType CostType
        {
            get { return costType; }
            set { costType = value; }
        }
        public DateTime Weekending { get { return weekending; } set { weekending = value; } }
        public Guid GroupId { get { return groupId; } set { groupId = value; } }
        public NoteType NoteType { get; set; }
        public bool IsWarning
        {
            get { return isWarning; }
            set { isWarning = value; }
        }

        /// <summary>
        /// Two notes are equal when NoteType, Weekending, IsWarning, GroupId and CostType all
        /// match. Id, NoteDate, NoteText and the actioning data are ignored, so notes with
        /// different Ids can still be equal. A null or non-Note argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            Note note = obj as Note;
            if (note != null)
            {
                return note.NoteType == NoteType
                            && note.Weekending == this.Weekending
                            && note.IsWarning == this.IsWarning
                            && note.GroupId == this.GroupId
                            && note.CostType == this.CostType;
            }
            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + NoteType.GetHashCode();
                hash = hash * 31 + Weekending.GetHashCode();
                hash = hash * 31 + IsWarning.GetHashCode();
                hash = hash * 31 + GroupId.GetHashCode();
                hash = hash * 31 + CostType.GetHashCode();
                return hash;
            }
        }

        protected abstract string GetWarningMessage();
        protected abstract string GetWarningType();

        /// <summary>
        /// The subclass computes this on every read, so it reflects the note's current property
        /// values.
        /// </summary>
        public string WarningMessage
        {
            get
            {
                return GetWarningMessage();
            }
        }

        public string WarningType
        {
            get
            {
                return GetWarningType();
            }
        }

        /// <summary>
        /// The date (and time) this note was created or the date and time that it relates to.
        /// </summary>
        public DateTime NoteDate
        {
            get { return noteDate; }
            set { noteDate = value; }
        }

        /// <summary>
        /// The Note that the user entered
        /// </summary>
        public string NoteText
        {
            get { return noteText; }
            set { noteText = value; }
        }

        /// <summary>
        /// The (optional) date that this note was actioned
        /// </summary>
        public DateTime ActionedDate
        {
            get { return actionedDate; }
            set { actionedDate = value; }
        }

        /// <summary>
        /// The (optional) user that actioned the note.
        /// </summary>
        public SecurityUser ActionedUser
        {
            // Starts as a new SecurityUser rather than null, even before the note is actioned.
            get { return secUser; }
            set { secUser = value; }
        }
    }
}
