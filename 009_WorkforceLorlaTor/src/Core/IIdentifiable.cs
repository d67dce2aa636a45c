using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A record identified by a Guid, as kept by the views' ModificationList.
    /// </summary>
    public interface IIdentifiable
    {
        Guid Id { get; }
    }
}
