/*
 * Declares a disposable calendar list editor. Calendars are added and removed one at a time, and
 * add, edit and delete switches can be read and written. It also has prompts, warnings and an
 * unsaved-changes flag, and Display returns a bool.
 */
using System;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Interfaces
{
    public interface ICalendarEditorView : IDisposable
    {
        void AttachPresenter(CalendarEditorPresenter presenter);
        void RemovePresenter();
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
        bool IsDeleteEnabled
        {
            get;
            set;
        }
        bool Display();
        void AddCalendar(Calendar calendar);
        void RemoveCalendar(Calendar calendar);
        bool DisplayPrompt(string text,string title);
        void DisplayWarning(string test, string title);
        /// <summary>
        /// Gets/Sets whether the data needs to be saved
        /// </summary>
        bool RequiresSave
        {
            get;
            set;
        }
        void Clear();
        /// <summary>
        /// BeginUpdate and EndUpdate are declared as a pair to bracket bulk calls to AddCalendar,
        /// RemoveCalendar or Clear.
        /// </summary>
        void BeginUpdate();
        void EndUpdate();
    }
}
