using System;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.Views.Interfaces
{
    public interface IBrokenWorkdayPenaltyEdit : IDisposable
    {
        PenaltyBrokenWorkDay Broken1
        {
            get;
            set;
        }
        PenaltyBrokenWorkDay Broken2
        {
            get;
            set;
        }
        PenaltyBrokenWorkDay Broken3
        {
            get;
            set;
        }
        void Clear();
        /// <summary>
        /// Gets/Sets whether the broken workday penalty is based on a percentage of the base salary
        /// else the penalty will be a wage rate
        /// </summary>
        bool IsPercentageOfBaseSalary
        {
            get;
            set;
        }
        BrokeWorkdayMethod CalculationMethod
        {
            get;
            set;
        }
        void Print();
    }
}
