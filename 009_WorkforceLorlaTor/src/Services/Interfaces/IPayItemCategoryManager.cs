/*
 * Declares one parameterless read that returns PayItemCategory values.
 */
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IPayItemCategoryManager
    {
        IEnumerable<PayItemCategory> RetrieveList();
    }
}
