/*
 * One enrolled finger of an employee: the reader's feature data, which finger it is, and that
 * finger's bit in the employee's enrolled-finger mask.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class Fingerprint
    {
        public Guid Id { get; set; }
        public byte[] Features { get; set; }
        public int FingerId { get; set; }
        public int FingerMask { get; set; }
    }
}
