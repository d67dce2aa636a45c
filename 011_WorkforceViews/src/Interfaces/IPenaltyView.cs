/*
 * Disposable list contract driven by an attached PenaltyPresenter. Penalties are added and updated
 * by object but removed by Guid id. SelectedPenalties returns a sequence, so the view can report
 * several selections at once.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IPenaltyView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        bool IsAddEnabled { get; set; }
        bool IsDeleteEnabled { get; set; }
        bool Display();
        void AddPenalty(Penalty penalty);
        void AttachPresenter(PenaltyPresenter presenter);
        void Clear();
        void CreatePenalty();
        void Filter();
        void RemovePenalty(Guid id);
        IEnumerable<Penalty> SelectedPenalties { get; }
        void SetSelectionModeOn();
        void UpdatePenalty(Penalty penalty);
    }
}
