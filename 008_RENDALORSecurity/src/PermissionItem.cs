/*
 * Models one permission item: a description, an optional all-access bit and a list of entries,
 * each with a flag and its own bit. Entries get Parent set to this item on construction or through
 * AddEntry. The item's own Parent is set when a group adds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDALOR.Security
{
    public class PermissionItem
    {
        private List<PermissionItemEntry> m_entries = new List<PermissionItemEntry>();

        /// <summary>
        /// Empty description, all bit 0 (so the item has no all-access key) and no entries.
        /// </summary>
        public PermissionItem()
            : this(string.Empty, 0, new List<PermissionItemEntry>())
        {
        }

        public PermissionItem(string description,
            int allSecurityBit,
            IEnumerable<PermissionItemEntry> entries)
        {
            this.AllSecurityBit = allSecurityBit;
            this.Description = description;
            // set the parent
            foreach (PermissionItemEntry item in entries)
            {
                item.Parent = this;
            }
            // add the items
            m_entries.AddRange(entries);
        }

        public PermissionGroup Parent { get; set; }
        public string Description { get; set; }
        public int AllSecurityBit { get; set; }

        public PermissionItemEntry AddEntry(PermissionItemEntry entry)
        {
            // A reference check keeps the same entry from appearing twice. The entry is returned
            // either way, so the caller can keep using it.
            if (!m_entries.Contains(entry))
            {
                entry.Parent = this;
                m_entries.Add(entry);
            }
            return entry;
        }

        public void RemoveEntry(PermissionItemEntry entry)
        {
            // The entry's Parent is left unchanged, and a lookup table built earlier still maps
            // its bit until the next rebuild.
            m_entries.Remove(entry);
        }

        public IEnumerable<PermissionItemEntry> Entries
        {
            get
            {
                return m_entries;
            }
        }

        public override string ToString()
        {
            return this.Description;
        }
    }
}
