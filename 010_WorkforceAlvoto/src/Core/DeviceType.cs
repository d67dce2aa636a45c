namespace Workforce.Alvoto.Core
{
    /// <summary>
    /// Defines what type of device this is.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(DeviceTypeStringConverter))]
    public enum DeviceType
    {
        /// <summary>
        /// Denotes the device as a FaceID device.
        /// </summary>
        HDCP_DEV,
        /// <summary>
        /// Denotes the device as a HW device.
        /// </summary>
        HW_HDCP
    }
}
