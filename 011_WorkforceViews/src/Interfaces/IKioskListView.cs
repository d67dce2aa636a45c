/*
 * Disposable list contract for kiosks, driven by an attached KioskListPresenter. Kiosks are added,
 * updated and removed one object at a time. Sites arrive with an isSelected flag, and three
 * read-write flags gate edit, add and delete.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IKioskListView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        bool IsAddEnabled { get; set; }
        bool IsDeleteEnabled { get; set; }
        void AttachPresenter(KioskListPresenter presenter);
        void RemovePresenter();
        void Clear();
        void Display();
        void AddKiosk(Kiosk kiosk);
        void UpdateKiosk(Kiosk kiosk);
        void RemoveKiosk(Kiosk kiosk);
        void AddSite(Area sire, bool isSelected);
    }
}
