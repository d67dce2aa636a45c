/*
 * Declares the view contract for maintaining working hours categories, coupled to
 * WorkingHoursCategoriesPresenter through AttachPresenter and DetachPresenter. It exposes members
 * to add and update one category at a time, show or clear an image, toggle the add, edit and
 * delete actions, and report validation errors with a caption.
 */
using System;
using System.Drawing;

using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IWorkingHoursCategoriesView : IDisposable
    {
        void AddCategory(WorkingHoursCategory category);
        void AttachPresenter(WorkingHoursCategoriesPresenter presenter);
        void BeginUpdate();
        void Clear();
        void ClearImage();
        void DetachPresenter();
        void EndUpdate();
        bool IsDeleteEnabled { get; set; }
        bool IsEditEnabled { get; set; }
        bool IsAddEnabled { get; set; }
        bool RequiresSave { get; set; }
        void UpdateCategory(WorkingHoursCategory category);
        void UpdateImage(Image image);
        void ValidationError(string message, string caption);
        bool Display();
    }
}
