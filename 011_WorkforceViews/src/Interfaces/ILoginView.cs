/*
 * Disposable login contract driven by an attached LoginPresenter. Groups are refilled after
 * ClearGroups, each with an isSelected flag, and Username and Password are read-write strings.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface ILoginView : IDisposable
    {
        void Display();
        void AttachPresenter(LoginPresenter presenter);
        void RemovePresenter();
        string Password { get; set; }
        string Username { get; set; }
        void ClearGroups();
        void AddGroup(Area group, bool isSelected);
        bool IsSecurityEnabled { get; set; }
    }
}
