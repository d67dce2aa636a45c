/*
 * Turns the key="value" text of terminal replies into booleans, DeviceInfo, User objects, record
 * lists and id-to-name dictionaries. Most structured parsers first cut the reply at its first ')'
 * outside a quoted value with TakeOutTheGarbage. They then ask CommonFunctions.IsCmdExecSuccess whether the command
 * worked, and on failure throw a DeviceException whose message quotes FailureReason. Each field is
 * found by searching for its key and reading up to the next double quote. List replies are first
 * split on a repeating key so that each search stays inside one entry. The bool parsers pass the
 * raw reply straight to IsCmdExecSuccess, and parsers for related commands reuse one another.
 */
using System;
using System.Collections.Generic;
using Workforce.Alvoto.Core;

namespace Workforce.Alvoto.FaceID
{
    /// <summary>
    /// Holds no state: every method works only on the string passed to it, so calls need no
    /// particular order.
    /// </summary>
    public static class ResponseParser
    {
        /// <summary>
        /// Parses the response from the device as to whether the device is online.
        /// </summary>
        public static bool ParseDeviceExistsResponse(string response)
        {
            // Unlike the structured parsers, this does not cut the reply at ')' before the success
            // check.
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parses the response when reading configuration details from the device.
        /// </summary>
        public static DeviceInfo ParseDeviceInfoResponse(string response)
        {
            // Everything after the first unquoted ')' is dropped before any field is read, so keys that
            // appear later in the reply are never found.
            response = TakeOutTheGarbage(response);

            // On failure nothing is parsed and the else branch throws; on success every field
            // below is optional.
            if (CommonFunctions.IsCmdExecSuccess(response))
            {
                DeviceInfo d = new DeviceInfo();

                //Get the current time.
                d.CurrentTime = DateTime.Parse(CommonFunctions.getHWDeviceTime(response));
                // DayOfWeek is derived from the parsed time rather than read from the reply, so
                // the two always agree.
                d.DayOfWeek = d.CurrentTime.DayOfWeek;

                #region Get the Edition

                // Every region below follows one pattern: find the first occurrence of the key,
                // step past it, and take the characters up to the next double quote. For example,
                // if edition=" starts at index 10, the value starts at 10 + 9 = 19, and a closing
                // quote at 23 gives length 4. A missing key leaves the property as the new
                // DeviceInfo set it. A key with no closing quote makes length negative, and
                // Substring throws ArgumentOutOfRangeException.
                string findEditionStr = "edition=\"";

                int startIndex = response.IndexOf(findEditionStr);
                if (startIndex != -1)
                {
                    startIndex += findEditionStr.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    d.Edition = response.Substring(startIndex, length);
                }

                #endregion

                #region Get the language

                string findLanguageStr = "language=\"";

                startIndex = response.IndexOf(findLanguageStr);
                if (startIndex != -1)
                {
                    startIndex += findLanguageStr.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    d.Language = response.Substring(startIndex, length);
                }

                #endregion

                #region Get the Memory Alarm Level

                string findMemAlarmStr = "memory_alarm=\"";

                startIndex = response.IndexOf(findMemAlarmStr);
                if (startIndex != -1)
                {
                    startIndex += findMemAlarmStr.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    // Convert.ToInt32 throws FormatException for an empty or non-numeric value,
                    // which aborts the whole parse rather than skipping this one field; the counts
                    // and maxima below behave the same way.
                    d.MemoryAlarmLevel = Convert.ToInt32(response.Substring(startIndex, length));
                }

                #endregion

                #region Get how many employees are registered on the device

                string findEmployeeCountStr = "employee_total=\"";

                startIndex = response.IndexOf(findEmployeeCountStr);
                if (startIndex != -1)
                {
                    startIndex += findEmployeeCountStr.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    d.EmployeeCount = Convert.ToInt32(response.Substring(startIndex, length));
                }

                #endregion

                #region Get the maximum employee ID (smallest ID is 1)

                string findEmpIdMaxStr = "employee_max=\"";

                startIndex = response.IndexOf(findEmpIdMaxStr);
                if (startIndex != -1)
                {
                    startIndex += findEmpIdMaxStr.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    d.MaximumEmployeeId = Convert.ToInt32(response.Substring(startIndex, length));
                }

                #endregion

                #region Get the audit record count

                string findRecordCountStr = "record_total=\"";

                startIndex = response.IndexOf(findRecordCountStr);
                if (startIndex != -1)
                {
                    startIndex += findRecordCountStr.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    d.AuditRecordCount = Convert.ToInt32(response.Substring(startIndex, length));
                }

                #endregion

                #region Maximum audit record count

                string findRecordMaxStr = "record_max=\"";

                startIndex = response.IndexOf(findRecordMaxStr);
                if (startIndex != -1)
                {
                    startIndex += findRecordMaxStr.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    d.MaximumAuditRecordNumber = Convert.ToInt32(response.Substring(startIndex, length));
                }

                #endregion

                #region Get the device's volume

                string findVolumeStr = "volume=\"";

                startIndex = response.IndexOf(findVolumeStr);
                if (startIndex != -1)
                {
                    startIndex += findVolumeStr.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    // The quoted text is handed to DeviceVolumeStringConverter and the result is
                    // unboxed to DeviceVolume, so the converter alone decides how a volume word
                    // maps to the enum.
                    DeviceVolumeStringConverter converter = new DeviceVolumeStringConverter();
                    d.Volume = (DeviceVolume)converter.ConvertFrom(response.Substring(startIndex, length));
                }

                #endregion

                #region Get the device's IP address

                string findIPStr = "ip=\"";

                startIndex = response.IndexOf(findIPStr);
                if (startIndex != -1)
                {
                    startIndex += findIPStr.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    // The IP address, gateway, netmask and MAC address are stored as the raw
                    // quoted text, with no parsing or checking of their form.
                    d.IPAddress = response.Substring(startIndex, length);
                }

                #endregion

                #region Get the device's default gateway

                string gatewayStr = "gateway=\"";

                startIndex = response.IndexOf(gatewayStr);
                if (startIndex != -1)
                {
                    startIndex += gatewayStr.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    d.DefaultGateway = response.Substring(startIndex, length);
                }

                #endregion

                #region Get the device's subnet mask

                string subnetStr = "netmask=\"";

                startIndex = response.IndexOf(subnetStr);
                if (startIndex != -1)
                {
                    startIndex += subnetStr.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    d.SubnetMask = response.Substring(startIndex, length);
                }

                #endregion

                #region Get the device's MAC address

                string macStr = "mac=\"";

                startIndex = response.IndexOf(macStr);
                if (startIndex != -1)
                {
                    startIndex += macStr.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    d.MacAddress = response.Substring(startIndex, length);
                }

                #endregion

                #region Get the device's door type (it can be used as an access controller)

                string findDoorType = "door=\"";

                startIndex = response.IndexOf(findDoorType);
                if (startIndex != -1)
                {
                    startIndex += findDoorType.Length;
                    int length = response.IndexOf('"', startIndex) - startIndex;
                    // The door value goes through AccessControllerTypeStringConverter in the same
                    // way as the volume does.
                    AccessControllerTypeStringConverter converter = new AccessControllerTypeStringConverter();
                    d.DoorType = (AccessControllerType)converter.ConvertFrom(response.Substring(startIndex, length));
                }

                #endregion

                return d;
            }
            else
            {
                // FailureReason receives the trimmed reply, so it finds reason=" only if it lies
                // before the first ')'. Otherwise the whole trimmed reply becomes the quoted
                // reason in the exception message.
                string failreason = FailureReason(response);
                string errStr = string.Format("Error occurred while obtaining configuration details from the device.\r\nDevice said: \"{0}\".", failreason);
                throw new DeviceException(errStr);

            }
        }

        /// <summary>
        /// Parse the response when reading employee ID's from a device.
        /// 
        /// <para/>For the HW device, if the response includes a list, it returns an array. If it's a list,
        /// it is a comma-separated list of ID's, e.g., "id="1,2,3"" and will be
        /// returned in the right order. However, if it is not a list, it is a single employee number
        /// and will then return a single item array whose ID is the value read from the device.
        /// 
        /// </summary>
        public static int[] ParseEmployeeIdListResponse(string response)
        {
            response = TakeOutTheGarbage(response);

            if (CommonFunctions.IsCmdExecSuccess(response))
            {
                // Splitting the id list into strings is left to CommonFunctions.getAllEmployeeID,
                // and the array keeps the order of the strings it returns.
                List<string> idList = CommonFunctions.getAllEmployeeID(response);
                int[] identList = new int[idList.Count];
                for (int i = 0; i < idList.Count; i++)
                    identList[i] = Convert.ToInt32(idList[i]);
                return identList;
            }
            else
            {
                string failreason = FailureReason(response);
                string errStr = string.Format("Error occurred while retrieving employee list from the device.\r\nDevice said: \"{0}\".", failreason);
                throw new DeviceException(errStr);

            }
        }

        /// <summary>
        /// Parse all record of a device.
        /// </summary>
        public static List<DeviceRecord> ParseAllDeviceRecordsResponse(string response)
        {
            response = TakeOutTheGarbage(response);

            // The list is created before the success check, so a successful reply with no records
            // returns an empty list.
            List<DeviceRecord> dl = new List<DeviceRecord>();

            if (CommonFunctions.IsCmdExecSuccess(response))
            {
                #region Parse response

                string recordBrokenBy = "time=\"";
                // Splitting on time=" makes each piece start with one record's time value and run
                // up to the next record, so every IndexOf below sees only that record's fields.
                // For H time="T1" id="3" time="T2" id="4" the pieces are H, T1" id="3" and T2"
                // id="4". RemoveEmptyEntries drops the empty piece a reply would give if it began
                // with time=".
                string[] records = response.Split(new string[] { recordBrokenBy }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string record in records)
                {
                    string findStr;
                    int startIndex, length;

                    #region skip the record if it carries a result

                    // The text before the first time=" is skipped only because it holds result=;
                    // without that, it would be parsed as a record. A record piece that itself
                    // contains result= is dropped as well.
                    if (record.IndexOf(findStr = "result=") != -1)
                        continue;
                    #endregion

                    DeviceRecord d = new DeviceRecord();

                    #region Get the date/time the data was recorded

                    startIndex = 0;
                    // The time runs from the start of the piece to its first double quote, so each
                    // piece must begin with the time value.
                    length = record.IndexOf('"', startIndex);
                    d.RecordTime = DateTime.Parse(record.Substring(startIndex, length));

                    #endregion

                    #region Get the employee ID

                    if ((startIndex = record.IndexOf(findStr = "id=\"")) != -1)
                    {
                        startIndex += findStr.Length;
                        length = record.IndexOf('"', startIndex) - startIndex;
                        // Unlike the work code and status, an empty id value is not guarded, so
                        // id="" makes Convert.ToInt32 throw FormatException.
                        d.User.FaceIdEmployee.FaceId = Convert.ToInt32(record.Substring(startIndex, length));
                    }

                    #endregion

                    #region Get the Employee name

                    if ((startIndex = record.IndexOf(findStr = "name=\"")) != -1)
                    {
                        startIndex += findStr.Length;
                        length = record.IndexOf('"', startIndex) - startIndex;
                        d.User.Name = record.Substring(startIndex, length);
                    }

                    #endregion

                    #region Get the Work Code represented as an numeric string - read as "INT32" at the SDK

                    if ((startIndex = record.IndexOf(findStr = "workcode=\"")) != -1)
                    {
                        startIndex += findStr.Length;
                        length = record.IndexOf('"', startIndex) - startIndex;

                        // An empty workcode="" is passed over, leaving WorkCode as the new
                        // DeviceRecord set it; status below is treated the same way.
                        if (length > 0)
                            d.WorkCode = Convert.ToInt32(record.Substring(startIndex, length));
                    }

                    #endregion

                    #region Get the Work Status

                    if ((startIndex = record.IndexOf(findStr = "status=\"")) != -1)
                    {
                        startIndex += findStr.Length;
                        length = record.IndexOf('"', startIndex) - startIndex;

                        if (length > 0)
                            d.WorkStatus = Convert.ToInt32(record.Substring(startIndex, length));
                    }

                    #endregion

                    dl.Add(d);
                }

                #endregion
            }
            else
            {
                string failreason = FailureReason(response);
                string errStr = string.Format("Error occurred while auditing the device.\r\nDevice said: \"{0}\".", failreason);
                throw new DeviceException(errStr);
            }

            return dl;
        }

        /// <summary>
        /// Parse the response when clearing the audit records from the device.
        /// </summary>
        public static bool ParseClearDeviceRecordsResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parse the response when deleting all employees from a device.
        /// </summary>
        public static bool ParseDeleteAllEmployeesResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parse the response when initialising a device.
        /// </summary>
        public static bool ParseInitDeviceResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parse the response when initialising the device administrator.
        /// </summary>
        public static bool ParseInitDeviceAdminResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parses the response when clearing the work status list: if the response does not
        /// indicate a failure, clearing the work status list is considered to have succeeded.
        /// </summary>
        public static bool ParseClearWorkStatusResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parses the response when clearing the work code list: if the response does not
        /// indicate a failure, clearing the work code list is considered to have succeeded.
        /// </summary>
        public static bool ParseClearWorkCodeResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parses the response when reading the Daylight Saving Time Setting.
        /// </summary>
        public static DayLightSavingTimeSetting ParseDayLightResponse(string response)
        {
            // The reply reaches DayLightSavingTimeSetting.FromResponseString uncut and without a
            // success check here.
            return DayLightSavingTimeSetting.FromResponseString(response);
        }

        /// <summary>
        /// Parses the response when reading the work status list: if successful, the new
        /// work status list is returned as a <see cref="Dictionary{Int32, String}"/>,
        /// which maps work status ID to work status name.
        /// </summary>
        public static Dictionary<int, string> ParseWorkStatusListResponse(string response)
        {
            response = TakeOutTheGarbage(response);

            if (CommonFunctions.IsCmdExecSuccess(response))
            {
                Dictionary<int, string> merge = new Dictionary<int, string>();

                #region Parse response

                string recordBrokenBy = "id=\"";
                // Splitting on id=" makes each piece begin with one entry's id value, followed by
                // that entry's other fields up to the next id=". For id="1" name="A" id="2"
                // name="B" the result maps 1 to A and 2 to B.
                string[] records = response.Split(new string[] { recordBrokenBy }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string record in records)
                {
                    // The piece that carries result= is skipped. Any other piece that does not
                    // start with a number followed by a quote makes Substring or Convert.ToInt32
                    // throw.
                    if (record.IndexOf("result=") != -1)
                        continue;

                    int startIndex, length;
                    string name;
                    int id;

                    #region Get the ID.

                    startIndex = 0;
                    length = record.IndexOf('"', startIndex);
                    id = Convert.ToInt32(record.Substring(startIndex, length));
                    #endregion

                    // The name is read from this piece only, so an entry without name=" maps to an
                    // empty string.
                    name = ParseWorkStatusByIdResponse(record);

                    // Dictionary.Add throws ArgumentException if the reply lists the same id
                    // twice.
                    merge.Add(id, name);
                }

                #endregion

                return merge;
            }
            else
            {
                string failreason = FailureReason(response);
                string errStr = string.Format("Error occurred while retrieving work status list from the device.\r\nDevice said: \"{0}\".", failreason);
                throw new DeviceException(errStr);
            }
        }

        /// <summary>
        /// Parses the response when reading the work code list: if successful, the new work 
        /// code list is returned as a dictionary, which maps work code ID to work code 
        /// name.
        /// </summary>
        public static Dictionary<int, string> ParseWorkCodeListResponse(string response)
        {
            // Work code replies go through the same id and name parsing, so they must use the same
            // layout, and a failure is reported with the work status error message.
            return ParseWorkStatusListResponse(response);
        }

        /// <summary>
        /// Parses the response when reading employee details from a device.
        /// </summary>
        public static User ParseEmployeeByIdResponse(string response)
        {
            // No success check is made here: a failure reply yields a User whose missing fields
            // keep the defaults from User.Clear, such as CalId -1 and CheckType None, rather than
            // an exception.
            response = TakeOutTheGarbage(response);

            int startIndex, length;
            string findStr = "id=\"";

            User u = new User();

            #region Get employee ID

            // Each field below is set only when its key is present and its value is non-empty;
            // otherwise the default from User.Clear stays.
            if ((startIndex = response.IndexOf(findStr)) != -1)
            {
                startIndex += findStr.Length;
                length = response.IndexOf('"', startIndex) - startIndex;
                if (length > 0)
                    u.FaceIdEmployee.FaceId = Convert.ToInt32(response.Substring(startIndex, length));
            }

            #endregion

            findStr = "name=\"";

            #region Get Employee name

            if ((startIndex = response.IndexOf(findStr)) != -1)
            {
                startIndex += findStr.Length;
                length = response.IndexOf('"', startIndex) - startIndex;
                if (length > 0)
                    u.Name = response.Substring(startIndex, length);
            }

            #endregion

            findStr = "calid=\"";

            #region Get the employee calendar ID

            if ((startIndex = response.IndexOf(findStr)) != -1)
            {
                startIndex += findStr.Length;
                length = response.IndexOf('"', startIndex) - startIndex;
                if (length > 0)
                    u.CalId = Convert.ToInt32(response.Substring(startIndex, length));
            }

            #endregion

            findStr = "card_num=\"";

            #region Get the employee's hexidecimal token

            if ((startIndex = response.IndexOf(findStr)) != -1)
            {
                startIndex += findStr.Length;
                length = response.IndexOf('"', startIndex) - startIndex;
                if (length > 0)
                    u.CardNumber = response.Substring(startIndex, length);
            }

            #endregion

            findStr = "authority=\"";

            #region Get the employee's authority

            if ((startIndex = response.IndexOf(findStr)) != -1)
            {
                startIndex += findStr.Length;
                length = response.IndexOf('"', startIndex) - startIndex;
                if (length > 0)
                {
                    AuthorityTypeConverter converter = new AuthorityTypeConverter();
                    // The authority text is handed to AuthorityTypeConverter and the result is
                    // unboxed to Authority.
                    u.Authority = (Authority)converter.ConvertFrom(response.Substring(startIndex, length));
                }
            }
            #endregion

            findStr = "check_type=\"";

            #region Get the employee's check method

            if ((startIndex = response.IndexOf(findStr)) != -1)
            {
                startIndex += findStr.Length;
                length = response.IndexOf('"', startIndex) - startIndex;
                if (length > 0)
                {
                    CheckMethodStringConverter converter = new CheckMethodStringConverter();
                    // Both check_type and opendoor_type are read with CheckMethodStringConverter,
                    // because both properties are of type CheckMethod.
                    u.CheckType = (CheckMethod)converter.ConvertFrom(response.Substring(startIndex, length));
                }
            }

            #endregion

            findStr = "opendoor_type=\"";

            #region Get the employee's access method

            if ((startIndex = response.IndexOf(findStr)) != -1)
            {
                startIndex += findStr.Length;
                length = response.IndexOf('"', startIndex) - startIndex;
                if (length > 0)
                {
                    CheckMethodStringConverter converter = new CheckMethodStringConverter();
                    u.OpenDoorType = ((CheckMethod)converter.ConvertFrom(response.Substring(startIndex, length)));
                }
            }

            #endregion

            #region Get the Employee's FaceData Templates

            findStr = "face_data=\"";

            // Splitting on face_data=" makes each later piece start with one template. The text
            // before the first face_data=" is skipped only because it contains result=; otherwise
            // its text up to its first quote would be stored as a template.
            string[] records = response.Split(new string[] { findStr }, StringSplitOptions.RemoveEmptyEntries);
            // i counts only the templates actually stored, so they fill FaceData from slot 0 in
            // reply order, with no gaps for skipped or empty pieces.
            int i = 0;

            foreach (string record in records)
            {
                if (record.IndexOf("result=") == -1)
                {
                    length = record.IndexOf('"');
                    // An empty face_data="" (quote at index 0) or a piece with no quote at all is
                    // not stored.
                    if (length > 0)
                    {
                        u.FaceIdEmployee.FaceData[i] = record.Substring(0, length);
                        i++;
                    }
                }
            }

            #endregion

            return u;
        }

        /// <summary>
        /// Parse the response when sending an employee to the device.
        /// </summary>
        public static bool ParseSendEmployeeDetailsResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parse the response when retrieving device records since a given date.
        /// </summary>
        public static List<DeviceRecord> ParseDeviceRecordSinceResponse(string response)
        {
            // No date filtering happens here; the records are returned just as the shared record
            // parser reads them from the reply.
            return ParseAllDeviceRecordsResponse(response);
        }

        /// <summary>
        /// Parse the response when retrieving the device records prior to a given date.
        /// </summary>
        public static List<DeviceRecord> ParseDeviceRecordPriorToResponse(string response)
        {
            return ParseAllDeviceRecordsResponse(response);
        }

        /// <summary>
        /// Parse the response when retrieving device records within a date range.
        /// </summary>
        public static List<DeviceRecord> ParseDeviceRecordByDateRangeResponse(string response)
        {
            return ParseAllDeviceRecordsResponse(response);
        }

        /// <summary>
        /// Parse the response when deleting an employee from the device.
        /// </summary>
        public static bool ParseDeleteEmployeeByIdResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parse the response when obtaining a work status name by id.
        /// Only the name will be returned.
        /// </summary>
        public static string ParseWorkStatusByIdResponse(string response)
        {
            // This is called on whole replies and, from ParseWorkStatusListResponse, on single
            // split pieces. It neither cuts at ')' nor checks success, and returns the first
            // name=" value, or an empty string when there is none.
            string findStr = "name=\"";

            int startIndex = response.IndexOf(findStr);
            string name = string.Empty;

            if (startIndex != -1)
            {
                startIndex = response.IndexOf(findStr) + findStr.Length;
                int length = response.IndexOf('"', startIndex) - startIndex;
                name = response.Substring(startIndex, length);
            }

            return name;
        }

        /// <summary>
        /// Parse the response when setting the work status.
        /// </summary>
        public static bool ParseSetWorkStatusResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parse the response when setting the work status list.
        /// </summary>
        public static bool ParseSetWorkStatusListResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parse the response when obtaining the work code name by id.
        /// </summary>
        public static string ParseWorkCodeByIdResponse(string response)
        {
            // Work code names use the same name=" lookup as work status names.
            return ParseWorkStatusByIdResponse(response);
        }

        /// <summary>
        /// Parse the response when setting the work code.
        /// </summary>
        public static bool ParseSetWorkCodeResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parse the response when setting the work code list.
        /// </summary>
        public static bool ParseSetWorkCodeListResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parse the response when setting the device DayLight Savings.
        /// </summary>
        public static bool ParseSetDayLightSavingResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parse the response when setting the employee names.
        /// </summary>
        public static bool ParseSetEmployeeNamesResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Parse the response when setting the device configuration details.
        /// </summary>
        public static bool ParseSetDeviceInfoResponse(string response)
        {
            return CommonFunctions.IsCmdExecSuccess(response);
        }

        /// <summary>
        /// Returns the text between reason=" and the next quote, so reason="X" gives X. With no
        /// reason key, an empty value or no closing quote, length is not positive and the whole
        /// reply is returned instead.
        /// </summary>
        public static string FailureReason(string response)
        {
            string findStr = "reason=\"";

            int startIndex = response.IndexOf(findStr);
            if (startIndex != -1)
            {
                startIndex += findStr.Length;
                int length = response.IndexOf('"', startIndex) - startIndex;

                if (length > 0)
                    return response.Substring(startIndex, length);
            }
            return response;
        }

        /// <summary>
        /// Keeps only the text before the first ')' outside a quoted value, so abc)def becomes abc,
        /// while a reply with no such ')' is returned unchanged. A ')' inside a quoted value, such
        /// as a name, is kept.
        /// </summary>
        private static string TakeOutTheGarbage(string response)
        {
            int closePtr = -1;
            bool quoted = false;
            for (int index = 0; index < response.Length && closePtr == -1; index++)
            {
                if (response[index] == '"')
                    quoted = !quoted;
                else if (response[index] == ')' && !quoted)
                    closePtr = index;
            }

            if (closePtr != -1)
                response = response.Substring(0, closePtr);
            return response;
        }
    }
}
