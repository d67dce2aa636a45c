using System;

namespace Workforce.Alvoto.Core
{
    /// <summary>
    /// Raised when a command to a device fails or the device's reply reports a failure
    /// </summary>
    public class DeviceException : Exception
    {
        public DeviceException(String message)
            : base(message)
        {
        }
    }
}
