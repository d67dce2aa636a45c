/*
 * Declares storage of EmployeeVisa records by Guid id, with Insert, Update and a separate Persist
 * each taking the whole visa, and a list per group.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IEmployeeVisaManager
    {
        void Delete(Guid id);
        void Insert(EmployeeVisa visa);
        void Persist(EmployeeVisa visa);
        EmployeeVisa Retrieve(Guid id);
        IEnumerable<EmployeeVisa> RetrieveList(Guid groupId);
        void Update(Guid id, EmployeeVisa visa);
    }
}
