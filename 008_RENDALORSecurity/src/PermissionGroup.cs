/*
 * Defines the permission group and the entry type, the top and bottom levels of a tree whose
 * middle level is the item. Each entry pairs a PermissionFlag with its own security bit. Adding an
 * item to a group sets the item's Parent back-reference, which ValidKeys uses to reach the group's
 * all-access bit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDALOR.Security
{
    public class PermissionGroup
    {
        List<PermissionItem> m_permissions = new List<PermissionItem>();

        // ctor
        public PermissionGroup() : this(string.Empty, 0)
        {
        }

        public PermissionGroup(string description,
            int allSecurityBit)
        {
            this.Description = description;
            this.AllSecurityBit = allSecurityBit;
        }

        public string Description { get; set; }
        // Access token value for All access in this group
        public int AllSecurityBit { get; set; }
        public IEnumerable<PermissionItem> Permissions
        {
            get
            {
                return m_permissions;
            }
        }

        public void AddPermision(PermissionItem item)
        {
            // PermissionItem has no Equals override, so Contains compares references; re-adding
            // the same instance does nothing.
            if (!m_permissions.Contains(item))
            {
                // An item added to a second group is re-pointed there but also stays in the first
                // group's list.
                item.Parent = this;
                m_permissions.Add(item);
            }
        }

        public void RemovePermission(PermissionItem item)
        {
            // The removed item's Parent still points at this group.
            m_permissions.Remove(item);
        }

        public override string ToString()
        {
            return this.Description;
        }
    }

    public class PermissionItemEntry
    {

        public PermissionItemEntry(PermissionFlag permissionFlag, int securityBit)
        {
            Flag = permissionFlag;
            SecurityBit = securityBit;
        }
        /// <summary>
        /// PermissionItem sets this when it takes the entry.
        /// </summary>
        public PermissionItem Parent { get; set; }
        public PermissionFlag Flag { get; set; }
        // Access bit value
        public int SecurityBit { get; set; }
        public override string ToString()
        {
            // For example, Edit with bit 42 shows as "Edit - 42".
            return string.Format("{0} - {1}", this.Flag, this.SecurityBit);
        }
    }
}
