/*
 * An employee as known to the FaceID time clocks: the device user number, the authority and the
 * face templates stored on the devices.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class AlvotoFaceIdEmployee
    {
        /// <summary>
        /// Number of face templates a device keeps for one user (columns FaceData1 to FaceData18).
        /// </summary>
        public const int FaceDataImageCount = 18;

        public AlvotoFaceIdEmployee()
        {
            Employee = new Employee();
            FaceData = new string[FaceDataImageCount];
        }

        /// <summary>
        /// The employee's user number on the devices.
        /// </summary>
        public int FaceId { get; set; }
        public Guid GroupId { get; set; }
        public int Authority { get; set; }
        public Employee Employee { get; set; }
        public string[] FaceData { get; set; }

        /// <summary>
        /// Face data for an employee whose face has not been enrolled: an empty template in every
        /// slot.
        /// </summary>
        public static string[] DefaultFaceData()
        {
            string[] result = new string[FaceDataImageCount];
            for (int i = 0; i < FaceDataImageCount; i++)
                result[i] = string.Empty;

            return result;
        }
    }
}
