/*
 * Declares penalty management. It covers create, update, removal and retrieval by Guid or by
 * classification, a check on whether a penalty is in use, and links between a penalty and a wage
 * award. It also covers allowance queries per employee type and a separate set of recurring
 * penalties listed per group Guid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IPenaltyManager
    {
        /// <summary>
        /// Takes a single Guid, so synchronisation of employee penalty types is driven by one
        /// identifier.
        /// </summary>
        void SynchroniseEmployeePenaltyType(Guid id);

        bool IsPenaltyInUse(Guid id);
        
        void Remove(Guid id);

        /// <summary>
        /// Removal takes only the penalty Guid, while creating a link needs both the penalty and
        /// the wage award Guids.
        /// </summary>
        void RemoveWageAwardLink(Guid penaltyId);
        
        void CreateWageAwardLink(Guid penaltyId, Guid wageAwardId);

        void Create(Penalty penalty);
        
        void Update(Guid id, Penalty penalty);

        IEnumerable<Penalty> RetrieveEmployeeTypeGeneralAllowances(Guid employeeTypeId);

        Collection<Penalty> RetrieveEmployeeTypeAllowances(Guid employeeTypeId);

        IEnumerable<WageAward> RetrieveAllowableWageAward(Penalty penalty);

        Collection<Penalty> RetrievePenalties();

        /// <summary>
        /// Retrieves all Penalties that are not Employee type allowances, or are
        /// allowances hooked up to this employee types
        /// </summary>
        /// <param name="employeeType">The employee type.</param>
        /// <returns>A collection of employee typed allowances</returns>
        Collection<Penalty> RetrieveAllowableEmployeeTypeAllowances(EmployeeType employeeType);
        /// <summary>
        /// This overload also receives the penalties currently held, alongside the employee type
        /// used by the overload above.
        /// </summary>
        Collection<Penalty> RetrieveAllowableEmployeeTypeAllowances(EmployeeType employeeType, IEnumerable<Penalty> currentPenalties);
        
        Penalty Retrieve(Guid penaltyId);

        /// <summary>
        /// Recurring penalties use their own RecurringPenalty type and are listed per group, apart
        /// from the Penalty operations above.
        /// </summary>
        void UpdateRecurringPenalty(Guid id, RecurringPenalty penalty);
        void CreateRecurringPenalty(RecurringPenalty penalty);
        void DeleteRecurringPenalty(Guid id);
        Collection<RecurringPenalty> RetrieveRecurringPenalties(Guid groupId);

        Collection<Penalty> RetrievePenalties(PenaltyClassification classification);
    }
}
