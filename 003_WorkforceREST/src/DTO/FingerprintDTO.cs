/*
 * Stored fingerprint, with its features as a string and integer finger id and mask.
 */
using System;

namespace Workforce.REST.DTO
{
    public class FingerprintDTO
    {
        public Guid Id { get; set; }        
        public string Features { get; set; }
        public int FingerId { get; set; }
        public int FingerMask { get; set; }
    }
}
