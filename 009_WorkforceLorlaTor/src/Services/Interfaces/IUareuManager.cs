/*
 * Creates, retrieves, updates and deletes UareU devices by Guid, and also retrieves or deletes the
 * one tied to a kiosk id.
 */
using System;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IUareuManager
    {
        void Create(UareU device);
        void Delete(Guid id);
        void DeleteKioskUareU(Guid kioskId);
        UareU RetrieveKioskUareU(Guid kioskId);
        UareU Retrieve(Guid id);
        void Update(Guid id, UareU device);
    }
}
