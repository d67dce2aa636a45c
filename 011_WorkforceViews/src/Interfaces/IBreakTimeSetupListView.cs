/*
 * Declares a disposable list view of break-time setups, with add, edit and delete switches that
 * can be read and written, plus presenter attach and removal.
 */
using System;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Interfaces
{
    public interface IBreakTimeSetupListView : IDisposable
    {
        bool IsDeleteEnabled
        {
            get;
            set;
        }
        bool IsAddEnabled
        {
            get;
            set;
        }
        bool IsEditEnabled
        {
            get;
            set;
        }
        void AttachPresenter(BreakTimeSetupListPresenter presenter);
        void RemovePresenter();
        void Display();
        /// <summary>
        /// The list is filled one item at a time with AddItem after Clear, so repeated loads add
        /// duplicates unless Clear is called first.
        /// </summary>
        void AddItem(BreakTimeSetup item);
        void Clear();     
    }

}
