/*
 * Declares the view contract for editing a user group: a UserGroupPresenter attaches itself, sets
 * the description, and passes the group's access key as a byte array.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using Workforce.Views.Presenters;

    public interface IUserGroupView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        string Description { get; set; }
        bool Display();
        void AttachPresenter(UserGroupPresenter presenter);
        void RemovePresenter();
        /// <summary>
        /// The key moves in and out as whole byte arrays through a separate setter and getter
        /// method, not a property.
        /// </summary>
        void SetAccessKey(byte[] accessKey);
        byte[] GetAccessKey();
    }
}
