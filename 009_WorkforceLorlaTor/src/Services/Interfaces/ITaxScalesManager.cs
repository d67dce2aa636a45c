/*
 * Creates, retrieves by Guid, lists and deletes tax scales; the contract offers no update
 * operation.
 */
using System;
using System.Collections.ObjectModel;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ITaxScalesManager
    {
        void         Create(TaxScale taxScale);
        void         Delete(Guid id);
        TaxScale   Retrieve(Guid id);
        Collection<TaxScale> RetrieveList();
    }
}
