/*
 * Declares a disposable employee type editor. It has a description, selectable wage rates, work
 * types and break setups, and penalties that are added and removed one at a time. It also has edit
 * switches, an unsaved-changes flag and update bracketing. Display and CloseForm both return a
 * bool.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.Views.Interfaces
{
    public interface IEmployeeTypeView : IDisposable
    {
        void AddBreakSetup(BreakTimeSetup setup, bool isSelected);
        bool IsEditEnabled
        {
            get;
            set;
        }
        void AddPenalty(Penalty penalty);
        void AddWageRate(WageRate wageRate, bool isSelected);
        void AddWorkType(WorkType workType, bool isSelected);
        void AttachPresenter(EmployeeTypePresenter presenter);
        void BeginUpdate();
        void Clear();
        void ClearWageRates();
        /// <summary>
        /// CloseForm returns a bool, so the caller can learn whether the close went ahead.
        /// </summary>
        bool CloseForm();
        String Description
        {
            get;
            set;
        }
        void EndUpdate();
        /// <summary>
        /// IsWageRateAllowEditing and IsWorkTypeAllowEditing switch editing on each list separately
        /// from IsEditEnabled.
        /// </summary>
        bool IsWageRateAllowEditing
        {
            get;
            set;
        }
        bool IsWorkTypeAllowEditing
        {
            get;
            set;
        }
        void Remove(Penalty penalty);
        bool RequiresSave
        {
            get;
            set;
        }
        /// <summary>
        /// WageRate and WorkType are get-only, so the current choice is read from the view and set
        /// only through the Add calls' isSelected flag.
        /// </summary>
        WageRate WageRate
        {
            get;
        }
        WorkType WorkType
        {
            get;
        }
        bool Display();
    }

}
