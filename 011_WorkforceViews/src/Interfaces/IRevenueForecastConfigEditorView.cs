/*
 * Disposable list contract driven by an attached RevenueForecastConfigEditorPresenter. Hourly and
 * daily configs are added through separate methods, and three read-write flags gate edit, delete
 * and add.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IRevenueForecastConfigEditorView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        bool IsDeleteEnabled { get; set; }
        bool IsAddEnabled { get; set; }
        void AddHourlyTemplate(RevenueForecastHourlyConfig config);
        void AddDailyTemplate(RevenueForecastDailyConfig config);
        void Clear();
        void Display();
        void AttachPresenter(RevenueForecastConfigEditorPresenter presenter);
        void RemovePresenter();
    }
}
