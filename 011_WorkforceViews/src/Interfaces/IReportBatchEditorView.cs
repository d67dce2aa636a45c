/*
 * Editor contract driven by an attached ReportBatchPresenter. Batches are added and removed by
 * object, while reports are added as ReportDetail items and selected by Guid. It declares no base
 * interface, so this type exposes no Dispose.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IReportBatchEditorView
    {
        void Clear();
        void AttachPresenter(ReportBatchPresenter presenter);
        
        bool RequiresSave { get; set; }
        void ResetSelection();
        void RemovePresenter();
        void SelectReport(Guid reportId);

        bool Display();
        void AddReportBatch(ReportBatch batch);
        void AddReport(Workforce.Views.ReportEditor.ReportDetail report);
        void RemoveReportBatch(ReportBatch batch);
        bool DisplayPrompt(string text, string caption);
    }
}
