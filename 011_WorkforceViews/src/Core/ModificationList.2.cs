/*
 * Keeps three pending-change lists for records of type T (inserted, updated and removed) until a
 * save reads them through the record properties and calls Clear. Each list holds a record at most
 * once, checked with Contains, so the equality of T decides what counts as a duplicate. Remove
 * also cancels any pending insert or update for the same record before listing it as removed.
 */
using System.Collections.Generic;
using System.Linq;

namespace Workforce.Views.Core
{
    public class ModificationList<T>
    {
        List<T> m_updated = new List<T>();
        List<T> m_removed = new List<T>();
        List<T> m_inserted = new List<T>();

        /// <summary>
        /// Returns false and adds nothing when an equal record is already queued for insertion.
        /// </summary>
        public bool Insert(T insertedRecord)
        {
            if (!m_inserted.Contains(insertedRecord))
            {
                m_inserted.Add(insertedRecord);
                return true;
            }
            else
                return false;
        }

        public bool Update(T updatedRecord)
        {
            if (!m_updated.Contains(updatedRecord))
            {
                m_updated.Add(updatedRecord);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns false only when the record was already in the removed list; its insert and
        /// update entries are dropped either way.
        /// </summary>
        public bool Remove(T removedRecord)
        {
            // remove the update first so they won't conflict

            if (m_updated.Contains(removedRecord))
            {
                m_updated.Remove(removedRecord);
            }

            // remove the inserted object (or prevent it from being added)
            if (m_inserted.Contains(removedRecord))
            {
                m_inserted.Remove(removedRecord);
            }

            if (!m_removed.Contains(removedRecord))
            {
                m_removed.Add(removedRecord);
                return true;
            }
            else
                return false;
        }

        public void Clear()
        {
            m_removed.Clear();
            m_updated.Clear();
            m_inserted.Clear();
        }

        public IEnumerable<T> UpdatedRecords
        {
            // Hands out the live list rather than a copy, so it reflects later calls and Clear.
            get { return m_updated; }
        }

        public IEnumerable<T> InsertedRecords
        {
            get { return m_inserted; }
        }

        public IEnumerable<T> RemovedRecords
        {
            get { return m_removed; }
        }

        public bool RequiresSave
        {
            get
            {
                return (m_updated.Count != 0 || m_removed.Count != 0);
            }
        }
    }
}
