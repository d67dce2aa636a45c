/*
 * Declares a disposable department edit view that exposes only a description and an edit switch,
 * has its presenter attached and removed, and returns a bool from Display.
 */
using System;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IDepartmentEditView : IDisposable
    {
        bool IsEditEnabled
        {
            get;
            set;
        }
        void AttachPresenter(DepartmentEditPresenter presenter);
        string Description
        {
            get;
            set;
        }
        void RemovePresenter();
        bool Display();   
    }

 
}
