/*
 * Disposable editor contract that exposes one read-write integer classification, plus Clear and
 * Print operations.
 */
using System;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Interfaces
{
    public interface IHigherDutiesPenaltyEdit : IDisposable
    {
        void Clear();
        int HigherClassification { get; set; }
        void Print();
    }
}
