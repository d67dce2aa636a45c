/*
 * Extends RosterDateTime with a RosterDetailDate property that starts at DateTime.MinValue until a
 * caller sets it.
 */
using System;
using Workforce.LorlaTor.Core;
namespace Workforce.Views.Presenters
{
    class CopyBuffer : RosterDateTime
    {
        public CopyBuffer()
        {
            RosterDetailDate = DateTime.MinValue;
        }
        public DateTime RosterDetailDate { get; set; }
    }
}
