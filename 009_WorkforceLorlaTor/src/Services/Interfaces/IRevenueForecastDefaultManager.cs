/*
 * Declares create, delete and retrieve operations for revenue forecast defaults; Retrieve takes a
 * site id, while Delete takes an id.
 */
using System;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IRevenueForecastDefaultManager
    {
        #region CRUD

        void Create(RevenueForecastDefault forecastDefault);

        void Delete(Guid id);

        RevenueForecastDefault Retrieve(Guid siteId);

        #endregion CRUD
    }
}
