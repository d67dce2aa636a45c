using System.Collections.Generic;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Defines the interface for a database lookup
    /// </summary>
    public interface IDatabaseLookup
    {
        Dictionary<string, string> Execute();
    }
}
