/*
 * Declares the view contract for editing a user: a UserDetailsPresenter attaches itself, fills the
 * group combo and point-of-sale user list, and reads and sets name, email, password, confirmation
 * and area flags.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Workforce.LorlaTor.Core;
    using Workforce.Views.Presenters;

    public interface IUserDetailView : IDisposable
    {
        bool IsActive { get; set; }
        PointOfSaleUser PointOfSaleUser { get; }
        bool IsEditEnabled { get; set; }
        string Caption { get; set; }
        bool Display();
        void AttachPresenter(UserDetailsPresenter presenter);
        void Clear();
        /// <summary>
        /// Confirm and Password are both strings the presenter reads separately, so any comparison
        /// between them is done by the caller.
        /// </summary>
        string Confirm { get; set; }
        bool AreaSecurity { get; set; }
        bool AreaNotification { get; set; }
        void FillGroupCombo(System.Collections.ObjectModel.Collection<SecurityGroup> g);
        SecurityGroup Group { get; set; }
        string Password { get; set; }
        void RemovePresenter();
        void SelectGroup(Guid groupId);
        void SetEditDisplay();
        string UserName { get; set; }
        string Email { get; set; }
        /// <summary>
        /// The selected user is given by Guid, alongside the full list of users.
        /// </summary>
        void SetUserList(IEnumerable<PointOfSaleUser> users, Guid selectedId);
    }
}
