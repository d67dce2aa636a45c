/*
 * Declares a disposable editor for a break-time penalty. It has an hours threshold, two numeric
 * amounts each paired with an enum that picks a method, and a Clear method.
 */
using System;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.Views.Interfaces 
{
    public interface IBreakTimePenaltyEdit : IDisposable
    {
        double AllowanceAppliesAfterHours
        {
            get;
            set;
        }
        /// <summary>
        /// BasedOn and For are plain doubles. How each is read depends on its companion
        /// BasedOnMethod or ForMethod enum.
        /// </summary>
        double BasedOn
        {
            get;
            set;
        }
        BreakTimeBasedOnMethod BasedOnMethod
        {
            get;
            set;
        }
        void Clear();
        double For
        {
            get;
            set;
        }
        BreakTimeForMethod ForMethod
        {
            get;
            set;
        }
        
    }

}
