/*
 * Tracks pending changes to records keyed by Id, so that a later save applies each change only
 * once. Insert and Update keep the latest instance in the uncommitted set, and Insert also marks
 * the record as new. Remove either cancels a pending insert or queues an already saved record for
 * deletion. Callers read InsertedRecords, UpdatedRecords and RemovedRecords to write the changes,
 * then call Clear or Commit to reset. RequiresSave says whether any change is still pending.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;

namespace Workforce.Views.Core
{
    public class ModificationList<T>
        where T:IIdentifiable
    {
        public bool Update(T modifiedRecord)
        {
            // If we do not already have the record in our
            // inserted records then add it to our updated
            // records so that we can update it on the save

            if (!m_insertedRecords.ContainsKey(
                modifiedRecord.Id))
            {
                // An optimisation techinque here that
                // might itself not be obvious
                // Primiarily the register holds records (or it
                // should do).  When we commit the changes to
                // the register we must commit the modifications
                // to the database.  Therefore we could just
                // add them to the modified records here, but since
                // the same record might change multiple times
                // (particulary if the user interface is bound)
                // we would apply the SAME update multiple times
                // therefore we have a ModificationsList that 
                // holds all the modification that still need
                // to be actioned on the database.  Therefore
                // this is what we update here (different record)

                m_uncommittedRecords[modifiedRecord.Id] = modifiedRecord;
                // A true result tells the caller that a change is now pending. A false result
                // means the record is already pending insert, and nothing is stored.
                return true;
            }
            else
            {
                return false;
            }

        }

        public bool Insert(T insertedRecord)
        {
            // A second Insert with the same Id is ignored and returns false.
            if (!m_insertedRecords.ContainsKey(
                insertedRecord.Id))
            {
                m_uncommittedRecords[insertedRecord.Id] = insertedRecord;
                m_insertedRecords.Add(
                    insertedRecord.Id,
                    insertedRecord);
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool Remove(T removedRecord)
        {
            // True is returned only when a saved record is queued for deletion. Empty Ids and Ids
            // that are not comb-format are never queued.
            if (removedRecord.Id == Guid.Empty || !removedRecord.Id.IsComb())
            { // It hasn't been saved yet or it's not a comb.. or..

                return false;
            }
            else
            { // It's been previously saved

                if (m_insertedRecords.ContainsKey(
                    removedRecord.Id))
                {
                    // Therefore we can't have already also updated it, so we just remove it from our Inserted

                    m_insertedRecords.Remove(
                        removedRecord.Id);

                    // So while we are here we may as well look to see
                    // whether we have *this* record in our uncommitted records.
                    // We could otherwise re-insert it again on the save before
                    // we remove it during the save.

                    if (m_uncommittedRecords.ContainsKey(
                        removedRecord.Id))
                    {
                        m_uncommittedRecords.Remove(removedRecord.Id);
                    }

                    return false;
                }
                else
                {
                    // Therefore it needs to be removed from our updated *AND*
                    // it means that the record has been saved before to the database
                    // hence it needs to be deleted off the server.

                    m_removedRecords[removedRecord.Id] = removedRecord;

                    // The record may stay in the uncommitted set, but UpdatedRecords skips any Id
                    // present in the removed set.
                    return true;
                }
            }
        }

        public void Commit()
        {
            // Removals that were not overridden survive Commit, while the uncommitted and inserted
            // sets are emptied.
            foreach (Guid key in m_uncommittedRecords.Keys)
            {
                // Ensure we remove it from the removed
                // list since we have obviously added it back

                if (m_removedRecords.ContainsKey(key))
                {
                    m_removedRecords.Remove(key);
                }
            }

            m_uncommittedRecords.Clear();
            m_insertedRecords.Clear();
        }

        public void Clear()
        {
            // Unlike Commit, this also forgets pending removals.
            m_uncommittedRecords.Clear();
            m_removedRecords.Clear();
            m_insertedRecords.Clear();
        }

        /// <summary>
        /// Returns records that have actually been updated
        /// </summary>
        public IEnumerable<T> UpdatedRecords
        {
            get
            {
                // Newly inserted records appear here too, because Insert also adds them to the
                // uncommitted set. Only Ids queued for removal are filtered out.
                foreach (KeyValuePair<Guid, T> keyValue in m_uncommittedRecords)
                {
                    if (!m_removedRecords.ContainsKey(keyValue.Key))
                    {
                        yield return keyValue.Value;
                    }
                }
            }
        }

        public IEnumerable<T> UncommittedRecords
        {
            get
            {
                // Unfiltered, so unlike UpdatedRecords it includes records that are queued for
                // removal.
                foreach (KeyValuePair<Guid, T> keyValue in m_uncommittedRecords)
                {
                    yield return keyValue.Value;
                }
            }
        }

        public IEnumerable<T> InsertedRecords
        {
            get
            {
                foreach (KeyValuePair<Guid, T> keyValue in m_insertedRecords)
                {
                    yield return keyValue.Value;
                }
            }
        }

        public IEnumerable<T> RemovedRecords
        {
            get
            {
                foreach (KeyValuePair<Guid, T> keyValue in m_removedRecords)
                {
                    yield return keyValue.Value;
                }
            }
        }

        public bool RequiresSave
        {
            get
            {
                return (m_uncommittedRecords.Count != 0 || m_removedRecords.Count != 0);
            }
        }

        /// <summary>
        /// The latest instance per Id that is waiting to be written, whether it was inserted or
        /// updated.
        /// </summary>
        private Dictionary<Guid, T> m_uncommittedRecords = new Dictionary<Guid, T>();
        /// <summary>
        /// Saved records that are queued for deletion.
        /// </summary>
        private Dictionary<Guid, T> m_removedRecords = new Dictionary<Guid, T>();
        /// <summary>
        /// Records created since the last Commit or Clear. These Ids are always also in the
        /// uncommitted set.
        /// </summary>
        private Dictionary<Guid, T> m_insertedRecords = new Dictionary<Guid, T>();
    }
}
