using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Database
{
    /// <summary>
    /// Enumerates the type of calendars required for a given query operation
    /// </summary>
    enum CalendarType
    {
        /// <summary>
        /// All calendars (no type filtering)
        /// </summary>
        All = 0,

        /// <summary>
        /// Only Base calendars
        /// </summary>
        Base = 1,

        /// <summary>
        /// Only Derived calendars
        /// </summary>
        Derived = 2
    }
}
