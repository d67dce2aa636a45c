/*
 * Declares PayItemCategory lookups under a settable ApplicationId: by integer category id, by the
 * PayItem itself, or as a list.
 */
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IPayItemManager
    {
        int ApplicationId { get; set; }
        PayItemCategory RetrieveCategory(int categoryId);
        PayItemCategory RetrieveCategory(PayItem item);
        Collection<PayItemCategory> RetrieveCategoryList();
    }
}
