using System;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.Views.Interfaces
{
    public interface IGeneralAllowancePenaltyEdit : IDisposable
    {
        void Clear();
        bool IsApplyTax
        {
            get;
            set;
        }
        bool IsEmployeeDeduction
        {
            get;
            set;
        }
        bool IsPaidIfGrossExceeded
        {
            get;
            set;
        }
        bool IsPaidWhenNotRostered
        {
            get;
            set;
        }
        bool IsSuperGuarentee
        {
            get;
            set;
        }
        bool IsIsExportedAsUnits
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets whether the penalty is automatically calculted (display only)
        /// </summary>
        bool IsAutoCalculated
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets whether the apply tax check box is enabled
        /// </summary>
        bool IsAutoCalculatedEnabled
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets whether the employee deduction options is enabled
        /// </summary>
        bool IsEmployeeDeductionEnabled
        {
            get;
            set;
        }
        bool IsPaidIfGrossExceededEnabled
        {
            get;
            set;
        }
        bool IsPaidWhenNotRosteredEnabled
        {
            get;
            set;
        }
        double PenaltyAllowanceRate
        {
            set;
        }
        PenaltyAllowanceType PenaltyAllowanceType
        {
            set;
        }
        void Print();
    }
}
