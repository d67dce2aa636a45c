/*
 * Disposable editor contract driven by an attached PenaltyEditPresenter. It exposes ten get-only
 * sub-editor properties, each typed by its own edit contract, so type-specific fields are reached
 * through the matching sub-editor rather than through this view. Penalty types and wage awards are
 * cleared and refilled with an isSelected flag, and validation messages go out through
 * SendValidationError.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IPenaltyEditView : IDisposable
    {
        bool IsLimitedByWageAward { get; set; }
        bool Display();
        void AddPenaltyType(PenaltyType penaltyType, bool isSelected);
        void AddWageAward(WageAward wageAward, bool isSelected);
        void AttachPresenter(PenaltyEditPresenter presenter);
        IBreakTimePenaltyEdit BreakTimePenaltyEditor { get; }
        IBrokenWorkdayPenaltyEdit BrokenworkdayPenaltyEditor { get; }
        IGeneralAllowancePenaltyEdit GeneralAllowancePenaltyEditor { get; }
        IHigherDutiesPenaltyEdit HigherDutiesPenaltyEditor { get; }
        IHoursPerWeekPenaltyEdit HoursPerWeekEditor { get; }
        IMinHoursPerShiftPenaltyEdit MinimumHoursPerShiftPenaltyEditor { get; }
        IMixedFunctionPenaltyEdit MixedFunctionPenaltyEditor { get; }
        IOvertimePenaltyEdit OvertimePenaltyEditor { get; }
        ISpecialTimePenaltyEdit SpecialTimePenaltyEditor { get; }
        IAppliedShiftLoadingPenaltyEdit AppliedShiftLoadingEditor { get; }
        void ClearEditors();
        void ClearPenaltyTypes();
        void ClearWageAwards();
        string Comments { get; set; }
        string Description { get; set; }
        void DetachPresenter();
        bool IsActive { get; set; }
        bool IsActiveVisible { get; set; }
        bool IsAllowedToChangePenaltyType { get; set; }
        bool ReadOnly { get; set; }
        bool RequiresSave { get; set; }
        void SendValidationError(string message);
        /// <summary>
        /// SelectWageAwardList returns a sequence of WageAward rather than a single award, so
        /// callers must handle zero or many results.
        /// </summary>
        IEnumerable<WageAward> SelectWageAwardList();
    }
}
