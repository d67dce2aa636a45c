/*
 * Declares reading, creating and updating DayType records identified by int ids. Both the full and
 * the active lists can be narrowed by a DayTypeListType.
 */
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IDayTypeManager
    {
        DayType Retrieve(int id);
        Collection<DayType> RetrieveList();
        Collection<DayType> RetrieveList(DayTypeListType listType);
        void Update(int id, DayType dayType);
        Collection<DayType> RetrieveActiveList();
        Collection<DayType> RetrieveActiveList(DayTypeListType listType);
        void Create(DayType dayType);
    }
}
