/*
 * Declares the storage operations for face-id records of employees: lookup by employee Guid or
 * integer face id, listing by group, saving, deleting, and issuing the next face id.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IAlvotoFaceIdManager
    {
        void Delete(AlvotoFaceIdEmployee employee);
        bool Exists(Guid employeeId);
        AlvotoFaceIdEmployee Retrieve(Int32 faceId);
        AlvotoFaceIdEmployee Retrieve(Guid employeeId);
        IEnumerable<AlvotoFaceIdEmployee> RetrieveList(Guid groupId);
        void Save(AlvotoFaceIdEmployee employee);
        int NextFaceId();
        Dictionary<String, Int32> RetrieveFaceId(Guid employeeId);
    }
}
