/*
 * Sends RosterExportData for a weekending and roster cycle, either to one employee or with no
 * employee; CanSend reports whether an employee can be sent to.
 */
using System;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Rosters.Transport
{
   public interface ITransport
   {
       bool CanSend( Employee employee );
      
       void Send( DateTime weekending, RosterCycle cycle, Employee employee, RosterExportData data );

       void Send( DateTime weekending, RosterCycle cycle, RosterExportData data );
   }
}
