/*
 * Disposable import contract that can ask the user for input during an import. PromptForDepartment
 * returns an Area for an import code, NewItemCode takes an import code string, and DisplayPrompt
 * returns a yes/no bool.
 */
using System;
namespace Workforce.Views.Interfaces
{
    using Workforce.LorlaTor.Core;
    using Workforce.Views.Presenters;

    public interface IMyobPowerPayImportView : IDisposable
    {
        bool Display();
        void DisplayWarning(string text, string caption);
        Area PromptForDepartment(string importCode);
        void NewItemCode(string importCode);
        bool DisplayPrompt(string text, string caption);
        void AttachPresenter(MyobPowerPayImportPresenter presenter);
        void RemovePresenter();
    }
}
