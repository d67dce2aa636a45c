/*
 * Declares Proxy storage keyed by kiosk Guid: create, delete and retrieve, an Update returning
 * bool, and a separate Save.
 */
using Workforce.LorlaTor.Core;
using System;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IProxyManager
    {
        void Create(Proxy proxy);
        void Delete(Guid kioskId);
        Proxy Retrieve(Guid kioskId);
        bool Update(Guid kioskId, Proxy proxy);
        void Save(Guid kioskId, Proxy proxy);
    }
}
