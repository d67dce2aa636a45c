/*
 * Disposable editor contract driven by an ItemCodeItemEditorPresenter, which AttachPresenter and
 * RemovePresenter pair up. It adds and removes ItemCode entries, takes PayItemCategory choices,
 * and gets yes/no answers from DisplayPrompt's bool. It also exposes read-write flags for add,
 * remove and pending save.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IItemCodeItemEditorView : IDisposable
    {
        bool IsRemoveEnabled { get; set; }
        bool IsAddEnabled { get; set; }
        bool DisplayPrompt(string text, string caption);
        void AddItemCode(ItemCode itemCode);
        void RemoveItemCode(ItemCode itemCode);

        bool RequiresSave { get; set; }
        bool Display();

        void AttachPresenter(ItemCodeItemEditorPresenter presenter);
        void RemovePresenter();

        void AddCategory(PayItemCategory category);

        /// <summary>
        /// Five independent per-field edit flags. Each has a getter, so the presenter can read back
        /// whatever state it set.
        /// </summary>
        bool CanEditDescription { get; set; }
        bool CanEditDeduction { get; set; }
        bool CanEditAfterTax { get; set; }
        bool CanEditSuperGuarantee { get; set; }
        bool CanEditCategory { get; set; }
    }
}
