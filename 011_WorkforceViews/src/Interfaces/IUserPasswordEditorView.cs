/*
 * Declares a small view that a UserPasswordEditorPresenter uses to set and read a username and
 * password and then display.
 */
using System;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IUserPasswordEditorView : IDisposable
    {
        void AttachPresenter(UserPasswordEditorPresenter presenter);
        string Password { get; set; }
        void RemovePresenter();
        string Username { get; set; }
        bool Display();
    }
}
