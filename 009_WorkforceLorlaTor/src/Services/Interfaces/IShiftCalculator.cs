using System.Collections.ObjectModel;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    /// <summary>
    /// Calculates the shifts on the roster
    /// </summary>
    public interface IShiftCalculator
    {
        #region Methods

        Collection<PayrollActivity>     Calculate(int areaId, int rosterId, CostType costType);

        #endregion Methods
    }
}
