/*
 * Describes an import window that lists WageEasy pay rates, each added with a selection flag and
 * selectable by key. The presenter also switches editing and reset-link visibility on or off and
 * asks yes/no questions.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IWageEasyPayRateImportView : IDisposable
    {
        void AttachPresenter(WageEasyPayRateImportPresenter presenter);
        void RemovePresenter();

        bool Display();

        void Clear();

        bool DisplayPrompt(string text, string title);

        void ClearWageEasyPayRates();
        void AddWageEasyPayRate(WageEasyPayRate wageEasyPayRate, bool isSelected);
        bool IsResetLinksVisible { get; set;}
        bool IsEditEnabled { get; set; }
        void SelectWageEasyPayRate(string payRateKey);
    }
}
