/*
 * Declares the view contract for security administration: a SystemSecurityPresenter attaches
 * itself, loads users and groups, sets the status text and the add, edit and delete flags, and
 * reads back the selected group.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Workforce.LorlaTor.Core;
    using Workforce.Views.Presenters;

    public interface ISystemSecurityView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        bool IsDeleteEnabled { get; set; }
        bool IsAddEnabled { get; set; }
        bool Display();
        void AttachPresenter(SystemSecurityPresenter presenter);
        /// <summary>
        /// The int index travels with the list; as a plain int, nothing in the signature ties it to
        /// the list's range.
        /// </summary>
        void LoadUser(IEnumerable<SecurityUser> userList, int index);
        void LoadUserGroup(System.Collections.ObjectModel.Collection<SecurityGroup> groupList, int index);
        void RemovePresenter();
        string Status { get; set; }
        /// <summary>
        /// A method rather than a property, so the selection is fetched on demand.
        /// </summary>
        SecurityGroup SelectedGroup();
    }
}
