/*
 * Holds the WFMC events settings fields. WFMCEditorPresenter attaches itself around Display and
 * writes each property after saving a changed value to configuration.
 */
using System;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IWFMCEditorView : IDisposable
    {
        bool Display();

        void AttachPresenter(WFMCEditorPresenter presenter);
        void RemovePresenter();

        bool WFMCEventsEnabled { get; set; }
        int EventsEnvironment { get; set; }
        string EventsClientId { get; set; }
        string EventsClientSecret { get; set; }
        string EventsSubscriptionId { get; set; }
    }
}
