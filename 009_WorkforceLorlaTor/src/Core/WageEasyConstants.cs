/*
 * Fixed values of the Wage Easy pay rate import.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public static class WageEasyConstants
    {
        /// <summary>
        /// Id of the "Wage Easy Base Rates" wage rate that the pay rate import creates once and
        /// adds its classifications to.
        /// </summary>
        public static readonly Guid WageEasyBaseWageRateId = new Guid("6A1D3C52-8E0B-4F47-9C2D-5B7E4A0F1C33");
    }
}
