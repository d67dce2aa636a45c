/*
 * Keeps system notes scoped by group id. It counts unactioned warnings, purges notes either by
 * note type or as non-actioned records for a weekending and cost type, and lists notes by
 * weekending or by date range filtered on ActionedType.
 */
using System;
using System.Collections.Generic;

using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ISystemNoteManager
    {
        int CountUnactionedWarnings(Guid groupId);

        void PurgeNonActionedRecord(Guid groupId, DateTime weekending, CostType costType);

        void PurgeNotes(Guid groupId, NoteType noteType);
        
        #region General
        void Create(Note note);
        IEnumerable<Note> RetrieveList(Guid groupId);
        IEnumerable<Note> RetrieveList(Guid groupId, DateTime weekending, ActionedType actionedType);
        IEnumerable<Note> RetrieveList(Guid groupId, DateTime startDate, DateTime endDate, ActionedType actionedType);
        void Update(Guid id, Note note);
        /// <summary>
        /// T must derive from Note, so callers get the concrete note type back without casting.
        /// </summary>
        T Retrieve<T>(Guid noteId) where T : Note;
        #endregion
    }
}
