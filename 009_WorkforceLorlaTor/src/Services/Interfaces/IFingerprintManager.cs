/*
 * Declares storage of Fingerprint records per employee. Each record is identified either by
 * employee plus an int finger id or by its own Guid.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IFingerprintManager
    {
        void Create(Guid employeeId, Fingerprint finger);
        void Delete(Guid employeeId);
        void Delete(Guid employeeId, int fingerId);
        Fingerprint Retrieve(Guid employeeId, int fingerId);
        Fingerprint Retrieve(Guid id);
        /// <summary>
        /// Returns a single int mask for an employee's enrolled fingers.
        /// </summary>
        int RetrieveEnrolledFingerMask(Guid employeeId);
        Collection<Fingerprint> RetrieveFingerprints(Guid employeeId);
    }
}
