/*
 * Maps integer security bits to the permission items that declare them, and expands a requested
 * bit into every key that can grant it. AddGroup appends a group and clears the ready flag. The
 * next ValidKeys call then rebuilds the bit-to-item table from every group, item and entry. Items
 * or entries added to groups after that rebuild are not put in the table until a later AddGroup.
 * ValidKeys returns the requested bit together with any nonzero all-access bits of its item and of
 * that item's group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDALOR.Security
{
    public abstract class AbstractPermissionDictionary : IPermissionDictionary
    {
        // define my permissions here
        Dictionary<int, PermissionItem> m_lookup = new Dictionary<int, PermissionItem>();
        /// <summary>
        /// Groups are kept in insertion order, and FindGroup returns the first match in that order.
        /// </summary>
        List<PermissionGroup> m_groups = new List<PermissionGroup>();
        /// <summary>
        /// This is false until Init runs and is reset by every AddGroup, so ValidKeys rebuilds the
        /// table lazily.
        /// </summary>
        private bool m_init;
        private void AddToLookup(PermissionItem item, int flag)
        {
            // Zero means no bit is assigned, so it is never stored; an item with AllSecurityBit 0
            // adds only its entry bits.
            if (flag != 0)
            {
                // A bit used twice anywhere across all groups throws, including an item whose all
                // bit equals one of its own entry bits; the ready flag then stays false, so every
                // later ValidKeys retries the rebuild.
                if (m_lookup.ContainsKey(flag))
                {
                    throw new Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        "Duplicate Key {0}", flag));
                }
                m_lookup.Add(flag, item);
            }
        }

        private void BuildLookupTable()
        {
            // The table is cleared first so that a rebuild after AddGroup does not collide with
            // its own earlier keys.
            m_lookup.Clear();
            // now build up a lookup table
            foreach (PermissionGroup g in m_groups)
            {
                foreach (PermissionItem item in g.Permissions)
                {
                    // The item's all bit and each of its entry bits map to the same item, so
                    // ValidKeys expands them alike.
                    AddToLookup(item, item.AllSecurityBit);
                    foreach (PermissionItemEntry e in item.Entries)
                    {
                        AddToLookup(item, e.SecurityBit);
                    }
                }
            }
        }

        private void Init()
        {
            BuildLookupTable();
            m_init = true;
        }

        // methods
        public IEnumerable<PermissionGroup> Groups
        {
            get
            {
                return m_groups;
            }
        }

        public PermissionGroup AddGroup(PermissionGroup group)
        {
            m_init = false;
            m_groups.Add(group);
            return group;
        }

        // find the group, given a valid security flag
        private PermissionGroup FindGroup(int securityFlag)
        {
            foreach (PermissionGroup g in m_groups)
            {
                foreach (PermissionItem item in g.Permissions)
                {
                    // This runs only when the table has no item for the flag, so a match comes
                    // from an entry whose bit is zero or that was added after the last rebuild.
                    if (item.Entries.Any(o => o.SecurityBit == securityFlag))
                    {
                        return g;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the valid keys to be used. Normally this is the security bit
        /// passed in, or a secondary bit.
        /// </summary>
        /// <param name="securityFlag"></param>
        /// <returns></returns>
        public int[] ValidKeys(int securityFlag)
        {
            // The table is rebuilt on the first call and after every AddGroup.
            if (!m_init)
            {
                Init();
            }
            PermissionItem item = Lookup(securityFlag);

            if (item == null)
            {
                PermissionGroup g = FindGroup(securityFlag);
                if (g == null)
                {
                    // For an unknown bit, only the bit itself can grant it.
                    return new int[] { securityFlag };
                }
                else
                {
                    if (g.AllSecurityBit != 0)
                    {
                        // For a group with AllSecurityBit 50 and a flag 12 missing from the table,
                        // the result is {50, 12}.
                        return new int[]
                        {
                            g.AllSecurityBit, securityFlag
                        };
                    }
                    else
                    {
                        return new int[]
                        {
                            securityFlag
                        };
                    }
                }
            }
            else
            {
                List<int> retVal = new List<int>();
                // Example: flag 20 on an item with all bit 21 in a group with all bit 30 gives
                // {21, 30, 20}; with both all bits zero it is {20}. Flag 21 itself gives {21, 30,
                // 21}.
                if (item.AllSecurityBit != 0)
                {
                    retVal.Add(item.AllSecurityBit);
                }
                // Parent is null for an item that no group has added, so the group's bit is
                // skipped.
                if (item.Parent != null && item.Parent.AllSecurityBit != 0)
                {
                    retVal.Add(item.Parent.AllSecurityBit);
                }

                retVal.Add(securityFlag);
                return retVal.ToArray();
            }
        }

        private PermissionItem Lookup(int securityFlag)
        {
            if (m_lookup.ContainsKey(securityFlag))
            {
                return m_lookup[securityFlag];
            }
            else
            {
                return null;
            }
        }
    }
}
