using System;
using System.Collections.Generic;
using System.Text;

namespace Workforce.Alvoto.FaceID
{
    /// <summary>
    /// Contains helper methods to create request commands
    /// </summary>
    public static class CommandBuilder
    {
        /// <summary>
        /// Performs no operation, but returns an OK from the device
        /// </summary>
        public static readonly String DeviceExistsCommand = "GetDeviceInfo()";

        /// <summary>
        /// Request for device information
        /// </summary>
        public static readonly String DeviceInfoCommand = "GetDeviceInfo()";

        /// <summary>
        /// Gets a command to retrieve the employee details by id
        /// </summary>
        /// <param name="id">Employee Id</param>
        /// <returns>The command string</returns>
        public static String EmployeeByIdCommand(int id)
        {
            return String.Format(@"GetEmployee(id=""{0}"")", id);
        }

        /// <summary>
        /// Gets a command to retrieve all the ids on the device
        /// </summary>
        public static readonly String EmployeeIdListCommand = "GetEmployeeID()";

        /// <summary>
        /// Creates a command to send a user's details to the device
        /// </summary>
        /// <param name="employeeDetails">User's details</param>
        /// <returns>The command string</returns>
        public static String SendEmployeeDetailsCommand(User employeeDetails)
        {
            if (!employeeDetails.IsValid())
                return String.Empty;

            StringBuilder faceInfo = new StringBuilder();
            foreach (string faceData in employeeDetails.FaceIdEmployee.FaceData)
                faceInfo.AppendFormat(@" face_data=""{0}""", faceData);
            
            CheckMethodStringConverter checkConvert = new CheckMethodStringConverter();

            String employeeInfo = String.Format(@"id=""{0}"" name=""{1}"" {2} card_num=""{3}"" authority=""{4}"" check_type=""{5}"" opendoor_type=""{6}""{7}",
                employeeDetails.FaceIdEmployee.FaceId,
                employeeDetails.Name.ToLowerInvariant(),
                String.Format(@"calid=""{0}""", employeeDetails.CalId > 0 ? employeeDetails.CalId.ToString() : "0"),
                employeeDetails.CardNumber,
                (int)employeeDetails.Authority,
                checkConvert.ConvertTo(employeeDetails.CheckType, typeof(String)),
                checkConvert.ConvertTo(employeeDetails.OpenDoorType, typeof(String)),
                faceInfo);

            String command = String.Format(@"SetEmployee({0})", employeeInfo);

            return command;
        }

        /// <summary>
        /// Creates a query to get device records since a datetime
        /// </summary>
        /// <param name="startDate">Earliest datetime</param>
        public static String DeviceRecordSinceCommand(DateTime startDate)
        {
            return String.Format(@"GetRecord(start_time=""{0}"")", startDate.ToString(FaceIDDevice.DateTimeFormat));
        }

        /// <summary>
        /// Creates a query to get device records written before a datetime
        /// </summary>
        /// <param name="endDate">Latest datetime</param>
        public static String DeviceRecordPriorToCommand(DateTime endDate)
        {
            return String.Format(@"GetRecord(end_time=""{0}"")", endDate.ToString(FaceIDDevice.DateTimeFormat));
        }

        /// <summary>
        /// Creates a query to get device records within a datetime range
        /// </summary>
        /// <param name="startDate">Earliest datetime</param>
        /// <param name="endDate">Latest datetime</param>
        public static String DeviceRecordByDateRangeCommand(DateTime startDate, DateTime endDate)
        {
            return String.Format(@"GetRecord(start_time=""{0}"" end_time=""{1}"")", startDate.ToString(FaceIDDevice.DateTimeFormat), endDate.ToString(FaceIDDevice.DateTimeFormat));
        }

        /// <summary>
        /// Creates a query to get all device records
        /// </summary>
        public static readonly String AllDeviceRecordsCommand = @"GetRecord(start_time=""1900-01-01 00:00:00"" end_time=""2099-12-31 23:59:59"")";

        /// <summary>
        /// Creates a query to remove all device records
        /// </summary>
        public static readonly String ClearDeviceRecordsCommand = "DeleteAllRecord()";

        /// <summary>
        /// Creates a command to delete user details on the device
        /// </summary>
        /// <param name="id">ID of employee to delete</param>
        /// <returns>The command string</returns>
        public static String DeleteEmployeeByIdCommand(int id)
        {
            return String.Format(@"DeleteEmployee(id=""{0}"")", id);
        }

        /// <summary>
        /// Creates a command to delete all user details on the device
        /// </summary>
        /// <returns>The command string</returns>
        public static readonly String DeleteAllEmployeesCommand = "DeleteAllEmployee()";

        /// <summary>
        /// Initialse the device (delete all employees, records, and set factory defaults)
        /// </summary>
        /// <returns>The command string</returns>
        public static readonly String InitDeviceCommand = "InitDevice()";

        /// <summary>
        /// Creates a command to initisalise the device (delete all employees and all records apart from the admin
        /// </summary>
        /// <returns>The command string</returns>
        public static readonly String InitDeviceAdminCommand = "InitDeviceAdmin()";

        /// <summary>
        /// Creates a command to get the name of a specified work status
        /// </summary>
        /// <param name="id">Id of the work status to obtain</param>
        /// <returns>The command string</returns>
        public static String WorkStatusByIdCommand(int id)
        {
            return String.Format(@"GetWorkStatus(id=""{0}"")", id);
        }

        /// <summary>
        /// Creates a command to clear the work status of the device and reset to factory settings
        /// </summary>
        public static readonly String ClearWorkStatusCommand = "ClearWorkStatus()";

        /// <summary>
        /// Creates a command to set the name of a work status (1 and 2 are reserved)
        /// </summary>
        /// <param name="id">Id of the status to change</param>
        /// <param name="name">New name for the status</param>
        public static String SetWorkStatusCommand(int id, String name)
        {
            if (id == 1 || id == 2) // works status are not changeable
                return String.Empty;

            return String.Format(@"SetWorkStatus({0}=""{1}"")", id, name);
        }

        /// <summary>
        /// Creates a command to set the names of multiple work statuses in one call
        /// </summary>
        /// <param name="workStatusList">Dictionary of Work Code Ids and Names</param>
        public static String SetWorkStatusListCommand(Dictionary<int, String> workStatusList)
        {
            String statusString = String.Empty;
            foreach (int id in workStatusList.Keys)
                statusString += String.Format(@"{0}=""{1}"" ", id, workStatusList[id]);
            if (!String.IsNullOrEmpty(statusString))
            {
                statusString = statusString.Substring(0, statusString.Length-1); // remove the last space
                return String.Format(@"SetWorkStatus({0})", statusString);
            }
            else
                return String.Empty;
        }

        /// <summary>
        /// Creates a command to get the name of a specified work code
        /// </summary>
        /// <param name="id">Id of the work code to obtain</param>
        public static String WorkCodeByIdCommand(int id)
        {
            return String.Format(@"GetWorkCode(id=""{0}"")", id);
        }

        /// <summary>
        /// Creates a command to clear the work code to factory defaults
        /// </summary>
        public static readonly String ClearWorkCodeCommand = "ClearWorkCode()";

        /// <summary>
        /// Creates a command to set the name of a work code
        /// </summary>
        /// <param name="id">Id of the work code to set</param>
        /// <param name="name">New name of the work code</param>
        public static String SetWorkCodeCommand(int id, String name)
        {
            return String.Format(@"SetWorkCode({0}=""{1}"")", id, name);
        }

        /// <summary>
        /// Creates a command to set multiple work code names in one call
        /// </summary>
        /// <param name="workCodeList">Dictionary of the Ids of the work code, and new name</param>
        public static String SetWorkCodeListCommand(Dictionary<int, String> workCodeList)
        {
            String codesString = String.Empty;
            foreach (int id in workCodeList.Keys)
                codesString += String.Format(@"{0}=""{1}"" ", id, workCodeList[id]);
            if (!String.IsNullOrEmpty(codesString))
            {
                codesString = codesString.Substring(0, codesString.Length - 1); // remove the last space
                return String.Format(@"SetWorkCode({0})", codesString);
            }
            else
                return String.Empty;
        }

        /// <summary>
        /// Creates a command to the device to get the Day Light Saving Time settings
        /// </summary>
        public static readonly String DayLightSavingCommand = "GetDayLight()";

        /// <summary>
        /// Creates a command to send Day Light saving details to the device
        /// </summary>
        /// <param name="setting">Day Light Saving Details</param>
        /// <returns>The command string</returns>
        public static String SetDayLightSavingCommand(DayLightSavingTimeSetting setting)
        {
            return String.Format(@"SetDayLight({0})", setting.ToString());
        }

        /// <summary>
        /// Creates a command to the device to get the Work Status attached to the punch in and out
        /// </summary>
        public static readonly String WorkStatusListCommand = "GetWorkStatus()";

        /// <summary>
        /// Creates a command to the device to get the Work Code attached to the punch in and out
        /// </summary>
        public static readonly String WorkCodeListCommand = "GetWorkCode()";

        /// <summary>
        /// Sets the names of multiple employees in one command
        /// </summary>
        /// <param name="employeeNames">Dictionary of Employee Id, with the name</param>
        public static String SetEmployeeNamesCommand(Dictionary<int, String> employeeNames)
        {
            String namesString = String.Empty;
            foreach (int id in employeeNames.Keys)
                namesString += String.Format(@"{0}=""{1}"" ", id, employeeNames[id]);
            if (!String.IsNullOrEmpty(namesString))
            {
                namesString = namesString.Substring(0, namesString.Length - 1); // remove the last space
                return String.Format(@"SetNameTable({0})", namesString);
            }
            else
                return String.Empty;
        }

        /// <summary>
        /// Creates a command to write the devcie infno time and dayofweek
        /// </summary>
        /// <param name="info">The device information containing the time and day of the week</param>
        public static String SetDeviceInfoCommand(DeviceInfo info)
        {
            return String.Format(@"SetDeviceInfo(time=""{0}"" week=""{1}"")", info.CurrentTime.ToString(FaceIDDevice.DateTimeFormat), (int)info.DayOfWeek + 1);
        }

    }
}
