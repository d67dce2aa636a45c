/*
 * Disposable editor contract, driven by an attached ItemCodeLinkEditorPresenter, that links an
 * item code to classification, wage rate, penalty, day type and sub-target choices. Most choice
 * lists follow a Clear-then-Add pattern in which every Add call carries an isSelected flag, so the
 * selection is fixed while the list is filled. SelectItemCode, SelectPenalty and SelectDayType
 * change the selection afterwards.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IItemCodeLinkEditorView : IDisposable
    {
        void AttachPresenter(ItemCodeLinkEditorPresenter presenter);
        void Clear();
        void NewCode();
        void RemovePresenter();
        bool RequiresSave { get; set; }
        bool Display();
        bool IsAddEnabled { get; set; }
        bool IsEditEnabled { get; set; }
        bool IsResetLinksVisible { get; set; }
        bool IsSubTargetEnabled { get; set; }

        bool DisplayPrompt(string text, string title);
        /// <summary>
        /// Sub-targets are plain strings passed as one sequence, unlike the other lists, which are
        /// filled one typed item at a time.
        /// </summary>
        void SetSubTargets(IEnumerable<string> targets);

        
        void ClearClassifications();
        void AddClassification(WageClassification wageClassification, bool isSelected);

        void ClearWageRate();
        void AddWageRate(WageRate wageRate, bool isSelected);

        void ClearPenalties();
        void AddPenalty(Penalty penalty, bool isSelected);

        void SelectItemCode(string code);

        void ClearDayTypes();
        void AddDayType(DayType dayType, bool isSelected);

        void SelectPenalty(Penalty penalty);

        void SelectDayType(DayType dayType);

        void ClearItemCodes();
        void AddItemCode(ItemCode itemCode, bool isSelected);

    }
}
