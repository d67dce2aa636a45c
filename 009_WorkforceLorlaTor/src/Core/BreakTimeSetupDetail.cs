/*
 * The rule for one numbered break of a break time setup: whether it is enabled, after how many
 * worked minutes it is due (counted from the start of the day or from the last restart), its
 * entitled length in minutes, whether it is paid, and the default minutes after a restart.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class BreakTimeSetupDetail : ICloneable
    {
        public Guid Id { get; set; }
        public int BreakNumber { get; set; }
        public bool IsEnabled { get; set; }
        public int MinutesWorked { get; set; }
        public bool IsFromStartOfDay { get; set; }
        public int Entitlement { get; set; }
        public bool IsPaid { get; set; }
        public int DefaultMintuesAfterRestart { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
