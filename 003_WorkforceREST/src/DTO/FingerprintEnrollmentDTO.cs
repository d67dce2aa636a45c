/*
 * Enrollment state carried as a single integer mask.
 */
namespace Workforce.REST.DTO
{
    public class FingerprintEnrollmentDTO
    {
        public int Mask { get; set; }
    }  
}
