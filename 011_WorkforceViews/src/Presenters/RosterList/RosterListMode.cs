/*
 * Lists what a roster list can show, with None as the default, 0. The TypeConverter attribute
 * sends string conversion through RosterListStringConverter.
 */
using System.ComponentModel;

namespace Workforce.Views.Presenters.RosterList
{
    [TypeConverter(typeof(RosterListStringConverter))]
    public enum RosterListMode
    {
        None,
        Schedules,
        RostersBeingWorked,
        TemplateRosters,
        CompletedRosters,
        Shifts
    }
}
