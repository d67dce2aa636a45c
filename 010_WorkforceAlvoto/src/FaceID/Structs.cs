namespace Workforce.Alvoto.FaceID
{
    /// <summary>
    /// Denotes the device's door type.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(AccessControllerTypeStringConverter))]
    public enum AccessControllerType
    {
        /// <summary>
        /// Says the device as the door type of 'None'
        /// </summary>
        None,
        /// <summary>
        /// Says the device as the door type of 'Wiegand26'
        /// </summary>
        Wiegand26,
        /// <summary>
        /// Says the device as the door type of  'Wiegand34'
        /// </summary>
        Wiegand34,
        /// <summary>
        /// Says the device as the door type of 'WiegandW27'
        /// </summary>
        WiegandW27,
        /// <summary>
        /// Says the device as the door type of 'Op'
        /// </summary>
        Op
    }

    /// <summary>
    /// Defines what authority this employee has.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(AuthorityTypeConverter))]
    public enum Authority
    {
        /// <summary>
        /// The employee has both time attendance and access control.
        /// </summary>
        TimeAttendanceAndAccessControl = 0,
        /// <summary>
        /// The employee has only time attendance.
        /// </summary>
        TimeAttendanceOnly = 85,
        /// <summary>
        /// The employee has only access control.
        /// </summary>
        AccessControlOnly = 170,
        /// <summary>
        /// The employee has full access.
        /// </summary>
        FullAccess = 255
    }

    /// <summary>
    /// The way that an employee can check in/out.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(CheckMethodStringConverter))]
    public enum CheckMethod
    {
        /// <summary>
        /// The employee does not have any check-related methods conferred to them.
        /// </summary>
        None = 0,
        /// <summary>
        /// The employee will be checking in/out using a card.
        /// </summary>
        Card = 1,
        /// <summary>
        /// The employee to be checking in/out using their FaceId.
        /// </summary>
        Face = 2,
        /// <summary>
        /// The employee to be checking in/out using their photo.
        /// </summary>
        Photo = 4
    }

    /// <summary>
    /// Defines the device's volume.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(DeviceVolumeStringConverter))]
    public enum DeviceVolume
    {
        /// <summary>
        /// The device does not have a sound setting.
        /// </summary>
        None,
        /// <summary>
        /// The device has a 'High' sound setting.
        /// </summary>
        High,
        /// <summary>
        /// The device has a 'Middle' sound setting.
        /// </summary>
        Middle,
        /// <summary>
        /// The device has a 'Low' sound setting.
        /// </summary>
        Low
    }
}
