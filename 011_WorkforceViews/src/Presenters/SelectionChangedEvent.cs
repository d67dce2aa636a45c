/*
 * Handlers receive the sender and the EmployeeAvailabilityRecord involved.
 */
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Presenters
{
    public delegate void SelectionChangedEvent(object sender
        , EmployeeAvailabilityRecord record);
}
