/*
 * Delegate type for callbacks that build a Roster for an area and weekending.
 */
using System;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public delegate Roster OnCreateSundryRoster(Area area, DateTime weekending);
}
