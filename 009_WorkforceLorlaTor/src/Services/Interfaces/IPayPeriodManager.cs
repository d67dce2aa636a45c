/*
 * Declares pay period storage, with lookup by Guid or by a weekending and group pair, and group
 * lists that can be limited to unallocated periods. Validate and Invalidate share the weekending
 * and group key with Delete.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IPayPeriodManager
    {
        IEnumerable<PayPeriod> RetrieveList(Guid groupId, bool isUnallocatedOnly);
        PayPeriod Retrieve(DateTime weekending, Guid groupId);
        PayPeriod Retrieve(Guid id);       
        void Create(PayPeriod payPeriod);
        void Update(PayPeriod payPeriod);
        void Invalidate(DateTime weekending, Guid groupId);
        void Validate(DateTime weekending, Guid groupId);
        void Delete(DateTime weekending, Guid groupId);        
    }
}
