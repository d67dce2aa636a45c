/*
 * Declares the store for break time setup records: retrieval by record id or employee id, listing,
 * persisting, removing by id, and counting employee types.
 */
using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IBreakTimeSetupManager
    {
        Workforce.LorlaTor.Core.BreakTimeSetup RetrieveBreakTimeSetup(Guid employeeId);

        void Persist(Workforce.LorlaTor.Core.BreakTimeSetup setup);
        void Remove(Guid id);

        Workforce.LorlaTor.Core.BreakTimeSetup Retrieve(Guid id);
        IEnumerable<Core.BreakTimeSetup> RetrieveList();
        int EmployeeTypeCount(Guid id);
    }
}
