/*
 * Disposable image picker contract driven by an attached ImageSelectPresenter. DBImage entries are
 * added one at a time and can be bracketed by BeginUpdate and EndUpdate. An entry is chosen by
 * Guid, and Display returns a bool result.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IImageSelectView : IDisposable
    {
        bool Display();
        void AddImage(DBImage image);
        void AttachPresenter(ImageSelectPresenter presenter);
        void BeginUpdate();
        void Clear();
        void DetachPresenter();
        void EndUpdate();
        void RefreshList();
        void SelectImage(Guid id);
    }
}
