/*
 * Declares a view for system notes that a SystemNotesPresenter fills with Note items between
 * BeginUpdate and EndUpdate, then filters and displays.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using Workforce.LorlaTor.Core.Notes;
    using Workforce.Views.Presenters;

    public interface ISystemNotesView : IDisposable
    {
        /// <summary>
        /// Each note carries its own visibility at the time it is added.
        /// </summary>
        void AddNote(Note note, bool isVisible);
        bool Display();
        void AttachPresenter(SystemNotesPresenter presenter);
        void RemovePresenter();
        void BeginUpdate();
        void EndUpdate();
        void Filter();
        void Clear();
        bool IsFilterOptionsShown { get; set; }
    }
}
