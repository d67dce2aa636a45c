using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RENDALOR.Security;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// The program's permissions, built from the SecurityFlag constants. Flags that share a name
    /// before their Add/Edit/View/Delete/Execute/All ending form one permission item, whose "All"
    /// flag grants every flag of the item. Items are grouped under the group flags
    /// (EmployeeGroupAll, PayrollGroupAll, ...) by the block of flag numbers each group heads; a
    /// group flag grants every item of its group. Flags added after the blocks (above
    /// AdminGroupAll) belong to no group flag.
    /// </summary>
    public class WorkforcePermissionDictionary : AbstractPermissionDictionary
    {
        private static readonly string[] Endings = { "All", "Add", "Edit", "View", "Delete", "Execute" };

        public WorkforcePermissionDictionary()
        {
            AddFlags("Employees", SecurityFlag.EmployeeGroupAll, SecurityFlag.EmployeeGroupAll + 1, SecurityFlag.PayrollGroupAll - 1);
            AddFlags("Payroll", SecurityFlag.PayrollGroupAll, SecurityFlag.PayrollGroupAll + 1, SecurityFlag.RosterGroupAll - 1);
            AddFlags("Rosters", SecurityFlag.RosterGroupAll, SecurityFlag.RosterGroupAll + 1, SecurityFlag.SetupGroupAll - 1);
            AddFlags("Setup", SecurityFlag.SetupGroupAll, SecurityFlag.SetupGroupAll + 1, SecurityFlag.SiteSettingsAll);
            AddFlags("Reports", SecurityFlag.ReportsGroupAll, SecurityFlag.SiteSettingsAll + 1, SecurityFlag.ReportsGroupAll - 1);
            AddFlags("Administration", SecurityFlag.AdminGroupAll, SecurityFlag.ReportsGroupAll + 1, SecurityFlag.AdminGroupAll - 1);
            AddFlags("General", 0, SecurityFlag.ManageSecurity, SecurityFlag.EmployeeGroupAll - 1);
            AddFlags("Other", 0, SecurityFlag.AdminGroupAll + 1, int.MaxValue);
        }

        private static IEnumerable<KeyValuePair<string, int>> Flags()
        {
            return typeof(SecurityFlag).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(o => o.IsLiteral && o.FieldType == typeof(int))
                .Select(o => new KeyValuePair<string, int>(o.Name, (int)o.GetRawConstantValue()))
                .Where(o => o.Value != SecurityFlag.None && !o.Key.EndsWith("GroupAll", StringComparison.Ordinal))
                .OrderBy(o => o.Value);
        }

        private static string Stem(string name, out string ending)
        {
            foreach (string e in Endings)
            {
                if (name.Length > e.Length && name.EndsWith(e, StringComparison.Ordinal))
                {
                    ending = e;
                    return name.Substring(0, name.Length - e.Length);
                }
            }
            ending = string.Empty;
            return name;
        }

        private static PermissionFlag ToPermissionFlag(string ending)
        {
            switch (ending)
            {
                case "Add": return PermissionFlag.Add;
                case "Edit": return PermissionFlag.Edit;
                case "View": return PermissionFlag.View;
                case "Delete": return PermissionFlag.Delete;
                case "Execute": return PermissionFlag.Execute;
                default: return PermissionFlag.None;
            }
        }

        private void AddFlags(string description, int groupAllBit, int first, int last)
        {
            var group = new PermissionGroup(description, groupAllBit);
            var items = new Dictionary<string, PermissionItem>();

            foreach (var flag in Flags().Where(o => o.Value >= first && o.Value <= last))
            {
                string ending;
                string stem = Stem(flag.Key, out ending);

                PermissionItem item;
                if (!items.TryGetValue(stem, out item))
                {
                    item = new PermissionItem(stem, 0, new List<PermissionItemEntry>());
                    items.Add(stem, item);
                    group.AddPermision(item);
                }

                if (ending == "All")
                    item.AllSecurityBit = flag.Value;
                else
                    item.AddEntry(new PermissionItemEntry(ToPermissionFlag(ending), flag.Value));
            }

            AddGroup(group);
        }
    }
}
