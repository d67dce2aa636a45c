/*
 * Disposable editor contract whose two values are both set-only, so the presenter pushes them in
 * and cannot read them back.
 */
using System;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.Views.Interfaces
{
    public interface IMixedFunctionPenaltyEdit : IDisposable
    {
        double AfterAllowancePeriod { set; }
        void Clear();
        PeriodForAllowance PeriodForAllowance { set; }
        void Print();
    }
}
