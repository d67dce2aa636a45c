/*
 * Declares the view contract for editing one revenue forecast: a RevenueForecastEditorPresenter
 * attaches itself, reads or assigns the hourly and daily config objects, and calls Display for a
 * boolean result.
 */
using System;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Interfaces
{
    public interface IRevenueForecastEditorView : IDisposable
    {
        bool IsSolvevioIntegrated { get; set; }
        void AttachPresenter(RevenueForecastEditorPresenter presenter);
        void RemovePresenter();
        bool Display();

        bool IsDailyDisplayed { get; }
        RevenueForecastHourlyConfig HourlyConfig { get; set; }
        RevenueForecastDailyConfig DailyConfig { get; set; }
    }
}
