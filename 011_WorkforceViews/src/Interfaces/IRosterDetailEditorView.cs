/*
 * Describes a window that a RosterDetailEditorPresenter drives for one employee on one date. It
 * receives area choices with a preselected area, a list of roster details, and one detail to show,
 * and IsEditEnabled switches editing.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IRosterDetailEditorView : IDisposable
    {
        bool IsEditEnabled { get; set; }

        void AttachPresenter(RosterDetailEditorPresenter presenter);
        void RemovePresenter();

        /// <summary>
        /// Unlike the other views here, Display returns no result, so the caller gets no accepted
        /// or cancelled outcome from it.
        /// </summary>
        void Display();
        void DisplayDetail(RosterDetail detail);
        void SetAreaList(IEnumerable<Area> areas, Area selected);
        void SetRosterDetailList(IEnumerable<RosterDetail> details);
        void SetEmployee(Employee employee);
        void SetDate(DateTime date);
        void DisplayWarning(string text, string caption);
    }
}
