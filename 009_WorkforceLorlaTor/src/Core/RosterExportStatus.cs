/*
 * Roster export outcomes: None, NotSent, Sent, Error, NotConfigured and Modified, with their own
 * converter (RosterExportStatusTypeConverter in RosterExport.cs). Unsent is another name for NotSent.
 */
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
    [TypeConverter(typeof(RosterExportStatusTypeConverter))]
    public enum RosterExportStatus
    {
        None,
        NotSent,
        Sent,
        Error,
        NotConfigured,
        Modified,
        Unsent = NotSent,
    }
}
