using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// The view for an AdjustmentReasonView.
    /// </summary>
    public interface IAdjustmentReasonView : IDisposable
    {
        /// <summary>
        /// Add an AdjustReason to the view.
        /// </summary>
        /// <param name="reason">The reason to be added to the view.</param>
        void AddAdjustmentReason(ICode reason);

        /// <summary>
        /// Add an AdjustReason to the view marked as cancelled.
        /// </summary>
        /// <param name="reason">The reason marked as cancelled to be added.</param>
        void AddAdjustmentCancel(ICode reason);

        /// <summary>
        /// Display the view at a certain point on the screen.
        /// </summary>
        /// <param name="x">The left position of the view.</param>
        /// <param name="y">The top position of the view.</param>
        /// <returns>True if the OK button is clicked.</returns>
        bool Display(int x, int y);

        /// <summary>
        /// Attach the presenter associated with the view.
        /// </summary>
        /// <param name="presenter"></param>
        void AttachPresenter(AdjustmentReasonPresenter presenter);

        /// <summary>
        /// Detach the presenter associated with the view.
        /// </summary>
        void DetachPresenter();
    }
}
