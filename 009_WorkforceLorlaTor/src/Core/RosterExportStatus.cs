/*
 * Roster export outcomes: NotSent, Sent, NotConfigured or Error, with their own converter.
 */
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
    [TypeConverter(typeof(RosterExportStatusTypeConverter))]
    public enum RosterExportStatus
    {
        NotSent = 0,
        Sent = 1,
        NotConfigured = 2,
        Error = 3,
    }
}
