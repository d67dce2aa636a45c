/*
 * Disposable editor contract that takes two HoursPerWeekRange values. Both are set-only, so
 * callers push the ranges in and cannot read them back through this contract.
 */
using System;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.Views.Interfaces
{
    public interface IHoursPerWeekPenaltyEdit : IDisposable
    {
        void Clear();
        void Print();
        HoursPerWeekRange Range1 { set; }
        HoursPerWeekRange Range2 { set; }
    }
}
